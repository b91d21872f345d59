/*
 * A popup that tells the player they lack soft or hard currency and offers to open the matching
 * shop page. Show and Hide toggle the first child object, captured in Awake, rather than this
 * object itself.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiNoMoneyMenuPopup : Singleton<GuiNoMoneyMenuPopup>
    {
        public Button NoButton;
        public Button YesButton;
        private GameObject root;

        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI DescriptionText;
        private String currency;
        private Action yesCallback;

        protected override void Awake()
        {
            base.Awake();
            root = transform.GetChild(0).gameObject;
            NoButton.onClick.AddListener(OnNoButton);
            YesButton.onClick.AddListener(OnYesButton);
        }

        public void Show(String currencyId, Action yesButtonCallback = null)
        {
            root.SetActive(true);
            currency = currencyId;
            yesCallback = yesButtonCallback;

            // Any currency id other than soft is treated as hard, both for the message and for the
            // shop page.
            String text = currencyId == "soft" ? "noSoftMessage" : "noHardMessage";
            TitleText.text = LocalizationManager.Instance.GetTranslation(text);
            DescriptionText.text = LocalizationManager.Instance.GetTranslation("goToTheShop");
        }

        private void OnNoButton()
        {
            Hide();
        }

        private void OnYesButton()
        {
            // The popup hides, points the shop at the target page, makes the shop the menu's
            // current screen, and then runs the optional callback.
            Hide();
            GuiShop.Instance.TargetPage = (currency == "soft") ? TypeOfShopItem.ShopSoft : TypeOfShopItem.ShopHard;
            GuiMenuManager.Instance.CurrentScreen = GuiShop.Instance;

            if (yesCallback != null)
            {
                yesCallback();
            }
        }

        private void Hide()
        {
            root.SetActive(false);
        }
    }
}
