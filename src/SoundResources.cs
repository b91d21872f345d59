/*
 * Holds the clip tables for music, sfx, ui and ambient sounds. It resolves a clip id to an
 * AudioClip, either within one category or across all of them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace BAT
{
	public class SoundResources : MonoBehaviour
	{
		public List<AudioClipData> Music = new List<AudioClipData>();
		public List<AudioClipData> SFX = new List<AudioClipData>();
		public List<AudioClipData> UI = new List<AudioClipData>();
		public List<AudioClipData> Ambient = new List<AudioClipData>();


        /// <summary>
        /// Defaults to the ui table. An enum value with no case returns null.
        /// </summary>
        public AudioClip GetAudioClip(string clipId, TypeOfSound soundType = TypeOfSound.ui)
        {
            switch (soundType)
            {
                case TypeOfSound.ui:
                    return GetAudioClip(UI, clipId);

                case TypeOfSound.sfx:
                    return GetAudioClip(SFX, clipId);

                case TypeOfSound.ambient:
                    return GetAudioClip(Ambient, clipId);

                case TypeOfSound.music:
                    return GetAudioClip(Music, clipId);
            }
            
            return null;
        }

        /// <summary>
        /// Searches ui, sfx, ambient and then music, returning the first hit. An id present in
        /// several tables therefore resolves to its ui entry first, and the result is null when no
        /// table has it.
        /// </summary>
        public AudioClip GetAnyAudioClip(string clipId)
        {
            AudioClip ac = GetAudioClip(clipId, TypeOfSound.ui);
            if (ac != null)
            {
                return ac;
            }

            ac = GetAudioClip(clipId, TypeOfSound.sfx);
            if (ac != null)
            {
                return ac;
            }

            ac = GetAudioClip(clipId, TypeOfSound.ambient);
            if (ac != null)
            {
                return ac;
            }

            ac = GetAudioClip(clipId, TypeOfSound.music);
            return ac;
        }

        AudioClip GetAudioClip(List<AudioClipData> clips, string clipId)
        {
            // Takes the first entry with a matching id, so later duplicates are never returned.
            AudioClipData clipData = clips.FirstOrDefault(x => x.ClipId == clipId);
            if (clipData != null)
            {
                return clipData.Clip;
            }

            return null;
        }

        [ContextMenu("CopyUISounds")]
        void CopyUISounds()
        {
            // Appends copies of GameSoundManager's current ui entries without clearing UI first,
            // so running it twice doubles the list.
            foreach (var item in Singleton<GameSoundManager>.Instance.currentUI)
            {
                AudioClipData copy = new AudioClipData();
                copy.Clip = item.Clip;
                copy.ClipId = item.ClipId;
                UI.Add(copy);
            }
        }
    }
}
