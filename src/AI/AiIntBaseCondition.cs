using System.Globalization;

namespace BAT.AI
{
    /// <summary>
    /// A condition compared with a whole number from the config value.
    /// </summary>
    public abstract class AiIntBaseCondition : AIBaseCondition
    {
        protected int Value { get; set; }

        protected override bool OnInit(sAICondition data)
        {
            if (!int.TryParse(data.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                return false;
            Value = value;
            return true;
        }
    }
}
