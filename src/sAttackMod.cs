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

        public static sAttackMod operator +(sAttackMod left, sAttackMod right)
        {
            return Sum(left, right == null ? 0f : right.accuracy, right == null ? 0f : right.stunChance);
        }

        public static sAttackMod operator +(sAttackMod left, sAttackBuff right)
        {
            return Sum(left, right == null ? 0f : right.accuracy, right == null ? 0f : right.stunChance);
        }

        private static sAttackMod Sum(sAttackMod mod, float accuracy, float stunChance)
        {
            return new sAttackMod()
            {
                accuracy = (mod == null ? 0f : mod.accuracy) + accuracy,
                stunChance = (mod == null ? 0f : mod.stunChance) + stunChance
            };
        }
    }
}
