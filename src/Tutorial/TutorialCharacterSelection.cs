/*
 * Tutorial screen on character selection. It hides the back button, finishes on Continue, and
 * shows a hint mark if the player has not changed the selection within ShowTutorialMarkDelay.
 */
using UnityEngine.Events;
using UnityEngine;
namespace BAT.Tutorial {
    public class TutorialCharacterSelection : TutorialScreen
    {
        public GameObject TutorialMark;
        public GameObject Blocker;
        public float ShowTutorialMarkDelay = 10;

        /// <summary>
        /// The first SelectedChanged event is not counted as a player change; the second one is.
        /// </summary>
        int _selectedChangeCount;
        bool _selectedChanged;

        protected override void OnShow()
        {
            base.OnShow();
            Singleton<GuiCharacterSelectionScreen>.Instance.SelectedChanged += OnSelectedChanged;
            Singleton<GuiCharacterSelectionScreen>.Instance.BackButton.gameObject.SetActive(false);
            Singleton<GuiCharacterSelectionScreen>.Instance.ContinueButton.onClick.AddListener(OnFinishButton);

            // The delayed check reads _selectedChanged when it runs, so a change made before then
            // keeps the mark hidden.
            this.InvokeAction(() =>
            {
                if(!_selectedChanged)
                {
                    TutorialMark.gameObject.SetActive(true);
                }
            }, ShowTutorialMarkDelay);
        }

        protected override void OnFinishButton()
        {
            AnalyticsWrapper.TutorialEvent("select_player_character_confirm_btn", true);
            Singleton<GuiCharacterSelectionScreen>.Instance.ContinueButton.onClick.RemoveListener(OnFinishButton);
            Singleton<GuiCharacterSelectionScreen>.Instance.SelectedChanged -= OnSelectedChanged;
            base.OnFinishButton();
        }

        /// <summary>
        /// At count 1 it returns. At count 2 it sets the flag, logs analytics, unsubscribes, and
        /// hides the mark and blocker, so later changes are not seen here.
        /// </summary>
        void OnSelectedChanged(sCharacter character)
        {
            _selectedChangeCount++;
            if(_selectedChangeCount == 1)
            {
                return;
            }

            _selectedChanged = true;
            AnalyticsWrapper.TutorialEvent("select_player_character", true);
            Singleton<GuiCharacterSelectionScreen>.Instance.SelectedChanged -= OnSelectedChanged;
            TutorialMark.SetActive(false);
            Blocker.SetActive(false);
        }
    }
}
