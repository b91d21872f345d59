using System;
using System.Collections.Generic;

namespace BAT.AI
{
    /// <summary>
    /// A character's AI as configured (sCharacter.aiTemplate names it by templateId).
    /// </summary>
    [Serializable]
    public class sAITemplate : ISData
    {
        public string templateId;
        public List<sAITemplatePart> parts = new List<sAITemplatePart>();
        public int mainAttackWeight;
        public List<sAITargetData> mainAttackTargets = new List<sAITargetData>();
    }
}
