using System;
using System.Collections.Generic;
using UnityEngine;

namespace BAT.AI
{
    /// <summary>
    /// An AI condition: as a whole it tells whether a spell suits the battle (IsSutable), as a
    /// filter it narrows a list of candidate targets (CheckTargetsList).
    /// </summary>
    public abstract class AIBaseCondition
    {
        /// <summary>
        /// Floats closer than this count as equal in CheckFloatStatement.
        /// </summary>
        private const float FloatTolerance = 0.0001f;

        /// <summary>
        /// While this is false, IsSutable overwrites Target from the spell on every call.
        /// </summary>
        private bool _hasTarget;

        protected TypeOfTarget Target { get; private set; }
        protected TypeOfStatement Statement { get; private set; }

        /// <summary>
        /// A null list gives an empty list. Null or unknown entries are skipped with a warning. An
        /// entry whose Init fails is dropped, and only a bad statement is logged.
        /// </summary>
        public static List<AIBaseCondition> GetConditions(List<sAICondition> data)
        {
            var conditions = new List<AIBaseCondition>();
            if (data == null)
                return conditions;

            foreach (var conditionData in data)
            {
                if (conditionData == null || !conditionData.condition.TryParseToEnum<TypeOfAICondition>(out var type, true))
                {
                    Debug.LogWarningFormat("ai: unknown condition \"{0}\"", conditionData?.condition);
                    continue;
                }

                var condition = Create(type);
                if (condition.Init(conditionData))
                    conditions.Add(condition);
            }
            return conditions;
        }

