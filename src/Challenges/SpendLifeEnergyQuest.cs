/*
 * Tracks life energy spent for a daily quest. Every amount reported by PlayerManager's
 * LifeEnergySubtracted is added to the progress, from OnInit until Uninit unhooks it.
 */
using UnityEngine;

namespace BAT.Challenges
{
    public class SpendLifeEnergyQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            PlayerManager.Instance.LifeEnergySubtracted += OnLifeEnergySubtracted;
        }

        void OnLifeEnergySubtracted(int amount)
        {
            CurrentAmount += amount;
        }

        public override void Uninit()
        {
            base.Uninit();
            PlayerManager.Instance.LifeEnergySubtracted -= OnLifeEnergySubtracted;
        }
    }
}
