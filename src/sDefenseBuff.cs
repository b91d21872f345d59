/*
 * Timed buff to defense points, dodge, resist and blind resist; positive only when none is
 * negative.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sDefenseBuff : sBuff
    {
        public int defensePoints;
        public float dodgeChance;
        public float resist;
        public float blindResist;

        public override bool IsPositive()
        {
            return defensePoints >= 0 && dodgeChance >= 0f && resist >= 0f && blindResist >= 0f;
        }
    }
}
