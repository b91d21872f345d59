/*
 * Tutorial screen whose finish button clicks the configured ability upgrade, logs the tutorial
 * event, then finishes the screen.
 */
using UnityEngine;

namespace BAT.Tutorial 
{
    public class TutorialSelectAbilityUpgrade : TutorialScreen
    {
        public GuiAbilityUpgrade TargetUpgrade;

        protected override void OnFinishButton()
        {
            TargetUpgrade.OnButtonClick();
            AnalyticsWrapper.TutorialEvent("select_skill_to_upgrade", true);
            base.OnFinishButton();
        }
    }
}
