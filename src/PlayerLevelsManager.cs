using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The player level table (experience, energy, slots, spell points and rewards per level)
    /// and the characters' stats per level.
    /// </summary>
    public class PlayerLevelsManager : Singleton<PlayerLevelsManager>, IConfigManager
    {
        [Serializable]
        public class sPlayerLevelsManager : ISData
        {
            public List<sLevelReward> levels = new List<sLevelReward>();
            public List<sCharacterUpgrade> characterUpgrades = new List<sCharacterUpgrade>();
        }

        [SerializeField] sPlayerLevelsManager sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sPlayerLevelsManager; }

        public string ConfigName => "playerLevels";
        public Type DataType => typeof(sPlayerLevelsManager);

        public int MaxLevel()
        {
            return sData.levels.Count == 0 ? 1 : sData.levels.Max(x => x.level);
        }

        /// <summary>
        /// The first level whose end the experience has not reached; the maximum level beyond
        /// the table.
        /// </summary>
        public int GetCurrentLevel(int experience)
        {
            var level = sData.levels.OrderBy(x => x.level).FirstOrDefault(x => experience < x.experience);
            return level == null ? MaxLevel() : level.level;
        }

        /// <summary>
        /// The total experience at which level ends (so level - 1 gives where it starts); 0 for
        /// level 0.
        /// </summary>
        public int GetNextLevelExp(int level)
        {
            var data = GetLevelData(level);
            return data == null ? 0 : data.experience;
        }

        public int GetMaxLifeEnergy(int level)
        {
            var data = GetLevelData(level);
            return data == null ? 0 : data.maxLifeEnergy;
        }

        public int GetEquipSlotsCount(int level)
        {
            var data = GetLevelData(level);
            return data == null ? 0 : data.equipSlots;
        }

        public int GetSpellPointsCount(int level)
        {
            var data = GetLevelData(level);
            return data == null ? 0 : data.spellPoints;
        }

        /// <summary>
        /// The level's entry, or an empty one for a level not in the table.
        /// </summary>
        public sLevelReward GetLevelReward(int level)
        {
            return sData.levels.FirstOrDefault(x => x.level == level) ?? new sLevelReward() { level = level };
        }

        /// <summary>
        /// The level that unlocks the equipment slot at slotIndex (0-based); 0 when none does.
        /// </summary>
        public int GetLevelToUpgradeSlots(int slotIndex)
        {
            var data = sData.levels.OrderBy(x => x.level).FirstOrDefault(x => x.equipSlots > slotIndex);
            return data == null ? 0 : data.level;
        }

        /// <summary>
        /// A copy of the character's stats for the highest listed level up to level; an empty
        /// upgrade (no characterId) when there is none.
        /// </summary>
        public sCharacterUpgrade GetCurrentUpgrade(string characterId, int level)
        {
            var data = sData.characterUpgrades
                .Where(x => x.characterId == characterId && x.level <= level)
                .OrderByDescending(x => x.level)
                .FirstOrDefault();
            return data == null ? new sCharacterUpgrade() : SData.Copy(data);
        }

        /// <summary>
        /// The entry of the highest listed level up to level.
        /// </summary>
        private sLevelReward GetLevelData(int level)
        {
            return sData.levels.Where(x => x.level <= level).OrderByDescending(x => x.level).FirstOrDefault();
        }
    }
}
