/*
 * Tutorial soft screen whose finish forwards a click on the configured active slot to the
 * character screen before running the base finish.
 */
using UnityEngine;

namespace BAT.Tutorial 
{
    public class TutotialEquipAcitveSlot: TutorialSoftScreen
    {
        public GuiActiveSlot ActiveSlot;

        protected override void OnFinishButton()
        {
            Singleton<GuiCharacterScreen>.Instance.OnActiveSlotClick(ActiveSlot);
            base.OnFinishButton();
        }
    }
}
