/*
 * Tutorial screen finished by a short click on the battle spell button. The listener is removed
 * before analytics and the base finish, so a further click does nothing.
 */
using UnityEngine.Events;

namespace BAT.Tutorial {
    public class TutorialBillSpecial : TutorialScreen
    {
        protected override void OnShow()
        {
            base.OnShow();
            Singleton<GuiBattleControlsScreen>.Instance.SpellButton.onShortClick.AddListener(OnFinishButton);
        }

        protected override void OnFinishButton()
        {
            Singleton<GuiBattleControlsScreen>.Instance.SpellButton.onShortClick.RemoveListener(OnFinishButton);
            AnalyticsWrapper.TutorialEvent("bill_special_button", true);
            base.OnFinishButton();
        }
    }
}
