/*
 * A clickable entry for one consumable slot. SetConsumable fills the title and sprite from the
 * item's dataId, adds a shop price when a Price text exists, and stores the callback. A button
 * click then invokes that callback with this entry.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiConsumable : MonoBehaviour
    {
        protected Action<GuiConsumable> ClickCallback;

        public Text ItemTitle;
        public Image ItemImage;
        public ConsumableSlot TargetItem;
        public Text Price;

        private sShopItem catalogItem;
        public sShopItem CatItem => catalogItem;

        private void Awake()
        {
            var button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        public void SetConsumable(ConsumableSlot item, Action<GuiConsumable> callback)
        {
            ClickCallback = callback;
            TargetItem = item;

            var characterItem = item.CharacterItem;
            ItemTitle.text = Singleton<LocalizationManager>.Instance.GetTranslation(characterItem.dataId);
            ItemImage.sprite = Singleton<ResourcesManager>.Instance.GetSprite(characterItem.dataId);

            if (Price != null)
            {
                // The catalog is queried again only when the dataId changes, so refilling with the
                // same consumable reuses the cached item.
                if (catalogItem == null || catalogItem.dataId != characterItem.dataId)
                    catalogItem = Singleton<ShopManager>.Instance.GetConsumable(characterItem.dataId);

                // Shows the first price's amount padded to four digits, so 25 becomes "0025".
                Price.text = catalogItem.price.First().amount.ToString("0000");
            }
        }

        private void OnClick()
        {
            ClickCallback?.Invoke(this);
        }
    }
}
