namespace BAT
{
    /// <summary>
    /// A rest zone module: the rest zone screen does the healing, reviving and blessings and
    /// finishes the module when the player fights on.
    /// </summary>
    public class RestZonePart : EncounterPart
    {
        public override void Init()
        {
            IsInited = true;
        }

        public override void StartPart()
        {
            State = TypeOfPartState.inProgress;
        }

        public void FinishRestZone()
        {
            State = TypeOfPartState.finished;
        }
    }
}
