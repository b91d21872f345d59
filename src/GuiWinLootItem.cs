/*
 * Holds the icon and amount text for one won loot entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiWinLootItem : MonoBehaviour
    {
        public Image Icon;

        public TextMeshProUGUI AmountText;
    }
}
