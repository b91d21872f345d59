using System.Collections.Generic;

namespace BAT
{
    /// <summary>
    /// What one action did to one character: how it was affected, the health change and the
    /// effects it received.
    /// </summary>
    public class CharacterAttackResult
    {
        public CharacterAttackResult(BattleCharacter character)
        {
            Character = character;
        }

        public BattleCharacter Character { get; private set; }
        public TypeOfAffection Affection { get; set; }
        public int DeltaHealth { get; set; }
        public int FullDamage { get; set; }
        public int ResultHealh { get; set; }
        public List<AppliedEffect> BuffsApplied { get; } = new List<AppliedEffect>();

        public void AddBuff(sBuff buff, AI.TypeOfBuff type, bool isPositive)
        {
            BuffsApplied.Add(new AppliedEffect { Buff = buff, BuffType = type, IsPositive = isPositive });
        }

        /// <summary>
        /// A result still at none whose health changed or that took an effect was affected.
        /// </summary>
        public void MarkAffected()
        {
            if (Affection == TypeOfAffection.none && (DeltaHealth != 0 || BuffsApplied.Count > 0))
                Affection = TypeOfAffection.affected;
        }

        public void Merge(CharacterAttackResult other)
        {
            if (Affection == TypeOfAffection.none || Affection == TypeOfAffection.fail)
                Affection = other.Affection;
            DeltaHealth += other.DeltaHealth;
            FullDamage += other.FullDamage;
            ResultHealh = other.ResultHealh;
            BuffsApplied.AddRange(other.BuffsApplied);
        }
    }
}
