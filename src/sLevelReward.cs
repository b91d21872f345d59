using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A player level: experience is the total at which the level ends; maxLifeEnergy,
    /// equipSlots and spellPoints are the level's totals; reward is granted on reaching it.
    /// </summary>
    [Serializable]
    public class sLevelReward : ISData
    {
        public int level;
        public int experience;
        public int maxLifeEnergy;
        public int equipSlots;
        public int spellPoints;
        public List<sRewardItem> reward = new List<sRewardItem>();
    }
}
