/*
 * Shows the details popup for one ability upgrade and runs the upgrade through an animation. Show
 * fills the header from the given GuiAbilityUpgrade, sets the upgrade button's state, and lists
 * the upgrade's effects as rows. Pressing the button plays a Spine animation. When that animation
 * completes, its parent object is hidden and the callback passed to Show is invoked with the same
 * button. The button and callback stored by Show are shared by the click, animation and completion
 * handlers, so Show has to run before the button can be pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    [Serializable]
    public class GuiAbilityUpgradePopup : GuiPopupBase
    {
        /// <summary>
        /// Spine animation names chosen by IsMainUpgrade in ShowUpgradeAnimation; they have to
        /// match animation names in the skeleton used by UpgradeAnimation.
        /// </summary>
        private const string MAIN_ANIM = "main_skill_upgrade";
        private const string ADDITIONAL_ANIM = "additional_skill_upgrade";

        public Image UpgradeIcon;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI UpgradeTitle;
        public TextMeshProUGUI UpgradeDescription;
        public TextMeshProUGUI CostValue;
        public Image Target;

        /// <summary>
        /// Maps a target kind to the sprite shown in Target; ShowUpgrade takes the first entry
        /// whose Target equals the merged spell's PriorityTarget.
        /// </summary>
        public List<TargetIcon> Icons = new List<TargetIcon>();

        /// <summary>
        /// Set by Show to the button that opened the popup; ShowUpgradeAnimation reads
        /// IsMainUpgrade from it, and OnUpgradeButton passes it back to the callback.
        /// </summary>
        private GuiAbilityUpgrade _guiAbilityUpgradeButton;

        public Button UpgradeButton;

        /// <summary>
        /// Effect rows kept across calls; ShowUpgrade fills them from index 0 upward and hides the
        /// rest, so rows left over from a longer earlier list do not stay visible.
        /// </summary>
        private readonly List<GuiSkillEffect> _guiEffects = new List<GuiSkillEffect>();
        /// <summary>
        /// Template row found among the children in OnInit, inactive ones included, and handed to
        /// GetItem for each slot.
        /// </summary>
        private GuiSkillEffect _guiEffectPrefab;

        /// <summary>
        /// Replaced by every Show call and invoked only after the upgrade animation completes, not
        /// on the click itself.
        /// </summary>
        private Action<GuiAbilityUpgrade> upgradeButtonCallback;
        public TextMeshProUGUI Duration;

        protected override void OnInit()
        {
            // The button does not upgrade directly: it starts the animation, and the upgrade
            // callback runs later from OnAnimationComplete.
            UpgradeButton.onClick.AddListener(ShowUpgradeAnimation);

            _guiEffectPrefab = GetComponentInChildren<GuiSkillEffect>(true);

            // Initialize(true) sets up AnimationState, so it has to come before Complete is
            // subscribed.
            UpgradeAnimation.Initialize(true);
            UpgradeAnimation.AnimationState.Complete += OnAnimationComplete;
        }

        /// <summary>
        /// Runs when a track entry of UpgradeAnimation completes; it hides the animation's
        /// container again and then fires the upgrade callback.
        /// </summary>
        private void OnAnimationComplete(Spine.TrackEntry trackEntry)
        {
            UpgradeAnimation.transform.parent.gameObject.SetActive(false);

            OnUpgradeButton();
        }

        public SkeletonGraphic UpgradeAnimation;

        private void ShowUpgradeAnimation()
        {
            // The container is shown before playing so the animation is visible;
            // OnAnimationComplete hides it again.
            UpgradeAnimation.transform.parent.gameObject.SetActive(true);
            string animationName = _guiAbilityUpgradeButton.IsMainUpgrade ? MAIN_ANIM : ADDITIONAL_ANIM;

            // Played once on track 0 without looping, so Complete fires at its end and triggers
            // the upgrade.
            UpgradeAnimation.AnimationState.SetAnimation(0, animationName, false);
        }

        /// <summary>
        /// Stores the button and callback for later clicks and copies text and sprite from the
        /// button at call time, so later changes to the button show only after Show is called
        /// again.
        /// </summary>
        public void Show(GuiAbilityUpgrade button, Action<GuiAbilityUpgrade> upgradeCallback)
        {
            Show();

            upgradeButtonCallback = upgradeCallback;
            _guiAbilityUpgradeButton = button;
            SkillUpgrade skillUpgrade = button.Upgrade;

            UpgradeTitle.text = Singleton<LocalizationManager>.Instance.GetTranslation(skillUpgrade.DataId);
            UpgradeDescription.text = Singleton<LocalizationManager>.Instance.GetDescriptionTranslation(skillUpgrade.DataId);
			UpgradeIcon.sprite = button.Icon.sprite;
		    UpgradeIcon.SetNativeSize();
            LevelText.text = button.CurrentLevelText.text;
            // At max level, where CurrentLevel equals MaxLevel, the level text takes the upgrades
            // screen's SkillPointsValueColor; otherwise it is white.
            LevelText.color = button.CurrentLevel == button.Upgrade.MaxLevel ? Singleton<GuiAbilityUpgradesScreen>.Instance.SkillPointsValueColor : Color.white;

            // With no next level there is nothing left to buy, so the upgrade button is hidden.
            if (button.Upgrade.NextLevelUpgrade == null)
            {
                UpgradeButton.gameObject.SetActive(false);
            }
            else if (button.CanUpgrade)
            {
                UpgradeButton.gameObject.SetActive(true);

                UpgradeButton.interactable = true;
                // Plays the Normal state directly so the button's animator shows the enabled look
                // at once.
                UpgradeButton.animator.Play("Normal");

                CostValue.text = button.Upgrade.NextLevelUpgrade.spellPoints.ToString();
                sMagicUpgrade upgrade = button.Upgrade.NextLevelUpgrade;
            }
            else
            {
                // When CanUpgrade is false, the button stays visible but non-interactable and
                // still shows the next level's cost in spellPoints.
                UpgradeButton.gameObject.SetActive(true);

                UpgradeButton.interactable = false;
                UpgradeButton.animator.Play("Disabled");

                CostValue.text = button.Upgrade.NextLevelUpgrade.spellPoints.ToString();
                sMagicUpgrade upgrade = button.Upgrade.CurrentLevelUprade ?? button.Upgrade.NextLevelUpgrade;
            }

            // Effect rows are built after the button state, from the skill's current level.
            ShowUpgrade();
        }

        /// <summary>
        /// Builds the effect rows for the current level of the stored upgrade. The level's
        /// directUpgrades are merged into a fresh sMagicItem, whose typed part lists are then read.
        /// Each non-empty list is reduced to totals, and each non-zero total gets one row, filled
        /// in a fixed order through a running slot index.
        /// </summary>
        private void ShowUpgrade()
        {
            List<sMagicEffect> upgradeEffects = new List<sMagicEffect>();

            SkillUpgrade skill = _guiAbilityUpgradeButton.Upgrade;

            int level = skill.Level;

            // A skill that has not been learned is at level 0; using level 1 lets the popup
            // preview what the first level gives.
            if (level == 0)
                level++;

            sMagicUpgrade upgrade = skill.GetLevelUpgrade(level);

            sMagicItem skillMagic = new sMagicItem();
            skillMagic.AddMagicParts(upgrade.directUpgrades);

            int guiSkillEffectIndex = 0;

            Target.sprite = Icons.FirstOrDefault(x => x.Target == skillMagic.PriorityTarget).Sprite;
		
			// Duration comes from the priority part when it is an sBuff, as its durationTurns; any
			// other priority part shows 1.
			if (skillMagic.PriorityPart is sBuff)
			{
				sBuff priorityBuff = (sBuff)skillMagic.PriorityPart;
				Duration.text = priorityBuff.durationTurns.ToString();
			}
			else
			{
				Duration.text = "1";
            }
			
            if (skillMagic.Revivals.Count != 0)
            {
                // Revival percentages are summed; for example, parts of 0.25 and 0.25 give 0.5
                // before ToPercent formats it.
                float revival = 0;

                foreach (sRevival revivalPart in skillMagic.Revivals)
                {
                    revival += revivalPart.healthPercent;
                }

                // GetItem supplies the row for this slot from _guiEffects using the template; the
                // index then advances so the next effect gets the next row.
                GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
                guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("revive");
                guiSkillEffect.Value.text = string.Format("{0}%", revival.ToPercent());
                guiSkillEffectIndex++;
            }

            if (skillMagic.SpellDamages.Count != 0)
            {
                // Damage modifiers combine additively around 1, with each adding its excess over
                // 1: 1.2 and 1.3 give 1 + 0.2 + 0.3 = 1.5.
                float dmg = 1;

                foreach (sSpellDamage parts in skillMagic.SpellDamages)
                {
                    dmg +=  parts.damageModifier - 1;
                }

                GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
                guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("damage");
                guiSkillEffect.Value.text = string.Format("{0}%", dmg.ToPercent());
                guiSkillEffectIndex++;
            }
			
			if (skillMagic.DamageBuffs.Count != 0)
			{
				// Damage buffs combine by multiplication instead, so 1.2 and 1.3 give 1.56; a
				// modifier of 0 is skipped so it does not zero the product.
				float dmg = 1;

                foreach (sDamageBuff parts in skillMagic.DamageBuffs)
				{
                    if (parts.damageModifier != 0)
                    {
                        dmg *= parts.damageModifier;
                    }
				}

				GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
				guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("damageBuff");
				guiSkillEffect.Value.text = string.Format("{0}%", dmg.ToPercent());
				guiSkillEffectIndex++;
			}
			
			if (skillMagic.DefenseBuffs.Count != 0)
			{
				// Defense buffs are summed field by field into a scratch sDefenseBuff, and each
				// non-zero total gets its own row.
				sDefenseBuff defence = new sDefenseBuff();

				foreach (sDefenseBuff dbuff in skillMagic.DefenseBuffs)
				{
					defence.defensePoints += dbuff.defensePoints;
					defence.dodgeChance += dbuff.dodgeChance;
					defence.resist += dbuff.resist;
				}

				if (defence.defensePoints != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("defenseBuff");
					// Defense points are printed as they are, with a percent sign, instead of
					// going through ToPercent like the other rows.
					guiSkillEffect.Value.text = string.Format("{0}%", defence.defensePoints);
					guiSkillEffectIndex++;
				}

				if (defence.dodgeChance != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("dodgeBuff");
					// Dodge goes through ToPercent but is shown without a percent sign.
					guiSkillEffect.Value.text = string.Format("{0}", defence.dodgeChance.ToPercent());
					guiSkillEffectIndex++;
				}

				if (defence.resist != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("resistBuff");
					guiSkillEffect.Value.text = string.Format("{0}%", defence.resist.ToPercent());
					guiSkillEffectIndex++;
				}
			}

			// Critical buff chances and damages are summed; this block and the Criticals block
			// below both write critChance and critDamage rows, so both pairs can appear.
			if (skillMagic.CriticalBuffs.Count != 0)
			{
				sCritical crit = new sCritical();

				foreach (sCriticalBuff cbuff in skillMagic.CriticalBuffs)
				{
					crit.critHitChance += cbuff.critHitChance;
					crit.critHitDamage += cbuff.critHitDamage;
				}

				if (crit.critHitChance != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("critChance");
					guiSkillEffect.Value.text = string.Format("{0}%", crit.critHitChance.ToPercent());
					guiSkillEffectIndex++;
				}

				if (crit.critHitDamage != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("critDamage");
					guiSkillEffect.Value.text = string.Format("{0}%", crit.critHitDamage.ToPercent());
					guiSkillEffectIndex++;
				}
			}

			// Accuracy and stun chance from attack buffs are summed; the accuracy row has no
			// percent sign, and the stun row uses the stunChanceBuff key, while AttackMods below
			// uses stunChance.
			if (skillMagic.AttackBuffs.Count != 0)
			{
				sAttackBuff abuff = new sAttackBuff();

				foreach (sAttackBuff buff in skillMagic.AttackBuffs)
				{
					abuff.accuracy += buff.accuracy;
					abuff.stunChance += buff.stunChance;
				}

				if (abuff.accuracy != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("accuracyBuff");
					guiSkillEffect.Value.text = string.Format("{0}", abuff.accuracy.ToPercent());
					guiSkillEffectIndex++;
				}

				if (abuff.stunChance != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("stunChanceBuff");
					guiSkillEffect.Value.text = string.Format("{0}%", abuff.stunChance.ToPercent());
					guiSkillEffectIndex++;
				}
            }

			if (skillMagic.HealthBuffs.Count != 0)
			{
				sHealthBuff hbuff = new sHealthBuff();

				foreach (sHealthBuff buff in skillMagic.HealthBuffs)
				{
					hbuff.healthMax += buff.healthMax;
					hbuff.healingCoeff += buff.healingCoeff;
				}

				// Healing coefficient and max health are each summed and shown as separate rows,
				// with heal first.
				if (hbuff.healingCoeff != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("heal");
					guiSkillEffect.Value.text = string.Format("{0}%", hbuff.healingCoeff.ToPercent());
					guiSkillEffectIndex++;
				}

				if (hbuff.healthMax != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("healthBuff");
					guiSkillEffect.Value.text = string.Format("{0}%", hbuff.healthMax.ToPercent());
					guiSkillEffectIndex++;
				}
			}
			
			if (skillMagic.InitiativeBuffs.Count != 0)
			{
				// Initiative points are integers and are shown as a plain sum, so 2 and 3 give 5,
				// with no percent formatting.
				int pts = 0;

				foreach (sInitiativeBuff initiativeBuff in skillMagic.InitiativeBuffs)
				{
					pts += initiativeBuff.initiativePoints;
				}

				if (pts != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("initiativeBuff");
					guiSkillEffect.Value.text = string.Format("{0}", pts);
					guiSkillEffectIndex++;
				}
			}
			
			if (skillMagic.StatusEffects.Count != 0)
			{
				// Status effects are deduplicated by effectName in first-seen order, so the same
				// effect coming from several parts gives one row with an empty value.
				List<string> effects = new List<string>(); 

				foreach (sStatusEffect statusEffect in skillMagic.StatusEffects)
				{
					if (!effects.Contains(statusEffect.effectName))
					{
						effects.Add(statusEffect.effectName);
					}
				}

				foreach (string effectName in effects)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation(effectName);
					guiSkillEffect.Value.text = string.Empty;
					guiSkillEffectIndex++;
				}
			}
			
			if (skillMagic.Criticals.Count != 0)
			{
				sCritical crit = new sCritical();

				foreach (sCritical critical in skillMagic.Criticals)
				{
					// Criticals are combined with sCritical's + operator rather than field by
					// field.
					crit += critical;
				}

				if (crit.critHitChance != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("critChance");
					guiSkillEffect.Value.text = string.Format("{0}%", crit.critHitChance.ToPercent());
					guiSkillEffectIndex++;
				}

				if (crit.critHitDamage != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("critDamage");
					guiSkillEffect.Value.text = string.Format("{0}%", crit.critHitDamage.ToPercent());
					guiSkillEffectIndex++;
				}
			}

			if (skillMagic.AttackMods.Count != 0)
			{
				sAttackMod attackmod = new sAttackMod();

				foreach (sAttackMod mod in skillMagic.AttackMods)
				{
					// Attack mods are combined with sAttackMod's + operator, and then accuracy and
					// stun chance get separate rows.
					attackmod += mod;
				}

				if (attackmod.accuracy != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("accuracyBuff");
					guiSkillEffect.Value.text = string.Format("{0}", attackmod.accuracy.ToPercent());
					guiSkillEffectIndex++;
				}

				if (attackmod.stunChance != 0)
				{
					GuiSkillEffect guiSkillEffect = _guiEffects.GetItem(_guiEffectPrefab, guiSkillEffectIndex);
					guiSkillEffect.Title.text = Singleton<LocalizationManager>.Instance.GetTranslation("stunChance");
					guiSkillEffect.Value.text = string.Format("{0}%", attackmod.stunChance.ToPercent());
					guiSkillEffectIndex++;
				}
			}

			// Rows past the last one filled are hidden, so after a spell with fewer effects the
			// extra rows from an earlier Show disappear.
			for (int i = guiSkillEffectIndex; i < _guiEffects.Count; i++)
			{
				_guiEffects[i].gameObject.SetActive(false);
			}
		}

        /// <summary>
        /// Invoked from OnAnimationComplete; it does nothing when Show was given a null callback.
        /// </summary>
        private void OnUpgradeButton()
        {
            if (upgradeButtonCallback != null)
            {
                upgradeButtonCallback(_guiAbilityUpgradeButton);
            }
        }
    }
}
