/*
 * Soft tutorial screen finished when TargetToggle turns on. After the base finish it switches on
 * the command screen's consumable shop toggle.
 */
using UnityEngine.UI;
namespace BAT.Tutorial {
    public class TutorialConsumableShop : TutorialSoftScreen
    {
        public Toggle TargetToggle;
        
        protected override void OnShow()
        {
            base.OnShow();
            TargetToggle.onValueChanged.AddListener(isOn => {
                if (isOn)
                {
                    OnFinishButton();
                }
            });
        }

        protected override void OnFinishButton()
        {
            base.OnFinishButton();
            Singleton<GuiSelectCommandScreen>.Instance.ConsShopToggle.isOn = true;
        }
    }
}
