/*
 * Checks whether targets already carry the kinds of effects a spell would apply. For each buff
 * category it pairs the target's active modifiers with the spell's list of the same category,
 * matching only by whether a buff is positive or negative, and then checks the spell's status
 * effects against the target's state flags. IsSutable combines the per-target results with Any for
 * allEnemies and allFriends targets and with All otherwise. CheckTargetsList removes non-matching
 * targets in place. In both paths any Statement other than equal inverts the result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    public class HasSameEffectsCondition : AIBaseCondition
    {
        public enum TypeOfEffectExistance
        {
            none,
            any,
            all
        }

        protected override bool IsSutable(List<BattleCharacter> targets, BattleCharacter self, sMagicItem spell)
        {
            bool res;
            if (Target == TypeOfTarget.allEnemies ||
                Target == TypeOfTarget.allFriends)
            {
                res = targets.Any(x => HasAllSameEffects(x, spell));
            }
            else
            {
                res = targets.All(x => HasAllSameEffects(x, spell));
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
                var res = HasAllSameEffects(target, spell);
                if (Statement != TypeOfStatement.equal)
                    res = !res;
                if (!res)
                {
                    targets.RemoveAt(i);
                }
            }
        }

        private static bool HasAllSameEffects(BattleCharacter target, sMagicItem spell)
        {
            // Only the all outcome counts here, so a target that has some of the spell's effects
            // but not every one is treated the same as one with none.
            return HasAllEffects(target, spell) == TypeOfEffectExistance.all;
        }

        private static TypeOfEffectExistance HasAllEffects(BattleCharacter target, sMagicItem spell)
        {
            bool hasOneOfEffect = false;
            // Starts true so that each category can only clear it; a spell with no effects in any
            // category therefore yields all for every target.
            bool hasAllOfEffect = true;

            HasAllEffects(target.activeModifiers.criticalBuffs, spell.CriticalBuffs, out var hasSome,
                out var hasAll);
            hasOneOfEffect |= hasSome;
            hasAllOfEffect &= hasAll;

            HasAllEffects(target.activeModifiers.damageBuffs, spell.DamageBuffs, out hasSome, out hasAll);
            hasOneOfEffect |= hasSome;
            hasAllOfEffect &= hasAll;

            HasAllEffects(target.activeModifiers.defenseBuffs, spell.DefenseBuffs, out hasSome, out hasAll);
            hasOneOfEffect |= hasSome;
            hasAllOfEffect &= hasAll;

            HasAllEffects(target.activeModifiers.healthBuffs, spell.HealthBuffs, out hasSome, out hasAll);
            hasOneOfEffect |= hasSome;
            hasAllOfEffect &= hasAll;

            HasAllEffects(target.activeModifiers.initiativeBuffs, spell.InitiativeBuffs, out hasSome, out hasAll);
            hasOneOfEffect |= hasSome;
            hasAllOfEffect &= hasAll;

            // Spell damages with durationTurns of 1 or less are left out, so they never affect
            // hasSome or hasAll.
            var spellDmg = spell.SpellDamages.Where(x => x.durationTurns > 1).ToList();
            HasAllEffects(target.activeModifiers.spellDamages, spellDmg, out hasSome, out hasAll);
            hasOneOfEffect |= hasSome;
            hasAllOfEffect &= hasAll;

            // Each status name is parsed to a flag: a flag the target's State holds sets
            // hasOneOfEffect, and any flag it lacks clears hasAllOfEffect.
            foreach (var effect in spell.StatusEffects)
            {
                var status = effect.effectName.ParseToEnum<TypeOfStatusEffect>();
                if (target.State.HasFlag(status))
                {
                    hasOneOfEffect = true;
                }
                else
                {
                    hasAllOfEffect = false;
                }
            }

            // all is tested before any, so a spell with no effects returns all even though
            // hasOneOfEffect stayed false.
            if (hasAllOfEffect)
                return TypeOfEffectExistance.all;
            if (hasOneOfEffect)
                return TypeOfEffectExistance.any;
            return TypeOfEffectExistance.none;
        }

        private static void HasAllEffects<T>(List<T> targetBuffs, List<T> spellBuffs, out bool hasSome, out bool hasAll)
            where T : sBuff
        {
            hasSome = false;
            hasAll = true;
            foreach (var effect in spellBuffs)
            {
                // With an empty spell list the loop never runs and hasAll stays true, but an empty
                // target list against a non-empty spell list clears it at once.
                if (targetBuffs.Count == 0)
                {
                    hasAll = false;
                    break;
                }

                // Only the sign is compared, so a target with any one positive buff in this
                // category matches every positive spell buff of that category.
                if (targetBuffs.Any(x => x.IsPositive() == effect.IsPositive()))
                {
                    hasSome = true;
                }
                else
                {
                    hasAll = false;
                }
            }
        }
    }
}
