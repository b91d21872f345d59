using System;
using System.Collections.Generic;

namespace BAT.AI
{
    /// <summary>
    /// A part of an AI template: a spell (spellType names the character's spell by its type) or a
    /// branch whose children are other parts, named by partId in childParts.
    /// </summary>
    [Serializable]
    public class sAITemplatePart : ISData
    {
        public string partId;
        public string partType;
        public string spellType;
        public int weight;
        public List<sAICondition> conditions = new List<sAICondition>();
        public List<sAITargetData> targets = new List<sAITargetData>();
        public List<string> childParts = new List<string>();

        /// <summary>
        /// The parts named in childParts, filled when the config is loaded.
        /// </summary>
        [NonSerialized] public List<sAITemplatePart> children = new List<sAITemplatePart>();
    }
}
