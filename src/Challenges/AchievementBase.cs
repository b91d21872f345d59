/*
 * Base for achievements. It holds the definition and the saved progress record, and subclasses
 * count events by setting CurrentAmount. Init restores progress and state, then calls OnInit only
 * while the achievement is in progress. Reaching the target amount moves State to finished, whose
 * setter calls Uninit so the subclass stops listening; RewardPlayer then pays the rewards and
 * moves State to rewarded. Every State change is written into the progress record as text and
 * raised through StateChanged.
 */
using System;

namespace BAT.Challenges
{
    public abstract class AchievementBase : IChallenge
    {
        public abstract TypeOfAchievement AchType 
        {
            get;
        }

        /// <summary>
        /// progress is the same object passed to Init when one was given, so changes made here land
        /// in the caller's saved data.
        /// </summary>
        protected sAchievement achData;
        protected sAchProgress progress;
        private TypeOfAchState state = TypeOfAchState.progress;
        private TypeOfAchievement achType;
        private string chapterId;

        public event Action<AchievementBase> Updated;

        public event Action<AchievementBase, TypeOfAchState> StateChanged;

        /// <summary>
        /// Progress from 0 to 1 for display, where a target of zero or less counts as complete. For
        /// example, 2 of 5 gives 0.4 and 7 of 5 gives 1.
        /// </summary>
        public float NormalizedAmount
        {
            get
            {
                if (achData.amount <= 0)
                {
                    return 1;
                }
                return UnityEngine.Mathf.Clamp01((float)progress.amount / achData.amount);
            }
        }

        /// <summary>
        /// Unclamped ratio; 7 of 5 gives 1.4.
        /// </summary>
        public float NormalizedProgress
        {
            get
            {
                return (float)progress.amount / achData.amount;
            }
        }

        public string ChapterId
        {
            get
            {
                return chapterId;
            }
        }

        public string DataId
        {
            get
            {
                return achData.achId;
            }
        }

        public int SoftReward
        {
            get
            {
                return achData.achReward.soft;
            }
        }

        public int HardReward
        {
            get
            {
                return achData.achReward.hard;
            }
        }

        /// <summary>
        /// Setting the current value again does nothing. Updated fires before the finish check, so
        /// listeners see the new amount while the state is still progress. Once the amount reaches
        /// TargetAmount, State becomes finished. Lowering the amount never moves the state back.
        /// </summary>
        public int CurrentAmount
        {
            get
            {
                return progress.amount;
            }
            set
            {
                if (progress.amount == value)
                {
                    return;
                }
                progress.amount = value;
                Action<AchievementBase> handler = Updated;
                if (handler != null)
                {
                    handler(this);
                }
                if (progress.amount >= achData.amount && State == TypeOfAchState.progress)
                {
                    State = TypeOfAchState.finished;
                }
            }
        }

        public int TargetAmount
        {
            get 
            {
                return achData.amount;
            }
        }

        public string TargetId
        {
            get
            {
                return achData.targetId;
            }
        }

        /// <summary>
        /// Ignores repeats and stores the new state's name in progress.state for saving. Finished
        /// and rewarded both call Uninit. Any state other than progress is sent as an analytics
        /// design event before OnStateChanged and StateChanged run.
        /// </summary>
        public TypeOfAchState State
        {
            get
            {
                return state;
            }
            set
            {
                if (state == value)
                {
                    return;
                }
                state = value;
                progress.state = state.ToString();
                switch (state)
                {
                    case TypeOfAchState.progress:
                        break;
                    case TypeOfAchState.finished:
                        Uninit();
                        break;
                    case TypeOfAchState.rewarded:
                        Uninit();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (state != TypeOfAchState.progress)
                {
                    AnalyticsWrapper.DesignEvent("achievement", DataId, state.ToString(), 0);
                }
                OnStateChanged();
                Action<AchievementBase, TypeOfAchState> handler = StateChanged;
                if (handler != null)
                {
                    handler(this, state);
                }
            }
        }

        protected virtual void OnStateChanged()
        {
        }

        /// <summary>
        /// A null achProgress starts a fresh record for this achievement ID with a zero amount. A
        /// missing or unparsable state string falls back to progress. The state is restored into
        /// the field directly, bypassing the State setter, so loading fires no analytics and no
        /// StateChanged.
        /// </summary>
        public void Init(sAchievement achievement, sAchProgress achProgress, string chapterId)
        {
            achData = achievement;
            this.chapterId = chapterId;
            progress = achProgress;
            if (progress == null)
            {
                progress = new sAchProgress();
                progress.achId = achData.achId;
            }
            if (!StringExt.TryParseToEnum<TypeOfAchState>(progress.state, out state, true))
            {
                state = TypeOfAchState.progress;
            }
            // Saved progress that already meets the target finishes at once. Only an achievement
            // still in progress subscribes via OnInit: a finished or rewarded one never reaches
            // Uninit again.
            if (state == TypeOfAchState.progress && progress.amount >= achData.amount)
            {
                State = TypeOfAchState.finished;
            }
            if (state == TypeOfAchState.progress)
            {
                OnInit();
            }
        }

        public virtual void Uninit()
        {
        }

        protected virtual void OnInit()
        {
        }

        /// <summary>
        /// Acts only from finished; once rewarded, later calls return early, so rewards are paid
        /// once. Soft and hard rewards are added only when positive, each passed with the
        /// achievement ID and "achievement". Only these two reward kinds are paid here.
        /// </summary>
        public void RewardPlayer()
        {
            if (State != TypeOfAchState.finished)
            {
                return;
            }
            PlayerManager inst = PlayerManager.Instance;
            if (SoftReward > 0)
            {
                BAT.Backend.CurrencyAmount softReward = new BAT.Backend.CurrencyAmount
                {
                    currencyId = "soft",
                    amount = SoftReward
                };
                inst.AddCurrencyAmount(softReward, achData.achId, "achievement");
            }
            if (HardReward > 0)
            {
                BAT.Backend.CurrencyAmount hardReward = new BAT.Backend.CurrencyAmount
                {
                    currencyId = "hard",
                    amount = HardReward
                };
                inst.AddCurrencyAmount(hardReward, achData.achId, "achievement");
            }
            State = TypeOfAchState.rewarded;
        }
    }
}
