/*
 * Builds an AI from a template and a character's spells, then answers choices made during battle.
 * Init must run first: it indexes the character's spells by type, builds branch and spell parts
 * against that index, and builds the weighted main-attack target conditions. MakeAIChoice rolls
 * between the suitable parts and the main attack. SelectMainAttackTarget rolls between the targets
 * the conditions nominate. The remaining calls forward to the parts in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    public class AITemplate
    {
        private readonly List<AITarget> _targetConditions = new List<AITarget>();
        /// <summary>
        /// Scratch buffers for SelectMainAttackTarget and MakeAIChoice; each call clears its own
        /// buffer first, so nothing carries over between calls.
        /// </summary>
        private List<AISpell.TargetWeight> _selectedTargets = new List<AISpell.TargetWeight>();
        /// <summary>
        /// Parts are kept in template order, and the first part to answer wins each GetSpell
        /// lookup.
        /// </summary>
        private List<IAITemplatePart> _parts = new List<IAITemplatePart>();
        private List<IAITemplatePart> _selectedSpells = new List<IAITemplatePart>();

        public sAITemplate sData { get; private set; }
        public int MainAttackWeight { get; private set; }
        public List<AITarget> TargetConditions => _targetConditions;

        public void Init(sAITemplate data, sCharacter character)
        {
            sData = data;
            // Keyed by spell type, so when two spells share a type the later one in the
            // character's list wins; ids that the spells manager returns null for are skipped.
            var spellsByType = new Dictionary<string, sMagicItem>();
            for (var i = 0; i < character.spells.Count; i++)
            {
                var spellId = character.spells[i];
                var spell = Singleton<SpellsManager>.Instance.GetSpell(spellId);
                if (spell == null) continue;

                if (spellsByType.ContainsKey(spell.spellType)) spellsByType[spell.spellType] = spell;
                else spellsByType.Add(spell.spellType, spell);
            }
            for (var i = 0; i < data.parts.Count; i++)
            {
                var part = data.parts[i];

                // Type strings that do not parse are dropped, and target entries parse but build
                // nothing here. Branch and spell parts are kept only when their Init returns true.
                if (!part.partType.TryParseToEnum<TypeOfAITemplatePart>(out var type, true)) continue;

                IAITemplatePart templatePart = null;
                switch (type)
                {
                    case TypeOfAITemplatePart.branch:
                        var newBranch = new AIBranch();
                        if (newBranch.Init(part, spellsByType))
                            templatePart = newBranch;
                        break;
                    case TypeOfAITemplatePart.spell:
                        var newSpell = new AISpell();
                        if (newSpell.Init(part, spellsByType))
                            templatePart = newSpell;
                        break;
                    case TypeOfAITemplatePart.target:
                        break;
                }
                if(templatePart != null)
                    _parts.Add(templatePart);
            }

            MainAttackWeight = data.mainAttackWeight;
            for (int i = 0; i < sData.mainAttackTargets.Count; i++)
            {
                var targetCondition = sData.mainAttackTargets[i];
                var newCond = new AITarget();
                newCond.Init(targetCondition);
                newCond.Conditions = AIBaseCondition.GetConditions(targetCondition.conditions);
                _targetConditions.Add(newCond);
            }

            // An empty template only logs a warning; MakeAIChoice then always returns null, which
            // is the main attack.
            if (_parts.Count == 0)
            {
                Debug.LogWarningFormat("{0}. Empty AI template with id = \"{1}\"", 
                    Singleton<AIManager>.Instance.ConfigName, sData.templateId.ToStringColorize(Color.red));
            }
        }

        /// <summary>
        /// Returns the first non-null spell in part order, or null; the overloads below use the
        /// same rule.
        /// </summary>
        public AISpell GetSpell()
        {
            for (int i = 0; i < _parts.Count; i++)
            {
                var part = _parts[i];
                var spell = part.GetSpell();
                if (spell != null)
                    return spell;
            }
            return null;
        }
        
        public AISpell GetSpell(string spellId)
        {
            for (int i = 0; i < _parts.Count; i++)
            {
                var part = _parts[i];
                var spell = part.GetSpell(spellId);
                if (spell != null)
                    return spell;
            }
            return null;
        }
        
        public AISpell GetRechargedSpell()
        {
            for (int i = 0; i < _parts.Count; i++)
            {
                var part = _parts[i];
                var spell = part.GetRechargedSpell();
                if (spell != null)
                    return spell;
            }
            return null;
        }
        
        
        public void SetSpellUpgrades(List<sMagicEffect> magicEffects)
        {
            for (int i = 0; i < _parts.Count; i++)
                _parts[i].SetSpellUpgrades(magicEffects);
        }

        public void Recharge(int energy = 1)
        {
            for (int i = 0; i < _parts.Count; i++)
                _parts[i].Recharge(energy);
        }

        /// <summary>
        /// Builds the candidate pool from the attack spell's PriorityTarget, lets each target
        /// condition nominate one character, then rolls among the nominees by weight. A
        /// PriorityTarget outside the four handled values makes the character target itself.
        /// </summary>
        public BattleCharacter SelectMainAttackTarget(BattleCharacter self, CombatManager manager)
        {
            List<BattleCharacter> targets;
            switch (self.AttackSpell.PriorityTarget)
            {
                case TypeOfTarget.friend:
                    targets = self.Field.AliveCharacters;
                    break;
                case TypeOfTarget.enemy:
                    // When any taunting characters are alive, they become the whole pool; the
                    // friend cases skip this filter.
                    if (self.Field == manager.PlayerField)
                        targets = manager.EnemyField.AliveCharacters;
                    else
                        targets = manager.PlayerField.AliveCharacters;

                    var tauntTargets = targets.Where(x => x.State.HasFlag(TypeOfStatusEffect.taunt)).ToList();
                    if (tauntTargets.Count != 0) targets = tauntTargets;
                    break;
                case TypeOfTarget.allFriends:
                    targets = self.Field.AliveCharacters;
                    break;
                case TypeOfTarget.allEnemies:
                    if (self.Field == manager.PlayerField)
                        targets = manager.EnemyField.AliveCharacters;
                    else
                        targets = manager.PlayerField.AliveCharacters;

                    var tauntTargetAll = targets.Where(x => x.State.HasFlag(TypeOfStatusEffect.taunt)).ToList();
                    if (tauntTargetAll.Count != 0) targets = tauntTargetAll;
                    break;
                default:
                    return self;
            }


            var sumWeight = 0;
            _selectedTargets.Clear();
            var mainAttackSpell = self.AttackSpell;
            // A condition that nominates nobody adds no entry and no weight. A character nominated
            // by two conditions gets both entries.
            foreach (var targetCond in _targetConditions)
            {
                var target = targetCond.SelectTarget(targets, self, mainAttackSpell);
                if (target == null) continue;
                _selectedTargets.Add(new AISpell.TargetWeight(target, targetCond.Weight));
                sumWeight += targetCond.Weight;
            }
            // With no nominees, any pool member is picked; when every weight is zero, any nominee
            // is picked.
            if (_selectedTargets.Count == 0)
            {
                return targets.Random();
            }
            if(sumWeight == 0)
            {
                return _selectedTargets.Random().Target;
            }
            var weight = 0;
            // Integer Range excludes its upper bound, so the roll runs from 0 to sumWeight
            // inclusive. With weights 3 and 2 the roll is 0 to 5: 0 to 3 picks the first entry and
            // 4 to 5 the second.
            var roll = UnityEngine.Random.Range(0, sumWeight + 1);
            for (int i = 0; i < _selectedTargets.Count; i++)
            {
                var selectedTarget = _selectedTargets[i];
                weight += selectedTarget.Weight;
                if (roll <= weight)
                {
                    return selectedTarget.Target;
                }
            }
            return _selectedTargets.Random().Target;
        }

        /// <summary>
        /// Returns the chosen part's spell, or null for the main attack, which joins the roll with
        /// MainAttackWeight. Parts are filtered by IsSutable with a null third argument.
        /// </summary>
        public AISpell MakeAIChoice(BattleCharacter self, CombatManager manager)
        {
            _selectedSpells.Clear();
            for (int i = 0; i < _parts.Count; i++)
            {
                var part = _parts[i];
                if (!part.IsSutable(self, manager, null)) continue;
                _selectedSpells.Add(part);
            }

            // Example: suitable parts weighted 4 and 1 with MainAttackWeight 5 give a sum of 10
            // and a roll of 0 to 10. A roll of 1 to 4 picks the first part, 5 picks the second,
            // and 6 to 10 fall past all parts to the null return.
            var sumWeight = _selectedSpells.Sum(x => x.Weight) + MainAttackWeight;
            var roll = UnityEngine.Random.Range(0, sumWeight + 1);
            // A roll of 0 skips the weights and makes a uniform draw over the parts plus the main
            // attack. So with no suitable parts and a MainAttackWeight of zero, the result is
            // null.
            if (roll == 0)
            {
                var pick = UnityEngine.Random.Range(0, _selectedSpells.Count + 1);
                // pick equal to the count stands for the basic attack; any lower value picks a
                // random part.
                if (pick == _selectedSpells.Count) return null;
                var part = _selectedSpells.Random();
                return part.MakeAIChose();
            }

            var weight = 0;
            for (int i = 0; i < _selectedSpells.Count; i++)
            {
                var selectedSpell = _selectedSpells[i];
                weight += selectedSpell.Weight;
                if (roll <= weight)
                {
                    return selectedSpell.MakeAIChose();
                }
            }
            return null;
        }
    }
}
