/*
 * Shop item kinds, plus a serializable booster quantity record with float rarity fields and int
 * soft and hard amounts.
 */
using BAT.Backend;

namespace BAT {

	// General enum with all types
	public enum TypeOfShopItem {
		general,
		consumable,
		equipment,
		booster,
		currencySoft,
		currencyHard,
		/// <summary>
		/// These aliases share values, so parsing SOFT or ShopSoft yields currencySoft.
		/// </summary>
		SOFT = currencySoft,
		HARD = currencyHard,
		ShopSoft = currencySoft,
		ShopHard = currencyHard
	}

	[System.Serializable]
	public struct sBoosterQuantity : ISData {
		public float common;
		public float uncommon;
		public float rare;
		public float legendary;
		public int soft;
		public int hard;
	}
}
