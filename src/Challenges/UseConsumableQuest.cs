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
        /// Adds arg2, the quantity used, regardless of which consumable arg1 names.
        /// </summary>
        void OnConsSubtr(string arg1, int arg2)
        {
            CurrentAmount += arg2;
        }

        public override void Uninit()
        {
            base.Uninit();
            PlayerManager.Instance.ConsumableSubtructed -= OnConsSubtr;
        }
    }
}
