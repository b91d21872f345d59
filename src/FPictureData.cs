/*
 * Serializable picture record holding a silhouette flag, a URL, height and width.
 */
namespace BAT {

	[System.Serializable]
	public struct FPictureData {
		public bool is_silhouette;
		public string url;
		public int height;
		public int width;
	}
}
