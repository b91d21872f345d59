using System;

namespace BAT
{
    /// <summary>
    /// Accuracy (lowers the target's dodge) and stun chance of an attack. The sums treat null as
    /// zero and make a new object without level data.
    /// </summary>
    [Serializable]
    public class sAttackMod : sLeveled
    {
        public float accuracy;
        public float stunChance;

        public static sAttackMod operator +(sAttackMod arg1, sAttackMod arg2)
        {
            return Sum(arg1, arg2 == null ? 0f : arg2.accuracy, arg2 == null ? 0f : arg2.stunChance);
        }

        public static sAttackMod operator +(sAttackMod arg1, sAttackBuff arg2)
        {
            return Sum(arg1, arg2 == null ? 0f : arg2.accuracy, arg2 == null ? 0f : arg2.stunChance);
        }

        private static sAttackMod Sum(sAttackMod arg1, float accuracy, float stunChance)
        {
            return new sAttackMod()
            {
                accuracy = (arg1 == null ? 0f : arg1.accuracy) + accuracy,
                stunChance = (arg1 == null ? 0f : arg1.stunChance) + stunChance
            };
        }
    }
}
