using System;

namespace BAT
{
    /// <summary>
    /// A friend's main character, as the server's friends list gives it.
    /// </summary>
    [Serializable]
    public class sFriendData : ISData
    {
        public string playerId;
        public string characterId;
        public string playerName;
    }
}
