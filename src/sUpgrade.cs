using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// An ability upgrade and its levels; it needs at least one level.
    /// </summary>
    [Serializable]
    public class sUpgrade : ISData
    {
        public string upgradeId;
        public List<sMagicUpgrade> levels = new List<sMagicUpgrade>();
    }
}
