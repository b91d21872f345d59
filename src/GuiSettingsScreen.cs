/*
 * Settings screen that wires its toggles and buttons in Awake. On each show it syncs the toggles
 * from the sound and time managers, shows the player ID and labels the Facebook button. While
 * shown it listens to FacebookManager.LoggedIn so the label follows login state; OnHide removes
 * that listener.
 */
using BAT.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiSettingsScreen : GuiScreen<GuiSettingsScreen>
    {
        [SerializeField] private TextMeshProUGUI playerIDText;
        public Toggle SoundToggle;
        public Toggle MusicToggle;
        public Toggle AnimationsSpeedToggle;
        public GameObject DevUIRoot;
        public Button BackButton;
        public Button FacebookButton;
        public TextMeshProUGUI FacebookButtonText;
        public Button RestorePurchasesButton;
        public Button SupportButton;
        public Button AboutButton;
        public Button PolicyButton;
        public Button TermsButton;

        private bool isSubscribed;
        
        public int EnergyAmount = 10;

        private void OnValidate()
        {

        }

        protected override void Awake()
        {
            base.Awake();
            
            //DEBUG  stuff
            Destroy(DevUIRoot);


            SoundToggle.onValueChanged.AddListener(OnSoundToggle);
            MusicToggle.onValueChanged.AddListener(OnMusicToggle);
            AnimationsSpeedToggle.onValueChanged.AddListener(OnAnimationsSpeedToggle);
            BackButton.onClick.AddListener(OnBackButton);
            FacebookButton.onClick.AddListener(OnFacebookButton);
            RestorePurchasesButton.onClick.AddListener(OnRestorePurchasesButton);
            SupportButton.onClick.AddListener(OnSupportButton);
            AboutButton.onClick.AddListener(OnAboutButton);
            PolicyButton.onClick.AddListener(OnPolicyButton);
            TermsButton.onClick.AddListener(OnTermsButton);
        }
        
        private void TranslateSettings()
        {

        }

        protected override void OnShow()
        {
            if (BackendManager.Instance.isActiveAndEnabled)
            {
                // With the backend active, the displayed "ID: ..." string is also copied to the
                // clipboard.
                var id = $"ID: {BackendManager.Instance.PlayerId}";
                playerIDText.SetText(id);
                UniClipboard.SetText(id);
            }
            else
            {
                // Without an active backend, a fixed support message shows in place of an ID.
                playerIDText.SetText("Bug? support@studio.example");
            }
            // Setting isOn fires the toggle's onValueChanged when the value differs, which calls
            // back into the managers with that same value.
            SoundToggle.isOn = SoundManager.Instance.IsSoundsEnabled;
            MusicToggle.isOn = SoundManager.Instance.IsMusicEnabled;
            // The speed toggle counts as on when AnimationSpeed is within 0.1 of 2, such as 1.95
            // but not 1.85. This matches the 2 set by OnAnimationsSpeedToggle.
            AnimationsSpeedToggle.isOn = Mathf.Abs(TimeManager.Instance.AnimationSpeed - 2) <= 0.1f;
            OnStateChanged();
            
            Subscribe();
        }
        protected override void OnHide()
        {
            base.OnHide();
            Unsubscribe();
        }

        private void Subscribe()
        {
            // The flag stops repeated shows from adding OnLogin twice, and lets Unsubscribe act
            // only after a Subscribe.
            if (isSubscribed)
                return;

            isSubscribed = true;
            var fb = FacebookManager.Instance;
            fb.LoggedIn += OnLogin;
        }

        private void OnLogin(FLoginResult result)
        {
            OnStateChanged();
        }

        private void Unsubscribe()
        {
            if (!isSubscribed)
                return;

            isSubscribed = false;
            var fb = FacebookManager.Instance;
            fb.LoggedIn -= OnLogin;
        }

        private void ResetPlayerData()
        {
            ContentLoader.Instance.ResetPlayerData();
        }

        private void OnSoundToggle(bool isOn)
        {
            GameSoundManager.Instance.EnableSound(isOn);
        }

        private void OnMusicToggle(bool isOn)
        {
            GameSoundManager.Instance.EnableMusic(isOn);
        }

        private void OnValueChanged(string text)
        {
            if (int.TryParse(text, out var result))
            {
                EnergyAmount = result;
            }
        }

        private void OnFacebookButton()
        {
            var fb = FacebookManager.Instance;
            if (fb.IsLoggedIn)
            {
                // Logout relabels the button here. The login path relabels later, through the
                // LoggedIn handler and OnStateChanged.
                fb.LogOut();
                FacebookButtonText.text = LocalizationManager.Instance.GetTranslation("fbLogin");
            }
            else
            {
                fb.LogIn();
            }
        }

        private void OnAnimationsSpeedToggle(bool isOn)
        {
            if (isOn)
            {
                // A value of 2 is the faster mode and 1 restores normal speed.
                TimeManager.Instance.AnimationSpeed = 2f;
            }
            else
            {
                TimeManager.Instance.AnimationSpeed = 1f;
            }
        }

        private void OnRestorePurchasesButton()
        {

        }

        private void OnSupportButton()
        {
            // Each link button opens a URL held by GameConstsManager through Application.OpenURL.
            Application.OpenURL(GameConstsManager.Instance.SupportLink);
        }
        
        private void OnAboutButton()
        {
            Application.OpenURL(GameConstsManager.Instance.AboutLink);
        }
        
        private void OnPolicyButton()
        {
            Application.OpenURL(GameConstsManager.Instance.PolicyLink);
        }
        
        private void OnTermsButton()
        {
            Application.OpenURL(GameConstsManager.Instance.TermsLink);
        }
        
        private void OnStateChanged()
        {
            if (FacebookManager.Instance.IsLoggedIn)
            {
                FacebookButtonText.text = LocalizationManager.Instance.GetTranslation("fbLogout");
            }
            else
            {
                FacebookButtonText.text = LocalizationManager.Instance.GetTranslation("fbLogin");
            }
        }

        private void OnBackButton()
        {
            // Going back switches to whatever screen the menu manager recorded as previous.
            GuiMenuManager.Instance.CurrentScreen = GuiMenuManager.Instance.PreviousScreen;
        }



    }
}
