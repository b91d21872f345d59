/*
 * An abstract battlefield object that can take damage and die. Subclasses implement ReceiveDamage
 * and IsAlive, and call OnDamageReceived and OnKilled to raise the DamageReceived and Killed
 * events. The modifier hooks do nothing unless a subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BAT
{
    public abstract class FieldObject : FieldElement
    {
        public event TypedEventHandler<BattleCharacter, BattleCharacter, int> DamageReceived;
        public event TypedEventHandler<BattleCharacter> Killed;
        
        /// <summary>
        /// amount is passed by reference, so an override can change the value the caller sees
        /// afterwards.
        /// </summary>
        public abstract void ReceiveDamage(BattleCharacter dealer, ref int amount);
        
        public abstract bool IsAlive { get; }
        
        protected virtual void OnDamageReceived(BattleCharacter receiver, BattleCharacter dealer, int amount)
        {
            DamageReceived?.Invoke(receiver, dealer, amount);
        }
        
        protected virtual void OnKilled(BattleCharacter receiver)
        {
            Killed?.Invoke(receiver);
        }

        public virtual void ApplyModifiers(List<Modifier> modifiers)
        {
        }
        
        public virtual void RemoveModifiers(List<Modifier> modifiers)
        {
        }
    }
}
