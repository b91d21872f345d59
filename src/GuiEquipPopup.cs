/*
 * Shows a popup for one equipment slot and handles upgrading or equipping it. Show copies the
 * slot's title, icon and localized description, then UpdateParameters decides which buttons appear
 * and fills the stat rows through SetMainParameters. Upgrade checks soft currency and, once the
 * backend upgrade has run, plays a Spine animation; its Complete event refreshes the stats and
 * calls UpgradeCallback. Put-on plays a separate equip animation and asks the parent screen to
 * equip the item, and the parent's character text is refreshed when that animation ends. Show runs
 * Init first, which wires the buttons and animation events and caches the colors.
 */
namespace BAT
{
	using System;
	using System.Linq;
	using BAT.Backend;
	using Spine.Unity;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiEquipPopup : MonoBehaviour
	{
		/// <summary>
		/// Animation name in the upgrade skeleton, played once per upgrade by ShowUpgradeAnimation.
		/// </summary>
		const	 string						UPGRADE_ANIM						= "item_upgrade";
		const	 float						EPSILON								= 0.0001f;

				GuiEquipSlot 				_guiSlot;
				/// <summary>
				/// Next-level upgrade data, refreshed by every UpdateParameters call; null when
				/// there is no next level. Upgrade and SetMainParameters both read it.
				/// </summary>
				sEquipmentUpgrade			_upgrade;
				Color						_positiveColor;
				Color						_negativeColor;
				GuiCharacterScreen			_parentScreen;

		public	 TextMeshProUGUI			EquipTitle;
		public	 Image						EquipIcon;
		[Space] public	 GuiTextParameter			Damage;
		public	 GuiTextParameter			Accuracy;
		public	 GuiTextParameter			CritHitChance;
		public	 GuiTextParameter			CritHitDamage;
		public	 GuiTextParameter			StunChance;
		public	 GuiTextParameter			Defence;
		public	 GuiTextParameter			Dodge;
		public	 GuiTextParameter			Health;
		public	 GuiTextParameter			Resist;
		[Space] public	 TextMeshProUGUI			DescriptionText;
		public	 TextMeshProUGUI			EquipSpecialText;
		public	 TextMeshProUGUI			CostText;
		[Space] public	 Button						UpgradeButton;
		public	 Button						PutOnButton;
		public	 Button						CloseButton;
		/// <summary>
		/// Invoked after each upgrade animation completes, once the popup has already shown the new
		/// stats.
		/// </summary>
		[Space] public	 Action						UpgradeCallback;
		public	 SkeletonGraphic			UpgradeAnimation;
		public	 SkeletonGraphic			EquipAnimation;
		/// <summary>
		/// Name of the first animation in the equip skeleton's data, read once in Init and replayed
		/// on every put-on.
		/// </summary>
		string _equipAnimName;

		/// <summary>
		/// Guards Init so listeners and Complete handlers are added only once; without it each Show
		/// would stack duplicates and every handler would run several times.
		/// </summary>
		bool _isInited;

		public bool IsActive => gameObject.activeSelf;

		void Init()
		{
			if (_isInited)
			{
				return;
			}

			_isInited = true;
			UpgradeButton.onClick.AddListener(Upgrade);
			CloseButton.onClick.AddListener(Hide);
			PutOnButton.onClick.AddListener(OnPutOnClick);
			UpgradeAnimation.Initialize(true);
			UpgradeAnimation.AnimationState.Complete += OnAnimationComplete;
			EquipAnimation.Initialize(true);
			EquipAnimation.AnimationState.Complete += OnEquipAnimationComplete;
			_equipAnimName = EquipAnimation.Skeleton.Data.Animations.FirstOrDefault().name;
			_positiveColor = LocalizationManager.Instance.PositiveColor;
			_negativeColor = LocalizationManager.Instance.NegativeColor;
		}

		/// <summary>
		/// The parent is kept for later callbacks: PutOnSelected on equip, SetCharParametersText
		/// after the equip animation, and UpdateButtons on hide.
		/// </summary>
		public void Show(GuiEquipSlot guiEquipSlot, GuiCharacterScreen parent)
		{
			Init();
			gameObject.SetActive(true);
			_parentScreen = parent;
			_guiSlot = guiEquipSlot;
			EquipTitle.text = _guiSlot.Title.text;
			EquipIcon.sprite = _guiSlot.ItemIcon.sprite;
			var eq = _guiSlot.Equipment;
			DescriptionText.text = LocalizationManager.Instance.GetEquipDesctiption(eq.DataId, PlayerManager.Instance.MainCharacter.charClass);

			//special parameters
			sEquipment data = eq.EquipData;
			// Special text appears only when the equipment has at least one onHit or onStrike
			// entry; a null list counts as empty.
			if ((data.onHit != null && data.onHit.Count > 0) || (data.onStrike != null && data.onStrike.Count > 0))
			{
				EquipSpecialText.gameObject.SetActive(true);
				EquipSpecialText.text = LocalizationManager.Instance.GetParametersTranslation(eq.DataId);
			}
			else
			{
				EquipSpecialText.gameObject.SetActive(false);
			}

			UpdateParameters();
			// Both animation containers are hidden on every Show so neither effect is visible when
			// the popup opens.
			UpgradeAnimation.transform.parent.gameObject.SetActive(false);
			EquipAnimation.transform.parent.gameObject.SetActive(false);
		}

		void UpdateParameters()
		{
			_upgrade = _guiSlot.Equipment.GetNextLevelUpgrade();
			// Upgrading needs a next level and enough cards in the slot: with cardsRequired 5, an
			// amount of 5 allows it and 4 hides the button. Money is not checked here but in
			// Upgrade.
			var canUpgrade = _upgrade != null && _upgrade.cardsRequired <= _guiSlot.Equipment.Slot.amount;

			if (!canUpgrade)
			{
				UpgradeButton.gameObject.SetActive(false);
			}
			else
			{
				CostText.text = _upgrade.moneyRequired.ToString();
				UpgradeButton.gameObject.SetActive(true);
			}

			// Put-on is offered only while this equipment is not in the active set.
			var isActive = PlayerManager.Instance.EquipmentInventory.IsActive(_guiSlot.Equipment);
			PutOnButton.gameObject.SetActive(!isActive);

			SetMainParameters(canUpgrade);
		}

		/// <summary>
		/// The equip animation starts before the parent equips; the parent's stat text is refreshed
		/// only when the animation completes.
		/// </summary>
		void OnPutOnClick()
		{
			ShowEquipAnimation();
			_parentScreen.PutOnSelected();
			PutOnButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Having exactly moneyRequired is enough. If the player is short, the no-money popup opens
		/// with Hide as its callback. The button is shown only when UpdateParameters found a
		/// non-null _upgrade.
		/// </summary>
		public void Upgrade()
		{
			int playerMoney = PlayerManager.Instance.SoftCurrency;
			var moneyDef = new CurrencyAmount {currencyId = "soft", amount = _upgrade.moneyRequired};
			if (playerMoney >= _upgrade.moneyRequired)
			{
				OnConfirm(true);
			} else
			{
				GuiNoMoneyMenuPopup.Instance.Show(moneyDef.currencyId, Hide);
			}
		}

		/// <summary>
		/// A false confirm does nothing. The slot is marked as seen, so the new-item mark always
		/// turns off after an upgrade.
		/// </summary>
		void OnConfirm(bool isConfirm)
		{
			if (!isConfirm)
				return;
			PlayerManager.Instance.UpgradeEquip(_guiSlot.Equipment);
			_guiSlot.Equipment.Slot.age = TypeOfInfoAge.seenInfo;
			_guiSlot.NewMark.enabled = _guiSlot.Equipment.Slot.age != TypeOfInfoAge.seenInfo;
			ShowUpgradeAnimation();
		}

		void ShowUpgradeAnimation()
		{
			UpgradeAnimation.transform.parent.gameObject.SetActive(true);
			UpgradeAnimation.AnimationState.SetAnimation(0, UPGRADE_ANIM, false);
		}

		void ShowEquipAnimation()
		{
			EquipAnimation.transform.parent.gameObject.SetActive(true);
			// Places the equip effect on the icon's world position before it plays.
			EquipAnimation.transform.position = EquipIcon.transform.position;
			EquipAnimation.AnimationState.SetAnimation(0, _equipAnimName, false);
		}

		void OnEquipAnimationComplete(Spine.TrackEntry trackEntry)
		{
			EquipAnimation.transform.parent.gameObject.SetActive(false);
			_parentScreen.SetCharParametersText();
		}

		/// <summary>
		/// UpdateParameters runs first so the popup shows the new level and the next upgrade before
		/// the container is hidden and the callback fires.
		/// </summary>
		void OnAnimationComplete(Spine.TrackEntry trackEntry)
		{
			UpdateParameters();
			UpgradeAnimation.transform.parent.gameObject.SetActive(false);
			UpgradeCallback();
		}

		/// <summary>
		/// Lets the parent screen refresh its buttons after the popup closes.
		/// </summary>
		void Hide()
		{
			gameObject.SetActive(false);
			_parentScreen.UpdateButtons();
		}

		/// <summary>
		/// Fractional stats are shown as whole numbers by multiplying by 100 and rounding. Each
		/// upgrade delta is next level minus current level, or zero when no upgrade is possible. A
		/// row is shown when its current value or its delta is nonzero. For example, dodge 0.15
		/// rising to 0.2 is shown as 15(+5).
		/// </summary>
		void SetMainParameters(bool canUpgrade)
		{
			var curData = _guiSlot.Equipment.EquipData;
			int accuracy = Mathf.RoundToInt(curData.attack.accuracy * 100);
			int critHit = Mathf.RoundToInt(curData.critical.critHitChance * 100);
			int critHitDmg = Mathf.RoundToInt(curData.critical.critHitDamage * 100);
			int stunChance = Mathf.RoundToInt(curData.attack.stunChance * 100);
			int dodgeChance = Mathf.RoundToInt(curData.defense.dodgeChance * 100);
			int resist = Mathf.RoundToInt(curData.defense.resist * 100);
			int dmgMaxUpgraded, dmgMinUpgraded, hpUpgraded, defenceUpgraded,
				dodgeUpgraded, resistUpgraded, critChanceUpgraded, critDmgUpgraded, stunChanceUpgraded, accuracyUpgraded;
			if (canUpgrade)
			{
				dmgMaxUpgraded = _upgrade.damage.maxDmg - curData.damage.maxDmg;
				dmgMinUpgraded = _upgrade.damage.minDmg - curData.damage.minDmg;
				hpUpgraded = _upgrade.health.healthMax - curData.health.healthMax;
				defenceUpgraded = _upgrade.defense.defensePoints - curData.defense.defensePoints;
				dodgeUpgraded = Mathf.RoundToInt((_upgrade.defense.dodgeChance - curData.defense.dodgeChance) * 100);
				resistUpgraded = Mathf.RoundToInt((_upgrade.defense.resist - curData.defense.resist) * 100);
				critChanceUpgraded = Mathf.RoundToInt((_upgrade.critical.critHitChance - curData.critical.critHitChance) * 100);
				critDmgUpgraded = Mathf.RoundToInt((_upgrade.critical.critHitDamage - curData.critical.critHitDamage) * 100);
				stunChanceUpgraded = Mathf.RoundToInt((_upgrade.attack.stunChance - curData.attack.stunChance) * 100);
				accuracyUpgraded = Mathf.RoundToInt((_upgrade.attack.accuracy - curData.attack.accuracy) * 100);
			}
			else
			{
				accuracyUpgraded = stunChanceUpgraded = critDmgUpgraded = critChanceUpgraded = resistUpgraded = dodgeUpgraded = defenceUpgraded = hpUpgraded = dmgMinUpgraded = dmgMaxUpgraded = 0;
			}

			// Damage is shown as min(delta)-max(delta): min 10 and max 20 with the next level at
			// 12 and 25 gives 10(+2)-20(+5).
			if (curData.damage.maxDmg != 0 || curData.damage.minDmg != 0 || dmgMinUpgraded != 0 || dmgMaxUpgraded != 0)
			{
				Damage.gameObject.SetActive(true);
				Damage.ParameterValue.text = $"{curData.damage.minDmg}{ToColorString(dmgMinUpgraded)}-{curData.damage.maxDmg}{ToColorString(dmgMaxUpgraded)}";
			}
			else
			{
				Damage.gameObject.SetActive(false);
			}

			if (accuracy != 0 || accuracyUpgraded != 0)
			{
				Accuracy.gameObject.SetActive(true);
				Accuracy.ParameterValue.text = $"{accuracy}{ToColorString(accuracyUpgraded)}";
			}
			else
			{
				Accuracy.gameObject.SetActive(false);
			}

			if (critHit != 0 || critChanceUpgraded != 0)
			{
				CritHitChance.gameObject.SetActive(true);
				CritHitChance.ParameterValue.text = $"{critHit}{ToColorString(critChanceUpgraded)}%";
			}
			else
			{
				CritHitChance.gameObject.SetActive(false);
			}

			if (critHitDmg != 0 || critDmgUpgraded != 0)
			{
				CritHitDamage.gameObject.SetActive(true);
				CritHitDamage.ParameterValue.text = $"{critHitDmg}{ToColorString(critDmgUpgraded)}%";
			}
			else
			{
				CritHitDamage.gameObject.SetActive(false);
			}

			if (stunChance != 0 || stunChanceUpgraded != 0)
			{
				StunChance.gameObject.SetActive(true);
				StunChance.ParameterValue.text = $"{stunChance}{ToColorString(stunChanceUpgraded)}%";
			}
			else
			{
				StunChance.gameObject.SetActive(false);
			}

			if (curData.health.healthMax != 0 || hpUpgraded != 0)
			{
				Health.gameObject.SetActive(true);
				Health.ParameterValue.text = $"{curData.health.healthMax}{ToColorString(hpUpgraded)}";
			}
			else
			{
				Health.gameObject.SetActive(false);
			}

			if (curData.defense.defensePoints != 0 || defenceUpgraded != 0)
			{
				Defence.gameObject.SetActive(true);
				Defence.ParameterValue.text = $"{curData.defense.defensePoints}{ToColorString(defenceUpgraded)}";
			}
			else
			{
				Defence.gameObject.SetActive(false);
			}

			if (dodgeChance != 0 || dodgeUpgraded != 0)
			{
				Dodge.gameObject.SetActive(true);
				Dodge.ParameterValue.text = $"{dodgeChance}{ToColorString(dodgeUpgraded)}";
			}
			else
			{
				Dodge.gameObject.SetActive(false);
			}

			if (resist != 0 || resistUpgraded != 0)
			{
				Resist.gameObject.SetActive(true);
				Resist.ParameterValue.text = $"{resist}{ToColorString(resistUpgraded)}%";
			}
			else
			{
				Resist.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Zero gives an empty string, so unchanged stats show no bracket. 5 gives "(+5)" and -3
		/// gives "(-3)", with the signed number colored positive or negative.
		/// </summary>
		string ToColorString(int value)
		{
			if (value == 0)
				return string.Empty;
			if (value > 0)
				return "(" + ("+" + value).ToStringColorize(_positiveColor) + ")";
			return $"({value.ToString().ToStringColorize(_negativeColor)})";
		}
	}
}
