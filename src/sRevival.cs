using System;

namespace BAT
{
    /// <summary>
    /// Brings a dead friend back with healthPercent (0..1) of max health.
    /// </summary>
    [Serializable]
    public class sRevival : sMagicPart
    {
        public float healthPercent;
    }
}
