using System;
using System.Collections.Generic;

namespace BAT.AI
{
    /// <summary>
    /// A weighted target rule: the conditions narrow the candidates down to the wanted target.
    /// </summary>
    [Serializable]
    public class sAITargetData : ISData
    {
        public int weight;
        public List<sAICondition> conditions = new List<sAICondition>();
    }
}
