using System;

namespace BAT
{
    /// <summary>
    /// A quest mission started but not yet won; dt is when it was last started (FILETIME UTC).
    /// </summary>
    [Serializable]
    public class sPlayedMission : ISData
    {
        public string mId;
        public long dt;
    }
}
