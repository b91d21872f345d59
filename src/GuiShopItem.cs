/*
 * One shop button. Assigning ShopSlot resolves the slot's item through ShopManager and redraws the
 * button. UpdateView hides the button when there is no slot, no item or no dataId; otherwise it
 * fills the title, icon, price, stock and amount. A click only forwards the button to OnItemClick,
 * which the owning screen sets.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiShopItem : AutocachedBehaviour<Button>
    {
        sShopSlot shopSlot;
        sShopItem shopItem;

        public TextMeshProUGUI Title;

        public bool IsSetIcon;

        public GuiShop.TypeOfBoosterAnimation BoosterType;
        public Image Icon;
        public TextMeshProUGUI Price;
        public Image CurrencyIcon;
        public TextMeshProUGUI AmountInShop;
        public Action<GuiShopItem> OnItemClick;
        public TextMeshProUGUI AmountToBuy;

        public sShopSlot ShopSlot
        {
            get
            {
                return shopSlot;
            }
            set
            {
                // A null slot clears the item too. Every assignment, null included, ends in
                // UpdateView.
                shopSlot = value;
                if (shopSlot == null)
                {
                    shopItem = null;
                }
                else
                {
                    shopItem = ShopManager.Instance.GetShopItem(shopSlot.shopItemId);
                }

                UpdateView();
            }
        }

        public sShopItem ShopItem
        {
            get
            {
                return shopItem;
            }
        }

        private void Awake()
        {
            Cached.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            if (OnItemClick != null)
            {
                OnItemClick(this);
            }
        }


        public void UpdateView()
        {
            if (shopSlot == null || shopItem == null || string.IsNullOrEmpty(shopItem.dataId))
            {
                gameObject.SetActive(false);

                return;
            }
            gameObject.SetActive(true);

            if (Title != null)
            {
                Title.text = LocalizationManager.Instance.GetEquipName(shopItem.dataId, PlayerManager.Instance.MainCharacter.charClass);
            }

            // When IsSetIcon is false, the icon is left alone. Equipment uses the class-specific
            // sprite, and other items use the sprite named by their dataId.
            if (IsSetIcon)
            {
                if (shopItem.itemType == TypeOfShopItem.equipment.ToString())
                {
                    Icon.sprite = ResourcesManager.Instance.GetEquipSprite(shopItem.dataId, PlayerManager.Instance.MainCharacter.charClass);
                }
                else
                {
                    Icon.sprite = ResourcesManager.Instance.GetSprite(shopItem.dataId, null);
                }
            }
           
            var price = shopItem.price.FirstOrDefault();
            string priceString;
            // Real-money prices come already formatted from ShopManager. Other prices are
            // formatted from the amount and coloured red when the player cannot afford the item.
            if (price.currencyId == "real")
            {
                priceString = ShopManager.Instance.GetRealPriceString(shopItem);
            }
            else
            {
                priceString = price.amount.ToPowerString();

                if (!PlayerManager.Instance.CanAfford(shopItem))
                {
                    priceString = priceString.ToStringColorize(Color.red);
                }
            }

            Price.text = priceString ?? string.Empty;

            if (CurrencyIcon != null)
            {
                CurrencyIcon.sprite = ResourcesManager.Instance.GetSprite(price.currencyId, null);
            }

            if (AmountInShop != null)
            {
                // A stock of 0 leaves the field blank.
                AmountInShop.text = shopSlot.amount == 0 ? string.Empty : shopSlot.amount.ToString();
            }

            if (AmountToBuy != null)
            {
                AmountToBuy.text = shopItem.amount.ToPowerString();
            }

            // Hook for subclasses, run after the button has been filled.
            OnUpdateView();
        }

        protected virtual void OnUpdateView()
        {
        }
    }
}
