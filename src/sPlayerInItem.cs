using System;

namespace BAT
{
    /// <summary>
    /// How the fighter in a cell enters: a PlayerInAnimType name, after delay seconds.
    /// </summary>
    [Serializable]
    public class sPlayerInItem : ISData
    {
        public int position;
        public string inType;
        public float delay;
    }
}
