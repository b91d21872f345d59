using System;
using TMPro;
using UnityEngine.UI;

namespace BAT
{
    /// <summary>
    /// Asks for the player's name after the main character is chosen. Confirm hands the name to
    /// the caller, which saves it; Back returns to the character selection.
    /// </summary>
    public class GuiEnterNameScreen : GuiScreen<GuiEnterNameScreen>
    {
        public Button BackButton;
        public Button ConfirmButton;
        public InputField NameInput;
        public TextMeshProUGUI CharacterName;

        private Action<string> _onConfirm;

        protected override void Awake()
        {
            base.Awake();
            BackButton.onClick.AddListener(OnBackButton);
            ConfirmButton.onClick.AddListener(OnConfirmButton);
            NameInput.onValueChanged.AddListener(OnNameChanged);
        }

        /// <summary>
        /// The input starts with the current name, so confirming unchanged keeps it.
        /// </summary>
        public void Show(sCharacter character, Action<string> onConfirm)
        {
            _onConfirm = onConfirm;
            CharacterName.text = LocalizationManager.Instance.GetTranslation(character.dataId);
            NameInput.text = PlayerManager.Instance.PlayerName;
            OnNameChanged(NameInput.text);
            Show();
        }

        private void OnNameChanged(string newName)
        {
            ConfirmButton.interactable = !string.IsNullOrWhiteSpace(newName);
        }

        private void OnConfirmButton()
        {
            _onConfirm?.Invoke(NameInput.text.Trim());
        }

        /// <summary>
        /// The selection screen only hid its root when it opened this one, so showing the root
        /// again keeps the character that was chosen.
        /// </summary>
        private void OnBackButton()
        {
            Hide();
            GuiCharacterSelectionScreen.Instance.screenRoot.SetActive(true);
        }
    }
}
