/*
 * Loads JSON configs into a fixed registry of config managers, either from bundled Resources text
 * assets or from a server-supplied dictionary, and then restores player progress. AddManagers
 * rebuilds the configManagers list, which InitFromServerData, GetConfigsNames, Save and SaveConfig
 * then walk in order. InitBackendData deserializes each manager's entry into that manager's
 * DataType, passes it to Init, and then sets IsInited so that later server calls are ignored.
 * SetPlayerData reads the player's saved record and its tutorial, daily-quest and achievement
 * progress from the backend; on a first run it falls back to defaults from GameManager's config
 * data. SaveConfig writes each registered manager's current data back out as JSON files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BAT.AI;
using UnityEngine;
using BAT.Tutorial;
using Object = UnityEngine.Object;
using BAT.Backend;
using BAT.Crypto;
using BAT.Challenges;

namespace BAT
{
    public class ContentLoader : Singleton<ContentLoader>
    {
        /// <summary>
        /// Resources-relative folder used by GetConfig. For example, the name "shop" loads the
        /// asset at "Configs/shop", because Resources paths carry no file extension.
        /// </summary>
        private const string CONFIGS_PREPATH = "Configs/";
        /// <summary>
        /// Used both as the DataStorage key and as the value stored under it; SaveConfigs writes it
        /// to mark that the device is past its first launch.
        /// </summary>
        private const string NOT_FIRST_TIME = "NotFirstTime";
        private const string TAG = "ContentLoader";

        /// <summary>
        /// Raised by OnPlayerCombinedInfoLoaded. The null-conditional call makes raising it with no
        /// subscribers harmless.
        /// </summary>
        public event Action ConfigsLoaded;
        /// <summary>
        /// Suffix appended to every ConfigName in InitBackendData to form the server key. For
        /// example, "shop" with Version "2" looks up "shop2", and a null or empty Version looks up
        /// the bare name.
        /// </summary>
        public string Version; 
 
        /// <summary>
        /// Deserializes a bundled config into a new instance of dataType using JsonUtility, and the
        /// caller casts the result. When no such asset exists, it logs an error and returns null
        /// instead of throwing.
        /// </summary>
        public object GetData(string configName, Type dataType)
        {
            var configJson = GetConfig(configName);

            if (configJson == null)
            {
                Debug.LogError("ContentLoader: Config Not Found: " + configName);
                return null;
            }

            return JsonUtility.FromJson(configJson, dataType);
        }

        private string GetConfig(string name)
        {
            string filePath = CONFIGS_PREPATH + name;

            // Resources.Load returns null for a missing asset, and GetConfig turns that into a
            // null string.
            TextAsset file = Resources.Load<TextAsset>(filePath);

            if (file != null)
            {
                return file.text;
            }

            return null;
        }

        /// <summary>
        /// The order of this list is the order in which managers are initialized and saved.
        /// </summary>
        private List<IConfigManager> configManagers = new List<IConfigManager>();


        /// <summary>
        /// Clears the list first, so that repeated calls from GetConfigsNames, InitFromServerData
        /// and Save never duplicate entries. InitBackendData calls Init in this order, so any
        /// dependency between managers' Init calls has to follow the order listed here.
        /// </summary>
        private void AddManagers()
        {
            configManagers.Clear();
            configManagers.Add(AIManager.Instance);
            configManagers.Add(TutorialManager.Instance);
            configManagers.Add(GameConstsManager.Instance);
            configManagers.Add(ResourcesManager.Instance);
            configManagers.Add(LocalizationManager.Instance);
            configManagers.Add(ItemsPowerManager.Instance);
            configManagers.Add(ItemsManager.Instance);
            configManagers.Add(ConsumablesManager.Instance);
            configManagers.Add(UpgradesManager.Instance);
            configManagers.Add(SpellEffectsManager.Instance);
            configManagers.Add(SpellsManager.Instance);
            configManagers.Add(ShopManager.Instance);
            configManagers.Add(CharacterViewManager.Instance);
            configManagers.Add(CharacterManager.Instance);
            configManagers.Add(PlayerLevelsManager.Instance);
            configManagers.Add(PowerLevelConfig.Instance);
            configManagers.Add(MissionManager.Instance);
            configManagers.Add(DungeonsManager.Instance);
            configManagers.Add(GameSoundManager.Instance);
            configManagers.Add(BoosterConfigManager.Instance);
            configManagers.Add(MetaShopManager.Instance);
            configManagers.Add(DailyQuestsManager.Instance);
            configManagers.Add(AchievementsManager.Instance);
            configManagers.Add(DailyRewards.DailyRewardsManager.Instance);
        }

        /// <summary>
        /// Returns every registered config name plus the player's name. The player's config is not
        /// in the registry, so InitBackendData never loads it; SetPlayerData handles it separately.
        /// As a side effect, the registry is rebuilt.
        /// </summary>
        public List<string> GetConfigsNames()
        {
            AddManagers();
            var configs = configManagers.Select(x =>x.ConfigName).ToList();
            configs.Add(PlayerManager.Instance.ConfigName);
            return configs;
        }

        /// <summary>
        /// Set only at the end of InitBackendData, and it is set even when some configs were
        /// missing or failed to parse.
        /// </summary>
        public bool IsInited { get; private set; } = false;

        /// <summary>
        /// Stores each manager's live data object through DataManager under its plain ConfigName,
        /// without the Version suffix.
        /// </summary>
        private void SaveConfigs()
        {
            BAT.Crypto.DataStorage.SetString(NOT_FIRST_TIME, NOT_FIRST_TIME);
            foreach (var manager in configManagers)
            {
                var configData = manager.SaveToConfig();
                DataManager.Instance.SetValue(manager.ConfigName, configData);

            }
        }

        /// <summary>
        /// Server data is applied only once: a second call is a no-op, even when it carries
        /// different data. The registry is rebuilt before loading so that InitBackendData sees the
        /// full set.
        /// </summary>
        public void InitFromServerData(Dictionary<string, string> data)
        {
            if (IsInited) return;
            AddManagers();
            InitBackendData(data);
        }

        private void OnPlayerCombinedInfoLoaded()
        {
            ConfigsLoaded?.Invoke();
        }

        /// <summary>
        /// Restores player state. A non-empty backend record means a returning player: it is
        /// deserialized and passed to Init, and then the tutorial, daily-quest and achievement
        /// progress are each read from their own backend key, with a fresh default used for any
        /// empty block. An empty record means a first run: PlayerManager is initialized from
        /// GameManager.ConfigsData if that holds the player entry (otherwise this is only logged),
        /// and all three progress blocks start from new defaults.
        /// </summary>
        public void SetPlayerData()
        {
            PlayerManager playerManager = PlayerManager.Instance;
            string playerData = Singleton<BackendManager>.Instance.GetUserData(playerManager.ConfigName);
            bool isFirst = false;

            if (!string.IsNullOrEmpty(playerData))
            {
                var config = JsonUtility.FromJson(playerData, playerManager.DataType);
            }
            else
            {
                isFirst = true;
            }

            if (isFirst == true)
            {
                Dictionary<string, string> data = GameManager.Instance.ConfigsData;

                if (data.ContainsKey(playerManager.ConfigName))
                {
                    Debug.Log("Init from titleData");

                    var config = JsonUtility.FromJson(data[playerManager.ConfigName], playerManager.DataType);
                    playerManager.Init(config);
                }
                else
                {
                    Debug.LogFormat("There is no config with a name: {0} on the Amazon", playerManager.ConfigName);
                }
                Singleton<PlayerManager>.Instance.InitDailyQuests(new sPlayerQuests());
                Singleton<PlayerManager>.Instance.InitAchievements(new sAchProgressData());
                Singleton<TutorialManager>.Instance.SetTutorialProgress(new sTutorialProgress());
            }
            else
            {
                var config = JsonUtility.FromJson(playerData, playerManager.DataType);

               
                playerManager.Init(config);

                // Each progress block lives under its own backend key, and an empty or missing
                // value starts that block from a fresh default.
                string tutorialProgressData = Singleton<BackendManager>.Instance.GetUserData("tutorialProgess");
                if (!string.IsNullOrEmpty(tutorialProgressData))
                {
                    var tutorialProgress = JsonUtility.FromJson<sTutorialProgress>(tutorialProgressData);
                    Singleton<TutorialManager>.Instance.SetTutorialProgress(tutorialProgress);
                }
                else
                {
                    Singleton<TutorialManager>.Instance.SetTutorialProgress(new sTutorialProgress());
                }

                string dailyQuestsProgressData = Singleton<BackendManager>.Instance.GetUserData("dailyQuestsProgress");
                if (!string.IsNullOrEmpty(dailyQuestsProgressData))
                {
                    sPlayerQuests dailyQuestsProgress = JsonUtility.FromJson<sPlayerQuests>(dailyQuestsProgressData);
                    Singleton<PlayerManager>.Instance.InitDailyQuests(dailyQuestsProgress);
                }
                else
                {
                    Singleton<PlayerManager>.Instance.InitDailyQuests(new sPlayerQuests());
                }
                string achievementsProgressData = Singleton<BackendManager>.Instance.GetUserData("achievementsProgress");
                if (!string.IsNullOrEmpty(achievementsProgressData))
                {
                    sAchProgressData achievementsProgress = JsonUtility.FromJson<sAchProgressData>(achievementsProgressData);
                    Singleton<PlayerManager>.Instance.InitAchievements(achievementsProgress);
                }
                else
                {
                    Singleton<PlayerManager>.Instance.InitAchievements(new sAchProgressData());
                }
            }
        }
        /// <summary>
        /// Re-initializes the player from the default player entry in GameManager.ConfigsData and
        /// resets the tutorial. If that entry is missing, neither is reset and only a log line is
        /// written.
        /// </summary>
        public void ResetPlayerData()
        {
            PlayerManager playerManager = PlayerManager.Instance;
            Dictionary<string, string> data = GameManager.Instance.ConfigsData;

            if (data.ContainsKey(playerManager.ConfigName))
            {

                var config = JsonUtility.FromJson(data[playerManager.ConfigName], playerManager.DataType);
                playerManager.Reset(config);
                TutorialManager.Instance.ResetTutorial();
                Debug.Log("ResetPlayerData");
            }
            else
            {
                Debug.LogFormat("There is no config with a name: {0} on the Amazon", playerManager.ConfigName);
            }
        }

        /// <summary>
        /// For each registered manager, looks up ConfigName + Version, parses the value into
        /// DataType and hands it to Init. A missing key is only logged, and that manager is left
        /// uninitialized.
        /// </summary>
        private void InitBackendData(Dictionary<string, string> backendData)
        {
            foreach (var manager in configManagers)
            {
                string configName = manager.ConfigName + Version;
                if (backendData.ContainsKey(configName))
                {
                     
                    string jsonStr = backendData[configName];
                     
                    jsonStr = $"{jsonStr}";

                    // The try block covers both FromJson and Init, so an exception thrown inside a
                    // manager's Init is also reported as a parsing error. The loop then moves on
                    // to the next manager instead of aborting.
                    try
                    {
                        var data = JsonUtility.FromJson(jsonStr, manager.DataType);
                        manager.Init(data);
                    }
                    catch
                    {
                        Debug.LogErrorFormat("Config parsing error: {0} ", configName.ToStringColorize( Color.blue));
                    }
                }
                else
                {
                    Debug.LogFormat("There is no config with a name: {0} on the Amazon", configName);
                }
            }
            IsInited = true;
        }

        /// <summary>
        /// Loads an asset from Resources, joining prepath with Path.Combine. For example,
        /// Load&lt;Sprite&gt;("icon", "UI") loads "UI/icon". A null or empty prepath loads the name
        /// as given.
        /// </summary>
        public T Load<T>(string name, string prepath = null) where T : Object
        {
            if (string.IsNullOrEmpty(prepath))
            {
                return Resources.Load<T>(name);
            }
            else
            {
                return Resources.Load<T>(Path.Combine(prepath, name));
            }
        }

        /// <summary>
        /// Follows the same path rules as Load, but returns the pending ResourceRequest; the asset
        /// is in request.asset once isDone is true.
        /// </summary>
        public ResourceRequest LoadAsync<T>(string name, string prepath = null) where T : Object
        {
            if (string.IsNullOrEmpty(prepath))
            {
                return Resources.LoadAsync<T>(name);
            }
            else
            {
                return Resources.LoadAsync<T>(Path.Combine(prepath, name));
            }
        }

        /// <summary>
        /// Registers the full manager set first, so that SaveConfig writes a file for every
        /// manager.
        /// </summary>
        private void Save()
        {
            AddManagers();
            SaveConfig();
        }

        /// <summary>
        /// Inspector context-menu action. It replaces the registry with one manager and writes only
        /// that file, and it leaves the registry holding that single entry until AddManagers runs
        /// again.
        /// </summary>
        [ContextMenu("SaveMissions")]
        private void SaveMissions()
        {
            configManagers.Clear();
            configManagers.Add(ShopManager.Instance);
            
            SaveConfig();
        }

        /// <summary>
        /// Writes whatever configManagers currently holds, so the list must be filled first (Save
        /// does this through AddManagers); an empty list writes nothing. Each file is named
        /// ConfigName + ".json", without the Version suffix, and is written under
        /// AppFilesManager.DataPath().
        /// </summary>
        public void SaveConfig()
        {
            var path = Application.dataPath + "/Resources/Configs/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            foreach (var manager in configManagers)
            {
                var configData = manager.SaveToConfig();

                var str = JsonUtility.ToJson(configData);

                var fullPath = AppFilesManager.DataPath() + manager.ConfigName + ".json";
                AppFilesManager.WriteTextIntoFileWithProtection(str, fullPath);
            }
        }
    }
}
