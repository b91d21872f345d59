/*
 * Plays ClipId through GameSoundManager's UI channel when its Button is clicked, or only on a
 * short click for a GuiLongPressButton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class SoundGuiButton : AutocachedBehaviour<Button>
    {
        public string ClipId = "button";

        private void Awake()
        {
            var lpButton = Cached as GuiLongPressButton;
            if (lpButton == null)
            {
                Cached.onClick.AddListener(OnButtonClick);
            }
            else
            {
                lpButton.onShortClick.AddListener(OnButtonClick);
            }
        }

        void OnButtonClick()
        {
            Singleton<GameSoundManager>.Instance.PlayClip(ClipId);
        }
    }
}
