/*
 * Tests the damage range of each character's own attack spell, computed for that same character,
 * against Value.
 */
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class DamageValueCondition : AiIntBaseCondition
    {
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            // Any one character suffices for all-enemies and all-friends targets, while other
            // targets need every character to pass.
            if (Target == TypeOfTarget.allEnemies || Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(IsDamageValue);
            }
            else
            {
                res = targets.All(IsDamageValue);
            }

            return res;
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                var result = IsDamageValue(target);
                if (!result) targets.RemoveAt(i);
            }
        }

        /// <summary>
        /// Treats damage as a range from minimum to maximum. Equals means Value lies inside the
        /// range, moreThan means the whole range exceeds Value, and lessThan means the whole range
        /// is below it. With a range of 5 to 10, Value 7 passes equals, 4 passes moreThan and 12
        /// passes lessThan. An unknown statement passes.
        /// </summary>
        private bool IsDamageValue(BattleCharacter target)
        {
            var dmg = target.AttackSpell.GetDamage(target);
            switch (Statement)
            {
                case TypeOfStatement.equals:
                    return Value >= dmg.minDmg && Value <= dmg.maxDmg;
                case TypeOfStatement.notEquals:
                    return !(Value >= dmg.minDmg && Value <= dmg.maxDmg);
                case TypeOfStatement.moreThan:
                    return Value < dmg.minDmg;
                case TypeOfStatement.moreOrEqualsThan:
                    return Value <= dmg.minDmg;
                case TypeOfStatement.lessThan:
                    return Value > dmg.maxDmg;
                case TypeOfStatement.lessOrEqualsThan:
                    return Value >= dmg.maxDmg;
                default:
                    return true;
            }

        }
    }
}
