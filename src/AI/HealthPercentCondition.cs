/*
 * Compares each target's NormalizedHealth with a 0 to 1 threshold using Statement. IsSutable needs
 * one passing target for allEnemies or allFriends and every target otherwise. CheckTargetsList
 * drops each target that fails the same comparison.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    public class HealthPercentCondition : AiFloatBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // The clamp is written back into Value, so CheckTargetsList only sees a clamped
            // threshold after IsSutable has run; for example, a configured 1.5 becomes 1.
            Value = Mathf.Clamp01(Value);
            bool res;
            if (Target == TypeOfTarget.allEnemies ||
                Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => CheckFloatStatement(Statement, x.NormalizedHealth, Value));
            }
            else
            {
                res = targets.All(x => CheckFloatStatement(Statement, x.NormalizedHealth, Value));
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // Walking backwards lets RemoveAt shift only entries that were already checked.
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];
                var res = CheckFloatStatement(Statement, target.NormalizedHealth, Value);
                if (!res)
                {
                    targets.RemoveAt(i);
                }
            }
        }
    }
}
