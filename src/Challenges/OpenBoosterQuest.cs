/*
 * Counts opened boosters for a daily quest. Each BoosterOpened event from PlayerManager adds one,
 * whatever the booster, until Uninit removes the hook.
 */
using UnityEngine;

namespace BAT.Challenges
{
    public class OpenBoosterQuest : BaseQuest
    {
        protected override void OnInit()
        {
            base.OnInit();
            PlayerManager.Instance.BoosterOpened += OnBoosterOpened;
        }

        void OnBoosterOpened(BoosterConfigManager.Booster booster)
        {
            CurrentAmount++;
        }

        public override void Uninit()
        {
            base.Uninit();
            PlayerManager.Instance.BoosterOpened -= OnBoosterOpened;
        }
    }
}
