using System;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Holds the power-level table; sData is null until Init runs or if the data is not an
    /// mpPowerLevelConfig.
    /// </summary>
    public class PowerLevelConfig : Singleton<PowerLevelConfig>, IConfigManager
    {
        public mpPowerLevelConfig sData;

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as mpPowerLevelConfig; }

        public string ConfigName => "powerLevel";
        public Type DataType => typeof(mpPowerLevelConfig);

        /// <summary>
        /// Returns the highest level name whose targetPowerLevel is at most power, never below 1.
        /// Example: targets 0, 100, 250 for levels 1, 2, 3 and power 180 give 2.
        /// </summary>
        public int GetPowerLevel(int power)
        {
            int lvl = 1;
            foreach (var pw in sData.powerLevels)
            {
                if (pw.targetPowerLevel <= power && pw.name > lvl)
                    lvl = pw.name;
            }
            return lvl;
        }

        /// <summary>
        /// Returns the target of powerLevel, the level to unlock; -1 once powerLevel is above the
        /// highest level name, and 0 with a logged error when no entry matches. An empty table
        /// makes Max throw.
        /// </summary>
        public int PowerToUnlock(int powerLevel)
        {
            var maxLevel = sData.powerLevels.Max(x => x.name);
            if (maxLevel < powerLevel) // если максимальный уровень уже достигнут
                return -1;

            var pwData = sData.powerLevels.FirstOrDefault(x => x.name == powerLevel);
            if (pwData == null)
            {
                Debug.LogErrorFormat("{0}: no data for powerLevel \"{1}\"", ConfigName, powerLevel);
                return 0;
            }
            return pwData.targetPowerLevel;
        }
    }
}
