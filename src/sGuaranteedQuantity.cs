using System;

namespace BAT
{
    /// <summary>
    /// Number of equipment cards of each rarity a booster gives.
    /// </summary>
    [Serializable]
    public class sGuaranteedQuantity : ISData
    {
        public int common;
        public int uncommon;
        public int rare;
        public int legendary;

        /// <summary>
        /// A new object; null counts as zero.
        /// </summary>
        public static sGuaranteedQuantity operator +(sGuaranteedQuantity arg1, sGuaranteedQuantity arg2)
        {
            var a = arg1 ?? new sGuaranteedQuantity();
            var b = arg2 ?? new sGuaranteedQuantity();
            return new sGuaranteedQuantity()
            {
                common = a.common + b.common,
                uncommon = a.uncommon + b.uncommon,
                rare = a.rare + b.rare,
                legendary = a.legendary + b.legendary
            };
        }
    }
}
