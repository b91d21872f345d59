using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BAT.Challenges;

namespace BAT.Tutorial {
    /// <summary>
    /// Tutorial step for the challenges button. Finishing it opens the challenges screen on daily
    /// quests rather than achievements.
    /// </summary>
    public class TutorialDailyQuestsButton : TutorialScreen
    {
        protected override void OnShow()
        {
            if (Singleton<TutorialManager>.Instance.IsTutorialQuestCompleted)
            {
                // When the tutorial quest is already done, NextScreen is replaced by the screen
                // after it, and the step finishes straight away without being shown.
                NextScreen = NextScreen.NextScreen;
                OnFinishButton();
            }
            else
            {
                base.OnShow();
            }
        }

        protected override void OnFinishButton()
        {
            Singleton<GuiChallengesScreen>.Instance.IsAchievements = false;
            Singleton<GuiMenuManager>.Instance.CurrentScreen = Singleton<GuiChallengesScreen>.Instance;
            AnalyticsWrapper.TutorialEvent(StepId + "_" + "menu_challenges_button", true);
            base.OnFinishButton();
        }
    }
}
