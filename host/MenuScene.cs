/*
 * Registers the menuScene recipe tree: a Canvas with the menu manager, the control panel, the menu
 * screens passed false to Screen, the popups, the tutorial holder and the developer helpers, plus
 * a camera and SoundResources. Small helpers build the repeated pieces: currency HUDs and cheat
 * buttons bound by currencyId, and animation effects wrapped in holders. Tutorial screens are
 * built inactive with a step id and a NextScreen cleared by Unset. The tutorial manager's setup
 * then links the soft screens into chains. Hard, Soft, Hud and ConsumableShop are internal so
 * MissionScene reuses them.
 */
using System;
using System.Linq;
using BAT.DailyRewards;
using BAT.Tutorial;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static BAT.Host.Prefabs;

namespace BAT.Host
{
    /// <summary>
    /// menuScene: the menu manager with its mission-loading animation, the control panel, every menu screen
    /// and popup, and the menu's tutorial screens.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>
        /// Registers menuScene; several setups below depend on child order. Stars is child 1 of a
        /// mission toggle, after Content. Each active slot takes its sibling index plus one, giving
        /// slot1 to slot6.
        /// </summary>
        public static void Register()
        {
            // Some setups address children by index. The daily rewards close button is child 7 of
            // the screen's first child, after the seven days at 0 to 6. The challenges tab group
            // sets allowSwitchOff to false, so one tab always stays on.
            SceneManager.RegisterScene("menuScene",
                new Recipe("Canvas", typeof(Canvas), typeof(CanvasScaler)).Add(
                    // The loading animation plays when StartMission enables the animator; its last event lets the scene in.
                    new Recipe("GuiMenuManager", typeof(GuiMenuManager), typeof(StartStateAnimator))
                    {
                        Setup = go => StartStateAnimator.Set(go, "MenuMissionLoading", false)
                    }.Add(
                        new Recipe("Root"),
                        Field("CurrencyPanel").Add(Currency("soft"), Currency("hard"),
                            Hud("soft"), Hud("hard"))),
                    new Recipe("GuiControlPanel", typeof(GuiControlPanel))
                    {
                        Setup = Group("MissionsToggle", "CharacterToggle", "AbilitiesToggle", "ShopToggle")
                    }.Add(new Recipe("Root")),
                    Screen(typeof(GuiMissionsScreen), false,
                        Field("MissionsScrollRect", typeof(ScrollRect)).Add(
                            new Recipe("GuiMissionToggle", typeof(GuiMissionToggle))
                            {
                                Active = false,
                                Setup = go => go.GetComponent<GuiMissionToggle>().Stars.AddRange(go.transform.GetChild(1).Cast<Transform>().Select(t => t.gameObject))
                            }.Add(new Recipe("Content"), new Recipe("Stars").Add(Many(3, "Star"))))),
                    Screen(typeof(GuiSelectCommandScreen), false,
                        Field("SelectCommandRoot").Add(Many(4, "Slot", typeof(GuiCommandCharButton))),
                        Field("BriefingModeRoot").Add(Many(4, "Slot", typeof(GuiCommandCharButton))),
                        ConsumableShop("ShopPopup"),
                        Field("SpellInfoPopup", typeof(GuiSpellInfoPopup)),
                        Hidden(Field("charPrefab", typeof(GuiCharButton))))
                    .With(Group("CommandModeToggle", "ConsShopToggle")),
                    Screen(typeof(GuiCharacterScreen), false,
                        // The action buttons and each effect sit in a holder of their own, which the code switches.
                        Field("EquipmentsList").Add(Template(typeof(GuiEquipSlot)),
                            new Recipe("Buttons").Add(Field("PutOnButton", typeof(Button)), Field("InfoButton", typeof(Button)), Field("UpgradeButton", typeof(Button))),
                            Field("CloseEquipListButton", typeof(Button))),
                        new Recipe("ActiveSlots").Add(Many(6, "Slot", typeof(GuiActiveSlot)))
                        .With(go => { foreach (GuiActiveSlot slot in go.GetComponentsInChildren<GuiActiveSlot>()) slot.SlotId = "slot" + (slot.transform.GetSiblingIndex() + 1); }),
                        Effect("EquipAnimation"),
                        new Recipe("GuiEquipPopup", typeof(GuiEquipPopup)) { Active = false }.Add(new Recipe("Root").Add(Effect("UpgradeAnimation"), Effect("EquipAnimation"))),
                        new Recipe("GuiSpellScreen", typeof(GuiSpellScreen)) { Active = false },
                        new Recipe("TestEquipUI", typeof(TestEquipUI))),
                    Screen(typeof(GuiAbilityUpgradesScreen), false,
                        new Recipe("GuiAbilityUpgradePopup", typeof(GuiAbilityUpgradePopup))
                        {
                            Active = false,
                            Setup = go => go.GetComponent<GuiAbilityUpgradePopup>().Icons.AddRange(TargetIcons())
                        }.Add(new Recipe("Content").Add(Template(typeof(GuiSkillEffect)), Effect("UpgradeAnimation")))),
                    Screen(typeof(GuiShop), false,
                        Field("EquipmentModule").Add(Many(6, "Item", typeof(GuiShopItem))),
                        Field("BoostersModule").Add(Many(6, "Item", typeof(GuiShopItem))),
                        Field("SoftModule").Add(Many(6, "Item", typeof(GuiShopItem))),
                        Field("HardModule").Add(Many(6, "Item", typeof(GuiShopItem))),
                        Hidden(Field("ConfirmScreen", typeof(GuiShopConfirmScreen))),
                        Hidden(Field("ConfirmBoosterScreen", typeof(GuiShopBoosterConfirmScreen))),
                        Hidden(Field("ConfirmEquipScreen", typeof(GuiShopEquipComfirmScreen)))),
                    // The account buttons: Facebook sign-in with the profile picture, and log-in to the server with Facebook.
                    Screen(typeof(GuiSettingsScreen), false, new Recipe("FacebookLogin", typeof(GuiFacebookLogin)),
                        new Recipe("FacebookServerLogin", typeof(GuiPlayfabLoginButton)).With(go => go.GetComponent<GuiPlayfabLoginButton>().LoginType = Backend.TypeOfAccount.Facebook),
                        new Recipe("VibrationToggle", typeof(Toggle), typeof(GuiSettingsToggle))
                        {
                            Setup = go => go.GetComponent<GuiSettingsToggle>().SettingKey = "IsVibration"
                        }),
                    Screen(typeof(GuiDialScreen), false),
                    Screen(typeof(GuiQuestItemsScreen), false, new Recipe("Items").Add(Template(typeof(GuiQuestItem)))),
                    // The tabs are one group that keeps one on (Unity's default); a row's progress text sits in Progress, which a finished row hides.
                    Screen(typeof(GuiChallengesScreen), false, new Recipe("Items").Add(Template(typeof(GuiChallengeItem))
                        .Add(new Recipe("Root").Add(new Recipe("Progress").Add(Field("ProgressImage", typeof(Image)), Field("ProgressText", typeof(TMPro.TextMeshProUGUI)))))))
                    .With(Group("QuestsToggle", "AchievementsToggle")).With(go => go.GetComponentInChildren<ToggleGroup>(true).allowSwitchOff = false),
                    Screen(typeof(GuiNoEnergyScreen), false),
                    Screen(typeof(GuiCharacterSelectionScreen), false,
                        Field("_selectionList", typeof(GuiCharacterSelectionList), typeof(Animator))),
                    Screen(typeof(GuiEnterNameScreen), false),
                    // Awake shows it when today's reward is unclaimed; the cells map to days 0..6.
                    Screen(typeof(GuiDailyRewardsScreen), false, Many(7, "Day", typeof(GuiDailyReward)).Append(new Recipe("CloseButton", typeof(Button))).ToArray())
                    .With(go => go.GetComponent<GuiDailyRewardsScreen>().CloseButtons.Add(go.transform.GetChild(0).GetChild(7).GetComponent<Button>())),
                    Screen("GuiNoMoneyMenuPopup", new[] { typeof(GuiNoMoneyMenuPopup) }, false),
                    new Recipe("GuiConfirmPopup", typeof(GuiConfirmPopup)).Add(Hidden(Field("ConfirmPopup"))),
                    new Recipe("GuiVisitOurBlogPopup", typeof(GuiVisitOurBlogPopup)) { Active = false },
                    new Recipe("GuiCurrencyStore", typeof(GuiCurrencyStore)),
                    Tutorials(),
                    // The developer helpers (the equipment one is on the character screen); the FPS view removes its own parent.
                    new Recipe("DevUI").Add(Cheat("soft"), Cheat("hard"), Cheat("exp"), new Recipe("GuiTimeScaler", typeof(GuiTimeScaler)),
                        new Recipe("Fps").Add(new Recipe("GuiFpsView", typeof(GuiFpsView))),
                        new Recipe("TempVibroTest", typeof(TempVibroTest)))),
                new Recipe("Main Camera", typeof(Camera)),
                new Recipe("SoundResources", typeof(SoundResources)));
        }

