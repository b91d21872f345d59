using System;

namespace BAT
{
    /// <summary>
    /// A saved setting.
    /// </summary>
    [Serializable]
    public class sDataPair : ISData
    {
        public string key;
        public string data;
    }
}
