/*
 * Singleton that plays sound through four AudioSources. Sfx, ambient and ui clips are gated by
 * IsSoundsEnabled, and music is gated by IsMusicEnabled. Music picks a random clip from MusicClips
 * other than the one just played. Update notices when the music source stops on its own, raises
 * MusicClipFinishedEH, and starts the next clip when IsLoopMusic is set. All playback goes through
 * the static PlaySound overloads, which set volume and a random pitch before playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace BAT
{
    public class SoundManager : Singleton<SoundManager> {

		public AudioSource sfxSource;
		public AudioSource ambientSource;
		public AudioSource uiSource;
		public AudioSource musicSource;
		public bool IsLoopMusic;

		/// <summary>
		/// True between starting a music clip and Update seeing the source stop. It lets Update
		/// tell a finished clip apart from music that was never started or was muted.
		/// </summary>
		private bool isPlaying;

		/// <summary>
		/// Pitch bounds used for ambient and music. With both at 1 the random pitch is always 1.
		/// </summary>
		public float lowPitchRange = 1f;
		public float highPitchRange = 1f;

        private readonly List<AudioClip> ambientClips = new List<AudioClip>();
        private readonly List<AudioClip> musicClips = new List<AudioClip>();

        private bool isSoundEnabled = true;
        private bool isMusicEnabled = true;

        public event Action<AudioClip> MusicClipFinishedEH;
        public event Action<bool> IsMusicEnabledChangedEH;
        public event Action<bool> IsSoundEnabledChangedEH;
        public List<AudioClip> AmbientClips { get { return ambientClips; } }
        public List<AudioClip> MusicClips { get { return musicClips; } }

        /// <summary>
        /// Turning sounds off stops the sfx, ambient and ui sources at once. Turning them back on
        /// restarts nothing and only lets later calls play.
        /// </summary>
        public bool IsSoundsEnabled
        {
            get 
            {
                return isSoundEnabled; 
            }
            set 
            {
                if (isSoundEnabled == value)
                {
                    return;
                }
                isSoundEnabled = value;

                if (!isSoundEnabled)
                {
                    MuteSounds();
                }

                if (IsSoundEnabledChangedEH != null)
                {
                    IsSoundEnabledChangedEH(isSoundEnabled);
                }
            }
        }

        /// <summary>
        /// Turning music on starts a new clip through PlayMusic. Turning it off stops the source
        /// and clears the playing flag, so no finish event follows.
        /// </summary>
        public bool IsMusicEnabled
        {
            get 
            {
                return isMusicEnabled;
            }
            set 
            {
                if (isMusicEnabled == value)
                {
                    return;
                }
                isMusicEnabled = value;

                if (!isMusicEnabled)
                {
                    MuteMusic();
                }
                else
                {
                    PlayMusic();
                }

                if (IsMusicEnabledChangedEH != null)
                {
                    IsMusicEnabledChangedEH(isMusicEnabled);
                }
            }
        }

        public void MuteSounds()
        {
            sfxSource.Stop();
            ambientSource.Stop();
            uiSource.Stop();
        }

        public void MuteMusic()
        {
            isPlaying = false;
            musicSource.Stop();
            // This stops every coroutine started on this component, not only ones related to
            // music.
            StopAllCoroutines();
        }

        /// <summary>
        /// Both setters copy the given clips into the existing list, so later changes to the
        /// caller's list do not show here.
        /// </summary>
        public void SetAmbientSounds(List<AudioClip> clips)
        {
            ambientClips.Clear();
            ambientClips.AddRange(clips);
        }

        public void SetMusicSounds(List<AudioClip> clips)
        {
            musicClips.Clear();
            musicClips.AddRange(clips);
        }

        /// <summary>
        /// With an empty list it replays the current clip if one is set. Otherwise it chooses among
        /// clips different from the current one: list [A, B, C] while B is set gives a random pick
        /// of A or C, and list [A] while A is set replays A.
        /// </summary>
        public void PlayMusic()
        {
            if (!isMusicEnabled)
            {
                return;
            }
            if(musicClips.Count == 0)
            {
                //If there is no list but we have playedd smth
                if(musicSource.clip != null)
                {
                    PlayMusic(musicSource.clip);
                    return;
                }
                else
                {
                    Debug.Log("No music to play");
                    return;
                }
            }
            
            AudioClip[] otherClips = musicClips.Where(x => x != musicSource.clip).ToArray();
            if(otherClips.Length == 0)
            {
                PlayMusic(musicSource.clip);
            }
            else
            {
                RandomizeMusic(otherClips);
            }
        }

		/// <summary>
		/// increaseVolume plays the clip at volume 1 instead of the usual 0.5, and pitch stays at
		/// 1.
		/// </summary>
		public void PlaySingleSfx(AudioClip clip, bool increaseVolume)
		{
            if (!IsSoundsEnabled)
            {
                return;
            }
            PlaySound(sfxSource, clip, 1f, 1f, increaseVolume);
		}

		public void RandomizeSfx(params AudioClip[] clips)
		{
            if (!IsSoundsEnabled)
            {
                return;
            }

            if (clips.Length == 0)
            {
                return;
            }

			// The integer Range excludes its upper bound, so the index stays inside the array.
			int randomIndex = UnityEngine.Random.Range (0, clips.Length);

            PlaySound(sfxSource, clips[randomIndex], 1f, 1f);
		}

		public void PlaySingleAmbient(AudioClip clip)
		{
            if (!IsSoundsEnabled)
            {
                return;
            }

            PlaySound(ambientSource, clip, 1f, 1f);
		}

		public void RandomizeAmbient(params AudioClip[] clips)
		{
            if (!IsSoundsEnabled)
            {
                return;
            }

            if (clips.Length == 0)
            {
                return;
            }

			int randomIndex = UnityEngine.Random.Range (0, clips.Length);

            // Ambient played by this method uses the pitch range, unlike PlaySingleAmbient, which
            // keeps pitch 1.
            PlaySound(ambientSource, clips[randomIndex], lowPitchRange, highPitchRange);
		}

		public void PlayMusic(AudioClip clip)
		{
            if (!isMusicEnabled)
            {
                return;
            }
            PlaySound(musicSource, clip, lowPitchRange, highPitchRange);
            OnNewMusicSound();
		}

		public void RandomizeMusic(params AudioClip[] clips)
		{
            if (!isMusicEnabled)
            {
                return;
            }
            if (clips.Length == 0)
            {
                return;
            }
			int randomIndex = UnityEngine.Random.Range (0, clips.Length);
			AudioClip clip = clips [randomIndex];
            PlaySound(musicSource, clip, lowPitchRange, highPitchRange);
            OnNewMusicSound();
		}

        void OnNewMusicSound()
        {
            isPlaying = true;
        }

		/// <summary>
		/// A clip counts as finished when the source is no longer playing while the flag is still
		/// set. Resetting the flag first makes the event fire once per clip.
		/// </summary>
		void Update()
		{
            if (!IsMusicEnabled)
            {
                return;
            }
			if (!musicSource.isPlaying && isPlaying)
			{
                isPlaying = false;
                OnMusicClipFinishedEH(musicSource.clip);
			}
		}

        void OnMusicClipFinishedEH(AudioClip clip)
        {
            if (musicSource.clip != clip)
            {
                return;
            }
            if(MusicClipFinishedEH != null)
            {
                MusicClipFinishedEH(clip);
            }
            // Looping goes through PlayMusic, so the next clip differs from the one that just
            // ended whenever the list offers another.
            if (IsLoopMusic && isMusicEnabled)
            {
                PlayMusic();
            }
        }

        public void PlaySingleUI(AudioClip clip)
        {
            if (!IsSoundsEnabled)
            {
                return;
            }
            PlaySound(uiSource, clip, 1f, 1f);
        }

        /// <summary>
        /// Assigning the clip and calling Play restarts the source, which cuts off whatever it was
        /// playing.
        /// </summary>
        protected static void PlaySound(AudioSource source, AudioClip clip)
        {
            source.clip = clip;
            source.Play();
        }

        protected static void PlaySound(AudioSource source, AudioClip clip, float lowPitch, float highPitch)
        {
            float randomPitch = UnityEngine.Random.Range(lowPitch, highPitch);
            // Every sound played through this overload plays at half volume.
            source.volume = 0.5f;
            source.pitch = randomPitch;
            PlaySound(source, clip);
        }

        protected static void PlaySound(AudioSource source, AudioClip clip, float lowPitch, float highPitch, bool increaseVolume)
        {
            float randomPitch = UnityEngine.Random.Range(lowPitch, highPitch);
            source.pitch = randomPitch;
            source.volume = increaseVolume ? 1f : 0.5f;
            PlaySound(source, clip);
        }
	}

}
