/*
 * Four sound categories; ui is 0 and so the default.
 */
namespace BAT {

	public enum TypeOfSound {
		ui,
		sfx,
		ambient,
		music
	}
}
