/*
 * Drives one button on the ability-upgrade screen: Init binds a skill upgrade and a click
 * callback, and UpdateView redraws the icon, level text, lock and the CanUpgrade flag from the
 * upgrade and from the player's level and spell points. Awake wires the button to OnButtonClick,
 * which hands this item to the callback. A null upgrade hides the item instead.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

namespace BAT
{
	public class GuiAbilityUpgrade : AutocachedBehaviour<Button>
	{
		public Image Icon;
		public Image Lock;
		public TextMeshProUGUI RequiredLevel;
		public TextMeshProUGUI CurrentLevelText;
		public bool IsMainUpgrade;

		public SkillUpgrade Upgrade { get; private set; }
		public bool CanUpgrade { get; private set; }

		private Action<GuiAbilityUpgrade> clickCallback;
		private int currentLevel;

		public int CurrentLevel { get { return currentLevel; } }

		void Awake()
		{
			Cached.onClick.AddListener(OnButtonClick);
		}

		/// <summary>
		/// A null upgrade clears the binding and deactivates the whole GameObject, so the click
		/// callback is dropped as well.
		/// </summary>
		public void Init(SkillUpgrade upgrade, Action<GuiAbilityUpgrade> callback)
		{
			if(upgrade == null)
			{
				DisableView();
				return;
			}
			Upgrade = upgrade;
			clickCallback = callback;
			UpdateView();
		}

		public void UpdateView()
		{
			if(Upgrade == null)
			{
				return;
			}
			Sprite sprite = Singleton<ResourcesManager>.Instance.GetSpellSprite(Upgrade.DataId);
			if(sprite != null)
			{
				Icon.sprite = sprite;
			}
			currentLevel = Upgrade.Level;
			// The main upgrade shows one extra level on both sides of the text: Level 2 of
			// MaxLevel 5 reads "3/6", while other upgrades read "2/5".
			int bonusLevel = (IsMainUpgrade ? 1 : 0);
			CurrentLevelText.text = string.Format("{0}/{1}", currentLevel + bonusLevel, Upgrade.MaxLevel + bonusLevel);
			CurrentLevelText.color = (currentLevel == Upgrade.MaxLevel ? Singleton<GuiAbilityUpgradesScreen>.Instance.SkillPointsValueColor : Color.white);
			if(currentLevel != 0 || IsMainUpgrade)
			{
				SetIconActive();
			}else
			{
				SetIconInactive();
			}
			sMagicUpgrade nextLvl = Upgrade.NextLevelUpgrade;
			// CanUpgrade is reset first, so it stays false unless a next level exists, the
			// player's level reaches that level's lvlAvailable and enough spell points remain.
			CanUpgrade = false;
			if(nextLvl == null)
			{
				RequiredLevel.gameObject.SetActive(false);
				Lock.gameObject.SetActive(false);
			}else
			{
				if(nextLvl.lvlAvailable > Singleton<PlayerManager>.Instance.CurrentLevel)
				{
					Lock.gameObject.SetActive(true);
					RequiredLevel.gameObject.SetActive(true);
					RequiredLevel.text = string.Format("{0} {1}", Singleton<LocalizationManager>.Instance.GetTranslation("level"), nextLvl.lvlAvailable);
				}else
				{
					RequiredLevel.gameObject.SetActive(false);
					Lock.gameObject.SetActive(false);
					int sp = Singleton<PlayerManager>.Instance.SpellPoints;
					CanUpgrade = (Upgrade.NextLevelUpgrade.spellPoints <= sp);
				}
			}
		}

		private void DisableView()
		{
			Upgrade = null;
			clickCallback = null;
			gameObject.SetActive(false);
		}

		private void SetIconActive()
		{
			Icon.material = Singleton<GuiAbilityUpgradesScreen>.Instance.ActiveMaterial;
		}

		private void SetIconInactive()
		{
			Icon.material = Singleton<GuiAbilityUpgradesScreen>.Instance.InactiveMaterial;
		}

		public void OnButtonClick()
		{
			if(clickCallback != null)
			{
				clickCallback(this);
			}
		}
	}
}
