/*
 * A popup singleton that offers a currency pack when the player cannot afford something. Show
 * fills in the pack icon, price and titles and stores the pack and its first price. The Yes button
 * buys the pack for real money through ShopManager with a result callback, or buys it with another
 * currency when affordable. Otherwise it reopens with the pack needed for that price.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiNoMoneyPopup : Singleton<GuiNoMoneyPopup>
    {
        public Button NoButton;
        public Button YesButton;

        public Image PackIcon;
        public Image CurrencyIcon;

        public TextMeshProUGUI AmountToBuy;
        public TextMeshProUGUI PriceText;

        GameObject root;

        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI DescriptionText;

        sShopItem shopItem;
        Backend.CurrencyAmount price;

        protected override void Awake()
        {
            base.Awake();

            // The first child holds all the visuals; Show and Hide toggle only it, so the
            // singleton object itself stays active.
            root = transform.GetChild(0).gameObject;

            NoButton.onClick.AddListener(OnNoButton);
            YesButton.onClick.AddListener(OnYesButton);
        }

        public void Show(sShopItem currencyPack)
        {
            root.SetActive(true);

            shopItem = currencyPack;
            PackIcon.sprite = Singleton<ResourcesManager>.Instance.GetSprite(currencyPack.dataId);
            PackIcon.SetNativeSize();

            price = currencyPack.price.FirstOrDefault();
            string priceString;
            if (price.currencyId == "real")
            {
                // Real prices are in cents: 499 becomes 4.99 and is shown as "$4.99". The currency
                // icon is hidden because the dollar sign already marks the currency.
                var value = price.amount / 100f;
                priceString = "$" + value.ToString("F");
                CurrencyIcon.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                priceString = StringExt.ToPowerString(price.amount);
                CurrencyIcon.transform.parent.gameObject.SetActive(true);
                CurrencyIcon.sprite = Singleton<ResourcesManager>.Instance.GetSprite(price.currencyId);
            }
            PriceText.text = priceString;

            if(AmountToBuy != null)
            {
                AmountToBuy.text = StringExt.ToPowerString(currencyPack.amount);
            }

            // The pack's itemData names the currency it grants; anything but "soft" gets the
            // hard-currency texts.
            if (shopItem.itemData == "soft")
            {
                TitleText.text = Singleton<LocalizationManager>.Instance.GetTranslation("softNeeded");
                DescriptionText.text = Singleton<LocalizationManager>.Instance.GetTranslation("buyExtaSoft");
            }
            else
            {
                TitleText.text = Singleton<LocalizationManager>.Instance.GetTranslation("hardNeeded");
                DescriptionText.text = Singleton<LocalizationManager>.Instance.GetTranslation("buyExtaHard");
            }
        }

        void OnNoButton()
        {
            Hide();
        }

        void OnYesButton()
        {
            var playerManager = Singleton<PlayerManager>.Instance;

            if (price.currencyId == "real")
            {
                Singleton<ShopManager>.Instance.BuyForReal(shopItem, OnResult);
            }
            else if (playerManager.CanAfford(price))
            {
                Singleton<ShopManager>.Instance.BuyForVirtural(playerManager, shopItem);

                // The pack's currency is credited right after the price is taken, with the pack's
                // data id and "battle_IAP" passed along.
                playerManager.AddCurrencyAmount(shopItem.itemData, shopItem.amount, shopItem.dataId, "battle_IAP");

                Hide();
            }
            else
            {
                var currencyPack = Singleton<ShopManager>.Instance.GetRequiredCurrencyPack(playerManager, price);
                // Show replaces shopItem and price, so the next Yes targets the pack needed to
                // afford this one.
                Show(currencyPack);
            }
        }

        private void OnResult(bool isSuccess, string itemId)
        {
            // Only a successful purchase credits currency, and the item is looked up again by the
            // returned id rather than reusing shopItem.
            if (!isSuccess) return;

            var playerManager = Singleton<PlayerManager>.Instance;
            var itemData = Singleton<ShopManager>.Instance.GetShopItem(itemId);
            playerManager.AddCurrencyAmount(itemData.itemData, itemData.amount, itemData.dataId, "battle_IAP");
        }

        void Hide()
        {
            root.SetActive(false);
        }
    }
}
