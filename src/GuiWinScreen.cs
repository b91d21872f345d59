/*
 * Runs the mission victory screen. OnShow turns off the attack animator, blurs the background and
 * plays one of two character animations picked at random. When that animation reports its end,
 * AnimatorSetWinScreenData fills in the rewards from the mission's progress reward and then starts
 * the result smiles. The Done button leads to the new-level screen, to finishing a tutorial phase
 * step, or back to the menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BAT {
	public class GuiWinScreen : GuiScreen<GuiWinScreen> {
		public TextMeshProUGUI ExpText;
		public TextMeshProUGUI ExpTitle;
		public TextMeshProUGUI SoftText;
		public TextMeshProUGUI HardText;
		public Image SoftIcon;
		public Image HardIcon;
		public GuiWinLootItem ItemPrefab;
		public Animator SmilesAnimator;
		public Animator WinScreenAnimator;
		public Button DoneButton;
		private const string OneSmile = "WinOneSmileIntro";
		private const string TwoSmile = "WinTwoSmileIntro";
		private const string ThreeSmile = "WinThreeSmileIntro";
		private const string TedAnimation = "WinScreenTed";
		private const string BillAnimation = "WinScreenBill";

		private readonly List<GuiWinLootItem> _guiItems = new List<GuiWinLootItem>();

		protected override void Awake() {
			base.Awake();
			DoneButton.onClick.AddListener(OnDoneButton);
			// The win screen animator must carry an AnimationStateFinish component, because its
			// callback is what triggers the reward display.
			var anim = WinScreenAnimator.GetComponent<AnimationStateFinish>();
			anim.Callback = AnimatorSetWinScreenData;
		}

		/// <summary>
		/// The button is disabled at once so a second tap does nothing; nothing here turns it back
		/// on.
		/// </summary>
		private void OnDoneButton() {
			DoneButton.interactable = false;

			var guiManager = GuiMissionManager.Instance;
			if(guiManager.IsNewLevel) {
				guiManager.CurrentScreen = GuiNewLevelScreen.Instance;
				return;
			}

			// While the hard tutorial is unfinished the menu scene is not loaded, and the current
			// step is finished only at the end of phase 1, 2 or 3.
			var tutManager = Tutorial.TutorialManager.Instance;
			if(!tutManager.IsHardFinished) {
				var tutStep = tutManager.CurrentStep.StepId;
				if(tutStep == "phase1End" || tutStep == "phase2End" || tutStep == "phase3End")
					tutManager.FinishStep(tutManager.CurrentStep.StepData.dataId);
				return;
			}

			GameManager.Instance.LoadScene("menuScene");
		}

		protected override void OnShow() {
			AttackAnimationController.Instance.Animator.enabled = false;
			EnableBlur();

			var rand = UnityEngine.Random.value;
			// A value above 0.5 picks the Ted animation, so each character has about even odds.
			var isTed = rand > 0.5f;
			var animationName = isTed ? TedAnimation : BillAnimation;

			WinScreenAnimator.enabled = true;
			WinScreenAnimator.Play(animationName);

			StartCoroutine(PlayExcellentSound(1f));
		}

		private IEnumerator PlayExcellentSound(float delay) {
			yield return new WaitForSeconds(delay);
			GameSoundManager.Instance.PlayClip("missionWin", TypeOfSound.ui);
		}

		private void AnimatorSetWinScreenData() {
			var missionManager = MissionManager.Instance;
			var className = PlayerManager.Instance.MainCharacter != null ? PlayerManager.Instance.MainCharacter.charClass : "bassist";
			var boosterData = missionManager.SelectedMissionBooster;
			var mission = GameManager.Instance.Mission;

			var questItems = new List<sRewardItem>();
			bool isHard = false, isSoft = false, isExp = false;
			// Reward types that fail to parse are skipped, and a parsed type with no case throws.
			// Soft, hard and exp labels stay hidden when their quantity is zero or they are
			// missing. If a type repeats, its last entry wins.
			foreach(var item in mission.ProgressReward.items) {
				TypeOfReward rewardType;
				if(!item.rewardType.TryParseToEnum(out rewardType, true))
					continue;

				switch(rewardType) {
					case TypeOfReward.soft:
						isSoft = item.quantity != 0;
						SoftText.text = string.Format("+{0}", item.quantity);
						break;
					case TypeOfReward.hard:
						isHard = item.quantity != 0;
						HardText.text = string.Format("+{0}", item.quantity);
						break;
					case TypeOfReward.exp:
						isExp = item.quantity != 0;
						ExpText.text = string.Format("+{0}", item.quantity);
						break;
					case TypeOfReward.consumable:
						break;
					// Each equipment row is a clone of ItemPrefab under the prefab's own parent,
					// with the icon chosen for the main character's class.
					case TypeOfReward.equipment:
						var sprite = ResourcesManager.Instance.GetEquipSprite(item.item, className);
						var itemGui = Instantiate(ItemPrefab);
						itemGui.transform.SetParent(ItemPrefab.transform.parent, false);
						itemGui.gameObject.SetActive(true);
						itemGui.Icon.sprite = sprite;
						itemGui.AmountText.text = "x " + item.quantity;
						_guiItems.Add(itemGui);
						break;
					// Quest items are collected only for a mission that is not yet completed. They
					// are added after the loop, so they appear after all equipment rows.
					case TypeOfReward.questItem:
						if(!mission.IsCompleted)
							questItems.Add(item);
						break;
					case TypeOfReward.energy:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			SoftIcon.enabled = isSoft;
			SoftText.enabled = isSoft;
			HardIcon.enabled = isHard;
			HardText.enabled = isHard;
			ExpTitle.enabled = isExp;
			ExpText.enabled = isExp;

			foreach(var questItem in questItems) {
				var sprite = ResourcesManager.Instance.GetObject<Sprite>(questItem.item, "QuestItems/");
				var itemGui = Instantiate(ItemPrefab);
				itemGui.transform.SetParent(ItemPrefab.transform.parent, false);
				itemGui.gameObject.SetActive(true);
				itemGui.Icon.sprite = sprite;
				itemGui.AmountText.text = "x " + questItem.quantity;
				_guiItems.Add(itemGui);
			}

			SmilesAnimator.enabled = true;
			// The smiles start 0.1 second later. Results 2 and 3 play their own clips, and any
			// other result plays the one-smile clip.
			this.InvokeAction(() => {
				switch(GameManager.Instance.Mission.CalculateResult()) {
					case 2:
						SmilesAnimator.Play(TwoSmile);
						break;
					case 3:
						SmilesAnimator.Play(ThreeSmile);
						break;
					default:
						SmilesAnimator.Play(OneSmile);
						break;
				}
			}, 0.1f);
		}
	}
}
