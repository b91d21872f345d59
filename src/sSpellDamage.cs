using System;

namespace BAT
{
    /// <summary>
    /// Damage, dealt at once and then once a turn while durationTurns lasts.
    /// </summary>
    [Serializable]
    public class sSpellDamage : sBuff
    {
        public int minDmg;
        public int maxDmg;
        public float damageModifier = 1f;

        /// <summary>
        /// Share of the damage that ignores defence, set for one cast; not serialized, so a copy
        /// has 0.
        /// </summary>
        public float ApCoef { get; set; }

        public override bool IsPositive()
        {
            return false;
        }
    }
}
