/*
 * Tutorial step on the name entry screen. It hides the back button and shows a hint mark, hides
 * the mark after the first finished edit of the name field, and finishes the step when Confirm is
 * pressed.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BAT.Tutorial {
    public class TutorialEnterPlayerName : TutorialScreen
    {
        public GameObject TutorialMark;

        protected override void OnShow()
        {
            base.OnShow();
            Singleton<GuiEnterNameScreen>.Instance.BackButton.gameObject.SetActive(false);
			Singleton<GuiEnterNameScreen>.Instance.ConfirmButton.onClick.AddListener(OnConfirm);
			Singleton<GuiEnterNameScreen>.Instance.NameInput.onEndEdit.AddListener(OnNameChanged);
            TutorialMark.SetActive(true);
        }

        void OnConfirm()
        {
            // Each handler removes itself, so analytics for the input field and for the confirm
            // button are sent once per showing.
            Singleton<GuiEnterNameScreen>.Instance.ConfirmButton.onClick.RemoveListener(OnConfirm);
            AnalyticsWrapper.TutorialEvent("enter_player_name_confirm_btn", true);
            OnFinishButton();
        }

        void OnNameChanged(string newName)
        {
            Singleton<GuiEnterNameScreen>.Instance.NameInput.onEndEdit.RemoveListener(OnNameChanged);
            AnalyticsWrapper.TutorialEvent("enter_player_name_input_field", true);
            TutorialMark.SetActive(false);
        }
    }
}
