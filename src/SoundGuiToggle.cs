/*
 * Plays the ui clip named by ClipId through GameSoundManager every time the cached Toggle changes
 * value, whether it turned on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{	
	public class SoundGuiToggle : AutocachedBehaviour<Toggle>
	{
        public string ClipId = "toggle";

        private void Awake()
        {
            Cached.onValueChanged.AddListener(OnToggleClick);
        }

        public void OnToggleClick(bool isOn)
        {
            Singleton<GameSoundManager>.Instance.PlayClip(ClipId, TypeOfSound.ui);
        }
    }
}
