/*
 * Soft tutorial step whose finishing triggers the character screen's put-on action and then its
 * info action before the base finish.
 */
using UnityEngine.Events;
using UnityEngine.UI;
namespace BAT.Tutorial {
    public class TutorialEquipPutOn : TutorialSoftScreen
    {
        protected override void OnFinishButton()
        {
            Singleton<GuiCharacterScreen>.Instance.OnPutOnButtonClick();
            Singleton<GuiCharacterScreen>.Instance.OnInfoButtonClick();
            base.OnFinishButton();
        }
    }
}
