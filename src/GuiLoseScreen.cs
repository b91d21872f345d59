/*
 * On show, blurs the background, hides the battle indicators and lists the mission's progress
 * reward. The soft currency and experience amounts are shown, and the row of either one that is
 * absent is hidden. Exit leads to the new-level screen when the mission GUI manager flags a new
 * level, and otherwise loads the menu scene.
 */
using TMPro;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiLoseScreen : GuiScreen<GuiLoseScreen>
    {
        public Button ExitButton;

        public TextMeshProUGUI ExpText, SoftText;

        protected override void Awake()
        {
            base.Awake();
            ExitButton.onClick.AddListener(OnExitClick);
        }

        protected override void OnShow()
        {
            base.OnShow();
            EnableBlur();
            Singleton<GuiBattleIndicators>.Instance.HideIndicators();

            var reward = Mission.Instance.ProgressReward;
            // Reward types are matched against the enum name as a string.
            var soft = reward.items.FirstOrDefault(x => x.rewardType == TypeOfReward.soft.ToString());
            var exp = reward.items.FirstOrDefault(x => x.rewardType == TypeOfReward.exp.ToString());

            if (soft == null)
            {
                // The row is the text's parent; nothing in this screen turns it back on.
                SoftText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                SoftText.text = soft.quantity.ToString();
            }

            if (exp == null)
            {
                ExpText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                ExpText.text = exp.quantity.ToString();
            }
        }

        private void OnReplayClick()
        {
        }

        private void OnExitClick()
        {
            var guiManager = GuiMissionManager.Instance;
            // The new-level screen takes over instead of leaving the scene.
            if (guiManager.IsNewLevel)
            {
                guiManager.CurrentScreen = GuiNewLevelScreen.Instance;
                return;
            }
            GameManager.Instance.LoadScene("menuScene");
        }
    }
}
