/*
 * Shows a detail panel for a consumable slot, copying its icon and title and filling localized
 * descriptions and a price. Show activates the panel and stores the caller's yes and close
 * callbacks, replacing any earlier pair. A close button hides the panel and then runs the close
 * callback, while the yes button only runs the yes callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiConsumableInfo : MonoBehaviour
    {
        public Button YesButton;
        public Image Icon;
        public TextMeshProUGUI Title, Description, FullDescription, PriceValue;
        public Image PriceIcon;
        /// <summary>
        /// Either callback may be null, in which case the matching click does nothing beyond its
        /// own action.
        /// </summary>
        private Action onYesCallback, onNoCallback;
        public List<Button> CloseButtons = new List<Button>();

        private void Awake()
        {
            // Listeners are attached once in Awake, so buttons added to CloseButtons later get no
            // close handler.
            foreach (var button in CloseButtons)
                button.onClick.AddListener(() =>
                {
                    OnCloseClick();
                });
            if (YesButton != null)
            {
                YesButton.onClick.AddListener(() => { OnYesButton(); });
            }
        }

        /// <summary>
        /// Does not hide the panel; a yes callback that should close it must call Hide.
        /// </summary>
        private void OnYesButton()
        {
            if(onYesCallback != null)
                onYesCallback();
        }

        private void OnCloseClick()
        {
            // Hiding first lets the close callback call Show again to reopen the panel.
            Hide();
            if (onNoCallback != null)
                onNoCallback();
        }

        public void Show(GuiConsumableSlot consumable, Action closeCallback = null, Action yesCallback = null)
        {
            gameObject.SetActive(true);

            onYesCallback = yesCallback;
            onNoCallback = closeCallback;

            Icon.sprite = consumable.Icon.sprite;
            Title.text = consumable.Title.text;
            var description = Singleton<LocalizationManager>.Instance.GetDescriptionTranslation(consumable.Slot.itemId);
            Description.text = Singleton<LocalizationManager>.Instance.FormatParamteres(description);
            // The full-text key is the item id plus "Full", so "potion" becomes "potionFull".
            FullDescription.text = Singleton<LocalizationManager>.Instance.GetDescriptionTranslation(consumable.Slot.itemId + "Full");

            // Without a catalog item the price fields are cleared.
            if (consumable.CatalogSlotItem != null)
            {
                var item = consumable.CatalogSlotItem;
                // Only the first price entry is displayed.
                var price = item.price.FirstOrDefault();
                PriceValue.text = price.amount.ToString();
                PriceIcon.sprite = Singleton<ResourcesManager>.Instance.GetSprite(price.currencyId, null);
            }
            else
            {
                PriceValue.text = string.Empty;
                PriceIcon.sprite = null;
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
