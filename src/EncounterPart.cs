/*
 * A MonoBehaviour base for mission parts: subclasses implement Init and StartPart and set State.
 * Each change of State to a different value raises StateChanged with the previous and new values.
 */
using UnityEngine;

namespace BAT
{
    //logic base class for all mission parts
    public abstract class EncounterPart : MonoBehaviour
    {
        public event ValueChangedEventHandler<EncounterPart, TypeOfPartState> StateChanged;

        private TypeOfPartState state;

        public TypeOfPartState State
        {
            get => state;
            protected set
            {
                // Assigning the current value again is ignored, so listeners see only real
                // transitions.
                if (state == value) return;
                var previousState = state;
                state = value;
                OnStateChanged(previousState, state);
            }
        }

        public sModuleInfo ModuleInfo { get; set; }
        public bool IsInited { get; protected set; }

        public Mission Parent;

        public abstract void StartPart();
        public abstract void Init();

        protected virtual void OnStateChanged(TypeOfPartState previousvalue, TypeOfPartState newvalue)
        {
            StateChanged?.Invoke(this, previousvalue, newvalue);
        }
    }
}
