/*
 * Runs the challenges screen with two tabs, daily quests and achievements, built from a pool of
 * rows cloned from one template row. OnShow refreshes the finished markers, sorts achievements and
 * opens the tab chosen by IsAchievements. Tab toggles and row buttons rebuild the visible list
 * through ShowAchievements or ShowQuests. The quests tab also runs a coroutine that counts down to
 * the next server day, and rewarding or declining goes through the managers and then redraws the
 * current tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BAT.Challenges;
using Time = UnityEngine.Time;

namespace BAT
{
    public class GuiChallengesScreen : GuiScreen<GuiChallengesScreen>
    {
        public Toggle QuestsToggle;
        public Toggle AchievementsToggle;
        public Image QuestsNotRewarded;
        public Image AchievementsNotRewarded;
        public TextMeshProUGUI NextQuestsTimer;
        public Button CloseButton;

        /// <summary>
        /// Template row found among the children in Awake, inactive ones included; new rows are
        /// cloned from it.
        /// </summary>
        private GuiChallengeItem itemPrefab;
        private bool isInited;
        /// <summary>
        /// Row pool indexed by display slot; rows past the current count are deactivated, not
        /// destroyed.
        /// </summary>
        private readonly List<GuiChallengeItem> guiItems = new List<GuiChallengeItem>();

        public bool IsAchievements { get; set; }

        protected override void Awake()
        {
            base.Awake();
            itemPrefab = GetComponentInChildren<GuiChallengeItem>(true);
            CloseButton.onClick.AddListener(OnCloseButton);
            AchievementsToggle.onValueChanged.AddListener(OnAchievementsClick);
            QuestsToggle.onValueChanged.AddListener(OnQuestsClick);
        }

        public GuiChallengeItem GetFirstChallengeItem()
        {
            return guiItems.FirstOrDefault();
        }

        /// <summary>
        /// Toggles also fire when switched off; only the tab being switched on redraws.
        /// </summary>
        private void OnAchievementsClick(bool isOn)
        {
            if (isOn)
            {
                ShowAchievements();
            }
        }

        private void OnQuestsClick(bool isOn)
        {
            if (isOn)
            {
                ShowQuests();
            }
        }

        protected override void OnShow()
        {
            CheckFinishedMarks();
            Singleton<AchievementsManager>.Instance.SortAchievements();
            if (IsAchievements)
            {
                // Setting isOn to its current value raises no onValueChanged, so an already
                // selected tab is drawn directly; otherwise the assignment fires the toggle's
                // listener, which draws it.
                if (AchievementsToggle.isOn)
                {
                    ShowAchievements();
                }
                else
                {
                    AchievementsToggle.isOn = true;
                }
            }
            else
            {
                if (QuestsToggle.isOn)
                {
                    ShowQuests();
                }
                else
                {
                    QuestsToggle.isOn = true;
                }
            }
        }

        private void OnCloseButton()
        {
            GuiMenuManager.Instance.CurrentScreen = GuiMenuManager.Instance.PreviousScreen;
        }

        private void ShowAchievements()
        {
            List<AchievementBase> achievements = Singleton<AchievementsManager>.Instance.Achievements;
            for (int i = 0; i < achievements.Count; i++)
            {
                var ach = achievements[i];
                GuiChallengeItem guiItem = GetGuiItem(i);
                guiItem.SetData(ach, OnRewardButtonClick, OnDeclineButtonClick);
            }
            DeactivateExcessItems(achievements.Count);
            NextQuestsTimer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Declined and rewarded quests are skipped, so index counts only shown rows and the rows
        /// after it are deactivated.
        /// </summary>
        private void ShowQuests()
        {
            List<BaseQuest> quests = Singleton<DailyQuestsManager>.Instance.DailyQuests;
            int index = 0;
            foreach (BaseQuest quest in quests)
            {
                if (quest.State == TypeOfQuestState.declined || 
                    quest.State == TypeOfQuestState.rewarded)
                {
                    continue;
                }

                GuiChallengeItem guiItem = GetGuiItem(index);
                guiItem.SetData(quest, OnRewardButtonClick, OnDeclineButtonClick, Singleton<PlayerManager>.Instance.DailyQuestsData.isDeclinedToday);
                ++index;
            }
            DeactivateExcessItems(index);
            NextQuestsTimer.gameObject.SetActive(true);
            // Stops any earlier countdown before starting a new one, so repeated redraws do not
            // stack timers.
            StopAllCoroutines();
            StartCoroutine(UpdateQuestsTimer());
        }

        /// <summary>
        /// Lights each tab's marker when its list holds something finished but not yet rewarded,
        /// and returns true if either does.
        /// </summary>
        public bool CheckFinishedMarks()
        {
            bool hasFinishedQuests = 
                Singleton<DailyQuestsManager>.Instance.DailyQuests.Any(x => x.State == TypeOfQuestState.finished);
            bool hasFinishedAchievements = 
                Singleton<AchievementsManager>.Instance.Achievements.Any(x => x.State == TypeOfAchState.finished);
            QuestsNotRewarded.enabled = hasFinishedQuests;
            AchievementsNotRewarded.enabled = hasFinishedAchievements;
            return hasFinishedQuests || hasFinishedAchievements;
        }

        IEnumerator UpdateQuestsTimer()
        {
            while (true)
            {
                DateTime nextDay = BAT.Backend.BackendManager.Instance.NextServerDay;
                DateTime current = BAT.Backend.BackendManager.Instance.CurrentServerTime;
                TimeSpan delta = nextDay - current;
                // TimeSpan.Hours drops whole days, so the text shows hours modulo 24; 5 h 3 min 9
                // s reads 05:03:09.
                NextQuestsTimer.text = string.Format("{0:00}:{1:00}:{2:00}", delta.Hours, delta.Minutes, delta.Seconds);
                yield return new WaitForSeconds(1f);
            }
        }

        private void DeactivateExcessItems(int startIndex)
        {
            for (int i = startIndex; i < guiItems.Count; i++)
            {
                guiItems[i].gameObject.SetActive(false);
            }
        }

	    /// <summary>
	    /// Reuses and activates the row at index when it exists; otherwise appends one row from
	    /// GetInstanceSameParent, which keeps slots aligned because the callers here ask for
	    /// indexes in order.
	    /// </summary>
	    private GuiChallengeItem GetGuiItem(int index)
	    {
			if (guiItems.Count > index)
            {
                GuiChallengeItem guiItem = guiItems[index];
                guiItem.gameObject.SetActive(true);
                return guiItem;
            }
            GuiChallengeItem guiInst = itemPrefab.GetInstanceSameParent(true);
            guiItems.Add(guiInst);
            return guiInst;
	    }

		/// <summary>
		/// Only quests can be declined; the manager handles the quest, then the quest tab is
		/// redrawn.
		/// </summary>
		private void OnDeclineButtonClick(GuiChallengeItem guiItem)
        {
            BaseQuest quest = guiItem.Challenge as BaseQuest;
		    if (quest == null)
		    {
		        return;
		    }
			Singleton<DailyQuestsManager>.Instance.Decline(quest);
			ShowQuests();
		}

		/// <summary>
		/// Pays out, redraws this row at once, updates the markers, then rebuilds whichever tab is
		/// active; achievements are sorted again first, so a newly rewarded one moves behind those
		/// still open.
		/// </summary>
		public void OnRewardButtonClick(GuiChallengeItem guiItem)
		{
			guiItem.Challenge.RewardPlayer();
		    guiItem.SetData(guiItem.Challenge, OnRewardButtonClick, OnDeclineButtonClick);
			CheckFinishedMarks();
			if (AchievementsToggle.isOn)
			{
			    Singleton<AchievementsManager>.Instance.SortAchievements();
				ShowAchievements();
			}
			else
			{
				ShowQuests();
			}
		}
	}
}
