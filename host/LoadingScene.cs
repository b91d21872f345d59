/*
 * Registers the loadingScene recipe tree. A Managers root holds one object per listed manager
 * type, each named after its type. A Canvas holds the loading UI, the version info and three
 * screens passed false to Screen, and a SoundResources object sits beside them. Only the
 * BackendManager recipe gets a setup step, which writes that manager's private offline flag from
 * Online. Online is read when that setup runs, so it must already hold its value by then.
 */
using System;
using System.Linq;
using System.Reflection;
using BAT.Backend;
using BAT.Challenges;
using BAT.DailyRewards;
using BAT.LocalNotifications;
using BAT.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BAT.Host
{
    /// <summary>
    /// loadingScene: the managers that live for the whole run, under one DontDestroyOnLoad root, and the loading UI.
    /// </summary>
    public static class LoadingScene
    {
        /// <summary>
        /// The manager types, whose recipes are added under Managers in this listed order, each
        /// object named by Type.Name (GameManager, BackendManager, and so on).
        /// </summary>
        static readonly Type[] Managers =
        {
            typeof(GameManager), typeof(BackendManager), typeof(ContentLoader), typeof(PlayerManager), typeof(TutorialManager),
            typeof(GameSoundManager), typeof(SoundManager), typeof(DataManager), typeof(AmazonS3Manager), typeof(TimeManager),
            typeof(LocalizationManager), typeof(GameConstsManager), typeof(AnalyticsWrapper), typeof(FacebookManager),
            typeof(LocalNotificationsManager), typeof(AI.AIManager), typeof(ResourcesManager), typeof(ItemsPowerManager),
            typeof(ItemsManager), typeof(ConsumablesManager), typeof(UpgradesManager), typeof(SpellEffectsManager),
            typeof(SpellsManager), typeof(ShopManager), typeof(CharacterViewManager), typeof(CharacterManager),
            typeof(PlayerLevelsManager), typeof(PowerLevelConfig), typeof(MissionManager), typeof(DungeonsManager),
            typeof(BoosterConfigManager), typeof(MetaShopManager), typeof(DailyQuestsManager), typeof(AchievementsManager),
            typeof(DailyRewardsManager), typeof(iOSUtilsManager)
        };

        /// <summary>
        /// The inspector value of BackendManager's offline flag: offline unless the host is started online.
        /// </summary>
        public static bool Online;

        /// <summary>
        /// Registers loadingScene; nothing is built here, only the recipe tree is handed to
        /// SceneManager.RegisterScene.
        /// </summary>
        public static void Register()
        {
            // Every manager recipe gets a null Setup except BackendManager. The Versions setup
            // searches its children with includeInactive true, because the Template toggle is
            // built with Active false and would not be found otherwise.
            SceneManager.RegisterScene("loadingScene",
                new Recipe("Managers", typeof(DontDestroyOnLoad)).Add(Managers.Select(t => new Recipe(t.Name, t) { Setup = t == typeof(BackendManager) ? SetOfflineMode : null }).ToArray()),
                new Recipe("Canvas", typeof(Canvas), typeof(CanvasScaler)).Add(
                    new Recipe("Loading", typeof(GuiLoadingController)),
                    new Recipe("Version", typeof(GuiVersionInfo), typeof(Text), typeof(Button)),
                    // The first Toggle under the screen is the template of the version toggles; the first Button closes it.
                    Prefabs.Screen(typeof(GuiSelectConfigsScreen), false,
                        new Recipe("Versions", typeof(ToggleGroup))
                        {
                            Setup = go => go.GetComponentInChildren<Toggle>(true).group = go.GetComponent<ToggleGroup>()
                        }.Add(new Recipe("Template", typeof(Toggle)) { Active = false }.Add(new Recipe("Label", typeof(TextMeshProUGUI)))),
                        new Recipe("CloseButton", typeof(Button))),
                    Prefabs.Screen(typeof(GuiNoConnectionScreen), false),
                    Prefabs.Screen(typeof(GuiRequiredUpdateScreen), false, new Recipe("StoreButton", typeof(Button)))),
                new Recipe("SoundResources", typeof(SoundResources)));
        }

        /// <summary>
        /// Writes the flag onto the BackendManager component of the object just built, so offline
        /// mode is the negation of Online: Online false gives offline true.
        /// </summary>
        static void SetOfflineMode(GameObject go)
        {
            // The field is private, so it is reached by reflection with NonPublic and Instance
            // flags. The name must match BackendManager's field, or GetField returns null and
            // SetValue throws.
            typeof(BackendManager).GetField("isOfflineMode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(go.GetComponent<BackendManager>(), !Online);
        }
    }
}
