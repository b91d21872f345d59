using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// The shop page's modules, each a list of slots.
    /// </summary>
    [Serializable]
    public class sShop : ISData
    {
        public List<sShopSlot> equipments = new List<sShopSlot>();
        public List<sShopSlot> boosters = new List<sShopSlot>();
        public List<sShopSlot> softCurrencies = new List<sShopSlot>();
        public List<sShopSlot> hardCurrencies = new List<sShopSlot>();
    }
}
