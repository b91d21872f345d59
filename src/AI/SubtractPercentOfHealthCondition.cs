/*
 * Estimates each target's health after the spell and compares it, as a fraction of maximum health,
 * with Value. IsSutable combines the per-target results with Any for group targets and All
 * otherwise. CheckTargetsList filters the list with the same test. Any Statement other than equal
 * inverts the result.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class SubtractPercentOfHealthCondition : AiValueBaseCondition<float>
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            if (Target == TypeOfTarget.allEnemies ||
                Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => IsSubtractPercentOfHealth(x, self, spell));
            }
            else
            {
                res = targets.All(x => IsSubtractPercentOfHealth(x, self, spell));
            }

            // The inversion follows the Any or All step, so for group targets it means no target
            // passes rather than some target fails.
            if (Statement != TypeOfStatement.equal)
                res = !res;

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];
                var res = IsSubtractPercentOfHealth(target, self, spell);
                if (Statement != TypeOfStatement.equal)
                    res = !res;
                if (!res)
                {
                    targets.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Despite the name, this compares the fraction of health remaining, not the fraction
        /// removed.
        /// </summary>
        private bool IsSubtractPercentOfHealth(BattleCharacter target, BattleCharacter self, sMagicItem spell)
        {
            var healthLeft = CalculateHealthOfTarget(target, self, spell);
            // For example, 30 health left out of a healthMax of 120 gives 0.25, which passes a
            // Value of 0.2 but fails 0.3.
            var needPercentOfHealth = healthLeft / (float)target.Health.healthMax;
            return needPercentOfHealth >= Value;
        }
    }
}
