using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// Every equipment card stack the player owns.
    /// </summary>
    [Serializable]
    public class sEquipInventory : ISData
    {
        public List<sEquipSlot> slots = new List<sEquipSlot>();
    }
}