        /// <summary>The consumable shop of the briefing: its inventory clones the slot row.</summary>
        internal static Recipe ConsumableShop(string field)
        {
            // The shop is wrapped in Hidden. Its GuiConsumableInvetory field holds a single
            // GuiConsumableSlot template for the slot row it clones.
            return Hidden(Field(field, typeof(GuiConsumableShop)).Add(
                Field("ShopInventory", typeof(GuiConsumableInvetory)).Add(Template(typeof(GuiConsumableSlot)))));
        }

        /// <summary>
        /// Builds a holder named with the suffix Effect around a SkeletonGraphic field of the given
        /// name. For example, "EquipAnimation" gives the holder "EquipAnimationEffect" wrapping the
        /// field "EquipAnimation". The same field name can appear twice, once on the screen and
        /// once inside the equip popup.
        /// </summary>
        static Recipe Effect(string field) => new Recipe(field + "Effect").Add(Field(field, typeof(SkeletonGraphic)));

        /// <summary>
        /// One HUD per currency, named "Hud_" plus the id, such as "Hud_soft" with currencyId
        /// "soft". MissionScene uses this builder too, so both scenes give their HUDs the same
        /// names and ids.
        /// </summary>
        internal static Recipe Hud(string currency) => new Recipe("Hud_" + currency, typeof(GuiCurrencyHud))
        {
            Setup = go => go.GetComponent<GuiCurrencyHud>().currencyId = currency
        };

