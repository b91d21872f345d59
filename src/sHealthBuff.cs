using System;

namespace BAT
{
    /// <summary>
    /// healthMax multiplies max health (0 leaves it alone, 1.2 is +20%); healingCoeff heals that
    /// share of max health, varied by ±deviation.
    /// </summary>
    [Serializable]
    public class sHealthBuff : sBuff
    {
        public float healthMax;
        public float healingCoeff;
        public float deviation;

        public override bool IsPositive()
        {
            return healingCoeff >= 0f && (healthMax == 0f || healthMax >= 1f);
        }
    }
}
