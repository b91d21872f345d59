using UnityEngine;

namespace BAT
{
    /// <summary>
    /// A phone booth stop in a mission. No screen belongs to it, so the stop is passed at once.
    /// </summary>
    public class PhoneBoothModule : EncounterPart
    {
        public override void Init()
        {
            IsInited = true;
        }

        public override void StartPart()
        {
            State = TypeOfPartState.inProgress;
            Debug.LogFormat("Phone booth {0} passed", ModuleInfo != null ? ModuleInfo.moduleId : string.Empty);
            State = TypeOfPartState.finished;
        }
    }
}
