using System;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Base of every spell-effect table entry: an effect id at a level, with a cooldown in turns.
    /// The energy towards the cooldown is battle state and is not serialized, so copies start at 0.
    /// </summary>
    [Serializable]
    public class sLeveled : ISData
    {
        public string effectId;
        public int level;
        public int cooldown;

        private int currentEnergy;

        public int CurrentEnergy
        {
            get { return currentEnergy; }
            set { currentEnergy = Mathf.Max(0, value); }
        }

        public bool IsRecharged()
        {
            return CurrentEnergy >= cooldown;
        }
    }
}
