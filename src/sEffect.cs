/*
 * Serializable ISData record that names an effect.
 */
namespace BAT {

	[System.Serializable]
	public struct sEffect : ISData {
		public string effectName;
	}
}
