/*
 * A singleton yes/no dialog. Show fills the title, description and optional price, stores the
 * callback and opens the panel. Each button hides the panel, then invokes the stored callback with
 * true or false. Only one callback is held, so calling Show again before an answer replaces it.
 */
using System;
using BAT.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiConfirmPopup : Singleton<GuiConfirmPopup>
    {
        public GameObject ConfirmPopup;
        public Button YesButton;
        public Button NoButton;
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Description;
        public TextMeshProUGUI Price;
        public Image CurrencyIcon;

        /// <summary>
        /// Cleared by Hide, so a click that arrives after the popup has closed invokes nothing.
        /// </summary>
        private Action<bool> popupCallback;

        public Sprite SoftCurrency;
        public Sprite HardCurrency;

        protected override void Awake()
        {
            base.Awake();
            YesButton.onClick.AddListener(OnYesButton);
            NoButton.onClick.AddListener(OnNoButton);
        }

        /// <summary>
        /// The price display depends on currencyId. A null amount hides both the icon and the
        /// price. "soft" and "hard" show their own sprites. Any other id shows the number without
        /// an icon.
        /// </summary>
        public void Show(string title, string description, CurrencyAmount amount, Action<bool> callback)
        {
            Title.text = title;
            Description.text = description;

            if (amount == null)
            {
                CurrencyIcon.enabled = false;
                Price.enabled = false;
            }
            else if (amount.currencyId == "soft")
            {
                CurrencyIcon.sprite = SoftCurrency;
                CurrencyIcon.enabled = true;
                Price.enabled = true;
                Price.text = amount.amount.ToString();
            }
            else if (amount.currencyId == "hard")
            {
                CurrencyIcon.sprite = HardCurrency;
                CurrencyIcon.enabled = true;
                Price.enabled = true;
                Price.text = amount.amount.ToString();
            }
            else
            {
                CurrencyIcon.enabled = false;
                Price.enabled = true;
                Price.text = amount.amount.ToString();
            }


            popupCallback = callback;
            ConfirmPopup.SetActive(true);
        }

        /// <summary>
        /// The popup is hidden before the callback runs, so the callback may call Show again for a
        /// follow-up question.
        /// </summary>
        private void OnYesButton()
        {
            Action<bool> callback = popupCallback;
            Hide();
            callback?.Invoke(true);
        }

        /// <summary>
        /// Same order as OnYesButton, but answers false.
        /// </summary>
        private void OnNoButton()
        {
            Action<bool> callback = popupCallback;
            Hide();
            callback?.Invoke(false);
        }

        private void Hide()
        {
            popupCallback = null;
            ConfirmPopup.SetActive(false);
        }
    }
}
