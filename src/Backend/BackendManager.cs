/*
 * Fronts the game's backend behind one singleton: it creates an offline or a PlayFab provider,
 * subscribes to that provider's events and raises its own events from them, so callers work only
 * through this class. It also loads config texts, first from bundled resources and then, on
 * request, from versioned objects in an S3 folder. It tracks progress per config and records
 * downloaded versions in a persisted cache list. User data writes are queued per visibility, and
 * each next batch waits for the provider's update or error callback. Server time is kept as an
 * offset from local UTC that is set after login, and a remote required-version file is compared to
 * the build version. Init must run before any call that goes through Provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Amazon.S3.Model;
using System.Linq;
using System.Text;
using BAT;
using BAT.Crypto;
using Facebook.Unity;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

namespace BAT.Backend
{
    public class BackendManager : Singleton<BackendManager>
    {
        /// <summary>
        /// Object name of the remote required-version JSON; CheckVersion requests it as
        /// "&lt;configsVersion&gt;/requiredVersion.json".
        /// </summary>
        private const string configName = "requiredVersion";
        /// <summary>
        /// Set by CheckVersion and invoked by OnObjectLoaded; a second check started before the
        /// first answers replaces it, so both answers go to the newer callback.
        /// </summary>
        private Action<VersionResult> versionCallback;
        /// <summary>
        /// Last required version read from the remote file; it stays unchanged when the file fails
        /// to load or has no version.
        /// </summary>
        public static string RequiredVersion;

        /// <summary>
        /// update means the build is older than the required version; error covers a failed
        /// download and parts that do not parse as integers.
        /// </summary>
        public enum VersionResult
        {
            error,
            update,
            success
        }

        /// <summary>
        /// JSON shape of the required-version file; JsonUtility fills the public field from a
        /// "version" key.
        /// </summary>
        public class sVersionManager
        {
            public string version;
        }

        /// <summary>
        /// DataManager key under which the cache list is stored.
        /// </summary>
        private const string CACHED_FILES = "Cached";
        /// <summary>
        /// DataStorage key holding a stored offline-mode flag.
        /// </summary>
        private const string CONFIGS_MODE = "ConfigsMode";
        [SerializeField]
        private bool isOfflineMode;

        /// <summary>
        /// On every read, a stored ConfigsMode flag overrides the serialized field. The setter does
        /// not store the value; it only rebuilds the provider when the value changes.
        /// </summary>
        public bool IsOfflineMode
        {
            get
            {
                if (DataStorage.HasKey(CONFIGS_MODE))
                {
                    isOfflineMode = DataStorage.GetBool(CONFIGS_MODE, false);
                }

                return isOfflineMode;
            }
            set
            {
                // Setting the same value again does not recreate the provider.
                if (isOfflineMode == value) return;

                Debug.Log("IsOfflineMode: " + value);

                isOfflineMode = value;

                OnModeChanged();
            }
        }

        /// <summary>
        /// Last time reported by the provider, and its offset from local UTC at the moment it
        /// arrived.
        /// </summary>
        private DateTime serverTime;
        private TimeSpan serverToLocal;

        /// <summary>
        /// UnInit detaches the handlers and clears IsInited, so Init builds a fresh provider for
        /// the new mode; a config load still in progress restarts from bundled resources with the
        /// same names and version.
        /// </summary>
        private void OnModeChanged()
        {
            UnInit();
            Init();
            if (_state == ConfigsState.Loading)
            {
                LoadConfigsData();
            }
        }

        public bool IsInited { get; private set; }

        public IBackendProvider Provider { get; private set; }
        /// <summary>
        /// Throws a NullReferenceException if read before Init has created a provider.
        /// </summary>
        public string PlayerId => Provider.PlayerId;

        public TimeSpan ServerToLocal => serverToLocal;

        /// <summary>
        /// Server time as a Windows file time (100-nanosecond ticks since 1601 UTC), the format
        /// used by GetDateTime and GetLongTime.
        /// </summary>
        public long CurrentServerTimeL => CurrentServerTime.ToFileTimeUtc();

        /// <summary>
        /// Local UTC shifted by the offset measured in OnServerTime; until a server time arrives,
        /// the offset is zero and this equals local UTC.
        /// </summary>
        public DateTime CurrentServerTime => DateTime.UtcNow + serverToLocal;

        /// <summary>
        /// Midnight UTC that starts the next server day; at 23:30 server time it is 30 minutes
        /// ahead, and at 00:10 it is almost a full day ahead.
        /// </summary>
        public DateTime NextServerDay =>
            (new DateTime(CurrentServerTime.Year, CurrentServerTime.Month, CurrentServerTime.Day, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromDays(1));

        public DateTime ServerTime => serverTime;

        public event Action LoginEH;
        public event Action<List<CatalogItem>> CalalogEH;
        public event Action<DateTime> ServerTimeEH;
        public event Action AccountLinkingEH;
        public event Action<TypeOfAccount> AccountAlreadyLinked;
        public event Action<string, int> ModifyCurrencyEH;
        public event Action UserDataUpdateEH;
        public event Action<TypeOfBackendOperation, string, int> ErrorEH;
        public event Action<List<sFriendData>> FriendsDataEH;
        public event Action ConfigsLoadingErrorEH;

        protected virtual void OnFriendsDataEH(List<sFriendData> friends)
        {
            var handler = FriendsDataEH;
            if (handler != null) handler(friends);
        }

        /// <summary>
        /// The cast holds only while the provider is the PlayFab one; with the offline provider it
        /// throws InvalidCastException.
        /// </summary>
        protected GetPlayerCombinedInfoResultPayload CombinedInfo => ((PlayFabProvider)Provider).CombinedInfo;

        /// <summary>
        /// Short-circuits on IsInited, so it returns false instead of throwing before a provider
        /// exists.
        /// </summary>
        public bool IsLoggedIn => IsInited && Provider.IsLoggedIn;

        /// <summary>
        /// The answer arrives later through OnObjectLoaded, which reads the callback stored here.
        /// </summary>
        public void CheckVersion(string configsVersion, Action<VersionResult> checkCallback)
        {
            versionCallback = checkCallback;
            Singleton<AmazonS3Manager>.Instance.GetObject(string.Format("{0}/{1}.json", configsVersion, configName) , OnObjectLoaded);
        }

        private void OnObjectLoaded(bool result, string key, byte[] data)
        {
            if (!result)
            {
                Debug.LogError("requiredVersion loading error");

                if (versionCallback != null)
                {
                    versionCallback(VersionResult.error);
                }

                return;
            }

            var dataStr = System.Text.Encoding.UTF8.GetString(data);
            dataStr.Trim();
            var versionManager = JsonUtility.FromJson<sVersionManager>(dataStr);
            if (string.IsNullOrEmpty(versionManager.version))
            {
                if (versionCallback != null)
                {
                    versionCallback(VersionResult.success);
                }

                return;
            }

            // Stored before the comparison, so it is set even when the comparison then reports an
            // error.
            RequiredVersion = versionManager.version;
            var v1 = versionManager.version.Split('.');
            var v2 = Application.version.Split('.');
            // Compares numeric parts left to right; the first part that differs decides.
            for (int i = 0; i < v1.Length; i++)
            {
                var n1 = v1[i];

                int i1;
                if (!int.TryParse(n1, out i1))
                {
                    Debug.LogError("wrong requiredVersion format: " + versionManager.version);

                    if (versionCallback != null)
                    {
                        versionCallback(VersionResult.error);
                    }

                    return;
                }

                // A build version with fewer parts than the required one counts as older.
                if (v2.Length <= i)
                {
                    Debug.LogError("wrong build version format: " + Application.version);

                    if (versionCallback != null)
                    {
                        versionCallback(VersionResult.update);
                    }

                    return;
                }

                var n2 = v2[i];

                int i2; 
                if (!int.TryParse(n2, out i2))
                {
                    Debug.LogError("wrong build version format: " + Application.version);

                    if (versionCallback != null)
                    {
                        versionCallback(VersionResult.error);
                    }

                    return;
                }

                if (i1 > i2)
                {
                    if (versionCallback != null)
                    {
                        versionCallback(VersionResult.update);
                    }

                    return;
                }

                // The build is newer at this part, so later parts no longer matter.
                if (i1 < i2)
                {
                    break;
                }
            }

            if (versionCallback != null)
            {
                versionCallback(VersionResult.success);
            }
        }

        /// <summary>
        /// Performs the same comparison as OnObjectLoaded, but synchronously and returning the
        /// result. Required "2.0" against build "1.9.5" gives update at the first part. Required
        /// "1.9" against build "1.10" gives success because parts compare as integers, whereas text
        /// order would put 1.10 first.
        /// </summary>
        public static VersionResult CompareVersions(string requiredVersion, string buildVersion)
        {
            var v1 = requiredVersion.Split('.');
            var v2 = buildVersion.Split('.');
            for (int i = 0; i < v1.Length; i++)
            {
                var n1 = v1[i];

                int i1;
                if (!int.TryParse(n1, out i1))
                {
                    Debug.LogError("wrong requiredVersion format: " + requiredVersion);

                    return VersionResult.error;
                }

                if (v2.Length <= i)
                {
                    Debug.LogError("wrong build version format: " + Application.version);

                    return VersionResult.update;
                }

                var n2 = v2[i];

                int i2;
                if (!int.TryParse(n2, out i2))
                {
                    Debug.LogError("wrong build version format: " + Application.version);

                    return VersionResult.error;
                }

                if (i1 > i2)
                {
                    return VersionResult.update;
                }

                if (i1 < i2)
                {
                    break;
                }
            }

            return VersionResult.success;
        }

        /// <summary>
        /// Chooses the provider from the field rather than the property, so a stored ConfigsMode
        /// takes effect only after the getter has been read. The IsInited guard means repeated
        /// calls keep the existing provider and never subscribe twice.
        /// </summary>
        public void Init()
        {
            if (IsInited) return;

            if (isOfflineMode)
            {
                Provider = new OfflineModProvider();
            }
            else
            {
                Provider = new PlayFabProvider();
            }
            Provider.LoginEH += OnLoginEH;
            Provider.ErrorEH += OnErrorEH;
            Provider.AccountLinkingEH += OnAccountLinkingEH;
            Provider.AlreadyLinkedEH += OnAlreadyLinked;
            Provider.UserDataUpdatedEH += OnUserDataUpdateEH;
            Provider.ServerTimeEH += OnServerTime;
            Provider.FriendsDataEH += OnFriendsDataEH;

            IsInited = true;
        }

        /// <summary>
        /// Removes exactly the handlers Init added; the provider object stays in Provider until
        /// Init replaces it.
        /// </summary>
        private void UnInit()
        {
            if(Provider != null)
            {
                Provider.LoginEH -= OnLoginEH;
                Provider.ErrorEH -= OnErrorEH;
                Provider.AccountLinkingEH -= OnAccountLinkingEH;
                Provider.AlreadyLinkedEH -= OnAlreadyLinked;
                Provider.UserDataUpdatedEH -= OnUserDataUpdateEH;
                Provider.ServerTimeEH -= OnServerTime;
                Provider.FriendsDataEH -= OnFriendsDataEH;
            }
            IsInited = false;
        }

        public void GetFriendsData()
        {
            Provider.GetFriendsData();
        }

        /// <summary>
        /// Progress as a whole percent: 0.456 gives 45, and any value above 1 gives 100.
        /// </summary>
        public int LoadingProgress
        {
            get { return (int)(Mathf.Clamp01(loadingProgress) * 100); }
        }

        /// <summary>
        /// Copies the name list so later edits by the caller do not change the pass. Marking the
        /// state Loading lets a mode change restart the load.
        /// </summary>
        public void LoadConfigsData(string configsVersion, List<string> usedConfigs)
        {
            configNames = new List<string>(usedConfigs);
            configsVer = configsVersion;
            _state = ConfigsState.Loading;
            LoadConfigsData();
        }

        /// <summary>
        /// Clears earlier results and stops every coroutine on this component before restarting, so
        /// two offline passes never fill configsData at the same time.
        /// </summary>
        private void LoadConfigsData()
        {
            configsData.Clear();
            loadingProgress = 0f;
            StopAllCoroutines();
            StartCoroutine(LoadOffline());
        }

        /// <summary>
        /// Loaded lazily from DataManager, with an empty list as the fallback; the setter persists
        /// the value only outside offline mode.
        /// </summary>
        public sCachedFiles Cached
        {
            get
            {
                if (cached == null)
                {
                    cached = Singleton<DataManager>.Instance.GetValue<sCachedFiles>(CACHED_FILES, null);
                    if (cached == null)
                    {
                        cached = new sCachedFiles();
                    }
                }
                return cached;
            }
            set
            {
                cached = value;

                if (Singleton<BackendManager>.Instance.IsOfflineMode == false)
                {
                    SaveDataToPrefs(cached);
                }
            }
        }

        private void SaveDataToPrefs(sCachedFiles value)
        {
            Singleton<DataManager>.Instance.SetValue(CACHED_FILES, value);
        }

        [Serializable]
        public class sCachedFiles
        {
            /// <summary>
            /// AddOrReplace updates the first entry with a matching dataId, so entries stay unique
            /// per id as long as only these methods add them.
            /// </summary>
            public List<sCachedData> files = new List<sCachedData>();

            /// <summary>
            /// Returns an entry only while its file exists on disk; a stale entry is dropped from
            /// the in-memory list, which is written back only on the next save.
            /// </summary>
            public sCachedData GetCacheData(string dataId)
            {
                var data = files.FirstOrDefault(x => x.dataId == dataId);
                if (data == null) return null;

                if (!File.Exists(data.path))
                {
                    files.Remove(data);
                    return null;
                }

                return data;
            }
            
            /// <summary>
            /// Copies the fields into the existing entry and keeps that object, instead of storing
            /// the passed one.
            /// </summary>
            public void AddOrReplace(sCachedData data)
            {
                var existing =  files.FirstOrDefault(x => x.dataId == data.dataId);
                if (existing != null)
                {
                    existing.version = data.version;
                    existing.path = data.path;
                    existing.key = data.key;
                }
                else
                {
                    files.Add(data);
                }
            }
            public void AddOrReplace(string dataId, string version, string key, string path)
            {
                var existing = files.FirstOrDefault(x => x.dataId == dataId);
                if (existing != null)
                {
                    existing.version = version;
                    existing.path = path;
                    existing.key = key;
                }
                else
                {
                    var data = new sCachedData();
                    data.dataId = dataId;
                    data.version = version;
                    data.key = key;
                    data.path = path;

                    files.Add(data);
                }
            }
        }

        [Serializable]
        public class sCachedData
        {
            /// <summary>
            /// Config id (the key's file name without extension), S3 key, S3 version id and local
            /// cache path.
            /// </summary>
            public string dataId;
            public string key;
            public string version;
            public string path;
        }

        /// <summary>
        /// Lists the object versions under the configs folder; the per-config downloads start in
        /// OnAmazonObjectsLoaded. Clearing the error flag lets a repeated pass reach completion
        /// again.
        /// </summary>
        public void LoadOnlineConfigs()
        {
            isConfigsLoadingError = false;
            Singleton<AmazonS3Manager>.Instance.GetObjects(configsVer, OnAmazonObjectsLoaded);
        }

        /// <summary>
        /// Splits the remaining progress evenly: with progress at 0.4 and three configs, each
        /// finished config adds 0.2. Every name starts in toload and leaves it when its download or
        /// its miss is handled, and completion fires when the list is empty.
        /// </summary>
        private void OnAmazonObjectsLoaded(bool result, List<S3ObjectVersion> objects)
        {
            if(!result)
            {
                OnConfigsLoadingErrorEH();
                return;
            }

            configsObjects = objects;

            percentOfConfig = (1f - loadingProgress) / configNames.Count;

            toload = new List<string>(configNames);
            
            for (int i = 0; i < configNames.Count; i++)
            {
                // A failure reported while downloads are still being started stops requesting the
                // rest.
                if(isConfigsLoadingError)
                {
                    return;
                }

                var configName = configNames[i];

                // Switching to offline mode stops requesting; names not yet requested stay in
                // toload, so this pass never reports completion.
                if(isOfflineMode)
                {
                    break;
                }

                S3ObjectVersion latest = null;

                // Matches by file name without extension and takes the first version that is
                // current and not a delete marker.
                for (int j = 0; j < objects.Count; j++)
                {
                    var current = objects[j];
                    var fileName =  Path.GetFileNameWithoutExtension(current.Key);
                    if(fileName == configName)
                    {
                        //нужно обязательно проверятть все объекты, так как могут быть дубли, мы берем актуальный
                        if(current.IsLatest)
                        {
                            if (!current.IsDeleteMarker)
                            {
                                latest = current;
                                break;
                            }
                        }
                    }
                }
                // A config missing from the listing keeps its bundled text and counts as done, so
                // completion is still reported.
                if (latest == null)
                {
                    Debug.LogErrorFormat("No object withs name = {0} in Amazon folder = {1}", configName, configsVer);
                    OnConfigDataLoaded(false, configName, null);
                    continue;
                }

                var key = latest.Key;
                Singleton<AmazonS3Manager>.Instance.GetObject(key, OnConfigLoaded);
            }
        }

        /// <summary>
        /// Sets the flag that makes OnConfigLoaded ignore later arrivals, so after one failure this
        /// pass never raises ConfigsLoaded.
        /// </summary>
        protected virtual void OnConfigsLoadingErrorEH()
        {
            isConfigsLoadingError = true;

            if (ConfigsLoadingErrorEH != null)
                ConfigsLoadingErrorEH();
        }

        /// <summary>
        /// The id is the key's file name without extension, so "&lt;ver&gt;/items.json" gives
        /// "items". On success, the S3 version id is recorded in Cached with a path under
        /// GameConstsManager.CachePath named by the id.
        /// </summary>
        private void OnConfigLoaded(bool isSuccess, string key, byte[] data)
        {
            if (isConfigsLoadingError)
            {
                return;
            }

            var id = Path.GetFileNameWithoutExtension(key);
            if (isSuccess)
            {
                // Looks the key up in the listing kept by OnAmazonObjectsLoaded to get its version
                // id.
                var objSuccess = configsObjects.FirstOrDefault(x=>x.Key == key);
                
                var cachePath = GameConstsManager.CachePath + id;
                Cached.AddOrReplace(id, objSuccess.VersionId, key, cachePath);
            }
            else
            {
                OnConfigsLoadingErrorEH();
            }
            
            var dataStr = Encoding.UTF8.GetString(data);

            OnConfigDataLoaded(isSuccess, id, dataStr);
        }

        /// <summary>
        /// Called for downloads and for configs missing from the listing. A failed config is logged
        /// but still leaves toload and adds progress, so it does not hold back completion.
        /// </summary>
        private void OnConfigDataLoaded(bool isSuccess, string dataId, string dataStr)
        {
            if (!isSuccess)
            {
                Debug.LogErrorFormat("Can't load object with dataId = {0}", dataId);
            }
            else
            {
                dataStr = dataStr.Trim();
                configsData.AddSafely(dataId, dataStr);
            }
            
            toload.Remove(dataId);
            UpdateProgress();
        }

        /// <summary>
        /// Raises ConfigsLoaded with the data gathered so far and saves the cache list; the save
        /// calls SaveDataToPrefs directly, so it also happens in offline mode.
        /// </summary>
        private void UpdateProgress()
        {
            loadingProgress += percentOfConfig;
            if (toload.Count == 0)
            {
                Debug.Log("online configs loaded");
                OnConfigsLoaded(configsData);
                SaveDataToPrefs(Cached);
            }
        }

        private sConfigPathes pathes;
        /// <summary>
        /// Folder name shared by resource paths and S3 keys, set by LoadConfigsData.
        /// </summary>
        private string configsVer;
        /// <summary>
        /// Fraction from 0 to 1; each finished config adds percentOfConfig.
        /// </summary>
        private float loadingProgress = 0f;

        /// <summary>
        /// Loads each config as a TextAsset from Resources at "&lt;configsVer&gt;/&lt;name&gt;".
        /// Each config adds its share even when missing, so four configs starting from zero add
        /// 0.25 each and end at 1. Missing assets are logged and left out of configsData. At the
        /// end it raises ConfigsLoaded, which marks the state Loaded.
        /// </summary>
        private IEnumerator LoadOffline()
        {
            var lp = loadingProgress;
            
            percentOfConfig = (1f - loadingProgress) / configNames.Count;
            
            for (int i = 0; i < configNames.Count; i++)
            {
                var configName = configNames[i];

                var path = string.Format("{0}/{1}", configsVer, configName);
                if (path == null)
                {
                    Debug.Log("ERROR: " + configName);
                    continue;
                }
                
                var asyncRes = Resources.LoadAsync<TextAsset>(path);
                // Yields at most one frame before reading the asset.
                if (!asyncRes.isDone)
                    yield return null;
                loadingProgress = lp + percentOfConfig;
                lp = loadingProgress;
                
                var textAsset = asyncRes.asset as TextAsset;
                if (textAsset == null)
                {
                    Debug.LogFormat("{0}: {1}", configName, "No text asset");
                    continue;
                }

                configsData.AddSafely(configName, textAsset.text);
            }
            
            Debug.Log("offline configs");
            OnConfigsLoaded(configsData);
        }

        /// <summary>
        /// Downloads each config with WWW from "&lt;configsVer&gt;/&lt;name&gt;" and stops if
        /// offline mode turns on before or after a request. Failed requests are logged and skipped,
        /// and only the downloaded byte count is decoded as UTF-8. ConfigsLoaded is raised only if
        /// the mode is still online.
        /// </summary>
        private IEnumerator LoadOnline()
        {
            var lp = loadingProgress;
            
            percentOfConfig = (1f - loadingProgress) / configNames.Count;
            
            foreach (var configName in configNames)
            {
                if(isOfflineMode)
                {
                    break;
                }
                    
                var path = string.Format("{0}/{1}", configsVer, configName);
                var www = new WWW(path);
                
                yield return www;
                
                if(isOfflineMode)
                {
                    break;
                }
                
                loadingProgress = lp + percentOfConfig;
                lp = loadingProgress;
                
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogFormat("{0}: {1}", configName, www.error);
                    continue;
                }

                var bytes = www.bytes;
                
                using (var ms = new MemoryStream(bytes, 0, www.bytesDownloaded))
                {
                    using (var reader = new StreamReader(ms, System.Text.Encoding.UTF8))
                    {
                        var result = reader.ReadToEnd();
                        configsData.AddSafely(configName, result);
                    }
                }
            }
            
            if (!isOfflineMode)
            {
                Debug.Log("online configs");
                OnConfigsLoaded(configsData);
            }
        }
        
        /// <summary>
        /// Receives the map from config name to text; every pass hands over the same dictionary
        /// instance, which the next LoadConfigsData clears.
        /// </summary>
        public event Action<Dictionary<string, string>> ConfigsLoaded;

        #region Time
        /// <summary>
        /// Converts a Windows file time to a UTC DateTime; GetLongTime is the inverse.
        /// </summary>
        public DateTime GetDateTime(long time)
        {
            return DateTime.FromFileTimeUtc(time);
        }

        public long GetLongTime(DateTime dt)
        {
            return dt.ToFileTimeUtc();
        }
        #endregion

        public string GetUserData(string key)
        {
            return Provider.GetUserData(key);
        }


        public string GetTitleData(string key)
        {
            return Provider.GetTitleData(key);
        }

        /// <summary>
        /// While true, UpdateUserData only queues. Clearing it sends nothing by itself; the queue
        /// goes out with the next update call or provider callback.
        /// </summary>
        private bool _isPauseSending;

        public bool IsPauseSending
        {
            get { return _isPauseSending; }
            set { _isPauseSending = value; }
        }

        /// <summary>
        /// Queues the value in the public or private pending batch. When no send is in flight, it
        /// sets the flag and hands the whole batch to the provider, giving the pending slot a new
        /// dictionary so later queueing cannot change the batch being sent.
        /// </summary>
        public void UpdateUserData(string key, string value, bool isPublic)
        {
            var update = isPublic ? _userDataUpdate : _privateDataUpdate;
            update.DataToUpdate.AddSafely(key, value);
            // While a send is in flight or sending is paused, values only accumulate, public and
            // private apart, and go out with the next send.
            if (_isWaitCallback || IsPauseSending) return;
            _isWaitCallback = true;
            var batch = update.DataToUpdate;
            update.DataToUpdate = new Dictionary<string, string>();
            Provider.UpdateUserData(batch, isPublic);
        }

        public void UpdateUserData(Dictionary<string, string> data, bool isPublic)
        {
            // Merges into the pending batch of the same visibility, the new values winning.
            var update = isPublic ? _userDataUpdate : _privateDataUpdate;
            foreach (var pair in data)
            {
                update.DataToUpdate.AddSafely(pair.Key, pair.Value);
            }
            if (_isWaitCallback || IsPauseSending) return;
            _isWaitCallback = true;
            var batch = update.DataToUpdate;
            update.DataToUpdate = new Dictionary<string, string>();
            Provider.UpdateUserData(batch, isPublic);
        }

        public void RemoveUserDataKeys(List<string> keys)
        {
            Provider.RemoveUserDataKeys(keys);
        }

        public void RemoveUserDataKey(string key)
        {
            Provider.RemoveUserDataKey(key);
        }

        /// <summary>
        /// Chooses the token by account type. DeviceId uses the Android id. Facebook uses the
        /// current access token or, when not logged in, starts the Facebook login and still calls
        /// the provider with an empty token. All other types pass an empty token.
        /// </summary>
        public void Login(TypeOfAccount account)
        {
            string token = string.Empty;
            switch (account)
            {
                case TypeOfAccount.DeviceId:
                    token = GetUniqueId();
                    break;
                case TypeOfAccount.GoolgeAccount:
                    break;
                case TypeOfAccount.Facebook:
                    if (Singleton<FacebookManager>.Instance.IsLoggedIn)
                    {
                        token = Singleton<FacebookManager>.Instance.AccessToken;
                    }
                    else
                    {
                        Singleton<FacebookManager>.Instance.LogIn();
                    }
                    break;
                case TypeOfAccount.Steam:
                    break;
                case TypeOfAccount.GameCenter:
                    break;
                case TypeOfAccount.PlayFab:
                    break;
                case TypeOfAccount.Twitch:
                    break;
                case TypeOfAccount.Email:
                    break;
                case TypeOfAccount.Kongregate:
                    break;
                default:
                    break;
            }

            Provider.Login(account, token);
        }

        public void Login(TypeOfAccount account, string token)
        {
            Provider.Login(account, token);
        }

        private TypeOfAccount _linkedAccountType;

        /// <summary>
        /// Remembers the type so OnAlreadyLinked can report which account was already linked.
        /// </summary>
        public void LinkAccount(TypeOfAccount account, string tokenOrId, bool forceLink)
        {
            _linkedAccountType = account;
            Provider.LinkAccount(account, tokenOrId, forceLink);
        }

        /// <summary>
        /// Reads Settings.Secure ANDROID_ID through JNI, so it needs the Android player.
        /// </summary>
        public static string GetUniqueId()
        {
            var clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            return secure.CallStatic<string>("getString", contentResolver, "android_id");
        }

        /// <summary>
        /// Marking the state Loaded means a later mode change no longer restarts the load.
        /// </summary>
        protected virtual void OnConfigsLoaded(Dictionary<string, string> configs)
        {
            _state = ConfigsState.Loaded;

            var handler = ConfigsLoaded;
            if (handler != null) handler(configs);
        }

        protected virtual void OnCalalogEH(List<CatalogItem> catalog)
        {
            Action<List<CatalogItem>> handler = CalalogEH;
            if (handler != null) handler(catalog);
        }

        /// <summary>
        /// The server time arrives through OnServerTime. Unless the provider answers inside the
        /// call, as the offline one does, LoginEH subscribers run before the offset is set.
        /// </summary>
        protected virtual void OnLoginEH()
        {
            Provider.GetServerTime();
            var handler = LoginEH;
            if (handler != null) handler();
        }

        protected virtual void OnAccountLinkingEH()
        {
            Action handler = AccountLinkingEH;
            if (handler != null) handler();
        }

        protected virtual void OnModifyCurrencyEH(string currency, int balance)
        {
            Action<string, int> handler = ModifyCurrencyEH;
            if (handler != null) handler(currency, balance);
        }

        /// <summary>
        /// Config names still awaited in the current online pass; completion fires when the list
        /// becomes empty.
        /// </summary>
        [SerializeField]
        private List<string> toload;
        /// <summary>
        /// Pending batches, one per visibility; only the public one has IsPublic set.
        /// </summary>
        private readonly UserDataUpdate _userDataUpdate = new UserDataUpdate { IsPublic = true };
        private readonly UserDataUpdate _privateDataUpdate = new UserDataUpdate();


        /// <summary>
        /// Releases the pending flag; values queued meanwhile are sent as one batch for each
        /// visibility, the private one after the public one.
        /// </summary>
        private void SendQueuedUserData()
        {
            // With both public and private values queued, the public batch is sent first and sets
            // the flag again. The private batch is therefore merged back into its pending slot and
            // waits for that send's callback.
            _isWaitCallback = false;
            foreach (var update in new[] { _userDataUpdate, _privateDataUpdate })
            {
                if (update.DataToUpdate.Count != 0)
                {
                    var dict = update.DataToUpdate;
                    var isPublic = update.IsPublic;
                    update.DataToUpdate = new Dictionary<string, string>();
                    UpdateUserData(dict, isPublic);
                }
            }
        }

        /// <summary>
        /// Flushes the queue before notifying, so an update made by a subscriber waits behind any
        /// batch that just went out.
        /// </summary>
        protected virtual void OnUserDataUpdateEH()
        {
            SendQueuedUserData();

            var handler = UserDataUpdateEH;
            if (handler != null) handler();
        }

        private void OnAlreadyLinked()
        {
            Action<TypeOfAccount> handler = AccountAlreadyLinked;
            if (handler != null) handler(_linkedAccountType);
        }

        /// <summary>
        /// Offset from local UTC: a server time of 12:00:05 received at local 12:00:00 UTC gives +5
        /// s, which CurrentServerTime adds to UtcNow from then on.
        /// </summary>
        private void OnServerTime(DateTime dateTime)
        {
            Debug.Log(dateTime);
            serverTime = dateTime;
            serverToLocal = serverTime - DateTime.UtcNow;

            var handler = ServerTimeEH;
            if (handler != null) handler(dateTime);
        }

        /// <summary>
        /// A failed user-data send also releases the in-flight flag so the queue keeps moving; the
        /// failed batch was already detached from the pending slot and is not queued again.
        /// </summary>
        protected virtual void OnErrorEH(TypeOfBackendOperation operation, string message, int code)
        {
            if (operation == TypeOfBackendOperation.UpdateUserData)
            {
                SendQueuedUserData();
            }

            Action<TypeOfBackendOperation, string, int> handler = ErrorEH;
            if (handler != null) handler(operation, message, code);
        }

        /// <summary>
        /// Pending key-value writes for one visibility.
        /// </summary>
        private class UserDataUpdate
        {
            public bool IsPublic;
            public Dictionary<string, string> DataToUpdate = new Dictionary<string, string>();
        }

        private List<string> configNames = new List<string>();
        /// <summary>
        /// Map from config name to text; the offline and online passes both write into it under the
        /// same names.
        /// </summary>
        private Dictionary<string, string> configsData = new Dictionary<string, string>();

        /// <summary>
        /// Object versions listed for the current folder, which OnConfigLoaded uses to find version
        /// ids.
        /// </summary>
        private List<S3ObjectVersion> configsObjects;

        /// <summary>
        /// Set by any listing or download failure; later download results are ignored until
        /// LoadOnlineConfigs clears it.
        /// </summary>
        private bool isConfigsLoadingError;

        private enum ConfigsState
        {
            None,
            Loading,
            Loaded
        }

        /// <summary>
        /// Loading runs from LoadConfigsData until ConfigsLoaded; OnModeChanged reloads only in
        /// that state.
        /// </summary>
        private ConfigsState _state = ConfigsState.None;
        private sCachedFiles cached;

        /// <summary>
        /// Progress share of one config in the running pass.
        /// </summary>
        private float percentOfConfig = 0f;

        /// <summary>
        /// True from the moment a batch goes to the provider until its update or error callback.
        /// </summary>
        private bool _isWaitCallback;
    }
}
