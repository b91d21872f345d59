/*
 * Narrows the list in place to the one target with the lowest CurrentHealth.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class MinHealthCondition : AIBaseCondition
    {
        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            BattleCharacter best = null;

            foreach (var ch in targets)
            {
                // The strict < keeps the earliest target on ties. An empty list ends up holding
                // one null entry.
                if (best == null || ch.CurrentHealth < best.CurrentHealth)
                {
                    best = ch;
                }
            }

            targets.Clear();
            targets.Add(best);
        }
    }
}