        /// <summary>
        /// One object carries the button, the amount field and the GuiAddCurrency component
        /// together. The id can be "exp" as well as a currency; "exp" gives the object "Add_exp".
        /// </summary>
        static Recipe Cheat(string currency) => new Recipe("Add_" + currency, typeof(Button), typeof(InputField), typeof(GuiAddCurrency))
        {
            Setup = go => go.GetComponent<GuiAddCurrency>().currencyId = currency
        };

        /// <summary>
        /// The menu's hard-tutorial screens, keyed by the tutorial config's step ids, and the soft-tutorial
        /// screens; the equipment hint is a chain of four.
        /// </summary>
        static Recipe Tutorials()
        {
            // The setup looks up soft screens with includeInactive true, since every tutorial
            // screen is built with Active false. Hard screens are not chained here.
            return new Recipe("TutorialMenuManager", typeof(TutorialMenuManager))
            {
                Setup = go => Chain(go.GetComponentsInChildren<TutorialSoftScreen>(true))
            }.Add(
                Hard(typeof(TutorialSelectMission), "selectMission"),
                Hard(typeof(TutorialBriefingScreen), "briefing"),
                Hard(typeof(TutorialDailyQuestsButton), "meta_1"),
                Hard(typeof(TutorialDailyQuestsScreen), "meta_2"),
                Hard(typeof(TutorialSkillToggle), "skillToggle"),
                Hard(typeof(TutorialSelectAbilityUpgrade), "selectAbilityUpgrade"),
                Hard(typeof(TutorialUpgradeAbilityButton), "upgradeAbility"),
                Soft(typeof(TutorialEquipSelectEquipment), TypeOfSoftTutStep.EquipmentsScreen, 0),
                Soft(typeof(TutotialEquipAcitveSlot), TypeOfSoftTutStep.EquipmentsScreen, 1),
                Soft(typeof(TutorialEquipPutOn), TypeOfSoftTutStep.EquipmentsScreen, 2),
                Soft(typeof(TutorialEquipUpgrade), TypeOfSoftTutStep.EquipmentsScreen, 3),
                Soft(typeof(TutorialConsumableShop), TypeOfSoftTutStep.ConsumableShop, 0),
                Soft(typeof(TutorialBuyBooster), TypeOfSoftTutStep.BuyBooster, 0),
                Soft(typeof(TutorialFourthSlot), TypeOfSoftTutStep.FourthCommandSlot, 0));
        }

