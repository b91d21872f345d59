/*
 * The consumable slot stacks, kept as one serialized list.
 */
using System;
using System.Collections.Generic;

namespace BAT
{
    [Serializable]
    public class sConsumableInventory : ISData
    {
        public List<sConsSlot> slots = new List<sConsSlot>();
    }
}
