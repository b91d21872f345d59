using System;

namespace BAT
{
    /// <summary>
    /// Power level name (its number) is reached at targetPowerLevel total item power.
    /// </summary>
    [Serializable]
    public class mpPowerLevel : ISData
    {
        public int name;
        public int targetPowerLevel;
    }
}
