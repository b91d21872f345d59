/*
 * Switches the mission GUI between the battle, rest zone, dialog, narration, revive, win and lose
 * screens as game events arrive. Init subscribes to module changes, mission end, rest zone end,
 * party death and level-up, then OnInit makes the battle controls the first screen. Each handler
 * sets CurrentScreen, and some first hand the new module to the target screen; subclasses can
 * override the protected virtual handlers. Losing application focus goes through the pause
 * handler, which opens the pause screen over the battle, rest zone or dialog screens.
 */
using MelviZa;
using UnityEngine.UI;

namespace BAT
{
    public class GuiMissionManager : GuiManager<GuiMissionManager>
    {
        private bool _isInited;
        protected bool isNewLevel;
        public Image BlackScreen;

        public void Init()
        {
            // The _isInited guard stops a second call from subscribing every handler again, which
            // would make each event fire it twice.
            if (_isInited)
            {
                return;
            }
            _isInited = true;

            Mission mission = GameManager.Instance.Mission;
            mission.ModuleChanged += OnModuleChanged;

            GameManager.Instance.MissionFinished += OnMissionFinished;
            GuiRestZoneController.Instance.RestZoneFinished += OnRestZoneFinished;
            CombatManager.Instance.PlayerCharactersDead += OnPlayerCharactersDead;
            PlayerManager.Instance.NewLevelReceived += OnNewLevelReceived;

            OnInit();
        }

        
        public bool IsNewLevel
        {
            get { return isNewLevel; }
        }

        protected virtual void OnInit()
        {
            // Clicks on consumable slots in the consumables screen go straight to the battle
            // controls screen's handler.
            GuiMissionConsumablesScreen.Instance.ConsumableSlotClickCallback = GuiBattleControlsScreen.Instance.OnConsumableSlotClick;

            CurrentScreen = GuiBattleControlsScreen.Instance;
        }
        
        void OnApplicationFocus(bool isFocused)
        {
            // Losing focus counts as a pause, so isFocused false reaches OnApplicationPause as
            // true. Regaining focus passes false, which returns at once.
            OnApplicationPause(!isFocused);
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused == false)
            {
                return;
            }

            //if paused -> show pause screen
            if (GuiPauseScreen.Instance.IsActive == false)
            {
                // Only these three screens get the pause overlay. On the win, lose, revive or
                // narration screens a pause opens nothing.
                if (CurrentScreen == GuiBattleControlsScreen.Instance ||
                    CurrentScreen == GuiRestZoneController.Instance ||
                    CurrentScreen == GuiDialogPart.Instance)
                {
                    GuiPauseScreen.Instance.Show();
                }
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the new module. The first cast that matches wins, and
        /// a module of any other type leaves the current screen as it is.
        /// </summary>
        private void OnModuleChanged(Mission mission, EncounterPart module)
        {
                RestZonePart restZone = module as RestZonePart;
                if (restZone != null)
                {
                    OnRestZoneInit();
                    return;
                }

                DialogPart dialog = module as DialogPart;
                if (dialog != null)
                {
                    // When a dialog follows a dialog, the screen is cleared first, so
                    // OnDialogStarted assigns it from null rather than onto itself.
                    if (CurrentScreen is GuiDialogPart)
                    {
                        CurrentScreen = null;
                    }
                    OnDialogStarted(dialog);
                    return;
                }

                NarrationPart narration = module as NarrationPart;
                if (narration != null)
                {
                    OnNarrationStarted(narration);
                    return;
                }

                BattlePart battle = module as BattlePart;
                if (battle != null)
                {
                    OnBattleStarted(battle);
                    return;
                }
                                
        }
                
        protected virtual void OnBattleStarted(BattlePart battle)
        {
            CurrentScreen = GuiBattleControlsScreen.Instance;
        }

        protected virtual void OnNarrationStarted(NarrationPart narration)
        {
            GuiNarrationPart.Instance.Narration = narration;
            CurrentScreen = GuiNarrationPart.Instance;
        }

        protected virtual void OnRestZoneInit()
        {
            // Auto battle is switched off every time a rest zone begins.
            GuiBattleControlsScreen.Instance.AutoBattleToggle.isOn = false;
            CurrentScreen = GuiRestZoneController.Instance;
        }

        protected virtual void OnRestZoneFinished()
        {
            CurrentScreen = GuiBattleControlsScreen.Instance;
        }

        protected virtual void OnDialogStarted(DialogPart dialog)
        {
            GuiDialogPart.Instance.Dialog = dialog;
            CurrentScreen = GuiDialogPart.Instance;
        }

        protected virtual void OnPlayerCharactersDead()
        {
            CurrentScreen = GuiReviveScreen.Instance;
        }

        protected virtual void OnNewLevelReceived(int level)
        {
            isNewLevel = true;
            // The handler removes itself, so only the first level-up after Init sets IsNewLevel,
            // which then stays true.
            PlayerManager.Instance.NewLevelReceived -= OnNewLevelReceived;
        }

        protected virtual void OnMissionFinished(bool isWin, sTotalReward reward)
        {
            if (isWin)
            {
                ShowWinScreen();
            }
            else
            {
                ShowLoseScreen();
            }
            // After the win or lose screen is chosen, each player character goes back to the pool
            // keyed by its GameObject name. The battle indicators are then released and the battle
            // part is deactivated.
            foreach(BattleCharacter c in GameManager.Instance.Mission.PlayerCommand)
            {
                PoolObjects.Release<BattleCharacter>(c, c.gameObject.name);
            }
            GuiBattleIndicators.Instance.ReleaseIndicators();

            GameManager.Instance.Mission.BattlePart.gameObject.SetActive(false);
        }

        protected void ShowLoseScreen()
        {
            CurrentScreen = GuiLoseScreen.Instance;
        }

        protected void ShowWinScreen()
        {
            CurrentScreen = GuiWinScreen.Instance;
        }

        public virtual void Uninit()
        {
            // Only the level-up and mission-finished subscriptions made in Init are removed here.
            PlayerManager.Instance.NewLevelReceived -= OnNewLevelReceived;
            GameManager.Instance.MissionFinished -= OnMissionFinished;
        }

    }
}
