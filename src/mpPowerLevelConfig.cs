using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// The power-level table; it must not be empty.
    /// </summary>
    [Serializable]
    public class mpPowerLevelConfig : ISData
    {
        public List<mpPowerLevel> powerLevels = new List<mpPowerLevel>();
    }
}
