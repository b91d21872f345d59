namespace BAT
{
    /// <summary>
    /// Moves the mission to another zone; the module id names the zone ("location_index").
    /// </summary>
    public class ChangeLocationModule : EncounterPart
    {
        public override void Init()
        {
            IsInited = ModuleInfo != null && !string.IsNullOrEmpty(ModuleInfo.moduleId);
        }

        public override void StartPart()
        {
            State = TypeOfPartState.inProgress;
            Parent.ActivateZone(ModuleInfo.moduleId);
            State = TypeOfPartState.finished;
        }
    }
}
