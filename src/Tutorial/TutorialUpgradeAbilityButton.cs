/*
 * Tutorial screen whose finish performs the real upgrade of the configured ability through the
 * upgrades screen, switches the menu to the missions screen, logs the event, and then finishes.
 */
using UnityEngine;

namespace BAT.Tutorial 
{
    public class TutorialUpgradeAbilityButton : TutorialScreen
    {
        public GuiAbilityUpgrade TargetUpgrade;

        protected override void OnFinishButton()
        {
            Singleton<GuiAbilityUpgradesScreen>.Instance.OnGuiAblilityUpgradeClick(TargetUpgrade);
            Singleton<GuiMenuManager>.Instance.CurrentScreen = Singleton<GuiMissionsScreen>.Instance;
            AnalyticsWrapper.TutorialEvent("upgrade_skill_button", true);
            base.OnFinishButton();
        }
    }
}
