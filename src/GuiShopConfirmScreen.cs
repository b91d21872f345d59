/*
 * Generic purchase confirm popup. Show copies the icon, price and currency sprite from the clicked
 * button, stores the yes and no callbacks, and calls the virtual OnShow, which subclasses override
 * to fill more fields. The yes button checks affordability before anything else runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiShopConfirmScreen : MonoBehaviour
    {
        public Button YesButton;
        public Button NoButton;
        private Action yesButtonCallback;
        private Action noButtonCallback;
        public Image ItemIcon;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI PriceText;
        public Image CurrencyIcon;

        sShopItem shopItem;
        private List<GuiWinLootItem> guiCards = new List<GuiWinLootItem>();

        private void Awake()
        {
            YesButton.onClick.AddListener(OnYesButton);
            NoButton.onClick.AddListener(OnNoButton);
        }

        public void Show(GuiShopItem item, Action yesCallback, Action noCallback)
        {
            gameObject.SetActive(true);

            // Kept for the affordability check in OnYesButton.
            shopItem = item.ShopItem;
            if (item.CurrencyIcon != null)
            {
                // If the button has no currency icon, the sprite from the previous showing stays.
                CurrencyIcon.sprite = item.CurrencyIcon.sprite;
            }
            PriceText.text = item.Price.text;
            yesButtonCallback = yesCallback;
            noButtonCallback = noCallback;
            ItemIcon.sprite = item.Icon.sprite;
            OnShow(item);
        }

        protected virtual void OnShow(GuiShopItem item)
        {
            TitleText.text = LocalizationManager.Instance.GetTranslation(item.ShopItem.dataId);
        }

        private void SetQuantity(GuiBoosterCradsInfo guiInfo, int cardsCount)
        {
            if (cardsCount <= 0)
            {
                guiInfo.gameObject.SetActive(false);
                return;
            }
            guiInfo.AmountText.text = "x" + cardsCount;
            guiInfo.gameObject.SetActive(true);
        }

        void OnYesButton()
        {
            // If the player cannot afford the item, the no-money popup is shown for the first
            // price entry's currency with Hide passed to it, and neither callback runs.
            if (!PlayerManager.Instance.CanAfford(shopItem))
            {
                var price = shopItem.price.First();

                GuiNoMoneyMenuPopup.Instance.Show(price.currencyId, Hide);

                return;
            }
            // The popup hides before the yes callback, so the purchase runs with it closed.
            gameObject.SetActive(false);
            if (yesButtonCallback != null)
            {
                yesButtonCallback();
            }
        }

        void OnNoButton()
        {
            gameObject.SetActive(false);
            if (noButtonCallback != null)
            {
                noButtonCallback();
            }
        }

        /// <summary>
        /// Only Hide calls the OnHide hook; the yes and no buttons deactivate the object directly.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide();
        }

        protected virtual void OnHide()
        {
        }
    }
}
