namespace BAT.AI
{
    /// <summary>
    /// A condition compared with a whole number from the config value.
    /// </summary>
    public abstract class AiIntBaseCondition : AiValueBaseCondition<int>
    {
    }
}
