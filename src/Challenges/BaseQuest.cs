/*
 * Defines the serialized records for daily quests and the runtime base class that tracks one
 * quest. sDailyQuest holds a configured quest template, sPlayerDailyQuest a player's live
 * instance, sPlayedQuest a finished entry, and sPlayerQuests the player's saved quest lists.
 * BaseQuest wraps an sDailyQuest and sPlayerDailyQuest pair: Init must be called first, after
 * which CurrentAmount and State write straight into the player record and raise Updated or
 * StateChanged. Derived classes plug in through OnInit, Uninit and OnStateChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BAT;

namespace BAT.Challenges
{
    [Serializable]
    public class sDailyQuest:sDataItem
    {
        public string questType;
        public string trigger;
        public string triggerValue;
        public string targetId;
        public int minAmount;
        public int maxAmount;
        public int roundValue;
        public float playerLevelScaler;
        public int reward;
        public int rewardRoundValue;
        public float playerLevelRewardScaler;
        public int minDaysPause;
    }

    [Serializable]
    public class sPlayerDailyQuest:sDataItem
    {
        public string questType;
        public string targetId;
        public int neededAmount;
        public int currentAmount;
        public long startTime;
        public int reward;
        /// <summary>
        /// State is stored as the enum name, so new records start in progress; BaseQuest.Init
        /// parses it back.
        /// </summary>
        public string state = TypeOfQuestState.progress.ToString();
    }

    [Serializable]
    public class sPlayedQuest:sDataItem
    {
        public long finishTime;
        public string questType;
    }

    public class sPlayerQuests
    {
        public long lastUpdateTime;
        public bool isDeclinedToday;
        public List<sPlayerDailyQuest> currentQuests = new List<sPlayerDailyQuest>();
        public List<sPlayedQuest> playedQuests = new List<sPlayedQuest>();
    }

    public abstract class BaseQuest: IChallenge
    {

        protected sPlayerDailyQuest sPlayerData;
        protected sDailyQuest sData;
        public event Action<BaseQuest> Updated;
        public event Action<BaseQuest,TypeOfQuestState> StateChanged;

        private TypeOfQuestState state;

        public string DataId {get { return sPlayerData.dataId; } }

        public int SoftReward
        {
            get { return sPlayerData.reward; }
        }

        /// <summary>
        /// Quests pay only soft currency, so HardReward is always 0.
        /// </summary>
        public int HardReward
        {
            get { return 0; }
        }

        /// <summary>
        /// Equal values are ignored. Reaching neededAmount moves the quest to finished, which
        /// raises StateChanged instead of Updated: with neededAmount 5, going from 4 to 5 finishes
        /// it, while 3 to 4 only raises Updated. Further increases after finishing reach the State
        /// setter, which ignores the repeated value.
        /// </summary>
        public int CurrentAmount
        {
            get { return sPlayerData.currentAmount; }
            set
            {
                if (sPlayerData.currentAmount == value)
                {
                    return;
                }
                sPlayerData.currentAmount = value;
                if (sPlayerData.currentAmount >= sPlayerData.neededAmount)
                {
                    State = TypeOfQuestState.finished;
                }
                else
                {
                    OnUpdated();
                }
            }
        }

        public int TargetAmount
        {
            get { return sPlayerData.neededAmount; }
        }

        public string TargetId
        {
            get { return sPlayerData.targetId; }
        }

        public float NormalizedAmount { get; private set; }

        /// <summary>
        /// Writes the state name into the player record first, so the save stays in step. Entering
        /// progress restarts startTime at the current server time, while declined and finished call
        /// Uninit. Every state except progress is sent to analytics, then OnStateChanged runs
        /// before the StateChanged event.
        /// </summary>
        public TypeOfQuestState State
        {
            get { return state; }
            set
            {
                if (state == value)
                {
                    return;
                }
                state = value;
                 sPlayerData.state = state.ToString();
                switch (state)
                {
                    case TypeOfQuestState.progress:
                        DateTime currentTime = BAT.Backend.BackendManager.Instance.CurrentServerTime;
                        InitTime(currentTime);
                        break;
                    case TypeOfQuestState.declined:
                        Uninit();
                        break;
                    case TypeOfQuestState.finished:
                        Uninit();
                        break;
                    case TypeOfQuestState.rewarded:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (state != TypeOfQuestState.progress)
                {
                    AnalyticsWrapper.DesignEvent("daily_quest", DataId, state.ToString(), 0);
                }
                OnStateChanged();
                if (StateChanged != null)
                {
                    StateChanged(this, state);
                }
            }
        }

        protected virtual void OnStateChanged()
        {
            
        }

        /// <summary>
        /// Must run before any other member, since all of them read sPlayerData. The saved state
        /// goes to the field, not the property, so loading raises no events or analytics; an
        /// unreadable state falls back to progress. Only quests in progress call OnInit, so
        /// finished, declined or rewarded quests do not start tracking.
        /// </summary>
        public void Init(sDailyQuest sDQuest, sPlayerDailyQuest sPlayerDQuest)
        {
            sData = sDQuest;
            sPlayerData = sPlayerDQuest;
            if (!StringExt.TryParseToEnum(sPlayerData.state, out state, true))
            {
                state = TypeOfQuestState.progress;
            }
            if (state == TypeOfQuestState.progress)
            {
                // Converts the saved file time and writes it back through InitTime, leaving
                // startTime as saved.
                DateTime time = DateTime.FromFileTimeUtc(sPlayerData.startTime);
                InitTime(time);
                OnInit();
            }
        }

        /// <summary>
        /// Hook for derived types; the State setter calls it on declined and finished.
        /// </summary>
        public virtual void Uninit()
        {
        }

        protected virtual void OnInit()
        {
            
        }

        private void InitTime(DateTime currentTime)
        {
            sPlayerData.startTime = currentTime.ToFileTimeUtc();
        }

        public sDailyQuest DailyQuestData
        {
            get { return sData; }
        }

        public sPlayerDailyQuest PlayerQuestData
        {
            get { return sPlayerData; }
        }

        protected void OnUpdated()
        {
            if (Updated != null)
                Updated(this);
        }

        /// <summary>
        /// Does nothing unless the quest is finished. After paying SoftReward as soft currency it
        /// moves to rewarded, so a second call returns without paying.
        /// </summary>
        public void RewardPlayer()
        {
            if (State != TypeOfQuestState.finished)
            {
                return;
            }
            Singleton<PlayerManager>.Instance.AddCurrencyAmount(new BAT.Backend.CurrencyAmount(){currencyId = "soft", amount = SoftReward}, this.sData.dataId, "daily_quest");
            State = TypeOfQuestState.rewarded;            
        }
    }
}
