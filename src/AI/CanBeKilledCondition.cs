/*
 * Judges whether the caster's spell would leave targets at zero health or below, using
 * CalculateHealthOfTarget; statements other than equals invert the verdict.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class CanBeKilledCondition : AIBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // Here the all-enemies and all-friends targets need only one killable character, while
            // other targets need all of them. An empty list gives false or true respectively,
            // before inversion.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => IsCanBeKilled(x, self, spell));
            }
            else
            {
                res = targets.All(x => IsCanBeKilled(x, self, spell));
            }

            if (Statement != TypeOfStatement.equals) res = !res;
            return res;
        }

        /// <summary>
        /// Keeps only the characters whose kill test, after inversion, is true.
        /// </summary>
        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                var result = IsCanBeKilled(target, self, spell);
                if (Statement != TypeOfStatement.equals) result = !result;

                if (!result)
                    targets.RemoveAt(i);
            }
        }


        private static bool IsCanBeKilled(BattleCharacter target, BattleCharacter self, sMagicItem spell)
        {
            // The health left after the hit, so 0 or less means a kill.
            var healthLeft = CalculateHealthOfTarget(target, self, spell);
            return healthLeft <= 0;
        }
    }
}
