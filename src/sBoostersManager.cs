using System;
using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// Boosters and the order in which missions of each type hand them out; past the end a
    /// sequence repeats from its loop start.
    /// </summary>
    [Serializable]
    public class sBoostersManager : ISData
    {
        public List<sBooster> boosters = new List<sBooster>();
        public List<string> sequenceQuests = new List<string>();
        public List<string> sequenceDungeons = new List<string>();
        public List<string> sequenceDaily = new List<string>();
        public int questsLoopStart;
        public int dungeonsLoopStart;
        public int dailyLoopStart;
    }
}
