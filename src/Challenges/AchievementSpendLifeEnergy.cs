/*
 * Counts life energy the player spends toward a spend-energy achievement. OnInit hooks
 * PlayerManager's LifeEnergySubtracted event, each subtraction adds its amount to CurrentAmount,
 * and Uninit removes the handler again.
 */
using BAT;

namespace BAT.Challenges
{
    public class AchievementSpendLifeEnergy : AchievementBase
    {
        public override TypeOfAchievement AchType 
        { 
            get { return TypeOfAchievement.spendEnergy; } 
        }

        protected override void OnInit()
        {
            base.OnInit();
            Singleton<PlayerManager>.Instance.LifeEnergySubtracted += OnLifeEnergySubtracted;
        }

        void OnLifeEnergySubtracted(int amount)
        {
            CurrentAmount += amount;
        }

        public override void Uninit()
        {
            base.Uninit();
            Singleton<PlayerManager>.Instance.LifeEnergySubtracted -= OnLifeEnergySubtracted;
        }
    }
}