        /// <summary>
        /// Every TypeOfAICondition that parses needs a case here, or GetConditions throws for it.
        /// </summary>
        private static AIBaseCondition Create(TypeOfAICondition type)
        {
            switch (type)
            {
                case TypeOfAICondition.minHealth: return new MinHealthCondition();
                case TypeOfAICondition.maxHealth: return new MaxHealthCondition();
                case TypeOfAICondition.minVitality: return new MinVitalityCondition();
                case TypeOfAICondition.maxVitality: return new MaxVitalityCondition();
                case TypeOfAICondition.maxDamage: return new MaxDamageCondition();
                case TypeOfAICondition.debuffed: return new DebuffedCondition();
                case TypeOfAICondition.buffed: return new BuffedCondition();
                case TypeOfAICondition.statusEffect: return new StatusEffectCondition();
                case TypeOfAICondition.hasSame: return new HasSameEffectsCondition();
                case TypeOfAICondition.canBeKilledNow: return new CanBeKilledCondition();
                case TypeOfAICondition.subtractPercentOfHealth: return new SubtractPercentOfHealthCondition();
                case TypeOfAICondition.initiativeValue: return new InitiativeCondition();
                case TypeOfAICondition.damageValue: return new DamageValueCondition();
                case TypeOfAICondition.defenseValue: return new DefenseValueCondition();
                case TypeOfAICondition.healthValue: return new CurrentHealthCondition();
                case TypeOfAICondition.healthPercent: return new HealthPercentCondition();
                case TypeOfAICondition.resistChance: return new ResistChanceCondition();
                case TypeOfAICondition.dodgeChance: return new DodgeChanceCondition();
                case TypeOfAICondition.critChance: return new CritChanceCondition();
                case TypeOfAICondition.charClass: return new CharClassCondition();
                case TypeOfAICondition.turn: return new TurnCondition();
                case TypeOfAICondition.allyCount: return new AllyCountCondition();
                case TypeOfAICondition.enemyCount: return new EnemyCountCondition();
                case TypeOfAICondition.deadAllyCount: return new DeadAllyCountCondition();
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// This can run again on the same instance, because it resets the target flag and the
        /// statement. A target that fails to parse leaves the condition without a target and logs
        /// nothing.
        /// </summary>
        public bool Init(sAICondition data)
        {
            _hasTarget = false;
            if (!string.IsNullOrEmpty(data.target) && data.target.TryParseToEnum<TypeOfTarget>(out var target, true))
            {
                _hasTarget = true;
                Target = target;
            }

            // A missing statement means equals.
            Statement = TypeOfStatement.equals;
            if (!string.IsNullOrEmpty(data.statement))
            {
                if (!data.statement.TryParseToEnum<TypeOfStatement>(out var statement, true))
                {
                    Debug.LogWarningFormat("ai: unknown statement \"{0}\" in condition \"{1}\"", data.statement, data.condition);
                    return false;
                }
                Statement = statement;
            }
            return OnInit(data);
        }

        protected virtual bool OnInit(sAICondition data)
        {
            return true;
        }

        /// <summary>
        /// Tests the condition on the characters its target names, seen from self; without a
        /// configured target, on the spell's targets.
        /// </summary>
        public bool IsSutable(BattleCharacter self, CombatManager manager, sMagicItem spell)
        {
            // Target is instance state, so the last spell tested decides it. A null spell falls
            // back to enemy.
            if (!_hasTarget)
                Target = spell != null ? spell.PriorityTarget : TypeOfTarget.enemy;

            // Any field other than the player field counts as the enemy side.
            var opponentField = self.Field == manager.PlayerField ? manager.EnemyField : manager.PlayerField;
            List<BattleCharacter> targets;
            switch (Target)
            {
                case TypeOfTarget.self:
                    targets = new List<BattleCharacter> { self };
                    break;
                case TypeOfTarget.friend:
                case TypeOfTarget.allFriends:
                    // For a revival spell, the friends checked are the dead ones.
                    targets = spell != null && spell.PriorityPart is sRevival ? self.Field.DeadCharacters : self.Field.AliveCharacters;
                    break;
                // Enemy, allEnemies and any other target type test the opponent's alive
                // characters.
                default:
                    targets = opponentField.AliveCharacters;
                    break;
            }
            return IsSutable(targets, self, spell);
        }

        /// <summary>
        /// Conditions that don't override this pass every battle.
        /// </summary>
        protected virtual bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            return true;
        }

        /// <summary>
        /// Removes the candidates the condition rules out. A condition on the battle as a whole
        /// keeps all of them or none.
        /// </summary>
        public virtual void CheckTargetsList(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            // Clearing the caller's list drops every candidate at once.
            if (!IsSutable(targets, self, spell))
                targets.Clear();
        }

        protected static bool CheckIntStatement(TypeOfStatement statement, int actual, int value)
        {
            switch (statement)
            {
                case TypeOfStatement.equals: return actual == value;
                case TypeOfStatement.notEquals: return actual != value;
                case TypeOfStatement.moreThan: return actual > value;
                case TypeOfStatement.moreOrEqualsThan: return actual >= value;
                case TypeOfStatement.lessThan: return actual < value;
                case TypeOfStatement.lessOrEqualsThan: return actual <= value;
                // A statement value not listed fails the test.
                default: return false;
            }
        }

        protected static bool CheckFloatStatement(TypeOfStatement statement, float actual, float value)
        {
            // For example, with actual 0.50005 and value 0.5, equals and moreOrEqualsThan hold but
            // moreThan fails.
            var equal = Mathf.Abs(actual - value) < FloatTolerance;
            switch (statement)
            {
                case TypeOfStatement.equals: return equal;
                case TypeOfStatement.notEquals: return !equal;
                case TypeOfStatement.moreThan: return actual > value && !equal;
                case TypeOfStatement.moreOrEqualsThan: return actual > value || equal;
                case TypeOfStatement.lessThan: return actual < value && !equal;
                case TypeOfStatement.lessOrEqualsThan: return actual < value || equal;
                default: return false;
            }
        }

        /// <summary>
        /// The target's health left after an average hit of the spell from self, through the
        /// target's defence as BattleCharacter.AddBuff counts it.
        /// </summary>
        protected static int CalculateHealthOfTarget(BattleCharacter target, BattleCharacter self, sMagicItem spell)
        {
            if (spell == null || !spell.ProvideDamage)
                return target.CurrentHealth;

            // A null or non-damaging spell returns the current health unchanged, above.
            var damage = spell.GetDamage(self);
            // For example, min 10 and max 20 give dmg 15. With apCoef 0.2 and defense 50, that is
            // 15*0.2 + 15*0.8*50/100 = 3 + 6 = 9.
            var dmg = (damage.minDmg + damage.maxDmg) / 2f;
            var defense = target.GetResultDefense();
            // Clamped so the two shares of damage stay within 0 to 1.
            var apCoef = Mathf.Clamp01(damage.ApCoef);
            var amount = Mathf.RoundToInt(dmg * apCoef + dmg * (1f - apCoef) * (100 - defense) / 100f);
            // A hit always removes at least 1 health, so the result can drop below zero.
            if (amount == 0)
                amount = 1;
            return target.CurrentHealth - amount;
        }
    }
}
