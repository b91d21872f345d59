/*
 * Forwards game events to the GameAnalytics SDK: player level, selected character and backend
 * player id become custom dimensions and the user id, and static helpers build design, resource,
 * business and progression events. Init must run once the backend and player managers exist,
 * because it subscribes to their events. Those handlers keep the dimensions current from then on.
 * Most static helpers funnel into the DesignEvent overloads, which join their parts with colons
 * into one hierarchical event id before calling NewDesignEvent.
 */
using System;
using BAT.Backend;
using BAT.Tutorial;

namespace BAT
{
    public class AnalyticsWrapper : Singleton<AnalyticsWrapper>
    {
        /// <summary>
        /// Segments placed inside design event ids. The string values, not the constant names, are
        /// what reach the analytics backend, so changing a value splits the event history in
        /// reports.
        /// </summary>
        public const string RESET_SPELL_POINTS = "spell_points_reseted";
        public const string BOOSTER = "booster";
        public const string NEW_LEVEL = "new_level";
        public const string MENU_IAP = "menu_IAP";
        public const string BATTLE_IAP = "battle_IAP";
        public const string MISSION = "mission";
        public const string DEV_CHEAT = "dev_cheat";
        public const string ACHIEVEMENT = "achievement";
        public const string DAILY_QUEST = "daily_quest";
        public const string DAILY_REWARD = "daily_reward";
        public const string SKILL_UPGRADE = "skill_upgrade";
        public const string EQUIP_UPGRADE = "equip_upgrade";
        public const string ADD_EQUIP = "add_equip";
        public const string CONSUMABLE = "consumable";
        public const string ADD = "add";
        public const string SUBTRACT = "subtract";

        public const string USE_EQUIP = "use_equp";
        public const string USE_CHARACTER = "use_character";
        public const string SELECT_CHARACTER = "select_character";
        public const string ADD_QUEST_ITEM = "add_quest_item";
        public const string ENERGY = "stamina";
        public const string COMPLETE = "complete";        

        /// <summary>
        /// Used only inside this class, as first or third segments of design event ids.
        /// </summary>
        private const string GAME_START = "game_start";
        private const string START_LOADING = "start_loading";
        private const string FINISH_LOADING = "finish_loading";
        private const string TAP = "tap";
        public const string NOTIFICATION = "notification";
        public const string LOCAL = "local";
        public const string PUSH = "push";
        private const string TUTORIAL = "Tutorial";

        /// <summary>
        /// Each call adds the four handlers again, so a second call would make every event fire its
        /// handler twice.
        /// </summary>
        public void Init()
        {            
            BackendManager.Instance.LoginEH += OnLogin;
            PlayerManager.Instance.NewLevelReceived += OnNewLevel;
            PlayerManager.Instance.CharacterChanged += OnCharacterChanged;
            PlayerManager.Instance.Inited += OnPlayerInited;
        }

        /// <summary>
        /// Ignores its argument and reads the singleton, seeding dimensions 03 and 01 with the
        /// state already loaded, since no change event has fired yet for it.
        /// </summary>
        private void OnPlayerInited(PlayerManager player)
        {
            OnCharacterChanged(PlayerManager.Instance.MainCharacter.dataId);
            OnNewLevel(PlayerManager.Instance.CurrentLevel);
        }

        /// <summary>
        /// Custom dimension 03 carries the active character id, so later events can be split by
        /// character.
        /// </summary>
        private void OnCharacterChanged(string characterId)
        {
            GameAnalyticsSDK.GameAnalytics.SetCustomDimension03(characterId);
        }

        /// <summary>
        /// Custom dimension 01 holds the level as text, for example 12 becomes "12".
        /// </summary>
        private void OnNewLevel(int level)
        {
            GameAnalyticsSDK.GameAnalytics.SetCustomDimension01(level.ToString());
            
        }

