using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A scripted entry of the party (module playerInSpecial).
    /// </summary>
    [Serializable]
    public class sPlayerInSpecial : ISData
    {
        public string moduleId;
        public List<sPlayerInItem> positions = new List<sPlayerInItem>();
    }
}
