using System;

namespace BAT
{
    /// <summary>
    /// An owned equipment card stack: amount cards of itemId at level.
    /// </summary>
    [Serializable]
    public class sEquipSlot : ISData
    {
        public string itemId;
        public int amount;
        public int level;
        public TypeOfInfoAge age;
    }
}
