/*
 * Serializable wrapper whose single field holds the picture's data.
 */
namespace BAT {

	[System.Serializable]
	public struct FPicture {
		public FPictureData data;
	}
}
