/*
 * Unit elements, rarities and equipment slots, plus a serializable damage coefficient with a
 * deviation.
 */
namespace BAT {

	public enum TypeOfElement {
		fire,
		frost,
		lightning
	}

	public enum TypeOfRarity {
		common,
		uncommon,
		rare,
		legendary
	}

	public enum TypeOfSlot {
		oneHand,
		offHand,
		twoHand,
		armour
	}

	[System.Serializable]
	public struct sDamageCoef {
		public float coef;
		public float deviation;
	}
}
