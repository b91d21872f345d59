/*
 * Plays clips through GameSoundManager when this object is enabled or disabled. The enable clip
 * goes through InvokeAction with a 0.1 delay, the disable clip plays at once, and an empty id
 * skips its clip.
 */
using UnityEngine;

namespace BAT
{	
	public class SoundObjectEnabled : MonoBehaviour
	{
		public TypeOfSound SoundType;
        public string EnableClipId;
        public string DisabeClipId;
   
        void OnEnable()
        {
            if(string.IsNullOrEmpty(EnableClipId))
            {
                return;
            }
            this.InvokeAction(PlayEnable, 0.1f);
        }

        void PlayEnable()
        {
            Singleton<GameSoundManager>.Instance.PlayClip(EnableClipId, SoundType);
        }
        
        void OnDisable()
        {
            if (string.IsNullOrEmpty(DisabeClipId))
            {
                return;
            }
            Singleton<GameSoundManager>.Instance.PlayClip(DisabeClipId, SoundType);
        }
    }
}
