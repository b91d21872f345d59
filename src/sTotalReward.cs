using System;
using System.Collections.Generic;
using System.Linq;

namespace BAT
{
    /// <summary>
    /// Rewards gathered over a mission or a claim, one entry per reward type and item.
    /// </summary>
    [Serializable]
    public class sTotalReward : ISData
    {
        public List<sRewardItem> items = new List<sRewardItem>();

        /// <summary>
        /// Adds to the entry with the same type and item (null and empty item are the same),
        /// otherwise appends one; zero quantities are kept.
        /// </summary>
        public void AddItem(string rewardType, string item, int quantity)
        {
            var key = item ?? string.Empty;
            var existing = items.FirstOrDefault(x => x != null && x.rewardType == rewardType && (x.item ?? string.Empty) == key);
            if (existing != null)
            {
                existing.quantity += quantity;
                return;
            }
            items.Add(new sRewardItem() { rewardType = rewardType, item = item, quantity = quantity });
        }
    }
}
