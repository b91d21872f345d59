/*
 * Renders one challenge row, either an achievement or a daily quest, and forwards its reward and
 * decline button clicks. SetData fills the title and description from LocalizationManager, then
 * picks visuals by state: progress shows reward amounts and a progress bar, finished swaps the
 * background sprite and shows the reward button, and a rewarded achievement keeps only the
 * finished sprite. Declined or rewarded quests hide the whole row instead. The callbacks passed to
 * SetData are kept only for states whose button is shown, and Awake wires the buttons to private
 * handlers that invoke them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using BAT.Challenges;

namespace BAT
{ 
	public class GuiChallengeItem : AutocachedBehaviour<Image> 
	{
		public TextMeshProUGUI Title;
		public TextMeshProUGUI Description;
		public TextMeshProUGUI SoftReward;
		public TextMeshProUGUI HardReward;
		public Image ProgressImage;
		public TextMeshProUGUI ProgressText;
		/// <summary>
		/// Cleared for a null challenge and set only in the finished state; in other states it
		/// keeps its last value while the reward button is hidden.
		/// </summary>
		private Action<GuiChallengeItem> rewardCallback;
	    /// <summary>
	    /// Set only for quests in progress when the player has not declined today; cleared on every
	    /// other call.
	    /// </summary>
	    private Action<GuiChallengeItem> declineCallback;
        public Button RewardButton;
        public Button DeclineButton;
        public Sprite ProgressSprite;
		public Sprite FinishedSprite;

        private IChallenge challenge;

        private void Awake()
        {
            RewardButton.onClick.AddListener(OnRewardButtonClick);
            DeclineButton.onClick.AddListener(OnDeclineButtonClick);
        }

        public IChallenge Challenge
		{
			get { return challenge; }
		}

	    /// <summary>
	    /// A null challenge clears both callbacks and returns, leaving the visuals as they were.
	    /// isDeclinedToday defaults to true, so callers that omit it never show the decline button.
	    /// </summary>
	    public void SetData(IChallenge challenge, Action<GuiChallengeItem> rewardButtonCallback, Action<GuiChallengeItem> declineButtonCallback, bool isDeclinedToday = true)
	    {
		    this.challenge = challenge;
		    if (challenge == null)
		    {
			    rewardCallback = null;
			    declineCallback = null;
			    return;
		    }
            
		    string title, description;
		    Singleton<LocalizationManager>.Instance.GetChallengeTranslations(challenge, out title, out description);
		    Title.text = title;
		    Description.text = description;


		    int current = challenge.CurrentAmount;
		    int target = challenge.TargetAmount;
		    // Achievements never offer a decline, so the button and its callback are reset before
		    // the state switch.
		    AchievementBase ach = challenge as AchievementBase;
		    if (ach != null)
		    {
                DeclineButton.gameObject.SetActive(false);
                declineCallback = null;
                switch (ach.State)
			    {
				    case TypeOfAchState.progress:
                        if (challenge.SoftReward != 0)
                        {
                            SoftReward.gameObject.SetActive(true);
                            SoftReward.text = challenge.SoftReward.ToPowerString();
                        }
                        else
                        {
                            SoftReward.gameObject.SetActive(false);
                        }
                        if (challenge.HardReward != 0)
                        {
                            HardReward.gameObject.SetActive(true);
                            HardReward.text = challenge.HardReward.ToPowerString();
                        }
                        else
                        {
                            HardReward.gameObject.SetActive(false);
                        }
                        Cached.sprite = ProgressSprite;
					    RewardButton.gameObject.SetActive(false);
					    ProgressText.text = string.Format("{0}/{1}", current, target);
					    // The float cast avoids integer division: 3 of 10 fills 0.3, and amounts
					    // above the target clamp to a full bar.
					    ProgressImage.fillAmount = Mathf.Clamp01((float) current / target);
					    ProgressImage.transform.parent.gameObject.SetActive(true);
					    break;
				    case TypeOfAchState.finished:
                        if (challenge.SoftReward != 0)
                        {
                            SoftReward.gameObject.SetActive(true);
                            SoftReward.text = challenge.SoftReward.ToPowerString();
                        }
                        else
                        {
                            SoftReward.gameObject.SetActive(false);
                        }
                        if (challenge.HardReward != 0)
                        {
                            HardReward.gameObject.SetActive(true);
                            HardReward.text = challenge.HardReward.ToPowerString();
                        }
                        else
                        {
                            HardReward.gameObject.SetActive(false);
                        }
                        Cached.sprite = FinishedSprite;
					    RewardButton.gameObject.SetActive(true);
					    rewardCallback = rewardButtonCallback;
					    ProgressImage.transform.parent.gameObject.SetActive(false);
					    break;
				    // Rewarded achievements stay visible in the list, with no reward amounts or
				    // button.
				    case TypeOfAchState.rewarded:
                        SoftReward.gameObject.SetActive(false);
                        HardReward.gameObject.SetActive(false);
					    RewardButton.gameObject.SetActive(false);
					    Cached.sprite = FinishedSprite;
					    ProgressImage.transform.parent.gameObject.SetActive(false);
					    break;
			    }
		    }
		    else
		    {
		        // A challenge that is neither an achievement nor a quest only gets its title and
		        // description updated.
		        BaseQuest quest = challenge as BaseQuest;
		        if (quest != null)
		        {
		            GameObject declineButtonGo = DeclineButton.gameObject;
                    declineButtonGo.SetActive(false);
                    declineCallback = null;
                    switch (quest.State)
                    {
                        case TypeOfQuestState.progress:
                            if (challenge.SoftReward != 0)
                            {
                                SoftReward.gameObject.SetActive(true);
                                SoftReward.text = challenge.SoftReward.ToPowerString();
                            }
                            else
                            {
                                SoftReward.gameObject.SetActive(false);
                            }
                            if (challenge.HardReward != 0)
                            {
                                HardReward.gameObject.SetActive(true);
                                HardReward.text = challenge.HardReward.ToPowerString();
                            }
                            else
                            {
                                HardReward.gameObject.SetActive(false);
                            }
                            Cached.sprite = ProgressSprite;
                            RewardButton.gameObject.SetActive(false);
                            ProgressText.text = string.Format("{0}/{1}", current, target);
                            ProgressImage.fillAmount = Mathf.Clamp01((float)current / target);
                            ProgressImage.transform.parent.gameObject.SetActive(true);
                            // The decline offer appears only while the player still has a decline
                            // left today.
                            if (!isDeclinedToday)
                            {
                                declineButtonGo.SetActive(true);
                                declineCallback = declineButtonCallback;
                            }
                            break;
                        // Declined and rewarded quests deactivate the row itself;
                        // GuiChallengesScreen.GetGuiItem activates it again when the slot is
                        // reused.
                        case TypeOfQuestState.declined:
                            gameObject.SetActive(false);
		                    break;
                        case TypeOfQuestState.finished:
                            if (challenge.SoftReward != 0)
                            {
                                SoftReward.gameObject.SetActive(true);
                                SoftReward.text = challenge.SoftReward.ToPowerString();
                            }
                            else
                            {
                                SoftReward.gameObject.SetActive(false);
                            }
                            if (challenge.HardReward != 0)
                            {
                                HardReward.gameObject.SetActive(true);
                                HardReward.text = challenge.HardReward.ToPowerString();
                            }
                            else
                            {
                                HardReward.gameObject.SetActive(false);
                            }
                            Cached.sprite = FinishedSprite;
                            RewardButton.gameObject.SetActive(true);
                            rewardCallback = rewardButtonCallback;
                            ProgressImage.transform.parent.gameObject.SetActive(false);
		                    break;
                        case TypeOfQuestState.rewarded:
                            gameObject.SetActive(false);
		                    break;
		            }
		        }
		    }
	    }

	    /// <summary>
	    /// Clicks do nothing when no callback is stored for the current state.
	    /// </summary>
	    private void OnDeclineButtonClick()
	    {
	        if (declineCallback != null)
	        {
	            declineCallback(this);
	        }
        }

        private void OnRewardButtonClick()
	    {
	        if (rewardCallback != null)
	        {
	            rewardCallback(this);
	        }
	    }
	}
}
