using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Variants of dungeon battles by player level.
    /// </summary>
    public class DungeonsManager : Singleton<DungeonsManager>, IConfigManager
    {
        /// <summary>
        /// A battle for players of minLevel..maxLevel (maxLevel 0: no upper bound).
        /// </summary>
        [Serializable]
        public class sDungeonBattle : sBattle
        {
            public int minLevel;
            public int maxLevel;
        }

        [Serializable]
        public class sDungeonsManager : ISData
        {
            public List<sDungeonBattle> battles = new List<sDungeonBattle>();
        }

        [SerializeField] sDungeonsManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sDungeonsManager; }

        public string ConfigName => "dungeons";
        public Type DataType => typeof(sDungeonsManager);

        /// <summary>
        /// The variant of moduleId for playerLevel, or null (the caller then uses the mission
        /// battle).
        /// </summary>
        public sBattle GetBattle(string moduleId, int playerLevel)
        {
            return sData.battles.FirstOrDefault(x => x.moduleId == moduleId && x.minLevel <= playerLevel
                && (x.maxLevel <= 0 || playerLevel <= x.maxLevel));
        }
    }
}