        /// <summary>
        /// Ties later events to the backend player id; it runs only after a login raises the event.
        /// </summary>
        private void OnLogin()
        {
            GameAnalyticsSDK.GameAnalytics.SetCustomId(BackendManager.Instance.PlayerId);
        }

        #region API

        /// <summary>
        /// Member names are sent through ToString, so renaming a member changes the reported tap
        /// id.
        /// </summary>
        public enum AnalyticsGuiTap
        {
            metagame_shop,
            booster_level1_icon,
            booster_level2_icon,
            booster_level3_icon,
            item1_icon,
            item2_icon,
            item3_icon
        }

        /// <summary>
        /// As with the tap enum, each member name becomes the middle segment of a game_start event.
        /// </summary>
        public enum GameLoadingProgress
        {
            main_menu_assets_loaded,
            playfab_logged_in,
            config_startLoading,
            config_loaded,
            finish_loading
        }

        /// <summary>
        /// "level_{00}" is plain index 0 with no padding: level 3 gives "skill_upgrade:x:level_3"
        /// for ability "x", through the three-part DesignEvent overload.
        /// </summary>
        public static void AbilityUpgrade(string abilityId, int level)
        {
            DesignEvent(SKILL_UPGRADE, abilityId, String.Format("level_{00}", level));
        }

        public static void EquipUpgrade(string equipId, int level)
        {
            DesignEvent(EQUIP_UPGRADE, equipId, String.Format("level_{00}", level));
        }
        
        /// <summary>
        /// Sends "tap:metagame_shop" for AnalyticsGuiTap.metagame_shop.
        /// </summary>
        public static void GuiEvent(AnalyticsGuiTap guiTap)
        {
            DesignEvent(TAP, guiTap.ToString());
        }

        /// <summary>
        /// Accepts any tap id string that is not in the enum.
        /// </summary>
        public static void GuiEvent(string guiTap)
        {
            DesignEvent(TAP, guiTap);
        }

        public static void StartMissionLoading(string missionId)
        {
            DesignEvent(MISSION, missionId, START_LOADING);
        }

        public static void FinishMissionLoading(string missionId)
        {
            GameAnalyticsSDK.GameAnalytics.SetFacebookId(missionId);
            DesignEvent(MISSION, missionId, FINISH_LOADING);
        }

        /// <summary>
        /// config_loaded, for instance, yields "game_start:config_loaded:complete".
        /// </summary>
        public static void SetLoadingProgress(GameLoadingProgress progress)
        {
            DesignEvent(GAME_START, progress.ToString(), COMPLETE);
        }

        /// <summary>
        /// Only currency, amount, item type, item id and source reach NewBusinessEvent.
        /// </summary>
        public static void BusinessEvent(string currency, int amount, string itemType, string itemId,
                                         string eventSource, string receipt)
        {
            GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, eventSource);
        }

