/*
 * Narrows the list in place to the single target whose attack spell gives the largest sum of
 * minimum and maximum damage.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class MaxDamageCondition : AIBaseCondition
    {
        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            BattleCharacter best = null;
            var maxDmg = 0;

            foreach (var ch in targets)
            {
                var damage = ch.AttackSpell.GetDamage(ch);
                var dmg = damage.minDmg + damage.maxDmg;

                // The best == null test makes the first target win even if its sum is not above 0.
                // The strict > keeps the earliest target on ties. An empty list ends up holding
                // one null entry.
                if (best == null || dmg > maxDmg)
                {
                    maxDmg = dmg;
                    best = ch;
                }
            }

            targets.Clear();
            targets.Add(best);
        }
    }
}
