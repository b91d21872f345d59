using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BAT.Backend;
using Billing;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The shop catalogue and purchases. A purchase only takes the price: the caller hands out
    /// the goods. Real-money purchases go through the store and report the item id once paid.
    /// </summary>
    public class ShopManager : Singleton<ShopManager>, IConfigManager
    {
        public const string REAL_CURRENCY = "real";

        [Serializable]
        public class sShopManager : ISData
        {
            public List<sShopItem> items = new List<sShopItem>();
        }

        [SerializeField] sShopManager sData;

        private readonly BillingStore _store = new BillingStore();

        public object SaveToConfig() { return sData; }
        public void Init(object data) { sData = data as sShopManager; }

        public string ConfigName => "shop";
        public Type DataType => typeof(sShopManager);

        public sShopItem GetShopItem(string dataId)
        {
            var item = sData.items.FirstOrDefault(x => x.dataId == dataId);
            if (item == null)
                Debug.LogWarning($"{ConfigName}: no shop item \"{dataId}\"");
            return item;
        }

        /// <summary>
        /// The price entry of a consumable, or null when it is not sold.
        /// </summary>
        public sShopItem GetConsumable(string consumableId)
        {
            return GetOfType(TypeOfShopItem.consumable).FirstOrDefault(x => x.dataId == consumableId || x.itemData == consumableId);
        }

        public sShopItem GetGeneral(string dataId)
        {
            var item = GetOfType(TypeOfShopItem.general).FirstOrDefault(x => x.dataId == dataId);
            if (item == null)
                Debug.LogWarning($"{ConfigName}: no general item \"{dataId}\"");
            return item;
        }

        /// <summary>
        /// The smallest pack that grants currencyId.
        /// </summary>
        public sShopItem GetMinCurrencyPack(string currencyId)
        {
            return GetCurrencyPacks(currencyId).FirstOrDefault();
        }

        /// <summary>
        /// The smallest pack of price's currency that covers what the wallet lacks, or the
        /// largest pack when none does.
        /// </summary>
        public sShopItem GetRequiredCurrencyPack(IWallet wallet, CurrencyAmount price)
        {
            var packs = GetCurrencyPacks(price.currencyId);
            if (packs.Count == 0)
            {
                Debug.LogWarning($"{ConfigName}: no currency pack for \"{price.currencyId}\"");
                return null;
            }
            var shortfall = price.amount - wallet.GetCurrencyBalance(price.currencyId);
            return packs.FirstOrDefault(x => x.amount >= shortfall) ?? packs.Last();
        }

        /// <summary>
        /// Takes the item's price (as given, it may be a changed copy) if the wallet can afford
        /// it. Nothing is handed out here.
        /// </summary>
        public bool BuyForVirtural(IWallet wallet, sShopItem item)
        {
            if (item == null || !wallet.CanAfford(item))
            {
                return false;
            }
            wallet.SubtractCurrencyAmount(item.price, item.dataId, item.itemType);
            return true;
        }

        /// <summary>
        /// Asks the store to charge the item's real price; callback gets (paid, item.dataId) on a
        /// later frame. Nothing is credited here.
        /// </summary>
        public void BuyForReal(sShopItem item, Action<bool, string> callback)
        {
            _store.Purchase(item.dataId, (paid, answer) =>
            {
                if (paid)
                {
                    var price = item.price.FirstOrDefault(x => x.currencyId == REAL_CURRENCY);
                    AnalyticsWrapper.BusinessEvent("USD", price == null ? 0 : price.amount, item.itemType, item.dataId, "shop", null);
                }
                else
                {
                    Debug.Log($"{ConfigName}: purchase of \"{item.dataId}\" not paid ({answer})");
                }
                callback?.Invoke(paid, item.dataId);
            });
        }

        /// <summary>
        /// Real prices are in cents: 199 gives "$1.99".
        /// </summary>
        public string GetRealPriceString(sShopItem item)
        {
            var price = item.price.FirstOrDefault(x => x.currencyId == REAL_CURRENCY);
            var amount = price == null ? 0 : price.amount;
            return "$" + (amount / 100f).ToString("F", CultureInfo.InvariantCulture);
        }

        private IEnumerable<sShopItem> GetOfType(TypeOfShopItem type)
        {
            return sData.items.Where(x => IsType(x, type));
        }

        private List<sShopItem> GetCurrencyPacks(string currencyId)
        {
            return sData.items
                .Where(x => (IsType(x, TypeOfShopItem.currencySoft) || IsType(x, TypeOfShopItem.currencyHard)) && x.itemData == currencyId)
                .OrderBy(x => x.amount)
                .ToList();
        }

        private static bool IsType(sShopItem item, TypeOfShopItem type)
        {
            TypeOfShopItem itemType;
            return item.itemType.TryParseToEnum(out itemType, false) && itemType == type;
        }
    }
}
