using System;

namespace BAT
{
    /// <summary>
    /// A hero in the party (position 0..3), or a borrowed hero and how often it was used.
    /// playerId is the owner: the player, a friend, or empty for a random hero.
    /// </summary>
    [Serializable]
    public class sCharacterUsage : ISData
    {
        public string charId;
        public string playerId;
        public string name;
        public int position;
        public int amount;
    }
}
