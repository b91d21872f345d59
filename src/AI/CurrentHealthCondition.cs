/*
 * Compares characters' current health with Value through CheckIntStatement, which applies
 * Statement itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class CurrentHealthCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // All-enemies and all-friends targets pass when any character matches, and others only
            // when all match. An empty list thus gives false or true respectively.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => CheckIntStatement(Statement, x.CurrentHealth, Value));
            }
            else
            {
                res = targets.All(x => CheckIntStatement(Statement, x.CurrentHealth, Value));
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                // Characters that fail the comparison are removed in place from the caller's list.
                var result = CheckIntStatement(Statement, target.CurrentHealth, Value);
                if (!result) 
                    targets.RemoveAt(i);
            }
        }
    }
}
