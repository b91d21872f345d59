namespace BAT.AI
{
    /// <summary>
    /// A condition compared with a fraction from the config value (0.25 = 25%).
    /// </summary>
    public abstract class AiFloatBaseCondition : AiValueBaseCondition<float>
    {
    }
}
