/*
 * Compares each character's GetResultDefense value with Value through CheckIntStatement, which
 * applies Statement itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    public class DefenseValueCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // All-enemies and all-friends targets pass on any match, while other targets need
            // every character to match. An empty list gives false or true respectively.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => CheckIntStatement(Statement, x.GetResultDefense(), Value));
            }
            else
            {
                res = targets.All(x => CheckIntStatement(Statement, x.GetResultDefense(), Value));
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // Walks backwards so that a removal does not skip the next entry.
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                var result = CheckIntStatement(Statement, target.GetResultDefense(), Value);
                if (!result)
                    targets.RemoveAt(i);
            }
        }
    }
}