        /// <summary>
        /// A zero amount returns early and records nothing. Otherwise the flow type is Source,
        /// meaning the currency was gained, and resourceSource fills the SDK's item type slot.
        /// </summary>
        public static void AddResourceEvent(string currency, int amount, string itemId,
                                            string resourceSource)
        {
            if (amount == 0) {
                return;
            }
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, currency, amount, resourceSource, itemId);
        }

        /// <summary>
        /// Same zero-amount skip as AddResourceEvent, but logged as a Sink, meaning the currency
        /// was spent.
        /// </summary>
        public static void SubtractResourceEvent(string currency, int amount, string itemId,
                                                 string itemType)
        {
            if (amount == 0) {
                return;
            }
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, currency, amount, itemType, itemId);
        }

        /// <summary>
        /// Hard steps are prefixed with their two-digit step number from TutorialManager. Step 7
        /// "intro" becomes "Tutorial:07_intro:complete", so the steps sort in order. Soft steps
        /// send the id unchanged.
        /// </summary>
        public static void TutorialEvent(string stepId, bool isHard = true)
        {
            string name;
            if (isHard) {
                int stepNumber = TutorialManager.Instance.GetStepNumber(stepId);
                name = String.Format("{0:00}_{1}", stepNumber, stepId);
            }
            else {
                name = stepId;
            }
            DesignEvent(TUTORIAL, name, COMPLETE);
        }
        
        #endregion

        /// <summary>
        /// Maps game part states onto SDK progression statuses. idle and any unlisted state both
        /// fall back to Undefined.
        /// </summary>
        static GameAnalyticsSDK.GAProgressionStatus GetStatus(TypeOfPartState prStatus)
        {
            GameAnalyticsSDK.GAProgressionStatus res;
            switch (prStatus) {
                case TypeOfPartState.idle:
                    res = GameAnalyticsSDK.GAProgressionStatus.Undefined;
                    break;
                case TypeOfPartState.inProgress:
                    res = GameAnalyticsSDK.GAProgressionStatus.Start;
                    break;
                case TypeOfPartState.finished:
                    res = GameAnalyticsSDK.GAProgressionStatus.Complete;
                    break;
                case TypeOfPartState.lost:
                    res = GameAnalyticsSDK.GAProgressionStatus.Fail;
                    break;
                default:
                    res = GameAnalyticsSDK.GAProgressionStatus.Undefined;
                    break;
            }

            return res;
        }

        /// <summary>
        /// The overloads pass one to three progression levels, with an optional integer score,
        /// after the status conversion.
        /// </summary>
        public static void ProgressionEvent(TypeOfPartState prStatus, string progression01)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GetStatus(prStatus), progression01);
        }

        public static void ProgressionEvent(TypeOfPartState prStatus, string progression01, string progression02)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GetStatus(prStatus), progression01, progression02);
        }

        public static void ProgressionEvent(TypeOfPartState prStatus, string progression01, string progression02,
                                            string progression03)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GetStatus(prStatus), progression01, progression02,
                                                               progression03);
        }

        public static void ProgressionEvent(TypeOfPartState prStatus, string progression01, int score)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GetStatus(prStatus), progression01, score);
        }

        public static void ProgressionEvent(TypeOfPartState prStatus, string progression01, string progression02,
                                            int score)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GetStatus(prStatus), progression01, progression02,
                                                               score);
        }

        public static void ProgressionEvent(TypeOfPartState prStatus, string progression01, string progression02,
                                            string progression03, int score)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GetStatus(prStatus), progression01, progression02,
                                                               progression03, score);
        }

        /// <summary>
        /// Every design event ends here. eventValue defaults to 0 when a caller only needs the
        /// count of occurrences.
        /// </summary>
        public static void DesignEvent(string eventName, float eventValue = 0)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName, eventValue);
        }

        /// <summary>
        /// The overloads with more parts join them as "a:b:c". A part that itself contains a colon
        /// therefore adds an extra level to the id.
        /// </summary>
        public static void DesignEvent(string eventName, string subName1, string subName2, string subName3,
                                       string subName4, float eventValue = 0)
        {
            DesignEvent(String.Format("{0}:{1}:{2}:{3}:{4}", eventName, subName1, subName2, subName3, subName4),
                        eventValue);
        }

        public static void DesignEvent(string eventName, string subName1, string subName2, string subName3,
                                       float eventValue = 0)
        {
            DesignEvent(String.Format("{0}:{1}:{2}:{3}", eventName, subName1, subName2, subName3),
                        eventValue);
        }

        public static void DesignEvent(string eventName, string subName1, string subName2, float eventValue = 0)
        {
            DesignEvent(String.Format("{0}:{1}:{2}", eventName, subName1, subName2), eventValue);
        }

        /// <summary>
        /// Two-part form, used by the tap events, for example "tap:item1_icon".
        /// </summary>
        public static void DesignEvent(string eventName, string subName1, float eventValue = 0)
        {
            DesignEvent(String.Format("{0}:{1}", eventName, subName1), eventValue);
        }

        public static void CollectData()
        {
        }
    }
}
