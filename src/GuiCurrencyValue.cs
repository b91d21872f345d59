/*
 * Shows the player's balance of one currency. The balance is read on enable and updated whenever a
 * balance change for the same CurrencyId arrives. The subscriptions made in Awake are removed when
 * a scene starts loading.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiCurrencyValue : AutocachedBehaviour<Text>
    {
        public string CurrencyId;
        public Image CurrencyIcon;

        private void Awake()
        {
            Singleton<PlayerManager>.Instance.BalanceChangedEH += OnBalanceChanged;
            Singleton<GameManager>.Instance.StartSceneLoadingEH += OnSceneLoading;

            if (CurrencyIcon != null)
                CurrencyIcon.sprite = Singleton<ResourcesManager>.Instance.GetSprite(CurrencyId);
        }

        private void OnSceneLoading(string sceneName)
        {
            Singleton<PlayerManager>.Instance.BalanceChangedEH -= OnBalanceChanged;
            Singleton<GameManager>.Instance.StartSceneLoadingEH -= OnSceneLoading;
        }

        private void OnEnable()
        {
            var value = Singleton<PlayerManager>.Instance.GetCurrencyBalance(CurrencyId);
            Cached.text = value.ToString();
        }

        private void OnBalanceChanged(IWallet player, global::BAT.Backend.CurrencyAmount currency)
        {
            // Changes for other currencies are ignored, so many of these labels can share the one
            // event.
            if (currency.currencyId != CurrencyId)
                return;

            Cached.text = currency.amount.ToString();
        }
    }
}
