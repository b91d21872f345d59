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

        void OnConsSubtr(string arg1, int arg2)
        {
            // Adds the quantity used, not one per use. An empty targetId counts every consumable
            // id.
            if (string.IsNullOrEmpty(achData.targetId) || achData.targetId == arg1)
            {
                CurrentAmount += arg2;
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            Singleton<PlayerManager>.Instance.ConsumableSubtructed -= OnConsSubtr;
        }
    }
}
