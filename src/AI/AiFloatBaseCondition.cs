using System.Globalization;

namespace BAT.AI
{
    /// <summary>
    /// A condition compared with a fraction from the config value (0.25 = 25%).
    /// </summary>
    public abstract class AiFloatBaseCondition : AIBaseCondition
    {
        protected float Value { get; set; }

        protected override bool OnInit(sAICondition data)
        {
            if (!float.TryParse(data.value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return false;
            Value = value;
            return true;
        }
    }
}
