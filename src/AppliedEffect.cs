namespace BAT
{
    /// <summary>
    /// One effect a character received from an action, as the buff and status animations show it.
    /// </summary>
    public class AppliedEffect
    {
        public sBuff Buff;
        public AI.TypeOfBuff BuffType;
        public bool IsPositive;
    }
}
