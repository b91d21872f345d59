/*
 * Chooses between random and smart AI behaviour.
 */
namespace BAT {
	public enum TypeOfAI {
		random,
		smart
	}
}
