/*
 * Pause menu with music, sound and animation speed toggles, a close button and a main menu button.
 * Showing it pauses game time, shows the player ID and syncs the toggles with the current
 * settings. Close resumes time. Main menu resumes time and ends the mission through
 * CheatLoseMission.
 */
using BAT.Backend;
using BAT.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BAT
{
    public class GuiPauseScreen : GuiScreen<GuiPauseScreen>
    {
        public Toggle MusicToggle;
        public Toggle SoundEffectsToggle;
        public Toggle AnimationsSpeedToggle;
        public Button CloseButton;
        public Button MainMenuButton;
        [SerializeField] TextMeshProUGUI playerIDText;

        private void OnValidate()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            MusicToggle.onValueChanged.AddListener(OnMusicToggle);
            SoundEffectsToggle.onValueChanged.AddListener(OnSoundEffectsToggle);
            AnimationsSpeedToggle.onValueChanged.AddListener(OnAnimationsSpeedToggle);
            CloseButton.onClick.AddListener(OnCloseButton);
            MainMenuButton.onClick.AddListener(OnMainMenuButton);
        }

        protected override void OnShow()
        {
            if (BackendManager.Instance.isActiveAndEnabled)
            {
                string str = "ID: " + BackendManager.Instance.PlayerId;
                playerIDText.SetText(str);
                // The same ID text goes onto the clipboard. When the backend is inactive, a fixed
                // support message is shown instead.
                UniClipboard.SetText(str);
            }
            else
            {
                playerIDText.SetText("Bug? help@support.example");
            }

            base.OnShow();
            TimeManager.Instance.SetPause();
            // Setting isOn fires the toggle listeners when the value changes, and they reapply the
            // same setting.
            MusicToggle.isOn = SoundManager.Instance.IsMusicEnabled;
            SoundEffectsToggle.isOn = SoundManager.Instance.IsSoundsEnabled;
            bool isTutorial = !TutorialManager.Instance.IsHardFinished;
            // The main menu button stays hidden until the hard tutorial is finished.
            MainMenuButton.gameObject.SetActive(!isTutorial);
            const float fastSpeed = 2f, tolerance = 0.1f;
            // Any speed within 0.1 of 2 counts as fast. The toggle itself writes exactly 2 or 1.
            AnimationsSpeedToggle.isOn = Mathf.Abs(TimeManager.Instance.AnimationSpeed - fastSpeed) <= tolerance;
        }

        private void OnMusicToggle(bool isOn)
        {
            GameSoundManager.Instance.EnableMusic(isOn);
        }
        private void OnSoundEffectsToggle(bool isOn)
        {
            GameSoundManager.Instance.EnableSound(isOn);
        }
        private void OnAnimationsSpeedToggle(bool isOn)
        {
           
            if (isOn)
            {
                TimeManager.Instance.AnimationSpeed = 2f;
            }
            else
            {
                TimeManager.Instance.AnimationSpeed = 1f;
            }
        }

        private void OnCloseButton()
        {
            TimeManager.Instance.ResetPause();
            Hide();
        }

        private void OnMainMenuButton()
        {
            // The combat is flagged as interrupted, the screen hides and time resumes before
            // CheatLoseMission ends the mission.
            CombatManager.Instance.IsInterrupted = true;
            Hide();
            TimeManager.Instance.ResetPause();
            Mission.Instance.CheatLoseMission();
        }
    }
}
