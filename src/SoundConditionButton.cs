/*
 * Plays a UI click sound through GameSoundManager when its Button is clicked, choosing ClipId2
 * over ClipId while Clip2Condition is set. A GuiLongPressButton triggers it only on a short click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class SoundConditionButton : AutocachedBehaviour<Button>
    {
        public bool Clip2Condition;
        public string ClipId = "button";
        public string ClipId2 = "button";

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
            string id = Clip2Condition ? ClipId2 : ClipId;
            Singleton<GameSoundManager>.Instance.PlayClip(id);
        }
    }
}
