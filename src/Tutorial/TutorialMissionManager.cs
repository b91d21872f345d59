/*
 * Runs the in-mission tutorial presentation. At Awake it reads from TutorialManager which of the
 * hard and soft tutorials are still unfinished. For the hard tutorial it subscribes to step events
 * and handles each step's active or finished state: it pauses or unpauses the mission, plays the
 * black overlay, loads the selection or phone-upgrade UI, and shows the child TutorialScreen whose
 * StepId matches. When a screen chain ends it reports FinishStep back to the manager. For the soft
 * tutorial it waits for a player character to start thinking outside autobattle, then shows the
 * first UseConsumable hint. If neither tutorial is pending, the object destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BAT.Tutorial
{
    public class TutorialMissionManager : Singleton<TutorialMissionManager>
    {
        /// <summary>
        /// Overlay animator; Init sets the callback of its AnimationStateFinish component, which
        /// unpauses the mission and deactivates the overlay.
        /// </summary>
        public Animator BlackSpriteAnimation;

        /// <summary>
        /// Captured once in Init; true means the matching tutorial is not finished yet.
        /// </summary>
        private bool _isHardTutorial;
        private bool _isSoftTutorial;

        /// <summary>
        /// All TutorialScreen children, including inactive ones, searched by StepId when a step
        /// activates.
        /// </summary>
        private TutorialScreen[] _tutorialScreens;
        /// <summary>
        /// Screen now shown for the hard tutorial; replaced when a step activates or a screen hands
        /// over to its NextScreen.
        /// </summary>
        private TutorialScreen _currentTutScreen;

        private TutorialSoftScreen[] _softScreens;

        private AnimationStateFinish _blackSpriteAnimationFinished;

        private const string SHOW = "tutorialBlackScreenShow";
        private const string HIDE = "tutorialBlackScreenHide";

        /// <summary>
        /// Resource names loaded from the "Gui" group and instantiated when the selectCharacter
        /// step becomes active.
        /// </summary>
        public List<string> CharacterSelectionPrefabs = new List<string>();
        /// <summary>
        /// Instances made from CharacterSelectionPrefabs; destroyed and cleared when
        /// selectCharacter finishes.
        /// </summary>
        private List<GameObject> _characterSelectionUI;

        /// <summary>
        /// Resource name of the phone-upgrade step prefab, loaded with a null group.
        /// </summary>
        private const string PHONE_UPGRADE = "TutorialDialScreen";
        private TutorialPhoneUpgradeStep _phoneUpgrade;

        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        private void Init()
        {
            // Both flags can be true at once, for example on a fresh save where neither tutorial
            // is done.
            _isHardTutorial = !Singleton<TutorialManager>.Instance.IsHardFinished;
            _isSoftTutorial = !Singleton<TutorialManager>.Instance.IsSoftFinished;

            if (_isHardTutorial)
            {
                // Both events go to the same handler, which branches on step.State, so a new step
                // and a state change of the current step are handled the same way.
                Singleton<TutorialManager>.Instance.StepChanged += OnStepChanged;
                Singleton<TutorialManager>.Instance.StepStateChanged += OnStepChanged;
                Singleton<GameManager>.Instance.StartSceneLoadingEH += OnSceneLoading;
                _tutorialScreens = GetComponentsInChildren<TutorialScreen>(true);

                // Applies the step that is already current, since it may have become active before
                // this object subscribed.
                OnStepChanged(Singleton<TutorialManager>.Instance.CurrentStep);

                _blackSpriteAnimationFinished = BlackSpriteAnimation.GetComponent<AnimationStateFinish>();
                _blackSpriteAnimationFinished.Callback = OnBlackScreenAnimationFinished;
            }

            // Soft setup happens only while UseConsumable is unfinished, because that is the only
            // soft step this class drives.
            if (_isSoftTutorial && !Singleton<TutorialManager>.Instance.IsStepFinished(TypeOfSoftTutStep.UseConsumable))
            {
                _softScreens = GetComponentsInChildren<TutorialSoftScreen>(true);

                Singleton<CombatManager>.Instance.StateChanged += OnCombatStateChanged;
            }

            // With nothing left to show, the object removes itself instead of staying subscribed
            // to anything.
            if (!_isHardTutorial && !_isSoftTutorial)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Fires on every combat state change. The hint appears the first time a player-field
        /// character enters Thinking outside autobattle. If ActivateSoftStep returns false, the
        /// handler stays subscribed and retries on the next matching state.
        /// </summary>
        private void OnCombatStateChanged(BattleCharacter battleCharacter, TypeOfActionState typeOfActionState)
        {
            // Soft hints are held back while the hard tutorial is running, even though the
            // subscription may exist.
            if (_isHardTutorial)
            {
                return;
            }

            if (battleCharacter == null || battleCharacter.Field != Singleton<CombatManager>.Instance.PlayerField || typeOfActionState != TypeOfActionState.Thinking || Singleton<CombatManager>.Instance.IsAutobattle)
            {
                return;
            }

            if (Singleton<TutorialManager>.Instance.ActivateSoftStep(TypeOfSoftTutStep.UseConsumable))
            {
                // Unsubscribing before showing makes the hint trigger only once.
                Singleton<CombatManager>.Instance.StateChanged -= OnCombatStateChanged;

                // Index 0 picks the first screen of the UseConsumable chain; later screens are
                // reached through NextScreen.
                TutorialSoftScreen softScreen = _softScreens.FirstOrDefault(x => x.Index == 0 && x.StepId == TypeOfSoftTutStep.UseConsumable);

                softScreen.Show();
            }
        }

        /// <summary>
        /// Removes the hard-tutorial handlers as soon as any scene load starts, so step events stop
        /// reaching this object.
        /// </summary>
        private void OnSceneLoading(string sceneName)
        {
            if (_isHardTutorial)
            {
                Singleton<TutorialManager>.Instance.StepChanged -= OnStepChanged;
                Singleton<TutorialManager>.Instance.StepStateChanged -= OnStepChanged;
                Singleton<GameManager>.Instance.StartSceneLoadingEH -= OnSceneLoading;
            }
        }

        /// <summary>
        /// Instantiates each extra UI prefab, then the character selection and player name screens.
        /// It reads the selection screen singleton only after that screen has been instantiated.
        /// </summary>
        private void OnCharacterSelection()
        {
            _characterSelectionUI = new List<GameObject>();

            foreach (string toLoad in CharacterSelectionPrefabs)
            {
                GameObject go = Singleton<ContentLoader>.Instance.Load<GameObject>(toLoad, "Gui");
                GameObject goUI = Instantiate(go);
                _characterSelectionUI.Add(goUI);
            }

            GuiCharacterSelectionScreen characterSelection = Singleton<ContentLoader>.Instance.Load<GuiCharacterSelectionScreen>("CharacterSelectionScreen", "Gui");
            Instantiate(characterSelection);

            GuiEnterNameScreen playerName = Singleton<ContentLoader>.Instance.Load<GuiEnterNameScreen>("PlayerNameScreen", "Gui");
            Instantiate(playerName);

            Singleton<GuiMissionManager>.Instance.CurrentScreen = Singleton<GuiCharacterSelectionScreen>.Instance;
        }

        /// <summary>
        /// Spawns the phone-upgrade step and starts it, passing OnPhoneUpgradeFinished as the
        /// completion callback.
        /// </summary>
        private void OnPhoneUpgrade()
        {
            TutorialPhoneUpgradeStep phoneUpgradeScreen = Singleton<ContentLoader>.Instance.Load<TutorialPhoneUpgradeStep>(PHONE_UPGRADE, null);
            _phoneUpgrade = Instantiate(phoneUpgradeScreen);

            _phoneUpgrade.StartStep(OnPhoneUpgradeFinished);
        }

        /// <summary>
        /// Hides the step and finishes "phoneUpgrade"; the mission is unpaused by the finished
        /// branch of OnStepChanged for that step.
        /// </summary>
        private void OnPhoneUpgradeFinished()
        {
            _phoneUpgrade.gameObject.SetActive(false);

            Singleton<TutorialManager>.Instance.FinishStep("phoneUpgrade");
        }

        /// <summary>
        /// Always passes the step to the battle controls first, then runs per-step side effects for
        /// the active or finished state. Any other state gets only the controls update.
        /// </summary>
        private void OnStepChanged(TutoriaHardStep step)
        {
            string stepId = step.StepData.dataId;

            Singleton<GuiBattleControlsScreen>.Instance.TutorialStep = step;

            if (step.State == TypeOfTutStepState.active)
            {
                switch (stepId)
                {
                    // The mission stays paused until the overlay's animation-finish callback runs
                    // OnBlackScreenAnimationFinished.
                    case "batIntro":
                        Singleton<Mission>.Instance.IsPaused = true;

                        BlackSpriteAnimation.gameObject.SetActive(true);
                        BlackSpriteAnimation.Play(SHOW);

                        break;
                    // These steps need no extra action; only their matching screen is shown below.
                    case "billMain":
                    case "billSpecial":
                    case "tedSpecial":
                        break;
                    case "selectCharacter":
                        Singleton<Mission>.Instance.IsPaused = true;
                        OnCharacterSelection();
                        break;
                    case "characterSpecialHint":
                    case "selectShaman":
                    case "spellPointHint":
                    case "buffHint":
                        break;
                    case "phoneUpgrade":
                        Singleton<Mission>.Instance.IsPaused = true;
                        OnPhoneUpgrade();
                        break;
                }

                // Gives the first screen whose StepId matches, or null when no screen exists for
                // the step.
                TutorialScreen screen = _tutorialScreens.FirstOrDefault(x => x.StepId == stepId);

                // The previous screen is hidden only when it differs; if the same screen matches
                // again, Show is called on it without hiding.
                if (_currentTutScreen != null && _currentTutScreen.IsActive && _currentTutScreen != screen)
                {
                    _currentTutScreen.Hide();
                }

                _currentTutScreen = screen;

                if (_currentTutScreen != null)
                {
                    _currentTutScreen.Show(OnGuiScreenFinish);
                }
                else
                {
                    Debug.Log($"No tutorial screen. StepId: {stepId}");
                }
            }
            else if (step.State == TypeOfTutStepState.finished)
            {
                switch (stepId)
                {
                    case "batIntro":
                        // Plays the fade-out; once the finish callback fires, the overlay is
                        // deactivated.
                        BlackSpriteAnimation.Play(HIDE);

                        break;
                    case "billMain":
                        break;
                    case "billSpecial":
                        // billSpecial and selectShaman both forward completion to
                        // CombatManager.OnPlayerInput.
                        Singleton<CombatManager>.Instance.OnPlayerInput();
                        break;
                    case "tedSpecial":
                        break;
                    case "selectCharacter":
                        // Tears down the selection UI, adds player 0 to the mission, then resumes
                        // play.
                        foreach (GameObject go in _characterSelectionUI)
                        {
                            Destroy(go);
                        }
                        _characterSelectionUI.Clear();
                        Singleton<Mission>.Instance.TutorialAddPlayer(0);
                        Singleton<Mission>.Instance.IsPaused = false;
                        break;
                    case "characterSpecialHint":
                        break;
                    case "selectShaman":
                        Singleton<CombatManager>.Instance.OnPlayerInput();
                        break;
                    case "spellPointHint":
                    case "buffHint":
                        break;
                    case "phoneUpgrade":
                        Singleton<Mission>.Instance.IsPaused = false;
                        break;
                }

                // A screen is hidden only if it still belongs to the step that finished; a screen
                // already taken over by a later step is left alone.
                if (_currentTutScreen != null && _currentTutScreen.IsActive && _currentTutScreen.StepId == stepId)
                {
                    _currentTutScreen.Hide();
                }
            }
        }

        private void OnBlackScreenAnimationFinished()
        {
            Singleton<Mission>.Instance.IsPaused = false;

            BlackSpriteAnimation.gameObject.SetActive(false);
        }

        /// <summary>
        /// Walks a screen chain. Each finished screen shows its NextScreen with this same callback,
        /// and only the last one reports FinishStep using its own StepId. Example: A→B, both
        /// "billMain"; finishing A shows B, and finishing B calls FinishStep("billMain").
        /// </summary>
        private void OnGuiScreenFinish(TutorialScreen tutScreen)
        {
            if (tutScreen.NextScreen != null)
            {
                _currentTutScreen = tutScreen.NextScreen;
                _currentTutScreen.Show(OnGuiScreenFinish);
            }
            else
            {
                Singleton<TutorialManager>.Instance.FinishStep(tutScreen.StepId);
            }
        }

        private void UpdateControls()
        {
        }
    }
}
