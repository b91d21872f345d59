using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.AI
{
    /// <summary>
    /// A branch of an AI template: when its conditions hold, one of its suitable child parts
    /// (spells or branches) is chosen by weight.
    /// </summary>
    public class AIBranch : IAITemplatePart
    {
        private readonly List<AIBaseCondition> _conditions = new List<AIBaseCondition>();
        private readonly List<IAITemplatePart> _parts = new List<IAITemplatePart>();
        private readonly List<IAITemplatePart> _suitable = new List<IAITemplatePart>();

        public int Weight { get; private set; }
        public TypeOfAITemplatePart PartType => TypeOfAITemplatePart.branch;

        /// <summary>
        /// False when none of the child parts could be built.
        /// </summary>
        public bool Init(sAITemplatePart part, Dictionary<string, sMagicItem> spellsByType)
        {
            Weight = part.weight;
            _conditions.AddRange(AIBaseCondition.GetConditions(part.conditions));
            foreach (var child in part.children)
            {
                if (!child.partType.TryParseToEnum<TypeOfAITemplatePart>(out var type, true))
                    continue;

                IAITemplatePart childPart = null;
                switch (type)
                {
                    case TypeOfAITemplatePart.branch:
                        var branch = new AIBranch();
                        if (branch.Init(child, spellsByType))
                            childPart = branch;
                        break;
                    case TypeOfAITemplatePart.spell:
                        var spell = new AISpell();
                        if (spell.Init(child, spellsByType))
                            childPart = spell;
                        break;
                }
                if (childPart != null)
                    _parts.Add(childPart);
            }
            return _parts.Count != 0;
        }

        public AISpell GetSpell()
        {
            return _parts.Select(x => x.GetSpell()).FirstOrDefault(x => x != null);
        }

        public AISpell GetSpell(string spellId)
        {
            return _parts.Select(x => x.GetSpell(spellId)).FirstOrDefault(x => x != null);
        }

        public AISpell GetRechargedSpell()
        {
            return _parts.Select(x => x.GetRechargedSpell()).FirstOrDefault(x => x != null);
        }

        public void SetSpellUpgrades(List<sMagicEffect> magicEffects)
        {
            foreach (var part in _parts)
                part.SetSpellUpgrades(magicEffects);
        }

        public void Recharge(int energy)
        {
            foreach (var part in _parts)
                part.Recharge(energy);
        }

        /// <summary>
        /// Some child suits under the inherited and the branch's own conditions (each child tests
        /// them against its own spell); the suitable children are kept for MakeAIChose.
        /// </summary>
        public bool IsSutable(BattleCharacter self, CombatManager manager, List<AIBaseCondition> conditions)
        {
            _suitable.Clear();
            var allConditions = conditions == null ? _conditions : conditions.Concat(_conditions).ToList();
            foreach (var part in _parts)
            {
                if (part.IsSutable(self, manager, allConditions))
                    _suitable.Add(part);
            }
            return _suitable.Count != 0;
        }

        /// <summary>
        /// A weighted pick among the children that suited, the way AITemplate picks its parts.
        /// </summary>
        public AISpell MakeAIChose()
        {
            if (_suitable.Count == 0)
                return null;

            var sumWeight = _suitable.Sum(x => x.Weight);
            if (sumWeight == 0)
                return _suitable.Random().MakeAIChose();

            var roll = Random.Range(1, sumWeight + 1);
            var weight = 0;
            foreach (var part in _suitable)
            {
                weight += part.Weight;
                if (roll <= weight)
                    return part.MakeAIChose();
            }
            return _suitable.Random().MakeAIChose();
        }
    }
}
