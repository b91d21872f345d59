using System;

namespace BAT
{
    /// <summary>
    /// A shop page slot; amount is the stock left, 0 means sold out until the next refresh.
    /// </summary>
    [Serializable]
    public class sShopSlot : ISData
    {
        public string shopItemId;
        public int amount;
    }
}
