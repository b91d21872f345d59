using System;
using System.Globalization;

namespace BAT.AI
{
    /// <summary>
    /// A condition compared with a config value of type T: a number, a text, or an enum member by
    /// name.
    /// </summary>
    public abstract class AiValueBaseCondition<T> : AIBaseCondition
    {
        protected T Value { get; set; }

        protected override bool OnInit(sAICondition data)
        {
            if (data.value == null)
                return false;
            try
            {
                object value = typeof(T).IsEnum
                    ? Enum.Parse(typeof(T), data.value, true)
                    : Convert.ChangeType(data.value, typeof(T), CultureInfo.InvariantCulture);
                Value = (T)value;
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
