/*
 * Fills one modifier row: the title and value text, the value colour taken from the localization
 * manager's positive or negative colour, and the remaining turns.
 */
using TMPro;
using UnityEngine;

namespace BAT
{
    public class GuiActiveModifier : MonoBehaviour
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Value;
        public TextMeshProUGUI Timer;


        public void SetValue(string title, string value, bool isPositive, int timer)
        {
            Title.text = title;
            Value.text = value;
            Value.color = isPositive ? LocalizationManager.Instance.PositiveColor : LocalizationManager.Instance.NegativeColor;
            // Turn counts below 1, such as 0 or -2, display as "1".
            Timer.text = timer < 1 ? "1" : timer.ToString();
        }
    }
}
