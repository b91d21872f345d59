/*
 * Timed buff to accuracy and stun chance; positive when neither is negative.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sAttackBuff : sBuff
    {
        public float accuracy;
        public float stunChance;

        public override bool IsPositive()
        {
            return accuracy >= 0f && stunChance >= 0f;
        }
    }
}
