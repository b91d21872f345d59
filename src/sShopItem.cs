using System;
using System.Collections.Generic;
using BAT.Backend;

namespace BAT
{
    /// <summary>
    /// A shop catalogue entry. itemType is a TypeOfShopItem name; itemData is the granted
    /// currency id for currency packs, the equipment id for equipment and a {"amount":N} JSON for
    /// heal items. Only the first price is shown; a "real" price is in cents.
    /// </summary>
    [Serializable]
    public class sShopItem : sDataItem
    {
        public string itemType;
        public string itemData;
        public int amount;
        public List<CurrencyAmount> price = new List<CurrencyAmount>();
    }
}
