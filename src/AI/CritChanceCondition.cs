/*
 * Checks each character's critical hit chance against Value with the float comparison that
 * Statement selects, so no separate inversion step is needed.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class CritChanceCondition : AiFloatBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // All-enemies and all-friends targets require every character to pass, while other
            // targets need only one. An empty list gives true or false respectively.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.All(x => CheckFloatStatement(Statement, x.Critical.critHitChance, Value));
            }
            else
            {
                res = targets.Any(x => CheckFloatStatement(Statement, x.Critical.critHitChance, Value));
            }

            return res;
        }


        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                var result = CheckFloatStatement(Statement, target.Critical.critHitChance, Value);
                if (!result) targets.RemoveAt(i);
            }
        }
    }
}
