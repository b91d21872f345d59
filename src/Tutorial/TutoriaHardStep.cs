/*
 * Runtime wrapper around one hard tutorial step's data. It adds a state that raises StateChanged
 * only when the new value differs from the current one, and TutorialManager subscribes only to its
 * current step.
 */
using System;
namespace BAT.Tutorial
{
    public class TutoriaHardStep
    {
        public event Action<TypeOfTutStepState> StateChanged;
        readonly sTutorialStep _sData;
        TypeOfTutStepState _state;

        public TutoriaHardStep(sTutorialStep stepData)
        {
            _sData = stepData;
        }

        public sTutorialStep StepData { get { return _sData; } }
        public string StepId { get { return _sData.dataId; } }
        public TypeOfTutStepState State
        {
            get 
            { 
                return _state; 
            }
            set 
            { 
                if(_state ==  value)
                {
                    return;
                }
                _state = value;
                if (StateChanged != null)
                {
                    StateChanged(_state);
                }
            }
        }
    }
}
