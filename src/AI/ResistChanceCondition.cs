/*
 * Compares each target's Defense.resist with a float Value using Statement. IsSutable needs one
 * passing target for allEnemies or allFriends and all of them otherwise. CheckTargetsList removes
 * each failing target. Unlike HealthPercentCondition, Value is not clamped here.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class ResistChanceCondition : AiFloatBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            if (Target == TypeOfTarget.allEnemies ||
                Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => CheckFloatStatement(Statement, x.Defense.resist, Value));
            }
            else
            {
                res = targets.All(x => CheckFloatStatement(Statement, x.Defense.resist, Value));
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // Reverse order keeps the indices of entries still to be checked valid after each
            // RemoveAt.
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];
                var res = CheckFloatStatement(Statement, target.Defense.resist, Value);
                if (!res)
                {
                    targets.RemoveAt(i);
                }
            }
        }
    }
}
