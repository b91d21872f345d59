/*
 * Compares each target's Initiative with an integer Value using Statement. IsSutable is true when
 * any target passes for allEnemies or allFriends, and only when all targets pass for other target
 * types. CheckTargetsList keeps just the targets that pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class InitiativeCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            if (Target == TypeOfTarget.allEnemies ||
                Target == TypeOfTarget.allFriends)
            {
                // For group targets one passing target is enough; for example, initiatives 3 and 9
                // against a greater-than-5 check pass here but fail the All branch below.
                res = targets.Any(x => CheckIntStatement(Statement, x.Initiative, Value));
            }
            else
            {
                res = targets.All(x => CheckIntStatement(Statement, x.Initiative, Value));
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // Iterates from the end so removals don't skip the element that follows.
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];
                var res = CheckIntStatement(Statement, target.Initiative, Value);
                if (!res)
                {
                    targets.RemoveAt(i);
                }
            }
        }
    }
}
