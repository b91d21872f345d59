/*
 * Binds a team-selection slot to one character usage. SetCharUsageInfo stores the usage, clears
 * the cached character and fills the icon, hero name and owner name, or blanks them all for a null
 * usage. The Character property then reads the hero record from CharacterManager on first use.
 * Taps and long presses on the long-press button reach the screen through the two public
 * callbacks.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    /// <summary>
    /// A hero slot of the team selection: shows the hero of a character usage (own, friend's or
    /// random) or an empty slot; a tap and a long press are passed to the screen.
    /// </summary>
    public class GuiCharButton : MonoBehaviour
    {
        public GuiLongPressButton Button;
        public Image Icon;
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI PlayerNameText;
        public GameObject EmptyRoot;

        public Action<GuiCharButton> ButtonClick;
        public Action<GuiCharButton> LongClick;

        private sCharacter _character;

        public sCharacterUsage CharacterUsage { get; private set; }
        public bool IsEmpty => CharacterUsage == null;
        public string CharacterId => CharacterUsage?.charId;
        public string PlayerId => CharacterUsage?.playerId;
        public string CharClass => Character?.charClass;

        public sCharacter Character
        {
            get
            {
                // The record is looked up once per usage and kept, and SetCharUsageInfo clears it,
                // so a new usage never returns the previous hero; a null lookup is simply tried
                // again on the next read.
                if (_character == null && !IsEmpty)
                    _character = Singleton<CharacterManager>.Instance.GetPlayerCharacterByDataId(CharacterUsage.charId);
                return _character;
            }
        }

        protected virtual void Awake()
        {
            Button.onClick.AddListener(OnClick);
            Button.onShortClick.AddListener(OnClick);
            Button.onLongClick.AddListener(OnLongClick);
        }

        public virtual void SetCharUsageInfo(sCharacterUsage usage)
        {
            CharacterUsage = usage;
            _character = null;

            if (EmptyRoot != null)
                EmptyRoot.SetActive(IsEmpty);
            Icon.enabled = !IsEmpty;
            if (IsEmpty)
            {
                Icon.sprite = null;
                NameText.text = string.Empty;
                PlayerNameText.text = string.Empty;
                return;
            }

            var viewId = Singleton<CharacterViewManager>.Instance.GetViewId(usage.charId);
            // With no view id the icon gets no sprite but stays enabled, because the enabled state
            // was already set from IsEmpty above.
            Icon.sprite = string.IsNullOrEmpty(viewId) ? null : Singleton<ContentLoader>.Instance.Load<Sprite>(viewId);
            NameText.text = Singleton<LocalizationManager>.Instance.GetTranslation(usage.charId);
            // A usage with no player id, or with the local player's own id, counts as the player's
            // own hero and shows no owner name; any other usage shows usage.name.
            var isOwn = string.IsNullOrEmpty(usage.playerId) || usage.playerId == Singleton<PlayerManager>.Instance.PlayerId;
            PlayerNameText.text = isOwn ? string.Empty : usage.name;
        }

        protected virtual void OnClick()
        {
            ButtonClick?.Invoke(this);
        }

        private void OnLongClick()
        {
            // A long press on an empty slot is ignored, since there is no hero to show.
            if (!IsEmpty)
                LongClick?.Invoke(this);
        }
    }
}
