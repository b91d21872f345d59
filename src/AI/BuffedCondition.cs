/*
 * Tests characters for an active positive modifier of the configured buff kind, and
 * DebuffedCondition reuses the same checks for negative ones. OnInit parses the value into
 * TypeOfBuff. IsSutable judges the target list as a whole, while CheckTargetsList removes the
 * characters that fail. Both invert the outcome for any statement other than equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BAT.AI
{
    public class BuffedCondition : AiValueBaseCondition<TypeOfBuff>
    {
        /// <summary>
        /// Returning false signals that the value string does not name a buff kind.
        /// </summary>
        protected override bool OnInit(sAICondition conditionData)
        {
            if (!conditionData.value.TryParseToEnum<TypeOfBuff>(out var value, true))
                return false;

            Value = value;
            return true;
        }
        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            return IsSutableBuffed(targets, true);
        }

        public override void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (var i = targets.Count - 1; i >= 0; i--)
            {
                var target = targets[i];

                var result = IsBuffed(target, Value, true);
                if (Statement != TypeOfStatement.equals) result = !result;

                if (!result)
                    targets.RemoveAt(i);
            }
        }
        /// <summary>
        /// The all-enemies and all-friends targets require every character to match, while any
        /// other target needs only one. An empty list therefore gives true for the two "all"
        /// targets and false otherwise, before any inversion.
        /// </summary>
        protected bool IsSutableBuffed(List<BattleCharacter> targets, bool isPositive)
        {
            var res = Target switch
            {
                TypeOfTarget.allEnemies => targets.All(x => IsBuffed(x, Value, isPositive)),
                TypeOfTarget.allFriends => targets.All(x => IsBuffed(x, Value, isPositive)),
                _ => targets.Any(x => IsBuffed(x, Value, isPositive))
            };

            // Every statement other than equals inverts the result, not only notEquals, so
            // moreThan and the like behave as notEquals.
            if (Statement != TypeOfStatement.equals) res = !res;

            return res;
        }


        /// <summary>
        /// Searches the modifier list that matches the buff kind for any entry whose IsPositive
        /// equals isPositive. A kind with no case throws ArgumentOutOfRangeException.
        /// </summary>
        protected static bool IsBuffed(BattleCharacter character, TypeOfBuff buffType, bool isPositive)
        {
            switch (buffType)
            {
                case TypeOfBuff.critical:
                {
                    var buff = character.activeModifiers.criticalBuffs
                        .FirstOrDefault(x => x.IsPositive() == isPositive);
                    return buff != null;
                }
                case TypeOfBuff.damage:
                {
                    var buff = character.activeModifiers.damageBuffs
                        .FirstOrDefault(x => x.IsPositive() == isPositive);
                    return buff != null;
                }
                case TypeOfBuff.defense:
                {
                    var buff = character.activeModifiers.defenseBuffs
                        .FirstOrDefault(x => x.IsPositive() == isPositive);
                    return buff != null;
                }
                // The dot kind is only ever found as negative: asked for a positive one it returns
                // false. Otherwise it accepts any damage modifier lasting more than one turn,
                // whatever its sign.
                case TypeOfBuff.dot:
                {
                    if (isPositive) return false;
                    var buff = character.activeModifiers.damageBuffs
                        .FirstOrDefault(x => x.durationTurns > 1);
                    return buff != null;
                }
                case TypeOfBuff.health:
                {
                    var buff = character.activeModifiers.healthBuffs
                        .FirstOrDefault(x => x.IsPositive() == isPositive);
                    return buff != null;
                }
                case TypeOfBuff.initiative:
                {
                    var buff = character.activeModifiers.initiativeBuffs
                        .FirstOrDefault(x => x.IsPositive() == isPositive);
                    return buff != null;
                }
                case TypeOfBuff.attack:
                {
                    var buff = character.activeModifiers.attackBuffs
                        .FirstOrDefault(x => x.IsPositive() == isPositive);
                    return buff != null;
                }
                // Matches when any of the modifier lists holds an entry of the requested sign.
                case TypeOfBuff.any:
                {
                    var sum = false;
                    sum |= character.activeModifiers.criticalBuffs
                        .Any(x => x.IsPositive() == isPositive);

                    sum |= character.activeModifiers.damageBuffs
                        .Any(x => x.IsPositive() == isPositive);
                    
                    sum |= character.activeModifiers.defenseBuffs
                        .Any(x => x.IsPositive() == isPositive);

                    sum |= character.activeModifiers.damageBuffs
                        .Any(x => x.IsPositive() == isPositive);

                    sum |= character.activeModifiers.healthBuffs
                        .Any(x => x.IsPositive() == isPositive);

                    sum |= character.activeModifiers.initiativeBuffs
                        .Any(x => x.IsPositive() == isPositive);

                    sum |= character.activeModifiers.attackBuffs
                        .Any(x => x.IsPositive() == isPositive);

                    return sum;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