        /// <summary>A hard-tutorial screen for one step, hidden until its step starts, ending the step itself.</summary>
        internal static Recipe Hard(Type type, string step)
        {
            // The object is named after the step id, not the type. Two screens given the same
            // step, as "selectCharacter" in MissionScene, get the same name.
            return new Recipe(step, type)
            {
                Active = false,
                Setup = go =>
                {
                    // The component is fetched by its base type, so the type passed in must derive
                    // from TutorialScreen. Otherwise screen is null and the next line throws.
                    TutorialScreen screen = go.GetComponent<TutorialScreen>();
                    // The step id must match a step id in the tutorial config; the screen stays
                    // hidden until that step starts.
                    screen.StepId = step;
                    // NextScreen is passed to Unset. A hard screen gets a successor only where a
                    // scene sets one afterwards, as MissionScene does for character selection.
                    Unset(screen, "NextScreen");
                }
            };
        }

        /// <summary>
        /// A soft screen is placed by its (step, index) pair, which Chain uses to find its
        /// successor. Its object is named after the type.
        /// </summary>
        internal static Recipe Soft(Type type, TypeOfSoftTutStep step, int index)
        {
            // Named by type.Name. Unlike Hard, the step is an enum value, so it cannot serve as
            // the object's name.
            return new Recipe(type.Name, type)
            {
                Active = false,
                Setup = go =>
                {
                    // As in Hard, the type must derive from TutorialSoftScreen, or GetComponent
                    // gives null.
                    TutorialSoftScreen screen = go.GetComponent<TutorialSoftScreen>();
                    // All screens of one hint share this step, such as the four EquipmentsScreen
                    // screens.
                    screen.StepId = step;
                    // The index is the position within the step's chain, counted from 0.
                    screen.Index = index;
                    // Chain sets NextScreen later from the indices.
                    Unset(screen, "NextScreen");
                }
            };
        }

        /// <summary>Each soft screen leads to the one with the next index of its step.</summary>
        internal static void Chain(TutorialSoftScreen[] screens)
        {
            // Each screen is compared against every screen in the array, so all screens passed in
            // must already carry their StepId and Index.
            foreach (TutorialSoftScreen screen in screens)
            {
                // The successor has the same step and the next index, and null is assigned when
                // there is none. For example, EquipmentsScreen 0 links to 1, 1 to 2, 2 to 3, and 3
                // gets null; ConsumableShop 0 also gets null. If two screens share a step and
                // index, FirstOrDefault picks the earlier one in array order.
                screen.NextScreen = screens.FirstOrDefault(s => s.StepId == screen.StepId && s.Index == screen.Index + 1);
            }
        }
    }
}
