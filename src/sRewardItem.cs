using System;

namespace BAT
{
    /// <summary>
    /// quantity of item (an id, empty for currencies and experience) of a TypeOfReward name.
    /// </summary>
    [Serializable]
    public class sRewardItem : ISData
    {
        public string rewardType;
        public string item;
        public int quantity;

        public sRewardItem()
        {
        }

        public sRewardItem(TypeOfReward type, string item, int quantity)
        {
            rewardType = type.ToString();
            this.item = item;
            this.quantity = quantity;
        }
    }
}
