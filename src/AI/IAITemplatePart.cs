/*
 * Defines what each AI template node must offer: spell lookup and recharge, spell upgrades, a
 * suitability test against a character, a manager and a list of conditions, and a spell choice.
 */
using System.Collections.Generic;
using BAT;
using UnityEngine;

namespace BAT.AI {
    public interface IAITemplatePart {
        AISpell GetSpell();
        AISpell GetSpell(string spellId);
        AISpell GetRechargedSpell();
        void SetSpellUpgrades(List<sMagicEffect> magicEffects);
        void Recharge(int energy);
        bool IsSutable(BattleCharacter self, CombatManager manager, List<AIBaseCondition> conditions);
        AISpell MakeAIChose();

        int Weight { get; }
        TypeOfAITemplatePart PartType { get; }
    }
}
