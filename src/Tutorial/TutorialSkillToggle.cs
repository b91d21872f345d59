/*
 * Tutorial screen finished by turning a toggle on; finishing opens the abilities view through the
 * menu manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT.Tutorial 
{
    public class TutorialSkillToggle : TutorialScreen
    {
        public Toggle FinishToggle;

        protected override void OnShow()
        {
            base.OnShow();
            // Turning the toggle off is ignored.
            FinishToggle.onValueChanged.AddListener((isOn) => { if (isOn) OnFinishButton(); });
        }

        protected override void OnFinishButton()
        {
            Singleton<GuiMenuManager>.Instance.OnAbilitiesToggle(true);
            base.OnFinishButton();
        }
    }
}
