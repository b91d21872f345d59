/*
 * Wraps one configured spell of an AI template. Init finds the character's spell by its type and
 * builds the part's conditions and weighted target rules. IsSutable then says whether the spell
 * may be cast now, and SelectTarget picks on whom. Recharge goes through a static table keyed by
 * the spell object, so parts that share one spell recharge it at most once a frame. The GetSpell
 * variants return this part or null, which lets a caller filter parts by spell id or by readiness.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BAT.AI
{
    /// <summary>
    /// A spell part of an AI template: the character's spell of the configured type, when it may be
    /// cast (its conditions) and on whom (its weighted target rules).
    /// </summary>
    public class AISpell : IAITemplatePart
    {
        /// <summary>
        /// Pairs the target a rule proposed with that rule's weight, for the weighted roll in
        /// SelectTarget.
        /// </summary>
        public class TargetWeight
        {
            public TargetWeight(BattleCharacter target, int weight)
            {
                Target = target;
                Weight = weight;
            }

            public BattleCharacter Target { get; private set; }
            public int Weight { get; private set; }
        }

        /// <summary>
        /// Frame of the last recharge per spell: parts sharing one spell recharge it once a turn.
        /// </summary>
        private static readonly ConditionalWeakTable<sMagicItem, StrongBox<int>> RechargeFrames =
            new ConditionalWeakTable<sMagicItem, StrongBox<int>>();

        private readonly List<AIBaseCondition> _conditions = new List<AIBaseCondition>();
        private readonly List<AITarget> _targets = new List<AITarget>();

        public sMagicItem Spell { get; private set; }
        public int Weight { get; private set; }
        public TypeOfAITemplatePart PartType => TypeOfAITemplatePart.spell;

        public bool Init(sAITemplatePart part, Dictionary<string, sMagicItem> spellsByType)
        {
            // A part with no spell type, or with a type the character has no spell for, is
            // rejected before any state is set, so a failed Init leaves the part empty.
            if (string.IsNullOrEmpty(part.spellType) || !spellsByType.TryGetValue(part.spellType, out var spell))
                return false;

            Spell = spell;
            Weight = part.weight;
            _conditions.AddRange(AIBaseCondition.GetConditions(part.conditions));
            foreach (var targetData in part.targets)
            {
                var target = new AITarget();
                target.Init(targetData);
                target.Conditions = AIBaseCondition.GetConditions(targetData.conditions);
                _targets.Add(target);
            }
            return true;
        }

        public AISpell GetSpell()
        {
            return this;
        }

        public AISpell GetSpell(string spellId)
        {
            return Spell.dataId == spellId ? this : null;
        }

        public AISpell GetRechargedSpell()
        {
            return Spell.IsRecharged ? this : null;
        }

        public void SetSpellUpgrades(List<sMagicEffect> magicEffects)
        {
            Spell.AddUpgrade(magicEffects);
        }

        public void Recharge(int energy)
        {
            // The stored value is frameCount + 1 so that a fresh box, which holds 0, never blocks.
            // On frame 0 the check compares 0 with 1 and the recharge runs. The box then holds 1,
            // and a second part sharing this spell returns early in that frame.
            var frame = RechargeFrames.GetOrCreateValue(Spell);
            if (frame.Value == Time.frameCount + 1)
                return;
            frame.Value = Time.frameCount + 1;
            Spell.OnTurnRecharge(energy);
        }

        public bool IsSutable(BattleCharacter self, CombatManager manager, List<AIBaseCondition> conditions)
        {
            if (!Spell.IsRecharged)
                return false;
            // Caller-supplied conditions are checked before the part's own, and a null list skips
            // them. Any failing condition makes the spell unsuitable.
            if (conditions != null && conditions.Any(x => !x.IsSutable(self, manager, Spell)))
                return false;
            return _conditions.All(x => x.IsSutable(self, manager, Spell));
        }

        public AISpell MakeAIChose()
        {
            return this;
        }

        /// <summary>
        /// Picks the spell's target like the basic attack does: weighted rules over the candidates
        /// of the spell's target type, else any candidate. Null when there is none.
        /// </summary>
        public BattleCharacter SelectTarget(BattleCharacter self, CombatManager manager)
        {
            // A revival spell aims at dead characters of the chosen side, and any other spell aims
            // at living ones.
            var isRevival = Spell.PriorityPart is sRevival;
            var opponentField = self.Field == manager.PlayerField ? manager.EnemyField : manager.PlayerField;
            List<BattleCharacter> targets;
            switch (Spell.PriorityTarget)
            {
                case TypeOfTarget.friend:
                case TypeOfTarget.allFriends:
                    targets = isRevival ? self.Field.DeadCharacters : self.Field.AliveCharacters;
                    break;
                case TypeOfTarget.enemy:
                case TypeOfTarget.allEnemies:
                    targets = isRevival ? opponentField.DeadCharacters : opponentField.AliveCharacters;
                    // Taunting enemies replace the candidates only for non-revival spells, and
                    // only when at least one taunter exists.
                    var taunters = targets.Where(x => x.State.HasFlag(TypeOfStatusEffect.taunt)).ToList();
                    if (!isRevival && taunters.Count != 0)
                        targets = taunters;
                    break;
                default:
                    // Target types other than the friend and enemy ones aim at the caster itself.
                    return self;
            }

            if (targets.Count == 0)
                return null;

            var selected = new List<TargetWeight>();
            var sumWeight = 0;
            foreach (var rule in _targets)
            {
                var target = rule.SelectTarget(targets, self, Spell);
                if (target == null) continue;
                selected.Add(new TargetWeight(target, rule.Weight));
                sumWeight += rule.Weight;
            }

            // When no rule proposed anyone, the pick falls back to all candidates. When the
            // proposals' weights add up to zero, the pick is made among the proposals without
            // weighting.
            if (selected.Count == 0)
                return targets.Random();
            if (sumWeight == 0)
                return selected.Random().Target;

            // The roll is an int from 0 to sumWeight inclusive, and the first proposal whose
            // running sum reaches it wins. With weights 3 and 5 the roll runs from 0 to 8: 0 to 3
            // picks the first proposal and 4 to 8 the second.
            var roll = Random.Range(0, sumWeight + 1);
            var weight = 0;
            foreach (var item in selected)
            {
                weight += item.Weight;
                if (roll <= weight)
                    return item.Target;
            }
            // The last running sum equals sumWeight, so when the sum is positive the loop returns
            // before this line.
            return selected.Random().Target;
        }
    }
}
