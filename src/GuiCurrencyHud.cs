/*
 * Shows the player's balance of one currency and offers a way to get more when tapped. The balance
 * is read on enable and then kept current through PlayerManager's balance event, filtered to this
 * currencyId. Both subscriptions are dropped as soon as a scene starts loading.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiCurrencyHud : AutocachedBehaviour<Button, TextMeshProUGUI>
    {
        public string currencyId;

        public int Amount = 100;

        private void Awake()
        {
            if (Cached1 != null)
                Cached1.onClick.AddListener(OnClick);

            // Handlers are removed in OnSceneLoading rather than on destroy, so the HUD stops
            // receiving events once a scene change begins.
            Singleton<GameManager>.Instance.StartSceneLoadingEH += OnSceneLoading;
            Singleton<PlayerManager>.Instance.BalanceChangedEH += OnBalanceChanged;

        }

        void OnSceneLoading(string sceneName)
        {
            Singleton<PlayerManager>.Instance.BalanceChangedEH -= OnBalanceChanged;

            Singleton<GameManager>.Instance.StartSceneLoadingEH -= OnSceneLoading;
        }

        private void OnBalanceChanged(IWallet wallet, Backend.CurrencyAmount currency)
        {
            if (currency.currencyId != currencyId)
                return;

            UpdateValue(currency.amount);
        }

        void OnEnable()
        {
            var balance = Singleton<PlayerManager>.Instance.GetCurrencyBalance(currencyId);
            UpdateValue(balance);
        }


        void UpdateValue(int balance)
        {
            Cached2.text = balance.ToString();
        }

        void OnClick()
        {
            if (GameManager.IsCurrentScene("menuScene"))
            {
                // Any currency id other than "soft" opens the hard-currency page.
                Singleton<GuiShop>.Instance.TargetPage = currencyId == "soft" ? TypeOfShopItem.SOFT : TypeOfShopItem.HARD;
                // If the shop is already the current screen, only its page is switched; otherwise
                // making it current is what opens it.
                if (ReferenceEquals(Singleton<GuiMenuManager>.Instance.CurrentScreen, Singleton<GuiShop>.Instance))
                {
                    Singleton<GuiShop>.Instance.SetCurrentPage();
                }
                else
                {
                    Singleton<GuiMenuManager>.Instance.CurrentScreen = Singleton<GuiShop>.Instance;
                }
            }
            else
            {
                // Outside the menu, the smallest pack of this currency is offered.
                var currencyPack = Singleton<ShopManager>.Instance.GetMinCurrencyPack(currencyId);
                Singleton<GuiNoMoneyPopup>.Instance.Show(currencyPack);
            }
        }
    }
}
