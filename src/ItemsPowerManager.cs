using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// How much an owned item adds to the player's total power, by rarity and item level.
    /// </summary>
    public class ItemsPowerManager : Singleton<ItemsPowerManager>, IConfigManager
    {
        [Serializable]
        public class sItemPower : ISData
        {
            public string rarity;
            public int level;
            public int power;
        }

        [Serializable]
        public class sItemsPowerManager : ISData
        {
            public List<sItemPower> powers = new List<sItemPower>();
        }

        [SerializeField] sItemsPowerManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sItemsPowerManager; }

        public string ConfigName => "itemsPower";
        public Type DataType => typeof(sItemsPowerManager);

        /// <summary>
        /// The entry of this rarity with the highest level up to level; zero power when none.
        /// </summary>
        public sItemPower GetPower(string rarity, int level)
        {
            var data = sData.powers
                .Where(x => string.Equals(x.rarity, rarity, StringComparison.OrdinalIgnoreCase) && x.level <= level)
                .OrderByDescending(x => x.level)
                .FirstOrDefault();
            return data ?? new sItemPower() { rarity = rarity, level = level };
        }
    }
}
