using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// The main character's unlocked equipment slots, with ids "slot1".."slotN" in unlock order.
    /// </summary>
    [Serializable]
    public class sActiveInventory : ISData
    {
        public const string SLOT_PREFIX = "slot";

        public List<sActiveSlot> slots = new List<sActiveSlot>();

        /// <summary>
        /// Makes exactly count slots, keeping the slot objects (and what is worn) that stay. The
        /// list itself is kept, since EquipmentInventory holds it.
        /// </summary>
        public void Init(int count)
        {
            var result = new List<sActiveSlot>();
            for (int i = 1; i <= count; i++)
            {
                var slotId = SLOT_PREFIX + i;
                result.Add(slots.Find(x => x.slotId == slotId) ?? new sActiveSlot() { slotId = slotId, itemId = string.Empty });
            }
            slots.Clear();
            slots.AddRange(result);
        }
    }
}
