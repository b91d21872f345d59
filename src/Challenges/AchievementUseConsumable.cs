/*
 * Counts consumables used for a use-consumable achievement. While initialised it listens to
 * PlayerManager's ConsumableSubtructed event and adds the subtracted amount to CurrentAmount when
 * targetId is empty or matches the item id, so an empty targetId counts every consumable.
 */
using BAT;
using UnityEngine;

namespace BAT.Challenges
{
    public class AchievementUseConsumable : AchievementBase
    {

        public override TypeOfAchievement AchType 
        { 
            get { return TypeOfAchievement.useConsumable; } 
        }

        protected override void OnInit()
        {
            base.OnInit();
            Singleton<PlayerManager>.Instance.ConsumableSubtructed += OnConsSubtr;
        }

        void OnConsSubtr(string itemId, int amount)
        {
            if (string.IsNullOrEmpty(achData.targetId) || achData.targetId == itemId)
            {
                CurrentAmount += amount;
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            Singleton<PlayerManager>.Instance.ConsumableSubtructed -= OnConsSubtr;
        }
    }
}
