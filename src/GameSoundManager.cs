/*
 * Keeps the game's audio clips by category (sfx, music, ambient, UI) and plays them through
 * SoundManager. For each clip id it picks a clip from the scene's SoundResources, a file in the
 * local sound cache, or a clip from Resources. Scene loads fill the four current lists and restart
 * music, and mission scenes add the location's clips from the config passed to Init. Sounds listed
 * on Amazon S3 are compared with the cache index by version. Stale or new ones are downloaded one
 * by one in a coroutine and written as raw float files, then OnAudioDataLoaded marks loading done
 * and raises AudioDataLoaded. The cache index lives in DataManager under one key and is read
 * lazily through Cached.
 */
using Amazon.S3.Model;
using BAT.Backend;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Config manager for the "gameSounds" section: Init takes the sGameSoundManager config, and
    /// SaveToConfig hands the same object back.
    /// </summary>
    public class GameSoundManager : Singleton<GameSoundManager>, IConfigManager
    {
        /// <summary>
        /// Config shape: gameSounds pairs clip ids with clip names, and missions holds per-location
        /// clip lists matched against the selected mission's location.
        /// </summary>
        [Serializable]
        public class sGameSoundManager : ISData
        {
            public List<sAudioData> gameSounds = new List<sAudioData>();
            public List<sAudioData> characterSounds = new List<sAudioData>();
            public List<sSceneAudioData> missions = new List<sSceneAudioData>();
        }

        /// <summary>
        /// Raised by OnAudioDataLoaded, which Init and each end of the download flow reach.
        /// </summary>
        public System.Action AudioDataLoaded;

        /// <summary>
        /// Per-category lists that lookups search first. A clip id found here wins over the cache,
        /// and GetClipData appends the clips it loads from the cache.
        /// </summary>
        public List<AudioClipData> currentSfx = new List<AudioClipData>();
        public List<AudioClipData> currentMusic = new List<AudioClipData>();
        public List<AudioClipData> currentAmbient = new List<AudioClipData>();
        public List<AudioClipData> currentUI = new List<AudioClipData>();

        /// <summary>
        /// Public clip ids for callers; REST_ZONE is looked up both in SoundResources and in the
        /// cache.
        /// </summary>
        public const string ATTACK = "Attack";
        public const string SPECIAL = "Special";
        public const string DEATH = "Death";
        public const string REVIVE = "revive";
        public const string REST_ZONE = "rest_zone_music";

        /// <summary>
        /// Version tag for clips that came from SoundResources or Resources rather than the cache.
        /// Any non-empty version makes GetClipData return the entry without checking the cache
        /// again.
        /// </summary>
        private const string UNCACHED = "uncached";
        SoundResources soundResources; 

        #region Load and data

        private sGameSoundManager sData;
        /// <summary>
        /// Fraction from 0 to 1, advanced by loadingStep per download attempt and forced to 1 when
        /// loading ends.
        /// </summary>
        private float loadingProgress = 0;

        /// <summary>
        /// Set only when an S3 listing succeeds, so a null here in the delayed check of
        /// LoadAudioData means no listing has arrived yet.
        /// </summary>
        private List<sAudioPath> loadOnline;
        private List<sCachedAudioData> loadLocal;

        /// <summary>
        /// Handle of the running download coroutine, kept so that a new listing can stop the old
        /// run before starting over.
        /// </summary>
        private Coroutine soundCaching;
        private float loadingStep;

        protected override void Awake()
        {
            base.Awake();
            Singleton<GameManager>.Instance.SceneLoadedEH += OnSceneLoaded;
            Singleton<PlayerManager>.Instance.Inited += OnPlayerInited;
        }

        private void OnPlayerInited(PlayerManager player)
        {
            // Both settings default to on when the player has never stored them; EnableSound and
            // EnableMusic write the same keys.
            Singleton<SoundManager>.Instance.IsSoundsEnabled = Singleton<PlayerManager>.Instance.GetSetting<bool>("IsSound",true);
            Singleton<SoundManager>.Instance.IsMusicEnabled = Singleton<PlayerManager>.Instance.GetSetting<bool>("IsMusic", true);
        }

        /// <summary>
        /// Works in two stages. Clips from a SoundResources object in the scene replace the lists,
        /// then a mission scene adds the location's clips on top and restarts music with the
        /// combined list. Without a SoundResources object, the lists keep what earlier scenes put
        /// there.
        /// </summary>
        private void OnSceneLoaded(string sceneName)
        {
            soundResources = FindObjectOfType<SoundResources>();
            if (soundResources != null)
            {
                // This overload clears each list first, so clips from the previous scene are
                // dropped.
                InitSounds(currentSfx, soundResources.SFX);
                InitSounds(currentMusic, soundResources.Music);
                InitSounds(currentAmbient, soundResources.Ambient);
                InitSounds(currentUI, soundResources.UI);

                Singleton<SoundManager>.Instance.SetMusicSounds(currentMusic.Select(x => x.Clip).ToList());
                Singleton<SoundManager>.Instance.PlayMusic();
            }

            // Mission clips are added after the scene clips, and InitSounds skips an id already
            // present in a list, so the scene's clip wins.
            if (sceneName == "missionScene")
            {
                sMission mission = Singleton<MissionManager>.Instance.SelectedMission;                
                // Missions are keyed by the selected mission's location. No match logs a warning
                // and leaves music as set above.
                sSceneAudioData sceneAudio = sData.missions.FirstOrDefault(x => x.missionId == mission.location);

                if (sceneAudio == null)
                {
                    Debug.LogWarningFormat("{0}: No sounds for location: {1}", ConfigName, mission.location);
                    return;
                }

                InitSounds(currentSfx, sceneAudio.sfxClips, TypeOfSound.sfx);
                InitSounds(currentMusic, sceneAudio.musicClips, TypeOfSound.music);
                InitSounds(currentAmbient, sceneAudio.ambientClips, TypeOfSound.ambient);
                InitSounds(currentUI, sceneAudio.ambientClips, TypeOfSound.ui);

                Singleton<SoundManager>.Instance.SetMusicSounds(currentMusic.Select(x => x.Clip).ToList());
                Singleton<SoundManager>.Instance.PlayMusic();
            }
        }
        
        /// <summary>
        /// A registered sfx wins unless the cache index holds the same name with another version.
        /// In that case the cached file is loaded and appended to currentSfx without a version.
        /// Example: currentSfx has "hit" tagged uncached and the index has "hit" at v2, so the file
        /// is read and a second "hit" entry is added. Returns null when neither source yields a
        /// clip.
        /// </summary>
        public AudioClip GetSFX(string clipId)
        {
            var cached = Cached.sounds.FirstOrDefault(x => x.clipName == clipId);
            var sound = currentSfx.FirstOrDefault(x => x.ClipId == clipId);

            if (sound != null)
            {
                if(cached == null || cached.version == sound.version)
                {
                    return sound.Clip;
                }
            }

            if (cached == null)
            {
                return null;
            }

            var clip = LoadAudioClip(cached);           

            if(clip != null)
            {
                sound = new AudioClipData();
                sound.Clip = clip;
                sound.ClipId = clipId;
                currentSfx.Add(sound);
            }

            return clip;
        }

        /// <summary>
        /// Restores the playlist built at the last scene load after PlayRestZoneMusic replaced it
        /// with one clip.
        /// </summary>
        public void RestZoneFinished()
        {
            Singleton<SoundManager>.Instance.SetMusicSounds(currentMusic.Select(x => x.Clip).ToList());
            Singleton<SoundManager>.Instance.PlayMusic();
        }

        /// <summary>
        /// Swaps the music playlist for the single rest-zone clip. It comes from the scene's
        /// SoundResources under the ui type when that object is present, else from the cache. With
        /// neither, music is left unchanged.
        /// </summary>
        public void PlayRestZoneMusic()
        {
            if (soundResources != null)
            {
                var clip = soundResources.GetAudioClip(REST_ZONE, TypeOfSound.ui);
                Singleton<SoundManager>.Instance.SetMusicSounds(new List<AudioClip>() { clip });
                Singleton<SoundManager>.Instance.PlayMusic();
            }
            else
            {
                var cached = Cached.GetCacheData(REST_ZONE);

                if (cached == null)
                {
                    return;
                }

                var clip = LoadAudioClip(cached);
                if (clip != null)
                {
                    Singleton<SoundManager>.Instance.SetMusicSounds(new List<AudioClip>() { clip });
                    Singleton<SoundManager>.Instance.PlayMusic();
                }
            }
        }

        /// <summary>
        /// Adds config entries to a list without clearing it. An id that GetClipData already
        /// resolves is skipped. Otherwise the cache is tried by clip name, then Resources at
        /// "&lt;type&gt;/&lt;clipName&gt;", for example "sfx/explosion" for an sfx entry named
        /// explosion. Entries found in neither are logged and left out.
        /// </summary>
        private void InitSounds(List<AudioClipData> clips, List<sAudioData> data,
            TypeOfSound soundType)
        {
            foreach (var item in data)
            {
                // GetClipData can itself load the id from the cache and append it to this list, so
                // this check both detects custom clips and may fill the entry.
                var clipData = GetClipData(item.clipId, soundType);

                if (clipData != null)
                {
                    continue; //It means that this sound has been already changed by a custom one
                }

                var cached = Cached.GetCacheData(item.clipName);

                AudioClipData sound = new AudioClipData();
                sound.ClipId = item.clipId;
                if (cached != null)
                { 
                    sound.Clip = LoadAudioClip(cached);
                    sound.version = cached.version;
                }

                if(sound.Clip == null)
                {
                    var path = Path.Combine(soundType.ToString(), item.clipName);
                    var resourceClip = Singleton<ContentLoader>.Instance.Load<AudioClip>(path);

                    if (resourceClip == null)
                    {
                        Debug.Log("no sound in resources: " + path);
                        continue;
                    }

                    sound.Clip = resourceClip;
                    sound.version = UNCACHED;
                }

                if(sound.Clip != null)
                {
                    clips.Add(sound);
                }
            }
        }

        /// <summary>
        /// Replaces the list with the given entries. The entry objects themselves go into the list
        /// and are changed in place (version, and Clip when the cache has a copy), so the
        /// SoundResources lists see the same changes.
        /// </summary>
        private void InitSounds(List<AudioClipData> clips, List<AudioClipData> data)
        {
            clips.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                var clipData = data[i];
                // Each entry starts as uncached and is upgraded only when a cached clip loads.
                clipData.version = UNCACHED;

                if(clipData.Clip == null)
                {
                    Debug.LogError(clipData.ClipId);
                    continue;
                }

                // An entry without a clip is logged and left out above, so Clip has a name here.
                var cached = Cached.GetCacheData(clipData.Clip.name);

                if (cached != null)
                {
                    var clip = LoadAudioClip(cached);
                    if (clip!=null)
                    {
                        clipData.Clip = clip;
                        clipData.version = cached.version;
                    }
                }

                clips.Add(clipData);
            }
        }

        public object SaveToConfig()
        {
            return sData;
        }

        /// <summary>
        /// Any object that isn't an sGameSoundManager leaves sData null. Loading is then reported
        /// finished at once.
        /// </summary>
        public void Init(object data)
        {
            sData = data as sGameSoundManager;
            OnAudioDataLoaded();
        }

        /// <summary>
        /// Percent (0–100) of the download phase. For example, with four downloads each step is
        /// 0.25, so after three attempts this reads 75.
        /// </summary>
        public int LoadingProgress
        {
            get
            {
                return (int)(Mathf.Clamp01(loadingProgress) * 100);
            }
        }

        /// <summary>
        /// When online, lists the "sounds" objects on S3 and arms a delayed check that finishes
        /// loading anyway if no listing has arrived by then. When offline, finishes at once.
        /// </summary>
        private void LoadAudioData()
        {
            if (!BackendManager.Instance.IsOfflineMode)
            {
                IsAudioLoading = true;

                AmazonS3Manager.Instance.GetObjects("sounds", OnAmazonObjectsInfo);
                // If the listing callback already ran, it either set loadOnline or finished
                // loading, and in both cases this check does nothing.
                this.InvokeAction(() =>
                {
                    if (loadOnline == null && IsAudioLoading)
                    {
                        OnAudioDataLoaded();
                    }
                }, 10);
            }
            else
            {
                OnAudioDataLoaded();
            }
        }

        /// <summary>
        /// Splits the listing into cache hits and downloads. Only the latest, non-deleted version
        /// of keys with a file name counts, so a key such as "sounds/hit.wav" becomes audio name
        /// "hit". A cached entry with the same version goes to loadLocal. Otherwise a stale entry
        /// is removed from the index and the file is queued for download from UrlPrepath plus the
        /// key.
        /// </summary>
        private void OnAmazonObjectsInfo(bool result, List<S3ObjectVersion> s3Objs)
        {
            // A failed listing ends loading without touching the cache.
            if (result == false)
            {
                OnAudioDataLoaded();
                return;
            }

            loadOnline = new List<sAudioPath>();
            loadLocal = new List<sCachedAudioData>();

            foreach (var serverData in s3Objs)
            {
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(serverData.Key);
                // Keys with no file-name part, such as a folder key ending in a slash, have
                // nothing to cache.
                if (string.IsNullOrEmpty(fileNameWithoutExtension))
                {
                    continue;
                }

                if (serverData.IsDeleteMarker)
                {
                    continue;
                }

                if (!serverData.IsLatest)
                {
                    continue;
                }

                var versionInfo = AmazonS3Manager.Instance.GetVersionInfo(serverData);                
                var cachedLocSoundInfo = Cached.GetCacheData(versionInfo.key);

                if(cachedLocSoundInfo != null && cachedLocSoundInfo.version == versionInfo.version)
                {
                    loadLocal.Add(cachedLocSoundInfo);                    
                }
                else
                {
                    if(cachedLocSoundInfo != null)
                    {
                        Cached.sounds.Remove(cachedLocSoundInfo);
                    }

                    sAudioPath onlineData = new sAudioPath()
                    {
                        version = versionInfo.version,
                        audioName = Path.GetFileNameWithoutExtension(serverData.Key),
                        url = AmazonS3Manager.Instance.UrlPrepath + serverData.Key
                    };
                    loadOnline.Add(onlineData);
                }
            }

            // Nothing matched, so there is nothing to load or download.
            if (loadLocal.Count == 0 && loadOnline.Count == 0)
            {
                OnAudioDataLoaded();
                return;
            }

            loadingProgress = 0;
            // Each download attempt, failed or not, adds this step, so progress reaches 1 once
            // every queued file has been tried.
            loadingStep = 1f / loadOnline.Count;

            // A second listing restarts downloading from its own list instead of running two
            // coroutines over the same fields.
            if (soundCaching != null)
            {
                StopCoroutine(soundCaching);
            }

            soundCaching = StartCoroutine(CacheSounds());
        }

        /// <summary>
        /// Loads the cached files that matched the server version into currentUI, but only those
        /// named in the config's gameSounds. Each one replaces the clip of the entry with that clip
        /// id, or adds a new entry. Call it only after a successful listing, since loadLocal is
        /// created there.
        /// </summary>
        public void LoadLocalSounds()
        {
            foreach (var cachedSound in loadLocal)
            {

                var permData = sData.gameSounds
                    .FirstOrDefault(x => x.clipName == cachedSound.clipName);

                if (permData == null)
                {
                    continue;
                }

                if (permData != null)
                {
                    var clip = LoadAudioClip(cachedSound);
                    if (clip != null)
                    {
                        var clipData = currentUI.FirstOrDefault(x => x.ClipId == permData.clipId);
                        if (clipData == null)
                        {
                            clipData = new AudioClipData();
                            clipData.ClipId = permData.clipId;
                            currentUI.Add(clipData);
                        }

                        clipData.Clip = clip;
                    }
                }
            }

            loadLocal.Clear();
            CheckFinish();
        }

        /// <summary>
        /// Downloads queued files one at a time, awaiting each by yielding the request before
        /// starting the next. A clip that decodes is renamed to its audio name and written to the
        /// cache with the server version; errors are logged and skipped. Finishing empties
        /// loadOnline, so CheckFinish reports loading done.
        /// </summary>
        private IEnumerator CacheSounds()
        {
            foreach (var audioPath in loadOnline)
            {
                var www = new WWW(audioPath.url);
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    loadingProgress += loadingStep;
                    Debug.LogFormat("Online audio loading error. Key {0}. {1}", audioPath.url, www.error);
                    continue;
                }
                else
                {
                    AudioClip clip = www.GetAudioClip();
                    if (clip != null)
                    {
                        clip.name = audioPath.audioName;
                        SaveAudioclip(audioPath.audioName, clip, audioPath.version);
                    }
                    else
                    {
                        Debug.LogWarning("Can't load audioClip from url " + audioPath.url);
                    }
                }
                
                loadingProgress += loadingStep;
            }

            loadOnline.Clear();
            CheckFinish();
        }

        /// <summary>
        /// Loading counts as finished when no downloads remain queued. Because LoadLocalSounds also
        /// calls this, local loading alone doesn't end the flow while the coroutine still has
        /// files.
        /// </summary>
        private void CheckFinish()
        {
            var unloadedCount = loadOnline.Count;

            if (unloadedCount == 0)
            {
                OnAudioDataLoaded();
            }
        }

        public bool IsAudioLoading { get; private set; }

        /// <summary>
        /// Reached from every end of the loading flow. Progress is forced to 100 percent, and the
        /// cache index is stored even when online loading failed.
        /// </summary>
        private void OnAudioDataLoaded()
        {
            Debug.Log("AUDIO DATA LOADED");
            loadingProgress = 1f;
            // Saved through Cached, which reads the stored index first if it was never read.
            SaveDataToPrefs(Cached);
            IsAudioLoading = false;

            if(AudioDataLoaded != null)
            {
                AudioDataLoaded();
            }
        }

        #endregion

        #region Interface

        public string ConfigName
        {
            get
            {
                return "gameSounds";
            }
        }

        public Type DataType
        {
            get
            {
                return typeof(sGameSoundManager);
            }
        }

        #endregion       

        #region play sounds

        /// <summary>
        /// Resolves an id in the list for its type; any other type uses currentUI. When the id is
        /// absent, music falls back to the first music clip name of the selected mission's
        /// location, then the cache is tried and a hit is appended to the list. An entry found with
        /// an empty version is checked once against the cache by its clip's name and tagged with
        /// the cached version or UNCACHED, so later calls return it straight away.
        /// </summary>
        private AudioClipData GetClipData(string clipId, TypeOfSound soundType = TypeOfSound.ui)
        {
            AudioClipData sound = null;

            List<AudioClipData> collection;

            switch (soundType)
            {
                case TypeOfSound.sfx:
                    collection = currentSfx;
                    break;
                case TypeOfSound.ambient:
                    collection = currentAmbient;
                    break;
                case TypeOfSound.music:
                    collection = currentMusic;
                    break;
                default:
                    collection = currentUI;
                    break;
            }

            sound = collection.FirstOrDefault(x => x.ClipId == clipId);

            if (sound == null)
            {
                var clipData = sData.gameSounds.FirstOrDefault(x => x.clipId == clipId);

                if (clipData != null)
                {
                    sound = collection.FirstOrDefault(x => x.ClipId == clipData.clipId);
                }
            }

            if(sound == null)
            {
                // For music, an unknown id is swapped for the location's first music clip name, so
                // the cache lookup below searches for that name instead.
                if(soundType == TypeOfSound.music)
                {
                    var mission = Singleton<MissionManager>.Instance.SelectedMission;
                    if(mission != null)
                    {
                        var sceneAudio = sData.missions.FirstOrDefault(x => x.missionId == mission.location);

                        if (sceneAudio != null)
                        {
                            var audioData = sceneAudio.musicClips.FirstOrDefault();
                            if (audioData != null)
                            {
                                clipId = audioData.clipName;
                            }
                        }
                    }
                }
            }

            if(sound == null)
            {
                var cached = Cached.GetCacheData(clipId);

                if(cached == null)
                {
                    return null;
                }

                // The entry is added even when the file can't be read, so Clip may be null.
                var clip = LoadAudioClip(cached);

                sound = new AudioClipData();
                sound.Clip = clip;
                sound.ClipId = clipId;
                sound.version = cached.version;

                collection.Add(sound);
            }
            else
            {
                if(!string.IsNullOrEmpty(sound.version))
                {
                    return sound;
                }

                var cachedData = Cached.GetCacheData(sound.Clip.name);

                if(cachedData != null)
                {
                    var clip = LoadAudioClip(cachedData);
                    if(clip != null)
                    {
                        sound.version = cachedData.version;
                        sound.Clip = clip;
                        sound.version = cachedData.version;

                        return sound;
                    }
                }

                sound.version = UNCACHED;
            }

            return sound;
        }     

        /// <summary>
        /// Plays an id through the SoundManager channel for its type. Sfx here never uses the
        /// raised volume, and an unresolved id plays nothing.
        /// </summary>
        public void PlayClip(string clipId, TypeOfSound soundType = TypeOfSound.ui)
        {
            var sound = GetClipData(clipId, soundType);
            if (sound == null)
            {                
                return;
            }
            switch (soundType)
            {
                case TypeOfSound.ui:
                    Singleton<SoundManager>.Instance.PlaySingleUI(sound.Clip);
                    break;
                case TypeOfSound.sfx:
                    PlaySfx(sound.Clip, false);
                    break;
                case TypeOfSound.ambient:
                    Singleton<SoundManager>.Instance.PlaySingleAmbient(sound.Clip);
                    break;
                case TypeOfSound.music:
                    Singleton<SoundManager>.Instance.PlayMusic(sound.Clip);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Prefers the clip registered for the id, so a cached or scene replacement overrides the
        /// clip carried by data; data.Clip is the fallback.
        /// </summary>
        public void PlaySfx(AudioClipData data)
        {
            var sfx = GetClipData(data.ClipId, TypeOfSound.sfx);
            if (sfx != null)
            {
                PlaySfx(sfx.Clip);
                return;
            }

            PlaySfx(data.Clip);
        }

        public void PlaySfx(string clipId)
        {
            var sfx = GetClipData(clipId, TypeOfSound.sfx);
            if (sfx != null)
            {
                PlaySfx(sfx.Clip);
            }
        }

        /// <summary>
        /// Null clips are dropped here, so callers may pass the results of unresolved lookups
        /// through.
        /// </summary>
        public void PlaySfx(AudioClip clip, bool increaseVolume = false)
        {
            if (clip != null)
            {
                Singleton<SoundManager>.Instance.PlaySingleSfx(clip, increaseVolume);
            }
        }

        public void PlayAmbient(string clipId)
        {
            var sound = GetClipData(clipId, TypeOfSound.ambient);
            if (sound != null)
            {
                Singleton<SoundManager>.Instance.PlaySingleAmbient(sound.Clip);
            }
        }

        public void PlayMusic(string clipId)
        {
            var sound = GetClipData(clipId, TypeOfSound.music);
            if (sound != null)
            {
                Singleton<SoundManager>.Instance.PlayMusic(sound.Clip);
            }
        }

        public void PlayMusic()
        {

            Singleton<SoundManager>.Instance.PlayMusic();
        }

        /// <summary>
        /// Applies at once and stores the flag as text under the key that OnPlayerInited reads
        /// back.
        /// </summary>
        public void EnableSound(bool value)
        {
            Singleton<SoundManager>.Instance.IsSoundsEnabled = value;
            Singleton<PlayerManager>.Instance.SetSetting("IsSound", value.ToString());
        }

        public void EnableMusic(bool value)
        {
            Singleton<SoundManager>.Instance.IsMusicEnabled = value;
            Singleton<PlayerManager>.Instance.SetSetting("IsMusic", value.ToString());
        }

        #endregion

        #region cached

        private const string cachedAudio = "cachedAudio";
        private sCachedAudio cached;

        /// <summary>
        /// Reads the index from DataManager on first use, or creates an empty one when nothing is
        /// stored, and keeps it in memory afterwards. Assigning saves it, but only in online mode.
        /// </summary>
        public sCachedAudio Cached
        {
            get
            {
                if (cached == null)
                {
                    cached = Singleton<DataManager>.Instance.GetValue(cachedAudio, (sCachedAudio)null);

                    if (cached == null)
                    {
                        cached = new sCachedAudio();
                    }
                }

                return cached;
            }

            set
            {
                cached = value;
                if (!BackendManager.Instance.IsOfflineMode)
                {
                    SaveDataToPrefs(cached);
                }
            }
        }

        private void SaveDataToPrefs(sCachedAudio value)
        {
            Singleton<DataManager>.Instance.SetValue(cachedAudio, value);
        }

        [Serializable]
        public class sCachedAudio
        {
            public List<sCachedAudioData> sounds = new List<sCachedAudioData>();

            public sCachedAudioData GetCacheData(string clipName)
            {
                return null;
            }

            /// <summary>
            /// Matches by clipName and copies the new fields onto the existing object, so
            /// references to it held elsewhere see the update. New names are appended.
            /// </summary>
            public void AddOrReplace(sCachedAudioData data)
            {
                var existing = sounds.FirstOrDefault(x => x.clipName == data.clipName);
                if (existing != null)
                {
                    existing.version = data.version;
                    existing.Path = data.Path;
                    existing.clipName = data.clipName;
                    existing.channels = data.channels;
                    existing.samples = data.samples;
                    existing.frequency = data.frequency;
                    existing.size = data.size;
                }
                else
                {
                    sounds.Add(data);
                }
            }
        }

        /// <summary>
        /// Index entry for one cached file. The raw sample file has no header, so the samples,
        /// channels and frequency stored here are needed to rebuild the clip.
        /// </summary>
        [Serializable]
        public class sCachedAudioData
        {
            public string clipName;
            public string version;
            public string Path;
            public int size;
            public int samples;
            public int channels;
            public int frequency;
        }

        /// <summary>
        /// Rebuilds a clip from a file of raw 32-bit floats, four bytes each. For example, a
        /// 176400-byte file yields 44100 floats, which fits a mono clip of 44100 samples or a
        /// stereo one of 22050. A missing file returns null; read or create errors are logged with
        /// the stack trace and also return null.
        /// </summary>
        public AudioClip LoadAudioClip(sCachedAudioData fileInfo)
        {
            if (!File.Exists(fileInfo.Path))
            {
                return null;
            }

            try
            {
                byte[] data = File.ReadAllBytes(fileInfo.Path);
                float[] sound = new float[data.Length / 4];

                // Copies bytes, not elements, so the count is data.Length. A length that isn't a
                // multiple of four exceeds the float buffer and throws, ending in the catch.
                Buffer.BlockCopy(data, 0, sound, 0, data.Length);

                AudioClip audioClip = AudioClip.Create(
                    fileInfo.clipName,
                    fileInfo.samples,
                    fileInfo.channels,
                    fileInfo.frequency,
                    false
                    );

                audioClip.SetData(sound, 0);
                audioClip.LoadAudioData();

                audioClip.name = fileInfo.clipName;

                return audioClip;

            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("AudioLoading Error. Key: {0}, Value: {1}", fileInfo.clipName, e.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Writes the clip's interleaved samples as raw floats to CachePath + clipId + ".ad",
        /// overwriting an older file, then appends an index entry and saves the index. For example,
        /// a stereo clip of 1000 samples gives 2000 floats and an 8000-byte file. Errors are logged
        /// and return null.
        /// </summary>
        public sCachedAudioData SaveAudioclip(string clipId, AudioClip ac, string version)
        {
            try
            {
                float[] sound = new float[ac.samples * ac.channels];
                ac.GetData(sound, 0); //Гатовый float[] массив 
      
                // 32 bit float ( 4 байта на элемент)
                byte[] data = new byte[sound.Length * 4];
                // block copy float[] to byte[]
                Buffer.BlockCopy(sound, 0, data, 0, data.Length);

                //запись
                sCachedAudioData cacheEntry = new sCachedAudioData();
                cacheEntry.clipName = clipId;
                cacheEntry.version = version;
                cacheEntry.Path = GameConstsManager.CachePath + clipId + ".ad";
                cacheEntry.channels = ac.channels;
                cacheEntry.frequency = ac.frequency;
                cacheEntry.samples = ac.samples;

                // FileStream needs the folder to exist, and it may be missing before the first
                // save.
                if (!Directory.Exists(GameConstsManager.CachePath))
                {
                    Directory.CreateDirectory(GameConstsManager.CachePath);
                }

                using (FileStream outfile = new FileStream(cacheEntry.Path, FileMode.Create))
                {
                    outfile.Write(data, 0, data.Length);
                }

                // This uses Add, not AddOrReplace. OnAmazonObjectsInfo removes the stale entry
                // before queueing the download, which keeps names unique on that path.
                Cached.sounds.Add(cacheEntry);
                SaveDataToPrefs(Cached);

                Debug.Log("Sound saved! Key: " + clipId);
                return cacheEntry;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("AudioSaving Error. Key: {0}, Value: {1}", GameConstsManager.CachePath + clipId, e.Message);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Inspector context-menu helper that logs the current UI list as a gameSounds config in
        /// JSON. Every entry needs a clip, since its name is read.
        /// </summary>
        [ContextMenu("GetPermanentData")]
        void TempGetPermanentData()
        {
            sGameSoundManager data = new sGameSoundManager();

            foreach (var item in currentUI)
            {
                sAudioData sound = new sAudioData() ;
                sound.clipId = item.ClipId;
                sound.clipName = item.Clip.name;
                data.gameSounds.Add(sound);
            }

            Debug.Log(data.ToJson());
        }

        /// <summary>
        /// Dispatches by type: only ui goes through PlayClip, while the others use their typed
        /// helpers, which end in the same lookups.
        /// </summary>
        public void PlaySound(string clipId, TypeOfSound soundType)
        {
            switch (soundType)
            {
                case TypeOfSound.ui:
                    PlayClip(clipId, TypeOfSound.ui);
                    break;
                case TypeOfSound.sfx:
                    PlaySfx(clipId);
                    break;
                case TypeOfSound.ambient:
                    PlayAmbient(clipId);
                    break;
                case TypeOfSound.music:
                    PlayMusic(clipId);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// One playable entry. Its version is null or empty until checked, UNCACHED for scene or
    /// Resources clips, or otherwise the cache version.
    /// </summary>
    [Serializable]
    public class AudioClipData
    {
        public string ClipId;
        public AudioClip Clip;
        public string version;
    }

    [Serializable]
    public class sAudioData
    {
        public string clipId;
        public string clipName;
    }

    [Serializable]
    public class sSceneAudioData
    {
        public string missionId;

        public List<sAudioData> sfxClips = new List<sAudioData>();
        public List<sAudioData> musicClips = new List<sAudioData>();
        public List<sAudioData> ambientClips = new List<sAudioData>();
    }

    [Serializable]
    public class sAudioPath
    {
        public string audioName;
        public string url;
        public string version;
    }
}
