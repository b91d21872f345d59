/*
 * Tutorial soft screen that, when finished, triggers the battle controls' consumable use.
 */
using UnityEngine;

namespace BAT.Tutorial 
{
    public class TutorialUseConsumable : TutorialSoftScreen
    {
        protected override void OnFinishButton()
        {
            // The base finish runs before the forwarded action.
            base.OnFinishButton();
            Singleton<GuiBattleControlsScreen>.Instance.OnConsumableClick();
        }
    }
}
