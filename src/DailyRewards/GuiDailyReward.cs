/*
 * Holds the scene references for one day cell, filled in by GuiDailyRewardsScreen.OnShow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT.DailyRewards
{
    public class GuiDailyReward : MonoBehaviour
    {
        public GameObject Rewarded;
        public Image Icon;
        public TextMeshProUGUI Amount;
        public TextMeshProUGUI DayTitle;
    }
}
