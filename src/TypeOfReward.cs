/*
 * Kinds of reward: currencies, experience, items, quest items and energy.
 */
namespace BAT {

	public enum TypeOfReward {
		soft,
		hard,
		exp,
		consumable,
		equipment,
		questItem,
        energy
    }
}
