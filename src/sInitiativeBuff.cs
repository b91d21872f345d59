/*
 * A buff carrying initiativePoints; IsPositive counts zero or more as positive, so 0 is positive.
 */
using System;

namespace BAT
{
    [Serializable]
    public class sInitiativeBuff : sBuff
    {
        public int initiativePoints;

        public override bool IsPositive()
        {
            return initiativePoints >= 0;
        }
    }
}
