using UnityEngine;

namespace BAT.Challenges
{
    public class UseConsumableQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            PlayerManager.Instance.ConsumableSubtructed += OnConsSubtr;
        }

        /// <summary>
        /// Adds amount, the quantity used, regardless of which consumable itemId names.
        /// </summary>
        void OnConsSubtr(string itemId, int amount)
        {
            CurrentAmount += amount;
        }

        public override void Uninit()
        {
            base.Uninit();
            PlayerManager.Instance.ConsumableSubtructed -= OnConsSubtr;
        }
    }
}
