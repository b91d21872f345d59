/*
 * Runs the BuffedCondition checks with isPositive false, so it looks for negative modifiers of the
 * configured kind parsed by the inherited OnInit. Statements other than equals invert the result.
 */
using System.Collections.Generic;

namespace BAT.AI
{
    public class DebuffedCondition : BuffedCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            return IsSutableBuffed(targets, false);
        }
        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                //isPositive == false
                var result = IsBuffed(target, Value, false);
                if (Statement != TypeOfStatement.equals) result = !result;

                if (!result)
                    targets.RemoveAt(i);
            }
        }
    }
}
