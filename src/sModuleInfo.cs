using System;

namespace BAT
{
    /// <summary>
    /// One step of a mission: a TypeOfMissionModule name and the id of its content.
    /// </summary>
    [Serializable]
    public class sModuleInfo : ISData
    {
        public string moduleType;
        public string moduleId;
    }
}
