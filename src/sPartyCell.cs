using System;

namespace BAT
{
    /// <summary>
    /// A preset party cell. cellType: "locked" (unusable), "free" (the player's choice),
    /// "player" (the main character), "fixed" (characterId, not changeable) or "suggested"
    /// (characterId, changeable).
    /// </summary>
    [Serializable]
    public class sPartyCell : ISData
    {
        public int position;
        public string cellType;
        public string characterId;
    }
}
