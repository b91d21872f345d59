using System.Collections.Generic;

namespace BAT.AI
{
    /// <summary>
    /// A weighted target rule: its conditions narrow the candidates, and what is left is the
    /// target it proposes.
    /// </summary>
    public class AITarget
    {
        public List<AIBaseCondition> Conditions { get; set; } = new List<AIBaseCondition>();
        public int Weight { get; private set; }

        public void Init(sAITargetData data)
        {
            Weight = data.weight;
        }

        /// <summary>
        /// Works on a copy, so the caller's list stays whole. Returns null when no candidate
        /// passes every condition.
        /// </summary>
        public BattleCharacter SelectTarget(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            var candidates = new List<BattleCharacter>(targets);
            foreach (var condition in Conditions)
            {
                condition.CheckTargetsList(candidates, self, spell);
                candidates.RemoveAll(x => x == null);
                if (candidates.Count == 0)
                    return null;
            }
            return candidates.Random();
        }
    }
}
