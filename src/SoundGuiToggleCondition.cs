/*
 * Plays a ui clip through GameSoundManager whenever the cached Toggle changes value. It uses
 * OnClipId when the toggle turns on and OffClipId when it turns off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{	
	public class SoundGuiToggleCondition : AutocachedBehaviour<Toggle>
	{
        public string OnClipId = "toggle_on";
        public string OffClipId = "toggle_off";

        private void Awake()
        {
            Cached.onValueChanged.AddListener(OnToggleClick);
        }

        public void OnToggleClick(bool isOn)
        {
            string clipId = isOn ? OnClipId : OffClipId;
            
            Singleton<GameSoundManager>.Instance.PlayClip(clipId, TypeOfSound.ui);
        }
    }
}
