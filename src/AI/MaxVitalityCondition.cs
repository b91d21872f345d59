/*
 * Narrows the list in place to the target that is hardest to kill, by a score that scales health
 * by defense and resist.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class MaxVitalityCondition : AIBaseCondition
    {
        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            BattleCharacter best = null;
            var maxValue = 0f;

            foreach (var ch in targets)
            {
                var defense = ch.GetResultDefense();
                // For example, health 100, defense 50 and resist 0.2 give 100 × 1.5 × 1.2 = 180.
                var value = ch.CurrentHealth * (defense / 100f + 1f) * (ch.Defense.resist + 1f);
                // The best == null test seeds maxValue from the first target. The strict > keeps
                // the earliest target on ties.
                if (best == null || value > maxValue)
                {
                    best = ch;
                    maxValue = value;
                }
            }

            targets.Clear();
            targets.Add(best);
        }
    }
}
