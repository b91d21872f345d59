using System.Linq;
using BAT.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static BAT.Host.Prefabs;

namespace BAT.Host
{
    /// <summary>
    /// missionScene: the mission with its two battlefields, the combat and animation controllers, every
    /// mission screen and the mission's tutorial screens. Modules are added by the mission's code.
    /// </summary>
    public static class MissionScene
    {
        public static void Register()
        {
            SceneManager.RegisterScene("missionScene",
                new Recipe("Main Camera", typeof(Camera)),
                // Touches on the battlefield ask it whether the pointer is over the UI.
                new Recipe("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)),
                new Recipe("Mission", typeof(Mission)).Add(
                    new Recipe("Root"),
                    Field("PlayerField", typeof(Battlefield)).Add(Cells(-1f)),
                    Field("EnemyField", typeof(Battlefield)).Add(Cells(1f)),
                    new Recipe("MissionCharacterResources", typeof(MissionCharacterResources))),
                // The scene wires the mission; no character is current before the battle starts.
                new Recipe("CombatManager", typeof(CombatManager))
                {
                    Setup = go =>
                    {
                        CombatManager combat = go.GetComponent<CombatManager>();
                        Unset(combat, "OwnerMission");
                        Unset(combat, "currentCharacter");
                        combat.OwnerMission = Object.FindObjectOfType<Mission>();
                    }
                },
                // The close-up's states call SetCharactersToAnimation, InitializeHit and UnsetCharactersFromAnimation;
                // a placer for each order GetPlacerOrder gives.
                // The scene keeps its curves; blank ones here.
                new Recipe("AttackAnimationController", typeof(AttackAnimationController), typeof(Animator))
                {
                    Setup = go =>
                    {
                        AttackAnimationController controller = go.GetComponent<AttackAnimationController>();
                        controller.CharactersXCurve = controller.CharactersYCurve = controller.ScaleCurve = controller.TextPosY = controller.TextScale = controller.TextAlpha = controller.BlinkingCurve = new AnimationCurve();
                    }
                }.Add(
                    new Recipe("Root"),
                    new Recipe("Placers").Add(Enumerable.Range(0, 6).Select(i => new Recipe("Placer" + i, typeof(CharacterPlacer))
                    {
                        Setup = go => go.GetComponent<CharacterPlacer>().Order = i
                    }).ToArray())),
                new Recipe("BuffsAnimationController", typeof(BuffsAnimationController)),
                new Recipe("StatusEffectAnimationController", typeof(StatusEffectAnimationController)),
                new Recipe("ConsumableAnimationController", typeof(ConsumableAnimationController)),
                new Recipe("ReviveAnimationsController", typeof(ReviveAnimationsController)),
                new Recipe("Canvas", typeof(Canvas), typeof(CanvasScaler)).Add(
                    new Recipe("GuiMissionManager", typeof(GuiMissionManager)),
                    new Recipe("GuiBattleIndicators", typeof(GuiBattleIndicators)),
                    // The cooldown label sits on its own background, which Init hides.
                    Screen(typeof(GuiBattleControlsScreen), false,
                        new Recipe("CooldownBG").Add(Field("Cooldown", typeof(TMPro.TextMeshProUGUI))),
                        Hidden(Field("HintPopup", typeof(GuiSpellHintScreen)).Add(
                            new Recipe("Popup").Add(new Recipe("Grid", typeof(GridLayoutGroup)).Add(Template(typeof(GuiSkillEffect)))))
                        .With(go => go.GetComponent<GuiSpellHintScreen>().Icons.AddRange(TargetIcons()))),
                        Hidden(Field("ActiveModifiersPopup", typeof(GuiActiveModifiersPopup)).Add(
                            new Recipe("Popup").Add(new Recipe("Grid", typeof(GridLayoutGroup)).Add(Template(typeof(GuiActiveModifier))))))),
                    Screen(typeof(GuiMissionConsumablesScreen), false,
                        // A held slot shows its info.
                        Field("ConsumableInventory", typeof(GuiConsumableInvetory)).Add(
                            new Recipe(nameof(GuiConsumableSlot), typeof(GuiLongPressButton), typeof(GuiConsumableSlot)) { Active = false })),
                    Screen(typeof(GuiRestZoneController), false,
                        Field("GuiRestZone").Add(Many(4, "Heal", typeof(GuiHealButton)).Select(r => r.Add(new Recipe("Root").Add(new Recipe("Button", typeof(Button))))).ToArray()),
                        Hidden(Field("BlesssingMenu", typeof(GuiBlessingMenu)).Add(Many(3, "Blessing", typeof(GuiBlessingButton)))))
                    .With(Group("ShopToggle", "BlessingToggle")),
                    Screen(typeof(GuiDialogPart), false, new Recipe("DialogSkip", typeof(Button))),
                    // Show and element changes come from the animator's events, on the object that holds the callbacks.
                    Screen(typeof(GuiNarrationPart), false,
                        new Recipe("Animation", typeof(Animator), typeof(GuiNarrationCallbacks)).Add(new Recipe("NarrationSkip", typeof(Button)))),
                    Screen(typeof(GuiReviveScreen), false),
                    Screen(typeof(GuiWinScreen), false, Field("WinScreenAnimator", typeof(Animator), typeof(AnimationStateFinish))),
                    // A reward row the mission did not earn is hidden; replay loads the mission again.
                    Screen(typeof(GuiLoseScreen), false, new Recipe("SoftRow").Add(Field("SoftText", typeof(TMPro.TextMeshProUGUI))),
                        new Recipe("ExpRow").Add(Field("ExpText", typeof(TMPro.TextMeshProUGUI))),
                        new Recipe("ReplayButton", typeof(Button), typeof(GuiReplayButton))),
                    Screen(typeof(GuiNewLevelScreen), false, new Recipe("Loot").Add(Template(typeof(GuiWinLootItem))),
                        Field("PowerParameter", typeof(TMPro.TextMeshProUGUI)), Field("SpeedParameter", typeof(TMPro.TextMeshProUGUI)),
                        Field("ToughnessParameter", typeof(TMPro.TextMeshProUGUI))),
                    Screen(typeof(GuiPauseScreen), false),
                    // The currency icon's row hides for packs bought with real money.
                    Screen("GuiNoMoneyPopup", new[] { typeof(GuiNoMoneyPopup) }, false, new Recipe("PriceRow").Add(Field("CurrencyIcon", typeof(Image)))),
                    new Recipe("CurrencyPanel").Add(Currency("soft"), Currency("hard"), MenuScene.Hud("soft"), MenuScene.Hud("hard")),
                    new Recipe("GuiBattleTap", typeof(GuiBattleTap)),
                    Tutorials(),
                    // Debug: a hidden canvas with reset, main-menu and back buttons, opened by its own button.
                    new Recipe("GuiResetScreen", typeof(Canvas), typeof(GuiResetScreen)) { Setup = go => go.GetComponent<Canvas>().enabled = false },
                    new Recipe("ResetScreenButton", typeof(Button)) { Setup = go => go.GetComponent<Button>().onClick.AddListener(() => GuiResetScreen.Instance.Show()) }),
                new Recipe("SoundResources", typeof(SoundResources)));
        }

        /// <summary>The four cells of a side, numbered in child order, front column nearest the middle; a tap finds them by place.</summary>
        static Recipe[] Cells(float side) => Many(4, "Cell", typeof(BattlefieldCell), typeof(BoxCollider2D))
            .Select((r, i) => r.With(go => go.transform.localPosition = new Vector3(side * (1.5f + 2f * (i / 2)), 2f * (i % 2) - 1f, 0f))).ToArray();

        /// <summary>
        /// The mission's hard-tutorial screens by step id (character selection leads to the name screen), the
        /// black overlay whose show state ends in StateFinished, and the consumable hint.
        /// </summary>
        static Recipe Tutorials()
        {
            return new Recipe("TutorialMissionManager", typeof(TutorialMissionManager))
            {
                Setup = go =>
                {
                    TutorialScreen[] screens = go.GetComponentsInChildren<TutorialScreen>(true);
                    screens.OfType<TutorialCharacterSelection>().First().NextScreen = screens.OfType<TutorialEnterPlayerName>().First();
                    go.GetComponent<TutorialMissionManager>().CharacterSelectionPrefabs.Add("CharacterSelectionBackground");
                }
            }.Add(
                new Recipe("Root"),
                Hidden(Field("BlackSpriteAnimation", typeof(Animator), typeof(AnimationStateFinish))),
                MenuScene.Hard(typeof(TutorialScreen), "batIntro"),
                Intro("billMain", "bill"),
                MenuScene.Hard(typeof(TutorialBillSpecial), "billSpecial"),
                Intro("tedSpecial", "ted"),
                MenuScene.Hard(typeof(TutorialCharacterSelection), "selectCharacter"),
                MenuScene.Hard(typeof(TutorialEnterPlayerName), "selectCharacter"),
                // Internal to the game's assembly, so found by name.
                MenuScene.Hard(typeof(TutorialScreen).Assembly.GetType("BAT.Tutorial.TutorialPlayerSpecialHint"), "characterSpecialHint"),
                MenuScene.Hard(typeof(TutorialScreen), "selectShaman"),
                MenuScene.Hard(typeof(TutorialScreen), "spellPointHint"),
                MenuScene.Hard(typeof(TutorialBuffHint), "buffHint"),
                MenuScene.Soft(typeof(TutorialUseConsumable), TypeOfSoftTutStep.UseConsumable, 0));
        }

        static Recipe Intro(string step, string character)
            => MenuScene.Hard(typeof(TutorialCharacterIntroScreen), step)
                .With(go => go.GetComponent<TutorialCharacterIntroScreen>().CharacterId = character);
    }
}
