using System;

namespace BAT.AI
{
    /// <summary>
    /// One AI condition as configured: its kind (TypeOfAICondition name), whose characters it looks
    /// at (TypeOfTarget name, empty = the spell's targets), the comparison (TypeOfStatement name,
    /// empty = equals) and the value compared with.
    /// </summary>
    [Serializable]
    public class sAICondition : ISData
    {
        public string condition;
        public string target;
        public string statement;
        public string value;
    }
}
