/*
 * Consumable stack; it counts as empty without an id or a positive amount.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sConsSlot : ISData
    {
        public string itemId;
        public int amount;

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(itemId) || amount <= 0;
        }
    }
}
