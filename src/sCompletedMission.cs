using System;

namespace BAT
{
    /// <summary>
    /// A won mission: result is its stars (1..3), dt when it was first won (FILETIME UTC).
    /// </summary>
    [Serializable]
    public class sCompletedMission : ISData
    {
        public string mId;
        public int result;
        public long dt;
    }
}
