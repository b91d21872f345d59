/*
 * Adds no rule of its own: suitability is whatever AIBaseCondition's IsSutable returns.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class DeadAllyCountCondition : AIBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            return base.IsSutable(targets, self, spell);
        }
    }
}
