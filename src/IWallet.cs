/*
 * Wallet contract for currency balances keyed by string ids. It reads a balance, tests whether one
 * amount, a price list or a shop item is affordable, and adds or subtracts currency along with an
 * item id and either a source or an item type. BalanceChangedEH reports the wallet and the changed
 * amount.
 */
using System.Collections.Generic;
using BAT;
using BAT.Backend;
using UnityEngine;

using currencyId = System.String;
using itemId = System.String;
using currencySource = System.String;
using itemType = System.String;

namespace BAT {

	public interface IWallet {
		event System.Action<IWallet, CurrencyAmount> BalanceChangedEH;
		int GetCurrencyBalance(currencyId currencyId);
		bool CanAfford(CurrencyAmount amountToPay);
		bool CanAfford(List<CurrencyAmount> price);
		bool CanAfford(sShopItem item);
		void AddCurrencyAmount(currencyId currencyId, int amount, itemId itemId, currencySource source);
		void AddCurrencyAmount(CurrencyAmount currencyAmount, itemId itemId, currencySource source);
		void AddCurrencyAmount(List<CurrencyAmount> currencyAmounts, itemId itemId, currencySource source);
		void SubtractCurrencyAmount(currencyId currencyId, int amount, itemId itemId, itemType itemType);
		void SubtractCurrencyAmount(CurrencyAmount currencyAmount, itemId itemId, itemType itemType);
		void SubtractCurrencyAmount(List<CurrencyAmount> currencyAmounts, itemId itemId, itemType itemType);
    }
}
