/*
 * Rarity tiers from common to legendary, in the same order as TypeOfRarity.
 */
namespace BAT {

	public enum MpTypeOfRarity {
		common,
		uncommon,
		rare,
		legendary
	}
}
