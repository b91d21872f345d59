using System;

namespace BAT
{
    /// <summary>
    /// An unlocked slot on the main character; itemId is the equipment worn there, or empty.
    /// </summary>
    [Serializable]
    public class sActiveSlot : ISData
    {
        public string slotId;
        public string itemId;
    }
}
