/*
 * Tutorial step showing a copy of the first real daily quest. Claiming the reward on the copy
 * claims it on the real item and finishes the step. If the tutorial quest is already completed,
 * the step finishes at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BAT.Challenges;
using BAT.Backend;

namespace BAT.Tutorial {
    public class TutorialDailyQuestsScreen : TutorialScreen
    {
        public GuiChallengeItem GuiDailyQuest;

        GuiChallengeItem _realItem;

        protected override void OnShow()
        {
            if (Singleton<TutorialManager>.Instance.IsTutorialQuestCompleted)
            {
                OnFinishButton();
            }
            else
            {
                _realItem = Singleton<GuiChallengesScreen>.Instance.GetFirstChallengeItem();
                // The copy's reward callback goes to OnRewardClick, which passes the real item,
                // not the copy, to the challenges screen.
                GuiDailyQuest.SetData(_realItem.Challenge, OnRewardClick, null, true);
                base.OnShow();
            }
        }

        void OnRewardClick(GuiChallengeItem challengeItem)
        {
            Singleton<GuiChallengesScreen>.Instance.OnRewardButtonClick(_realItem);
            AnalyticsWrapper.TutorialEvent("daily_quest_reward_button", true);
            OnFinishButton();
        }

        protected override void OnFinishButton()
        {
            Singleton<BackendManager>.Instance.IsPauseSending = false;
            // Only step meta_2 marks the tutorial quest completed, and that setter saves progress
            // immediately.
            if (StepId == "meta_2")
            {
                Singleton<TutorialManager>.Instance.IsTutorialQuestCompleted = true;
            }
            
            base.OnFinishButton();
            Singleton<GuiMenuManager>.Instance.CurrentScreen = Singleton<GuiMissionsScreen>.Instance;
        }
    }
}
