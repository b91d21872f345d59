using System;

namespace BAT
{
    /// <summary>
    /// Base of config entries that are looked up by id.
    /// </summary>
    [Serializable]
    public class sDataItem : ISData
    {
        public string dataId;
    }
}
