using System;

namespace BAT
{
    /// <summary>
    /// The view a character takes in a transformation.
    /// </summary>
    [Serializable]
    public class sTranfromationLink : ISData
    {
        public string characterId;
        public string targetViewId;
    }
}
