using System;

namespace BAT
{
    /// <summary>
    /// The cost of reaching level and the item's stats at that level (absolute values, not
    /// additions).
    /// </summary>
    [Serializable]
    public class sEquipmentUpgrade : ISData
    {
        public int level;
        public int cardsRequired;
        public int moneyRequired;
        public sDamage damage;
        public sHealth health;
        public sDefense defense;
        public sCritical critical = new sCritical();
        public sAttackMod attack = new sAttackMod();
    }
}
