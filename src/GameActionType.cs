/*
 * Distinguishes a main attack from spell and consumable actions.
 */
namespace BAT {

	public enum GameActionType {
		MainAttack,
		Spell,
		Consumable
	}
}
