/*
 * Narrows the list in place to the target that is easiest to kill, scored by health scaled by
 * defense and resist.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class MinVitalityCondition : AIBaseCondition
    {
        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            BattleCharacter best = null;
            var minValue = 0f;

            foreach (var ch in targets)
            {
                var defense = ch.GetResultDefense();
                // For example, health 40, defense 0 and resist 0.5 give 40 × 1 × 1.5 = 60.
                var value = ch.CurrentHealth * (defense / 100f + 1f) * (ch.Defense.resist + 1f);
                // Without the best == null test, the initial minValue of 0 would let no
                // non-negative score ever win. The strict < keeps the earliest target on ties.
                if (best == null || value < minValue)
                {
                    best = ch;
                    minValue = value;
                }
            }

            targets.Clear();
            targets.Add(best);
        }
    }
}
