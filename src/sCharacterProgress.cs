using System;

namespace BAT
{
    /// <summary>
    /// A snapshot of a fighter in battle.
    /// </summary>
    [Serializable]
    public class sCharacterProgress : ISData
    {
        public string characterId;
        public sActiveModifiers activteModifiers;
        public int currentHealth;
        public int currentEnergy;
    }
}
