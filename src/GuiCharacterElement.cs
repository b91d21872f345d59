/*
 * Base behaviour that binds to one BattleCharacter and forwards its health and death events to
 * overridable hooks. Setting Character unsubscribes from the old character, subscribes to the new
 * one, then calls OnCharacterChanged. That pushes the current normalized health, or 0 for null.
 */
using UnityEngine;

namespace BAT
{
    public class GuiCharacterElement : MonoBehaviour
    {
        protected BattleCharacter character;

        /// <summary>
        /// The setter calls Subscribe and Unsubctribe only for a non-null character, so overrides
        /// may assume one.
        /// </summary>
        public BattleCharacter Character
        {
            get { return character; }
            set
            {
                if (character != null)
                {
                    Unsubctribe();
                }

                character = value;

                if (character != null)
                {
                    Subscribe();
                }

                OnCharacterChanged();
            }
        }

        protected virtual void OnCharacterChanged()
        {
            if (character == null)
            {
                OnHealthChanged(0);
                return;
            }

            OnHealthChanged(character.NormalizedHealth);
        }

        protected virtual void Subscribe()
        {
            character.HealthChanged += OnHealthChanged;
            character.Killed += OnKilled;
        }

        protected void OnHealthChanged(BattleCharacter sender, int previousvalue, int newvalue)
        {
            OnHealthChanged(sender.NormalizedHealth);
        }

        protected virtual void OnHealthChanged(float valueNormalized)
        {
        }

        protected virtual void OnKilled(BattleCharacter sender)
        {
        }

        protected virtual void Unsubctribe()
        {
            character.HealthChanged -= OnHealthChanged;
            character.Killed -= OnKilled;
        }
    }
}
