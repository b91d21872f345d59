using System;

namespace BAT
{
    /// <summary>
    /// A condition to unlock a mission, e.g. prereqType "questItem": hold prereqAmount of the
    /// quest item prereqValue.
    /// </summary>
    [Serializable]
    public class sPrerequisite : ISData
    {
        public string prereqType;
        public string prereqValue;
        public int prereqAmount;
    }
}
