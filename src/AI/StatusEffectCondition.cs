/*
 * Tests targets for a status flag read from the condition data. OnInit parses the configured
 * string into Value. IsSutable checks that flag across targets with Any or All depending on the
 * target type. CheckTargetsList filters the list by the same test. A Statement other than equal
 * inverts the test in both paths.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class StatusEffectCondition : AiValueBaseCondition<TypeOfStatusEffect>
    {
        protected override bool OnInit(sAICondition conditionData)
        {
            // An unparsable value makes OnInit return false and leaves Value unset.
            if (!conditionData.value.TryParseToEnum<TypeOfStatusEffect>(out var effect, true))
            {
                return false;
            }

            Value = effect;
            return true;
        }

        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            if (Target == TypeOfTarget.allEnemies ||
                Target == TypeOfTarget.allFriends)
            {
                // HasFlag is true only when every bit of Value is set in State, so a combined
                // Value needs all of its flags. A zero Value passes for every target.
                res = targets.Any(x => x.State.HasFlag(Value));
            }
            else
            {
                res = targets.All(x => x.State.HasFlag(Value));
            }

            if (Statement != TypeOfStatement.equal)
                res = !res;

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];
                var res = target.State.HasFlag(Value);
                // Inverting per target means that, with not equal, the targets kept are exactly
                // those without the flag.
                if (Statement != TypeOfStatement.equal)
                    res = !res;
                if (!res)
                {
                    targets.RemoveAt(i);
                }
            }
        }
    }
}
