namespace BAT
{
    /// <summary>
    /// Debug logging options; CharLogType picks which character-state panel the development popup shows.
    /// </summary>
    public static class GameLogger
    {
        public static TypeOfLog CharLogType = TypeOfLog.Dalmevan;
    }
}
