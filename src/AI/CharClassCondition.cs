/*
 * Compares each character's CharacterClass with the configured string by exact equality;
 * statements other than equals invert the result.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class CharClassCondition : AiValueBaseCondition<string>
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // All-enemies and all-friends targets pass when any character has the class, and other
            // targets only when every character has it.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => x.CharacterClass == Value);
            }
            else
            {
                res = targets.All(x => x.CharacterClass == Value);
            }

            if (Statement != TypeOfStatement.equals) res = !res;
            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // The backward walk keeps RemoveAt from skipping entries.
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                var result = target.CharacterClass == Value;
                if (Statement != TypeOfStatement.equals) result = !result;

                if (!result)
                    targets.RemoveAt(i);
            }

        }
    }
}
