/*
 * Compares characters' dodge chance with the integer Value using the float comparison, which
 * applies Statement itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class DodgeChanceCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // Any match suffices for all-enemies and all-friends targets, and every character must
            // match otherwise. Empty lists give false and true respectively.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => CheckFloatStatement(Statement, x.Defense.dodgeChance, Value));
            }
            else
            {
                res = targets.All(x => CheckFloatStatement(Statement, x.Defense.dodgeChance, Value));
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                // Failing characters are removed in place from the caller's list.
                var result = CheckFloatStatement(Statement, target.Defense.dodgeChance, Value);
                if (!result)
                    targets.RemoveAt(i);
            }
        }
    }
}
