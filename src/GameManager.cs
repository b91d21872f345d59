using System;
using System.Collections.Generic;
using BAT.Backend;
using BAT.LocalNotifications;
using BAT.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BAT
{
    /// <summary>
    /// Runs the start-up through GameState (configs version, connection and version check, login,
    /// configs, player data, audio), loads scenes, and sets up, finishes and rewards missions.
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {
        public const string MENU_SCENE = "menuScene";
        public const string MISSION_SCENE = "missionScene";
        private const string NO_CONNECTION_MESSAGE = "No connection to the server.\nCheck your internet connection and try again.";
        /// <summary>
        /// Long side over short side from which a screen counts as extra wide (18:9 and wider).
        /// </summary>
        private const float SABRE_RATIO = 2f;

        /// <summary>
        /// Switched as soon as a load starts, so checks made right after LoadScene already see the
        /// target scene.
        /// </summary>
        public static string currentSceneName;

        public static bool IsCurrentScene(string sceneName)
        {
            return currentSceneName == sceneName;
        }

        [SerializeField]
        private TypeOfConfigs configsVersion = TypeOfConfigs.Release;

        private GameState _state = GameState.None;
        private TypeOfLoadingProgress _progress = TypeOfLoadingProgress.Nothing;
        private AsyncOperation _sceneLoading;
        private bool _isServicesInited;
        private bool _isOnlineConfigsRequested;
        private string _playerId;

        public event Action InitedEH;
        public event Action<string> StartSceneLoadingEH;
        public event Action<string> SceneLoadedEH;
        public event Action<bool, sTotalReward> MissionFinished;
        public event Action SabreAspectRatio;

        public TypeOfConfigs ConfigsVersion
        {
            get { return configsVersion; }
            set { configsVersion = value; }
        }

        /// <summary>
        /// Config name to JSON, as loaded at start-up; also the source of the new-player profile.
        /// </summary>
        public Dictionary<string, string> ConfigsData { get; private set; } = new Dictionary<string, string>();

        public string CurrentScene => currentSceneName;

        public bool IsSceneLoading { get; private set; }

        public bool IsInited { get; private set; }

        /// <summary>
        /// The running mission; null outside the mission scene.
        /// </summary>
        public Mission Mission { get; private set; }

        public bool IsSabreAspectRatio
        {
            get
            {
                float longSide = Mathf.Max(Screen.width, Screen.height);
                float shortSide = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
                return longSide / shortSide >= SABRE_RATIO;
            }
        }

        /// <summary>
        /// Whole percent 0..100: version check 10, login 20, configs 50 and audio 20, the last two
        /// filled in step with their own loaders.
        /// </summary>
        public int LoadingProgress
        {
            get
            {
                if (_progress == TypeOfLoadingProgress.All)
                {
                    return 100;
                }
                float percent = 0f;
                if (Has(TypeOfLoadingProgress.Version)) percent += 10f;
                if (Has(TypeOfLoadingProgress.Login))
                {
                    percent += 20f;
                    percent += Has(TypeOfLoadingProgress.Configs) ? 50f : 0.5f * BackendManager.Instance.LoadingProgress;
                }
                if (Has(TypeOfLoadingProgress.Configs))
                {
                    var sound = GameSoundManager.Instance;
                    percent += Has(TypeOfLoadingProgress.Audio) ? 20f : (sound != null ? 0.2f * sound.LoadingProgress : 0f);
                }
                return Mathf.Clamp((int)percent, 0, 100);
            }
        }

        private bool Has(TypeOfLoadingProgress step)
        {
            return (_progress & step) == step;
        }

        protected override void Awake()
        {
            base.Awake();
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        protected override void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            base.OnDestroy();
        }

        private void Start()
        {
            if (_state == GameState.None)
            {
                SetState(GameState.SelectConfigs);
            }
        }

        private void Update()
        {
            if (_state == GameState.AudioLoading)
            {
                var sound = GameSoundManager.Instance;
                if (sound == null || !sound.IsAudioLoading)
                {
                    _progress |= TypeOfLoadingProgress.Audio;
                    SetState(GameState.Playing);
                }
            }
        }

        #region Start-up

        private void SetState(GameState state)
        {
            _state = state;
            Debug.Log("GameState: " + state);
            switch (state)
            {
                case GameState.SelectConfigs:
                    SelectConfigs();
                    break;
                case GameState.CheckConnection:
                    CheckConnection();
                    break;
                case GameState.CheckVersion:
                    BackendManager.Instance.CheckVersion(ConfigsVersion.ToString(), OnVersionChecked);
                    break;
                case GameState.RequestData:
                    RequestData();
                    break;
                case GameState.AudioLoading:
                    InitGameData();
                    break;
                case GameState.Playing:
                    Play();
                    break;
            }
        }

        /// <summary>
        /// Development builds first offer the configs version and the tutorial skip.
        /// </summary>
        private void SelectConfigs()
        {
            if (Debug.isDebugBuild)
            {
                GuiSelectConfigsScreen.Instance.Show(() => SetState(GameState.CheckConnection));
            }
            else
            {
                SetState(GameState.CheckConnection);
            }
        }

        /// <summary>
        /// Offline mode needs no network, so the version check is skipped.
        /// </summary>
        private void CheckConnection()
        {
            if (BackendManager.Instance.IsOfflineMode)
            {
                _progress |= TypeOfLoadingProgress.Version;
                SetState(GameState.RequestData);
            }
            else if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowNoConnection(() => SetState(GameState.CheckConnection));
            }
            else
            {
                SetState(GameState.CheckVersion);
            }
        }

        private void OnVersionChecked(BackendManager.VersionResult result)
        {
            switch (result)
            {
                case BackendManager.VersionResult.success:
                    _progress |= TypeOfLoadingProgress.Version;
                    SetState(GameState.RequestData);
                    break;
                case BackendManager.VersionResult.update:
                    // The only way on is the store page.
                    GuiRequiredUpdateScreen.Instance.Show();
                    break;
                default:
                    ShowNoConnection(() => SetState(GameState.CheckConnection));
                    break;
            }
        }

        private void RequestData()
        {
            var backend = BackendManager.Instance;
            if (!_isServicesInited)
            {
                _isServicesInited = true;
                AnalyticsWrapper.Instance.Init();
                FacebookManager.Instance.LoggedIn += OnFacebookLoggedIn;
                FacebookManager.Instance.InitFacebook();
                backend.AccountAlreadyLinked += OnAccountAlreadyLinked;
            }

            // Reading the property first lets a stored ConfigsMode choose the provider in Init.
            Debug.Log("Offline mode: " + backend.IsOfflineMode);
            backend.Init();
            backend.LoginEH += OnLogin;
            backend.ErrorEH += OnBackendError;
            Login();
        }

        private void Login()
        {
            var deviceId = Application.platform == RuntimePlatform.Android
                ? BackendManager.GetUniqueId()
                : SystemInfo.deviceUniqueIdentifier;
            BackendManager.Instance.Login(TypeOfAccount.DeviceId, deviceId);
        }

        private void OnBackendError(TypeOfBackendOperation operation, string message, int code)
        {
            if (operation == TypeOfBackendOperation.Login && _state == GameState.RequestData)
            {
                Debug.LogErrorFormat("Login error {0}: {1}", code, message);
                ShowNoConnection(Login);
            }
        }

        /// <summary>
        /// The start-up's login goes on to the configs. A later one (the settings' account buttons)
        /// into another player's account loads that account's progress in place of the profile on
        /// screen before anything is saved, and plays on from it as the start-up does.
        /// </summary>
        private void OnLogin()
        {
            var backend = BackendManager.Instance;
            if (Has(TypeOfLoadingProgress.Login))
            {
                if (_playerId != backend.PlayerId)
                {
                    _playerId = backend.PlayerId;
                    ContentLoader.Instance.SetPlayerData();
                    SetState(GameState.Playing);
                }
                return;
            }
            _playerId = backend.PlayerId;
            backend.ErrorEH -= OnBackendError;

            _progress |= TypeOfLoadingProgress.Login;
            AnalyticsWrapper.SetLoadingProgress(AnalyticsWrapper.GameLoadingProgress.playfab_logged_in);
            backend.GetFriendsData();

            backend.ConfigsLoaded += OnConfigsLoaded;
            backend.ConfigsLoadingErrorEH += OnConfigsLoadingError;
            backend.LoadConfigsData(ConfigsVersion.ToString(), ContentLoader.Instance.GetConfigsNames());
            AnalyticsWrapper.SetLoadingProgress(AnalyticsWrapper.GameLoadingProgress.config_startLoading);
        }

        /// <summary>
        /// The bundled configs always come first; online, the content store's versions then
        /// replace them before anything is initialised.
        /// </summary>
        private void OnConfigsLoaded(Dictionary<string, string> data)
        {
            var backend = BackendManager.Instance;
            if (!backend.IsOfflineMode && !_isOnlineConfigsRequested)
            {
                _isOnlineConfigsRequested = true;
                backend.LoadOnlineConfigs();
                return;
            }

            backend.ConfigsLoaded -= OnConfigsLoaded;
            backend.ConfigsLoadingErrorEH -= OnConfigsLoadingError;

            ConfigsData = new Dictionary<string, string>(data);
            _progress |= TypeOfLoadingProgress.Configs;
            AnalyticsWrapper.SetLoadingProgress(AnalyticsWrapper.GameLoadingProgress.config_loaded);
            SetState(GameState.AudioLoading);
        }

        /// <summary>
        /// A Facebook sign-in made in the game links the Facebook account to the server account.
        /// </summary>
        private void OnFacebookLoggedIn(FLoginResult result)
        {
            if (BackendManager.Instance.IsLoggedIn)
            {
                BackendManager.Instance.LinkAccount(TypeOfAccount.Facebook, FacebookManager.Instance.AccessToken, false);
            }
        }

        /// <summary>
        /// The account belongs to another player: offers to move it to this one (the game links
        /// only Facebook, so its token is the one sent).
        /// </summary>
        private void OnAccountAlreadyLinked(TypeOfAccount account)
        {
            var localization = LocalizationManager.Instance;
            GuiConfirmPopup.Instance.Show(localization.GetTranslation("accountLinkedTitle"), localization.GetTranslation("accountLinkedText"), null, yes =>
            {
                if (yes)
                {
                    BackendManager.Instance.LinkAccount(account, FacebookManager.Instance.AccessToken, true);
                }
            });
        }

        private void OnConfigsLoadingError()
        {
            ShowNoConnection(() => BackendManager.Instance.LoadOnlineConfigs());
        }

        /// <summary>
        /// Config managers first (the sound manager among them starts the audio), then the player
        /// profile and the saved progress; Update moves on once the audio is ready.
        /// </summary>
        private void InitGameData()
        {
            ContentLoader.Instance.InitFromServerData(ConfigsData);
            ContentLoader.Instance.SetPlayerData();
            LocalNotificationsManager.Instance.Init();
            LocalNotificationsManager.Instance.RegisterNotifications -= ScheduleEnergyReminder;
            LocalNotificationsManager.Instance.RegisterNotifications += ScheduleEnergyReminder;
        }

        /// <summary>
        /// The energy reminder the player accepted: when the game goes to the background with energy short,
        /// a notification for the time it is full again.
        /// </summary>
        private void ScheduleEnergyReminder()
        {
            var wait = PlayerManager.Instance.TimeToRefillLifeEnergy();
            if (wait > TimeSpan.Zero)
            {
                var texts = LocalizationManager.Instance;
                LocalNotificationsManager.Instance.ScheduleNotification(DateTime.Now + wait, texts.GetTranslation("enableLocalNotificationTitle"), texts.GetTranslation("energyFullNotification"));
            }
        }

        private void Play()
        {
            IsInited = true;
            InitedEH?.Invoke();
            AnalyticsWrapper.SetLoadingProgress(AnalyticsWrapper.GameLoadingProgress.finish_loading);

            var tutorial = TutorialManager.Instance;
            if (TutorialManager.IsIgnoreTutorial && !tutorial.IsHardFinished)
            {
                var progress = tutorial.Progress;
                progress.isHardFinished = true;
                progress.isCharacterSelected = true;
                progress.isTutorialQuestCompleted = true;
                tutorial.SetTutorialProgress(progress);
            }

            if (!tutorial.IsHardFinished && tutorial.CurrentPhase != null)
            {
                tutorial.LoadFirstScene();
            }
            else
            {
                LoadScene(MENU_SCENE);
            }
        }

        private void ShowNoConnection(Action retry)
        {
            GuiNoConnectionScreen.Instance.Show(NO_CONNECTION_MESSAGE, retry);
        }

        #endregion

        #region Scenes

        /// <summary>
        /// Listeners of StartSceneLoadingEH unhook from long-lived objects before anything else;
        /// leaving the mission scene also releases the mission.
        /// </summary>
        public void LoadScene(string sceneName)
        {
            var previous = currentSceneName;
            StartSceneLoadingEH?.Invoke(sceneName);
            if (previous == MISSION_SCENE)
            {
                UninitMission();
            }

            currentSceneName = sceneName;
            _sceneLoading = SceneManager.LoadSceneAsync(sceneName);
            IsSceneLoading = _sceneLoading != null;
        }

        /// <summary>
        /// Pays the energy and loads the selected mission. With allowActivation false the scene
        /// waits for AllowLoad (the menu's loading animation).
        /// </summary>
        public void StartMission(bool allowActivation = true)
        {
            var mission = MissionManager.Instance.SelectedMission;
            if (!PlayerManager.Instance.SubtractLifeEnergy(mission.energyCost))
            {
                Debug.LogWarningFormat("StartMission: not enough energy for {0}", mission.missionId);
                return;
            }
            PlayerManager.Instance.AddPlayedMission(mission);
            AnalyticsWrapper.StartMissionLoading(mission.missionId);

            LoadScene(MISSION_SCENE);
            if (_sceneLoading != null)
            {
                _sceneLoading.allowSceneActivation = allowActivation;
            }
        }

        public void AllowLoad()
        {
            if (_sceneLoading != null)
            {
                _sceneLoading.allowSceneActivation = true;
            }
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            IsSceneLoading = false;
            _sceneLoading = null;
            currentSceneName = scene.name;

            if (scene.name == MISSION_SCENE)
            {
                InitMission();
            }
            else
            {
                SceneLoadedEH?.Invoke(scene.name);
            }
        }

        /// <summary>
        /// Listeners hook the mission before Init, because Init starts the first module at once
        /// and may even finish an empty mission.
        /// </summary>
        private void InitMission()
        {
            Mission = Mission.Instance;

            if (IsSabreAspectRatio)
            {
                SabreAspectRatio?.Invoke();
            }
            SceneLoadedEH?.Invoke(MISSION_SCENE);

            GuiMissionManager.Instance.Init();
            Mission.StateChanged += OnMissionStateChanged;

            var data = MissionManager.Instance.SelectedMission;
            // Init rewrites the mission's modules and stats, so it gets a copy of the config entry.
            Mission.Init(SData.Copy(data));
            AnalyticsWrapper.FinishMissionLoading(data.missionId);
        }

        private void UninitMission()
        {
            if (Mission != null)
            {
                Mission.StateChanged -= OnMissionStateChanged;
            }
            var gui = GuiMissionManager.Instance;
            if (gui != null)
            {
                gui.Uninit();
            }
            Mission = null;
        }

        #endregion

        #region Mission result and rewards

        /// <summary>
        /// A win adds the mission's own rewards (quest items only the first time) and its booster
        /// to what the kills earned, and records the completion; a loss keeps the kill rewards.
        /// </summary>
        private void OnMissionStateChanged(Mission mission, TypeOfPartState state)
        {
            if (state != TypeOfPartState.finished && state != TypeOfPartState.lost)
            {
                return;
            }
            mission.StateChanged -= OnMissionStateChanged;

            bool isWin = state == TypeOfPartState.finished;
            var reward = mission.ProgressReward;
            if (isWin)
            {
                var missionManager = MissionManager.Instance;
                var data = missionManager.SelectedMission;
                if (data != null && data.reward != null)
                {
                    foreach (var item in data.reward)
                    {
                        if (item.rewardType == TypeOfReward.questItem.ToString() && mission.IsCompleted) continue;
                        reward.AddItem(item.rewardType, item.item, item.quantity);
                    }
                }

                // Picked before the completion is counted, since the count indexes the booster sequence.
                var booster = missionManager.SelectedMissionBooster;
                if (booster != null)
                {
                    BoosterConfigManager.Instance.AddBoosterToResults(booster, reward);
                }
                PlayerManager.Instance.AddCompletedMission(mission.MissionId, mission.CalculateResult(), mission.MissionType.ToString());
            }

            RewardPlayer(reward, mission.MissionId, AnalyticsWrapper.MISSION);
            MissionFinished?.Invoke(isWin, reward);
        }

        /// <summary>
        /// Credits every entry of the reward to the player and saves once at the end. Entries of
        /// no quantity, unknown types and unknown items are skipped.
        /// </summary>
        public void RewardPlayer(sTotalReward reward, string itemId, string source)
        {
            var player = PlayerManager.Instance;
            foreach (var item in reward.items)
            {
                TypeOfReward type;
                if (item.quantity == 0 || !item.rewardType.TryParseToEnum(out type, false))
                {
                    continue;
                }

                switch (type)
                {
                    case TypeOfReward.soft:
                    case TypeOfReward.hard:
                        player.AddCurrencyAmount(type.ToString(), item.quantity, itemId, source);
                        break;
                    case TypeOfReward.exp:
                        player.AddExperience(item.quantity);
                        break;
                    case TypeOfReward.consumable:
                        if (ConsumablesManager.Instance.IsExists(item.item))
                        {
                            player.AddConsumableWithoutUpdate(item.item, item.quantity, source);
                        }
                        break;
                    case TypeOfReward.equipment:
                        if (ItemsManager.Instance.IsExists(item.item))
                        {
                            player.AddEquipmentWithoutUpdate(item.item, item.quantity);
                        }
                        break;
                    case TypeOfReward.questItem:
                        player.AddQuestItem(item.item, item.quantity, false);
                        break;
                    case TypeOfReward.energy:
                        player.AddLifeEnergy(item.quantity, itemId, source);
                        break;
                }
            }
            player.UpdateUserData();
        }

        #endregion
    }
}
