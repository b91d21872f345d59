/*
 * Tutorial screen that hides the command screen's back button while shown. On finishing it applies
 * the command data and logs analytics before the base finish.
 */
using UnityEngine.Events;

namespace BAT.Tutorial {
    public class TutorialBriefingScreen : TutorialScreen
    {
        protected override void OnShow()
        {
            base.OnShow();
            Singleton<GuiSelectCommandScreen>.Instance.BackButton.gameObject.SetActive(false);
        }

        protected override void OnFinishButton()
        {
            Singleton<GuiSelectCommandScreen>.Instance.SetCommandData();
            AnalyticsWrapper.TutorialEvent("start_mission_button", true);
            base.OnFinishButton();
        }
    }
}
