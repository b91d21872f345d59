/*
 * Keeps the pool of daily quest definitions from the "dailyQuests" config and runs the player's
 * daily quest list against it. InitDailyQuests is the entry point. It checks whether a new server
 * day began since the last save, and if so it refills the player's currentQuests through OnNewDay.
 * It then turns each saved entry into a live BaseQuest with InitializeQuest and starts a coroutine
 * that repeats the refill at each later midnight. The live quests in DailyQuests and the saved
 * entries in PlayerManager's DailyQuestsData are kept side by side, and Decline and the refills
 * edit both. Every quest event passes through this manager, so the saved data is refreshed before
 * outside listeners are called.
 */
using BAT.Backend;
using BAT.Tutorial;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.Challenges
{
    public class DailyQuestsManager : Singleton<DailyQuestsManager>, IConfigManager
    {
        [Serializable]
        public class sDailyQuestsManager
        {
            public List<sDailyQuest> quests = new List<sDailyQuest>();
        }

        /// <summary>
        /// Target size of currentQuests after a refill in OnNewDay. While the tutorial quest sits
        /// in currentQuests, it counts toward this number.
        /// </summary>
        private const int DAILY_COUNT = 3;

        [SerializeField] private sDailyQuestsManager sData;
        /// <summary>
        /// Midnight UTC that ends the current server day. UpdateQuests compares the server clock
        /// against this value once per second.
        /// </summary>
        private DateTime nextDay;

        public object SaveToConfig()
        {
            return sData;
        }

        public string ConfigName
        {
            get { return "dailyQuests"; }
        }

        public void Init(object data)
        {
            sData = data as sDailyQuestsManager;
        }

        public Type DataType
        {
            get { return typeof(sDailyQuestsManager); }
        }

        public List<BaseQuest> InitQuests(sPlayerQuests questsData, DateTime currentTime)
        {
            List<BaseQuest> quests = new List<BaseQuest>();
            // Rewarded entries are dropped before anything else, so they never get a live quest
            // object.
            RemoveRewardedQuests(questsData);

            // tutorial challenge
            if (!TutorialManager.Instance.IsTutorialQuestCompleted)
            {
                var tutorialQuest = TutorialManager.Instance.GetTutorialQuest();
                var pq = questsData.currentQuests.FirstOrDefault(x => x.dataId == tutorialQuest.dataId);
                if (pq == null)
                {
                    pq = GetPlayerQuestData(tutorialQuest);
                    // While the tutorial quest is open, its saved entry is created on first need
                    // and put at index 0, so it comes first in the list.
                    questsData.currentQuests.Insert(0, pq);
                    for (int i = DAILY_COUNT; i < questsData.currentQuests.Count; i++)
                    {
                        questsData.currentQuests.RemoveAt(i);
                    }
                }
            }
            else
            {
                var tutorialQuest = TutorialManager.Instance.GetTutorialQuest();
                var pq = questsData.currentQuests.Find(x => x.dataId == tutorialQuest.dataId);
                if (pq != null)
                {
                    // Once the tutorial quest is completed, any leftover saved entry for it is
                    // removed, so no live quest is built from it.
                    questsData.currentQuests.Remove(pq);
                }
            }

            for (int i = 0; i < questsData.currentQuests.Count; i++)
            {
                var pq = questsData.currentQuests[i];
                var quest = InitializeQuest(pq, currentTime);
                // An entry with an unknown questType or dataId stays in currentQuests but gets no
                // live quest; only this warning marks it.
                if (quest == null)
                {
                    Debug.LogWarningFormat("Can't create quest with id: \"{0}\"", pq.dataId);
                    continue;
                }
                // Subscribing here makes every later progress or state change go through
                // OnQuestUpdated and OnQuestStateChanged, which save the data.
                SubscribeQuest(quest);
                quests.Add(quest);
            }

            return quests;
        }

        private void SubscribeQuest(BaseQuest quest)
        {
            quest.Updated += OnQuestUpdated;
            quest.StateChanged += OnQuestStateChanged;
        }

        /// <summary>
        /// Used by Decline so that a dropped quest no longer triggers saves or listener calls.
        /// </summary>
        private void UnsubscribeQuest(BaseQuest quest)
        {
            quest.Updated -= OnQuestUpdated;
            quest.StateChanged -= OnQuestStateChanged;
        }

        /// <summary>
        /// Live quests built from the player's currentQuests. InitDailyQuests and UpdateQuests
        /// replace the whole list; Decline edits it in place.
        /// </summary>
        public List<BaseQuest> DailyQuests { get; private set; }

        /// <summary>
        /// Resets the daily swap flag, drops rewarded quests and fills currentQuests up to
        /// DAILY_COUNT, first from never-played pool quests not already current, then from played
        /// quests whose pause has run out.
        /// </summary>
        public void OnNewDay(sPlayerQuests questsData)
        {
            questsData.isDeclinedToday = false;
            RemoveRewardedQuests(questsData);

            // Pool quests that are neither in playedQuests nor already current.
            var restQuestList = sData.quests.Where(x => !questsData.playedQuests.Exists(y => y.dataId == x.dataId)
                                                   && !questsData.currentQuests.Exists(z => z.dataId == x.dataId)).ToList();
            // Played quests whose pause has run out. These are drawn from only after restQuestList
            // is empty.
            var rechargedQuestList = questsData.playedQuests.Where(IsRecharged).ToList();

            int currentQuestsCount = questsData.currentQuests.Count;

            // Unplayed quests are picked while any are left, then recharged ones. Example: 0
            // current quests and 5 unplayed ones give 3 picks from the unplayed list.
            for (int i = currentQuestsCount; i < DAILY_COUNT; i++)
            {
                if (restQuestList.Count == 0)
                {
                    if (rechargedQuestList.Count == 0)
                    {
                        Debug.LogWarningFormat("{0}: no recharged quests", ConfigName);
                        break;
                    }
                    sPlayedQuest rechargedQuest = rechargedQuestList.Random();
                    rechargedQuestList.Remove(rechargedQuest);
                    // The recharged entry is mapped back to its pool definition, so a fresh entry
                    // with newly drawn amounts and reward is generated.
                    sDailyQuest quest = sData.quests.FirstOrDefault(x => x.dataId == rechargedQuest.dataId);
                    var pq = GetPlayerQuestData(quest);
                    questsData.currentQuests.Add(pq);
                }
                else
                {
                    sDailyQuest quest = restQuestList.Random();
                    restQuestList.Remove(quest);
                    var pq = GetPlayerQuestData(quest);
                    questsData.currentQuests.Add(pq);
                }
            }
        }

        private bool RemoveRewardedQuests(sPlayerQuests questsData)
        {
            bool isChanged = false;
            // Walking from the end lets RemoveAt run without shifting entries not yet visited.
            // States are stored as enum names, so the comparison uses rewarded.ToString().
            for (int i = questsData.currentQuests.Count - 1; i >= 0; i--)
            {
                sPlayerDailyQuest pq = questsData.currentQuests[i];
                if (pq.state == TypeOfQuestState.rewarded.ToString())
                {
                    questsData.currentQuests.RemoveAt(i);
                    isChanged = true;
                }
            }
            return isChanged;
        }

        public void InitDailyQuests(sPlayerQuests quests)
        {
            // lastUpdateTime is read as a Windows file time in UTC. Only its calendar date is
            // compared below.
            DateTime lastDateTime = DateTime.FromFileTimeUtc(quests.lastUpdateTime);
            DateTime currentTime = BackendManager.Instance.CurrentServerTime;

			// Any time during a day gives 00:00 UTC of the following day; a server time of 15:30
			// yields the next midnight.
			nextDay = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromDays(1);

            // The day counts as new when the year, month or day differ from the last save. A gap
            // of several days still triggers only one refill.
            bool isNewDay = currentTime.Year != lastDateTime.Year || currentTime.Month != lastDateTime.Month ||
                             currentTime.Day != lastDateTime.Day;

            // The refill works on PlayerManager's DailyQuestsData; the quests argument only
            // supplies lastUpdateTime.
            sPlayerQuests questsData = PlayerManager.Instance.DailyQuestsData;
            bool isChanged = false; ;
            if (isNewDay)
            {
                OnNewDay(questsData);
            }
            else
            {
                // On the same day only rewarded quests are purged. On a new day OnNewDay purges
                // them before the refill.
                isChanged = RemoveRewardedQuests(questsData);
            }
            DailyQuests = InitQuests(questsData, currentTime);

            // Saved data and listeners are refreshed only when rewarded entries were purged or a
            // refill ran.
            if (isChanged || isNewDay)
            {
                OnQuestsChanged();
            }

			// Stopping first keeps a repeated call from leaving two polling loops running.
			StopAllCoroutines();
            StartCoroutine(UpdateQuests());
        }

        /// <summary>
        /// Polls once per second for the day rollover, also when the app slept past nextDay.
        /// </summary>
        private IEnumerator UpdateQuests()
        {
            while (true)
            {
                DateTime currentTime = BackendManager.Instance.CurrentServerTime;
				if (currentTime >= nextDay)
				{
					sPlayerQuests questData = PlayerManager.Instance.DailyQuestsData;
					// On rollover, nextDay is taken from the backend instead of being recomputed.
					// Then the same refill and rebuild as in InitDailyQuests run.
					nextDay = BackendManager.Instance.NextServerDay;
					OnNewDay(questData);
					DailyQuests = InitQuests(questData, currentTime);
					OnQuestsChanged();
				}

                yield return new WaitForSeconds(1f);
            }
        }

        public BaseQuest InitializeQuest(sPlayerDailyQuest playerQuest, DateTime currentTime)
        {
            BaseQuest quest = null;
            TypeOfQuest type;
            // A questType that does not parse (case-insensitively) returns null, which InitQuests
            // skips with a warning.
            if (!StringExt.TryParseToEnum(playerQuest.questType, out type, true)) return quest;

            sDailyQuest dailyQuest = sData.quests.FirstOrDefault(x => x.dataId == playerQuest.dataId);
            // The tutorial quest is not in the pool, so a failed pool lookup falls back to it. Any
            // other unknown id returns null.
            if (dailyQuest == null)
            {
                // its tutorial quest
                var ttQuest = TutorialManager.Instance.GetTutorialQuest();
                if (ttQuest.dataId != playerQuest.dataId)
                {
                    return null;
                }
                dailyQuest = ttQuest;
            }

            switch (type)
            {
                case TypeOfQuest.killEnemy:
                    {
                        quest = new KillEnemyQuest();
                        break;
                    }
                case TypeOfQuest.winMission:
                    {
                        quest = new WinMissionQuest();
                        break;
                    }
                case TypeOfQuest.useCharacter:
                    {
                        quest = new UseCharacterQuest();
                        break;
                    }
                case TypeOfQuest.spendEnergy:
                    {
                        quest = new SpendLifeEnergyQuest();
                        break;
                    }
                case TypeOfQuest.openBooster:
                    {
                        quest = new OpenBoosterQuest();
                        break;
                    }
                case TypeOfQuest.useConsumable:
                    {
                        quest = new UseConsumableQuest();
                        break;
                    }
                case TypeOfQuest.upgradeEquipment:
                    {
                        quest = new UpgradeEquipmentQuest();
                        break;
                    }
                // A parsed type without a case here throws instead of returning null.
                default: throw new IndexOutOfRangeException(string.Format("TypeOfQuest: no quest type: {0}", type));
            }
            // The new quest receives both the pool definition and the player's saved entry.
            quest.Init(dailyQuest, playerQuest);
            return quest;
        }

        public void Decline(BaseQuest quest)
        {
            // Only one decline is allowed per day; OnNewDay clears isDeclinedToday again.
            if (PlayerManager.Instance.DailyQuestsData.isDeclinedToday)
            {
                return;
            }

            // Unsubscribing before the State change keeps any event that the change raises from
            // reaching this manager's handlers.
            UnsubscribeQuest(quest);
            DailyQuests.Remove(quest);
            quest.State = TypeOfQuestState.declined;

            sPlayerQuests quests = PlayerManager.Instance.DailyQuestsData;
            quests.isDeclinedToday = true;
            quests.currentQuests.Remove(quest.PlayerQuestData);

            string questId = quest.PlayerQuestData.dataId;
            // The declined entry has already left currentQuests, so the x != DailyQuestData test
            // is what keeps the declined definition out of the candidates.
            var restQuests = sData.quests.Where(x => !quests.playedQuests.Exists(y => y.dataId == x.dataId)
                                               && x != quest.DailyQuestData
                                               && !quests.currentQuests.Exists(z => z.dataId == x.dataId)).ToList();
            sDailyQuest newQuest = restQuests.Random();
            if (newQuest == null)
            {
                // try rand from recharged
                var recharged = quests.playedQuests.FirstOrDefault(x => IsRecharged(x) && x.dataId != questId);
                if (recharged != null)
                {
                    newQuest = sData.quests.FirstOrDefault(x => x.dataId == recharged.dataId);
                }
            }

            if (newQuest != null)
            {
                sPlayerDailyQuest pq = GetPlayerQuestData(newQuest);
                quests.currentQuests.Add(pq);

                DateTime currentTime = BackendManager.Instance.CurrentServerTime;
                var replacementQuest = InitializeQuest(pq, currentTime);
                SubscribeQuest(replacementQuest);
                DailyQuests.Add(replacementQuest);
            }

            // This refresh runs even when no replacement was found; the list then holds one quest
            // fewer.
            OnQuestsChanged();
        }

        /// <summary>
        /// Both sides are cut to whole days, so the time of finishing does not matter. A quest
        /// finished late on day D with minDaysPause 2 becomes available from the start of day D+2.
        /// </summary>
        private bool IsRecharged(sPlayedQuest quest)
        {
            DateTime now = BackendManager.Instance.CurrentServerTime;
            now = new DateTime(now.Year, now.Month, now.Day);
            // GetQuestData never returns null. An unknown id gets a placeholder whose minDaysPause
            // is the field's default.
            sDailyQuest data = GetQuestData(quest.dataId);
            DateTime questTime = BackendManager.Instance.GetDateTime(quest.finishTime) + TimeSpan.FromDays(data.minDaysPause);
            questTime = new DateTime(questTime.Year, questTime.Month, questTime.Day);
            return now >= questTime;
        }

        private sPlayerDailyQuest GetPlayerQuestData(sDailyQuest questData)
        {
            // The reward scales with the player's level at the moment the entry is made. For
            // example, reward 10, scaler 2 and level 4 give 80 before Round applies
            // rewardRoundValue.
            int playerLevel = PlayerManager.Instance.CurrentLevel;
            return new sPlayerDailyQuest()
            {
                dataId = questData.dataId,
                questType = questData.questType,
                targetId = questData.targetId,
                neededAmount = questData.minAmount.Random(questData.maxAmount, questData.roundValue),
                reward = (questData.reward * questData.playerLevelRewardScaler * playerLevel).Round(questData.rewardRoundValue),
                state = TypeOfQuestState.progress.ToString(),
            };
        }

        public sDailyQuest GetQuestData(string dataId)
        {
            // A missing id logs an error and returns a new placeholder with only dataId set, so
            // callers never receive null.
            var data = sData.quests.FirstOrDefault(x => x.dataId == dataId);
            if (data == null)
            {
                Debug.LogErrorFormat("{0}: no quest with id = \"{1}\"", ConfigName, dataId);
                data = new sDailyQuest();
                data.dataId = dataId;
            }
            return data;
        }

        public bool IsAbcolutelyFinished(sPlayerDailyQuest quest)
        {
            TypeOfQuestState state;
            // An unparseable state counts as finished. The finished state (awaiting reward) does
            // not count, rewarded does, and any other state counts unless it is the enum's default
            // value.
            if (!StringExt.TryParseToEnum(quest.state, out state, true)) return true;
            switch (state)
            {
                case TypeOfQuestState.finished: return false;
                case TypeOfQuestState.rewarded: return true;
            }

            return state != default(TypeOfQuestState);
        }

        protected virtual void OnQuestsChanged()
        {
            // Saved data is refreshed before listeners run, so handlers read the updated state.
            PlayerManager.Instance.UpdateDailyQuestsData();
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from causing a null invoke.
            var handler = QuestsChanged;
            if (handler != null)
            {
                handler();
            }
        }

        protected virtual void OnQuestStateChanged(BaseQuest quest, TypeOfQuestState state)
        {
            // The challenges marker in the menu GUI is refreshed only while the menu scene is
            // loaded.
            if (GameManager.currentSceneName == "menuScene")
            {
                GuiMenuManager.Instance.CheckChallengesMarker();
            }
            PlayerManager.Instance.UpdateDailyQuestsData();
            var handler = QuestStateChanged;
            if (handler != null)
            {
                handler(quest, state);
            }
        }

        protected virtual void OnQuestUpdated(BaseQuest quest)
        {
            PlayerManager.Instance.UpdateDailyQuestsData();
            var handler = QuestUpdated;
            if (handler != null)
            {
                handler(quest);
            }
        }

        public event Action QuestsChanged;
        public event Action<BaseQuest, TypeOfQuestState> QuestStateChanged;
        public event Action<BaseQuest> QuestUpdated;
    }
}
