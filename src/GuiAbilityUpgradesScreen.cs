/*
 * Drives a screen where the player spends spell points on four ability slots or pays to reset them
 * all. Init runs once, from Awake or the first show, and sets up the reset button, its price and a
 * dimmed material. Each show hides the popup and refreshes the point count, the reset button and
 * the four slot widgets from the PlayerManager upgrades. A slot click opens the popup, and a
 * confirmed purchase there calls BuyUpgrade. A reset checks the price, asks for confirmation,
 * charges it, clears the points and re-runs OnShow.
 */
using BAT;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiAbilityUpgradesScreen : GuiScreen<GuiAbilityUpgradesScreen>
    {
        [SerializeField]
        private Material activeMaterial;
        /// <summary>
        /// Built at runtime in Init as a copy of the active material, so its own saturation and
        /// tint do not change the active material.
        /// </summary>
        private Material inactiveMaterial;
        /// <summary>
        /// Exposed by GetGuiUpgrades; after a successful purchase every widget in this list has its
        /// view refreshed.
        /// </summary>
        private List<GuiAbilityUpgrade> _guiUpgrades = new List<GuiAbilityUpgrade>();
        private GuiAbilityUpgradePopup _upgradePopup;

        /// <summary>
        /// Used for the points label only while the spell point balance is above zero; otherwise
        /// the label is white.
        /// </summary>
        public Color SkillPointsValueColor = Color.green;

        public GuiAbilityUpgrade Main1;
        public GuiAbilityUpgrade Main2;
        public GuiAbilityUpgrade Special1;
        public GuiAbilityUpgrade Special2;

        public TMPro.TextMeshProUGUI UpgradePointsValue;
        public TMPro.TextMeshProUGUI NoUpgradePointsMessage;

        /// <summary>
        /// Copied into the inactive material's _Saturation property once, during Init.
        /// </summary>
        [Range(0f, 1f)]
        public float InactiveSaturation;

        public Color InactiveColor = Color.white;

        public Button ResetAbilitiesButton;
        public TMPro.TextMeshProUGUI ResetAbilitiesPrice;
        public Image ResetAbilitiesCurrencyIcon;
        public TMPro.TextMeshProUGUI ResetAbilitiesText;
        /// <summary>
        /// Shop item looked up in Init; its first price entry feeds the price label, the
        /// affordability check and the confirm popup.
        /// </summary>
        private sShopItem resetAbilies;
        public Material ActiveMaterial
        {
            get
            {
                return activeMaterial;
            }
        }

        public Material InactiveMaterial
        {
            get
            {
                return inactiveMaterial;
            }
        }
         
        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        private bool isInited = false;
        /// <summary>
        /// Both Awake and OnShow call this, and the flag makes later calls return at once, so the
        /// click listener is added and the material copied only once.
        /// </summary>
        public void Init()
        {
            if (isInited)
            {
                return;
            }
            isInited = true;

            // The popup is searched for under screenRoot including inactive children, since it may
            // be hidden at this point.
            _upgradePopup = screenRoot.GetComponentInChildren<GuiAbilityUpgradePopup>(true);

            ResetAbilitiesButton.onClick.AddListener(OnResetAblilies);
            resetAbilies = ShopManager.Instance.GetShopItem("reset_abilities");
            var price = resetAbilies.price.FirstOrDefault();
            ResetAbilitiesPrice.text = price.amount.ToString();
            ResetAbilitiesCurrencyIcon.sprite = ResourcesManager.Instance.GetSprite(price.currencyId);

            inactiveMaterial = Instantiate(ActiveMaterial);
            inactiveMaterial.SetFloat("_Saturation", InactiveSaturation);
            inactiveMaterial.color = InactiveColor;
        }

        public List<GuiAbilityUpgrade> GetGuiUpgrades()
        {
            return _guiUpgrades;
        }

        protected override void OnShow()
        {
            Init();
            _upgradePopup.Hide();
            UpdatePointsCount();
            UpdateResetButtonView();
            UpdateAbilities();
        }
        /// <summary>
        /// Rebinds each slot widget to its upgrade from the player data and routes its click to
        /// ShowUpgradePopup.
        /// </summary>
        public void UpdateAbilities()
        {
            var allUpgrades = PlayerManager.Instance.Upgrades;

            Main1.Init(allUpgrades.Main1, ShowUpgradePopup);
            Main2.Init(allUpgrades.Main2, ShowUpgradePopup);

            Special1.Init(allUpgrades.Special1, ShowUpgradePopup);
            Special2.Init(allUpgrades.Special2, ShowUpgradePopup);
        }

        private void UpdateResetButtonView()
        {
            var usedPoints = PlayerManager.Instance.Upgrades.GetUsedSpellPoints();
            // The reset is only offered once some points are spent: with 0 used points the button
            // is disabled and its icon, price and text drop to alpha 0.5.
            var canReset = usedPoints != 0;
            var color = new Color(1f, 1f, 1f, canReset ? 1f : 0.5f);
            ResetAbilitiesButton.interactable = canReset;
            ResetAbilitiesCurrencyIcon.color = color;
            ResetAbilitiesPrice.color = color;
            ResetAbilitiesText.color = color;

        }

        private void UpdatePointsCount()
        {
            // A balance of 3 shows "3" in SkillPointsValueColor with the skillPointsTitle message;
            // 0 shows white with noSkillPointsTitle.
            var abilityPoints = PlayerManager.Instance.GetCurrencyBalance("spellPoints");
            UpgradePointsValue.text = abilityPoints.ToString();

            if(abilityPoints > 0)
            {
                UpgradePointsValue.color = SkillPointsValueColor;
                NoUpgradePointsMessage.text = LocalizationManager.Instance.GetTranslation("skillPointsTitle");
            } else
            {
                UpgradePointsValue.color = Color.white;
                NoUpgradePointsMessage.text = LocalizationManager.Instance.GetTranslation("noSkillPointsTitle");
            }
        }

        private void ShowUpgradePopup(GuiAbilityUpgrade upgrade)
        {
            _upgradePopup.Show(upgrade, OnGuiAblilityUpgradeClick);
        }

        public void OnGuiAblilityUpgradeClick(GuiAbilityUpgrade upgrade)
        {
            var pm = PlayerManager.Instance;
            // Nothing on screen changes unless the purchase succeeds.
            if (pm.BuyUpgrade(upgrade.Upgrade))
            {
                UpdatePointsCount();
                foreach (var guiUpgrade in _guiUpgrades)
                {
                    guiUpgrade.UpdateView();
                }
                UpdateResetButtonView();
                // Showing the popup again for the same upgrade refreshes its contents after the
                // purchase.
                _upgradePopup.Show(upgrade, OnGuiAblilityUpgradeClick);
                GuiMenuManager.Instance.CheckAbilitiesMarker();
            }
        }

        private void OnResetAblilies()
        {
            var price = resetAbilies.price.FirstOrDefault();
            // When the price cannot be paid, a no-money popup for that currency appears instead of
            // the confirmation.
            if (PlayerManager.Instance.CanAfford(price))
            {
                string 
                    title = LocalizationManager.Instance.GetTranslation("confirmAbilitiesResetTitle"),
                    content = LocalizationManager.Instance.GetTranslation("confirmAbilitiesReset");
                GuiConfirmPopup.Instance.Show(title, content, price, OnConfirm);
            }
            else
            {
                GuiNoMoneyMenuPopup.Instance.Show(price.currencyId);
            }
        }

        private void OnConfirm(bool value)
        {
            // A cancelled confirmation returns before any charge or reset.
            if (!value)
                return;

            // The reset price is charged before the spell points are reset; OnShow then redraws
            // the whole screen from the new state.
            ShopManager.Instance.BuyForVirtural(PlayerManager.Instance, resetAbilies);

            AnalyticsWrapper.DesignEvent("spell_points_reseted");
            PlayerManager.Instance.ResetSpellPoints();
            OnShow();
            GuiMenuManager.Instance.CheckAbilitiesMarker();
        }
    }
}
