/*
 * Kinds of cached content: audio, texture or JSON.
 */
namespace BAT {

   public enum TypeOfCachedObject {
		audio,
		texture,
		json
	}
}
