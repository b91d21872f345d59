using System.Collections.Generic;
using System.Linq;

namespace BAT
{
    /// <summary>
    /// Outcome of one action: the item used, the main targets shown in the close-up, each affected
    /// character's result and the characters brought back to life.
    /// </summary>
    public class TotalAttackResult
    {
        public sMagicItem magicItem;
        private readonly List<CharacterAttackResult> _charResults = new List<CharacterAttackResult>();
        public List<BattleCharacter> mainTargets = new List<BattleCharacter>();
        public List<BattleCharacter> reviveCharacters = new List<BattleCharacter>();

        public AI.TypeOfSpell SpellType { get; set; }
        public GameActionType AttackType { get; set; }
        public bool IsCritical { get; set; }

        /// <summary>
        /// While a spell is applied, results stay at none so every part of the spell reaches the
        /// target; reading the list marks the ones that took an effect as affected.
        /// </summary>
        public List<CharacterAttackResult> charResults
        {
            get
            {
                foreach (var result in _charResults)
                    result.MarkAffected();
                return _charResults;
            }
        }

        public void AddMainTarget(BattleCharacter character)
        {
            if (character == null || mainTargets.Contains(character))
                return;
            mainTargets.Add(character);
        }

        public void AddMainTargets(List<BattleCharacter> characters)
        {
            foreach (var character in characters)
                AddMainTarget(character);
        }

        public CharacterAttackResult AddResult(BattleCharacter character)
        {
            var result = new CharacterAttackResult(character);
            _charResults.Add(result);
            return result;
        }

        public CharacterAttackResult GetCharactResult(BattleCharacter character)
        {
            return _charResults.FirstOrDefault(x => x.Character == character);
        }

        public void AddRevive(BattleCharacter character)
        {
            if (character != null && !reviveCharacters.Contains(character))
                reviveCharacters.Add(character);
        }

        /// <summary>
        /// Adds the results of an equipment effect to this action; the item, type and critical
        /// flag of this action stay.
        /// </summary>
        public void Merge(TotalAttackResult other)
        {
            if (other == null)
                return;
            foreach (var result in other.charResults)
            {
                var own = GetCharactResult(result.Character);
                if (own == null)
                    _charResults.Add(result);
                else
                    own.Merge(result);
            }
            AddMainTargets(other.mainTargets);
            foreach (var character in other.reviveCharacters)
                AddRevive(character);
        }
    }
}
