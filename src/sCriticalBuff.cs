/*
 * Timed buff to critical hit chance and damage; positive when neither value is negative.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sCriticalBuff : sBuff
    {
        public float critHitChance;
        public float critHitDamage;

        public override bool IsPositive()
        {
            return critHitChance >= 0f && critHitDamage >= 0f;
        }
    }
}
