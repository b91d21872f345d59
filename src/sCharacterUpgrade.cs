using System;

namespace BAT
{
    /// <summary>
    /// A character's stats from a player level on; they replace the base stats.
    /// </summary>
    [Serializable]
    public class sCharacterUpgrade : ISData
    {
        public string characterId;
        public int level;
        public sHealth health;
        public sDamage damage;
        public sCritical critical = new sCritical();
        public sDefense defense;
        public sAttackMod attack = new sAttackMod();
        public int initiative = 50;
    }
}
