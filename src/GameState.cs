/*
 * Ordered game states from config selection through loading to play, each commented with its
 * integer value.
 */
namespace BAT {

	public enum GameState {
		None, // 0
		SelectConfigs, // 1
		CheckConnection, // 2
		CheckVersion, // 3
		RequestData, // 4
		AudioLoading, // 5
		Playing // 6
	}
}
