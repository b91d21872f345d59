/*
 * Serializable record pairing a currency id with an integer amount.
 */
using System;

namespace BAT.Backend
{
    [Serializable]
    public class CurrencyAmount : ISData
    {
        public string currencyId;
        public int amount;
    }
}
