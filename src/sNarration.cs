using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// A narration of the missions config: its pages in order.
    /// </summary>
    [Serializable]
    public class sNarration : ISData
    {
        public string narrationId;
        public List<sNarrationPage> pages = new List<sNarrationPage>();
    }
}
