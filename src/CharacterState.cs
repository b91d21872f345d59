/*
 * Copies a fighter's current numbers into private fields so they can be printed later, either as a
 * multi-line block or as a one-line summary. UpdateState must run before ToString or
 * ToAlternativeString; until then the fields hold their defaults, so the text shows zeros and an
 * empty id. The snapshot does not follow the character afterwards, so a caller refreshes it by
 * calling UpdateState again.
 */
using System.Globalization;
using System.Text;

namespace BAT
{
    /// <summary>
    /// A snapshot of a fighter's parameters and effects for the development popup.
    /// </summary>
    public class CharacterState
    {
        private string _id;
        private int _health;
        private int _healthMax;
        private int _minDmg;
        private int _maxDmg;
        private int _defense;
        private float _resist;
        private float _dodge;
        private float _critChance;
        private float _critDamage;
        private float _apCoef;
        private float _accuracy;
        private float _stunChance;
        private int _initiative;
        private int _energy;
        private TypeOfStatusEffect _state;
        private string _modifiers;

        /// <summary>
        /// Reads every value in one pass; Health, Damage, Defense and activeModifiers must be
        /// present on the character, while a missing Critical or Attack gives 0 for their values.
        /// </summary>
        public void UpdateState(BattleCharacter character)
        {
            _id = character.DataId;
            _health = character.CurrentHealth;
            _initiative = character.Initiative;
            _state = character.State;
            _defense = character.GetResultDefense();
            _healthMax = character.Health.healthMax;
            _minDmg = character.Damage.minDmg;
            _maxDmg = character.Damage.maxDmg;
            _resist = character.Defense.resist;
            _dodge = character.DodgeChance;
            _critChance = character.Critical?.critHitChance ?? 0;
            _critDamage = character.Critical?.critHitDamage ?? 0;
            _apCoef = character.Critical?.apCoef ?? 0;
            _accuracy = character.Attack?.accuracy ?? 0;
            _stunChance = character.Attack?.stunChance ?? 0;
            // Energy is reported only for a character with both an AI template and a special
            // spell; any other character gets 0.
            _energy = character.AiTemplate != null && character.SpecialSpell != null ? character.CurrentEnergy : 0;

            // The modifier summary keeps only the count of each buff list, not the buffs
            // themselves: two damage buffs and nothing else give "dmg 2, def 0, crit 0, ...".
            var modifiers = character.activeModifiers;
            _modifiers = string.Format(CultureInfo.InvariantCulture,
                "dmg {0}, def {1}, crit {2}, hp {3}, init {4}, atk {5}, dot {6}, status {7}",
                modifiers.damageBuffs.Count, modifiers.defenseBuffs.Count, modifiers.criticalBuffs.Count, modifiers.healthBuffs.Count,
                modifiers.initiativeBuffs.Count, modifiers.attackBuffs.Count, modifiers.spellDamages.Count, modifiers.statusEffects.Count);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(_id);
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Health: {0}/{1}", _health, _healthMax));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Damage: {0}-{1}", _minDmg, _maxDmg));
            // The 0.## format drops trailing zeros and keeps at most two decimals, so a dodge of
            // 0.5 prints as 0.5 and 1 prints as 1.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Defense: {0}, resist {1:0.##}, dodge {2:0.##}", _defense, _resist, _dodge));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Crit: {0:0.##} x{1:0.##}, armour piercing {2:0.##}", _critChance, _critDamage, _apCoef));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Accuracy: {0:0.##}, stun {1:0.##}", _accuracy, _stunChance));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Initiative: {0}, energy {1}", _initiative, _energy));
            sb.AppendLine("State: " + _state);
            // Append rather than AppendLine leaves the text without a trailing newline.
            sb.Append("Modifiers: " + _modifiers);
            return sb.ToString();
        }

        public string ToAlternativeString()
        {
            // The one-line form leaves out energy, stun chance and the modifier summary.
            return string.Format(CultureInfo.InvariantCulture,
                "{0} HP {1}/{2} DMG {3}-{4} DEF {5} RES {6:0.##} DODGE {7:0.##} CRIT {8:0.##}x{9:0.##} AP {10:0.##} ACC {11:0.##} INIT {12} [{13}]",
                _id, _health, _healthMax, _minDmg, _maxDmg, _defense, _resist, _dodge, _critChance, _critDamage,
                _apCoef, _accuracy, _initiative, _state);
        }
    }
}
