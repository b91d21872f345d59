/*
 * Soft tutorial screen finished when TargetToggle turns on, with the listener dropped first. After
 * the base finish it sets the shop's target page to booster and then switches the shop toggle on.
 */
using UnityEngine.UI;
namespace BAT.Tutorial {
    public class TutorialBuyBooster : TutorialSoftScreen
    {
        public Toggle TargetToggle;
        protected override void OnShow()
        {
            base.OnShow();
            TargetToggle.onValueChanged.AddListener(OnTargetToggle);
        }

        void OnTargetToggle(bool isOn)
        {
            if(isOn)
            {
                OnFinishButton();
            }
        }

        protected override void OnFinishButton()
        {
            // Removed on finishing, so a later switch does not finish the step again.
            TargetToggle.onValueChanged.RemoveListener(OnTargetToggle);
            base.OnFinishButton();
            Singleton<GuiShop>.Instance.TargetPage = TypeOfShopItem.booster;
            Singleton<GuiControlPanel>.Instance.ShopToggle.isOn = true;
        }
    }
}
