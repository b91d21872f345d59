/*
 * Drives the battle HUD: the attack, special spell, passive upgrade, consumable, cancel,
 * auto-battle and menu controls. Init wires listeners once, on first show or first state change,
 * and subscribes to CombatManager.StateChanged and Mission.ModuleChanged. OnActionStateChanged
 * then decides which buttons are visible or interactable from the current character, the combat
 * state, the auto-battle flag and any tutorial step. UpdateButtonsState replays that decision with
 * the combat manager's current values, and runs on show, when TutorialStep is set and after
 * auto-battle is toggled. Click handlers forward to CombatManager and adjust buttons locally until
 * the next state change overwrites them.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using BAT.Tutorial;

namespace BAT
{
    public class GuiBattleControlsScreen : GuiScreen<GuiBattleControlsScreen>
    {
        /// <summary>
        /// Animator state names played by name on this GameObject's Animator: hide when auto-battle
        /// turns on, show when it turns off.
        /// </summary>
        private const string SHOW_BUTTONS_ANIM = "BattleControlsShow";
        private const string HIDE_BUTTONS_ANIM = "BattleControlsHide";
        [Header ("Buttons")]
        public GuiActiveModifiersPopup ActiveModifiersPopup;
        public Button CancelButton;
        public GuiLongPressButton AttackButton;
        public GuiLongPressButton AttackPassiveButton;

        public GuiLongPressButton SpellButton;
        public GuiLongPressButton SpellPassiveButton;

        public Button ConsumableButton;
        public Toggle AutoBattleToggle;
        public Button MenuButton;
        public TextMeshProUGUI BattleCounter;

        public GuiSpellHintScreen HintPopup;
        public TextMeshProUGUI Cooldown;

        /// <summary>
        /// Parent object of the Cooldown text, captured in Init; it is shown when the special spell
        /// exists but cannot be used yet.
        /// </summary>
        protected GameObject cooldownBG;

        /// <summary>
        /// Set on the first Init call so listeners and event subscriptions are added once; without
        /// it, each OnShow or state change would stack duplicates.
        /// </summary>
        private bool isInited;
        private Animator _buttonsAnimator;

        /// <summary>
        /// A long press opens the hint popup for the current character's attack spell, anchored to
        /// this button's rect; the passive handlers below differ only in the button and a final
        /// false argument.
        /// </summary>
        private void OnAttackButtonLongClick()
        {
            var current = Singleton<CombatManager>.Instance.CurrentCharacter;
            var tr = (RectTransform)AttackButton.transform;
            HintPopup.Show(current, current.AttackSpell, tr);
        }

        public void OnSpellButtonLongClick()
        {
            var current = Singleton<CombatManager>.Instance.CurrentCharacter;
            var tr = (RectTransform)SpellButton.transform;
            HintPopup.Show(current, current.SpecialSpell, tr);
        }

        private void OnAttackPassiveLongClick()
        {
            var current = Singleton<CombatManager>.Instance.CurrentCharacter;
            var tr = (RectTransform)AttackPassiveButton.transform;
            HintPopup.Show(current, current.AttackSpell, tr, false);
        }

        public void OnSpellPassiveLongClick()
        {
            var current = Singleton<CombatManager>.Instance.CurrentCharacter;
            var tr = (RectTransform)SpellPassiveButton.transform;
            HintPopup.Show(current, current.SpecialSpell, tr, false);
        }

        /// <summary>
        /// Init runs first so the toggle listener exists; assigning isOn fires onValueChanged only
        /// when the value differs, which calls OnAutoBattleClick and plays the matching animation.
        /// </summary>
        protected override void OnShow()
        {
            Init();
            AutoBattleToggle.isOn = Singleton<CombatManager>.Instance.IsAutobattle;

            UpdateButtonsState();
        }

        /// <summary>
        /// Buttons start non-interactable and stay so until the first state change for a player
        /// turn enables them.
        /// </summary>
        void Init()
        {
            if (isInited)
            {
                return;
            }
            
            isInited = true;

            AttackButton.interactable = false;
            SpellButton.interactable = false;
            ConsumableButton.interactable = false;
            cooldownBG = Cooldown.transform.parent.gameObject;
            cooldownBG.SetActive(false);
            _buttonsAnimator = GetComponent<Animator>();
            CancelButton.onClick.AddListener(OnCancelClick);
            AttackButton.onShortClick.AddListener(OnAttackClick);
            SpellButton.onShortClick.AddListener(OnSpellClick);
            AttackButton.onLongClick.AddListener(OnAttackButtonLongClick);
            SpellButton.onLongClick.AddListener(OnSpellButtonLongClick);
            ConsumableButton.onClick.AddListener(OnConsumableClick);
            AttackPassiveButton.onLongClick.AddListener(OnAttackPassiveLongClick);
            SpellPassiveButton.onLongClick.AddListener(OnSpellPassiveLongClick);

            CancelButton.gameObject.SetActive(false);

            AutoBattleToggle.onValueChanged.AddListener(OnAutoBattleClick);

            // Until the hard tutorial is finished, the consumable button, cancel button and
            // auto-battle toggle are hidden; nothing in this class reactivates the consumable
            // button or the toggle.
            if (!Singleton<TutorialManager>.Instance.IsHardFinished)
            {
                ConsumableButton.gameObject.SetActive(false);
                CancelButton.gameObject.SetActive(false);
                AutoBattleToggle.gameObject.SetActive(false);
            }

            MenuButton.onClick.AddListener(OnMenuButtonClick);
            // These subscriptions are never removed.
            Singleton<CombatManager>.Instance.StateChanged += OnActionStateChanged;
            Singleton<Mission>.Instance.ModuleChanged += OnModuleChanged;
        }

        /// <summary>
        /// Set before the empty-list check, so the sprite setup in InitButtonsView runs at most
        /// once even if no player character was found.
        /// </summary>
        private bool isButtonsViewInited = false;
        
        /// <summary>
        /// Gives the attack and spell buttons their icons from the first player character, so they
        /// are set before any turn state arrives.
        /// </summary>
        private void InitButtonsView()
        {
            if (isButtonsViewInited)
            {
                return;
            }

            isButtonsViewInited = true;
                
            List<BattleCharacter> list = new List<BattleCharacter>();
            list.AddRange(Singleton<Mission>.Instance.PlayerCommand);
            // List.Sort uses BattleCharacter's default comparison, so the "first" character is
            // whichever sorts lowest under it.
            list.Sort();
            
            BattleCharacter current = list.FirstOrDefault();           
                
            if (current == null)                
                return;
            
    
            // The special spell is optional and its icon is skipped without one; the attack spell
            // is read without a check.
            if (current.SpecialSpell != null && current.SpecialSpell.dataId != null)
                SetButtonSprite(SpellButton, current.SpecialSpell.dataId);  
            SetButtonSprite(AttackButton, current.AttackSpell.dataId);                   
        }
        
        /// <summary>
        /// Handles Mission.ModuleChanged: icons are set on the first module, then the wave counter
        /// is rewritten each time.
        /// </summary>
        private void OnModuleChanged(Mission mission, EncounterPart module)
        {
            InitButtonsView();
            
            int encounter;
            int count = 0;
            
            mission.GetBattlePosition (module, out encounter, out count);

            // Label line, then position: with encounter 2 and count 5 the second line reads "2/5".
            BattleCounter.text = string.Format("{0}\r\n{1}/{2}", Singleton<LocalizationManager>.Instance.GetTranslation("wave"), encounter, count);
        }

        /// <summary>
        /// Setting this re-evaluates the buttons at once; null means no tutorial restrictions and
        /// the normal turn branch.
        /// </summary>
        TutoriaHardStep _tutorialStep;
        public TutoriaHardStep TutorialStep
        {
            get
            {
                return _tutorialStep;
            }
            set
            {
                _tutorialStep = value;

                UpdateButtonsState();
            }
        }

        /// <summary>
        /// Recomputes every control from the given character and state; it is also called directly
        /// through UpdateButtonsState, so Init is called first to ensure cooldownBG and listeners
        /// exist.
        /// </summary>
        protected void OnActionStateChanged (BattleCharacter current, TypeOfActionState state)
        {
            Init ();

            // Everything is locked and the passive icons are hidden unless the player is deciding
            // a move: the state is Thinking, a character exists, it is not the enemy's turn and
            // auto-battle is off.
            if (state != TypeOfActionState.Thinking || current == null || Singleton<CombatManager>.Instance.IsEnemy || Singleton<CombatManager>.Instance.IsAutobattle)
            {
                AttackButton.interactable = false;
                SpellButton.interactable = false;
                SpellPassiveButton.gameObject.SetActive (false);
                AttackPassiveButton.gameObject.SetActive (false);
                ConsumableButton.interactable = false;
                CancelButton.gameObject.SetActive (false);
                cooldownBG.SetActive (false);
            } else
            {
                // Icons are refreshed every player turn because the acting character may change
                // between turns.
                SetButtonSprite (AttackButton, current.AttackSpell.dataId);

                if (current.SpecialSpell != null && current.SpecialSpell.dataId != null)
                {
                    SetButtonSprite (SpellButton, current.SpecialSpell.dataId);
                }

                CancelButton.gameObject.SetActive (false);

                // During a tutorial the extras are hidden and only the buttons the current step
                // allows are enabled.
                if (_tutorialStep != null)
                {
                    AutoBattleToggle.gameObject.SetActive(false);
                    ConsumableButton.gameObject.SetActive(false);
                    SpellPassiveButton.gameObject.SetActive(false);
                    AttackPassiveButton.gameObject.SetActive(false);
                    
                    // Active step: the step id decides which action the player must take, e.g.
                    // "billMain" enables only attack, "billSpecial" and "tedSpecial" only the
                    // spell.
                    if (_tutorialStep.State == TypeOfTutStepState.active)
                    {
                        switch (_tutorialStep.StepData.dataId)
                        {
                            case "batIntro":
                                AttackButton.interactable = false;
                                ConsumableButton.interactable = false;
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "billMain":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "billSpecial":
                                AttackButton.interactable = false;
                                ConsumableButton.interactable = false;
                                SpellButton.interactable = true;
                                cooldownBG.SetActive(false);
                                break;
                            case "tedSpecial":
                                AttackButton.interactable = false;
                                ConsumableButton.interactable = false;
                                SpellButton.interactable = true;
                                cooldownBG.SetActive(false);
                                break;
                            case "selectShaman":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "characterSpecialHint":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;
                                SpellButton.interactable = true;
                                cooldownBG.SetActive(false);
                                break;
                            default:
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = true;
                                AutoBattleToggle.interactable = true;
                                SpellButton.interactable = true;

                                if (SpellButton.interactable)
                                {
                                    SpellButton.interactable = current.IsCanUseSpell();

                                    if (!SpellButton.interactable)
                                    {
                                        var spell = current.SpecialSpell;

                                        if (spell != null)
                                        {
                                            cooldownBG.SetActive(true);
                                            // Remaining moves are Cooldown minus CurrentEnergy:
                                            // with Cooldown 3 and CurrentEnergy 1 the label shows
                                            // 2 followed by the translated "move".
                                            Cooldown.text = string.Format("{0} {1}", spell.Cooldown - spell.CurrentEnergy, Singleton<LocalizationManager>.Instance.GetTranslation("move"));
                                        } else
                                        {
                                            cooldownBG.SetActive(false);
                                        }
                                    }
                                } else
                                {
                                    cooldownBG.SetActive(false);
                                }

                                break;
                        }
                    } else if (_tutorialStep.State == TypeOfTutStepState.idle)
                    {
                        switch (_tutorialStep.StepData.dataId)
                        {
                            case "batIntro":
                                AttackButton.interactable = false;
                                ConsumableButton.interactable = false;
                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "billMain":
                                AttackButton.interactable = false;
                                ConsumableButton.interactable = false;
                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "billSpecial":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;
                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "tedSpecial":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;
                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "selectShaman":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;                                
                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            case "characterSpecialHint":
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = false;
                                
                                SpellButton.interactable = false;
                                cooldownBG.SetActive(false);
                                break;
                            default:
                                AttackButton.interactable = true;
                                ConsumableButton.interactable = true;
                                AutoBattleToggle.interactable = true;
                                SpellButton.interactable = true;

                                if (SpellButton.interactable)
                                {
                                    SpellButton.interactable = current.IsCanUseSpell();

                                    if (!SpellButton.interactable)
                                    {
                                        var spell = current.SpecialSpell;

                                        if (spell != null)
                                        {
                                            cooldownBG.SetActive(true);
                                            Cooldown.text = string.Format("{0} {1}", spell.Cooldown - spell.CurrentEnergy, Singleton<LocalizationManager>.Instance.GetTranslation("move"));
                                        } else
                                        {
                                            cooldownBG.SetActive(false);
                                        }
                                    }
                                } else
                                {
                                    cooldownBG.SetActive(false);
                                }

                                break;
                        }
                    }
                } else
                {
                    // Normal player turn with no tutorial step.
                    AttackButton.interactable = true;
                    ConsumableButton.interactable = true;
                    AutoBattleToggle.interactable = true;
                    // Passive buttons show the Main2 and Special2 upgrades only when their Level
                    // is non-zero, using the upgrade's DataId for the icon; with no Upgrades both
                    // are hidden.
                    if (current.Upgrades == null)
                    {
                        SpellPassiveButton.gameObject.SetActive(false);
                        AttackPassiveButton.gameObject.SetActive(false);
                    } else
                    {
                        var attackUp = current.Upgrades.Main2;
                        var specialUp = current.Upgrades.Special2;

                        if (attackUp.Level != 0)
                        {
                            AttackPassiveButton.gameObject.SetActive(true);
                            SetButtonSprite(AttackPassiveButton, attackUp.DataId);
                        } else
                        {
                            AttackPassiveButton.gameObject.SetActive(false);
                        }

                        if (specialUp.Level != 0)
                        {
                            SpellPassiveButton.gameObject.SetActive(true);
                            SetButtonSprite(SpellPassiveButton, specialUp.DataId);
                        } else
                        {
                            SpellPassiveButton.gameObject.SetActive(false);
                        }
                    }


                    // Both spell buttons are enabled first, then narrowed to IsCanUseSpell; the
                    // spell passive button always mirrors the spell button's availability.
                    SpellButton.interactable = true;
                    SpellPassiveButton.interactable = true;

                    if (SpellButton.interactable)
                    {
                        SpellButton.interactable = current.IsCanUseSpell();
                        SpellPassiveButton.interactable = SpellButton.interactable;

                        if (!SpellButton.interactable)
                        {
                            var spell = current.SpecialSpell;

                            if (spell != null)
                            {
                                cooldownBG.SetActive(true);
                                Cooldown.text = string.Format("{0} {1}", spell.Cooldown - spell.CurrentEnergy, Singleton<LocalizationManager>.Instance.GetTranslation("move"));
                            } else
                            {
                                cooldownBG.SetActive(false);
                            }
                        }
                    } else
                    {
                        cooldownBG.SetActive(false);
                    }
                }
            }


        }

        /// <summary>
        /// Cache of loaded spell icons, matched by sprite name against a view id; it grows by one
        /// entry per newly loaded sprite and is searched linearly.
        /// </summary>
        private readonly List<Sprite> _spellSprites = new List<Sprite> ();

        /// <summary>
        /// Resolves dataId to a view id through ResourcesManager, takes a cached sprite whose name
        /// equals that view id, or else loads one with the "Spells/" argument and caches it. If no
        /// sprite is found, the button keeps its current image.
        /// </summary>
        protected void SetButtonSprite (Button button, string dataId)
        {
            sResourcePair viewData = Singleton<ResourcesManager>.Instance.GetResourceData (dataId);

            var sprite = _spellSprites.FirstOrDefault (x => x.name == viewData.viewId);

            if (sprite == null)
            {
                sprite = Singleton<ResourcesManager>.Instance.GetSpriteByViewId (viewData.viewId, "Spells/");

                if (sprite != null)
                {
                    _spellSprites.Add (sprite);
                }
            }

            if (sprite != null)
            {
                button.image.sprite = sprite;
            }
        }
        /// <summary>
        /// Reruns OnActionStateChanged with the combat manager's current character and state, so
        /// callers need not pass them.
        /// </summary>
        public void UpdateButtonsState ()
        {
            OnActionStateChanged (Singleton<CombatManager>.Instance.CurrentCharacter, Singleton<CombatManager>.Instance.State);
        }

       
        /// <summary>
        /// Makes this the current mission screen, locks attack, spell and auto-battle, shows
        /// cancel, then starts the consumable turn; OnCancelClick undoes the button changes.
        /// </summary>
        public void OnConsumableSlotClick (GuiConsumableSlot slot)
        {
            Singleton<GuiMissionManager>.Instance.CurrentScreen = this;

            AttackButton.interactable = false;
            SpellButton.interactable = false;
            CancelButton.gameObject.SetActive (true);
            AutoBattleToggle.interactable = false;

            sConsumable consumable = Singleton<ConsumablesManager>.Instance.GetConsumable (slot.Slot.itemId);
            Singleton<CombatManager>.Instance.MakeConsumableTurn (consumable);
        }

        /// <summary>
        /// Restores the buttons a consumable or spell selection locked, with the spell gated by
        /// IsCanUseSpell, then calls BeginAtack on the combat manager.
        /// </summary>
        protected void OnCancelClick ()
        {
            CancelButton.gameObject.SetActive (false);
            AutoBattleToggle.interactable = true;
            AttackButton.interactable = true;
            ConsumableButton.interactable = true;
            SpellButton.interactable = Singleton<CombatManager>.Instance.CurrentCharacter.IsCanUseSpell ();
            Singleton<CombatManager>.Instance.BeginAtack ();
        }

        /// <summary>
        /// The tutorial handler runs after the attack turn has been requested.
        /// </summary>
        protected void OnAttackClick ()
        {
            Singleton<CombatManager>.Instance.MakeAttackTurn ();

            OnTutAttackButtonClick();
        }

        /// <summary>
        /// While taunted, a special spell that is not an attack is ignored and no button changes.
        /// </summary>
        protected void OnSpellClick ()
        {
            if (Singleton<CombatManager>.Instance.IsTaunted && !Singleton<CombatManager>.Instance.CurrentCharacter.SpecialSpell.IsAttack)
            {
                return;
            }

            AttackButton.interactable = false;
            ConsumableButton.interactable = false;
            // MakeSpellTurn's result sets the toggle's interactivity directly; when it returns
            // false, the cancel button appears and the toggle is locked.
            bool isCancelable = Singleton<CombatManager>.Instance.MakeSpellTurn ();
            AutoBattleToggle.interactable = isCancelable;
            CancelButton.gameObject.SetActive (!isCancelable);

            OnTutAttackButtonClick();
        }

        /// <summary>
        /// The soft tutorial step for consumables finishes only when the inventory has at least one
        /// slot; opening an empty inventory leaves it pending.
        /// </summary>
        public void OnConsumableClick ()
        {
            Singleton<GuiMissionConsumablesScreen>.Instance.Show ();

            if (Singleton<PlayerManager>.Instance.ConsInventory.slots.Count > 0)
            {
                Singleton<TutorialManager>.Instance.FinishSoftStep (TypeOfSoftTutStep.UseConsumable);
            }
        }

        /// <summary>
        /// After switching auto-battle, UpdateButtonsState runs so the lock condition in
        /// OnActionStateChanged takes effect at once.
        /// </summary>
        protected void OnAutoBattleClick (bool isOn)
        {
            Singleton<CombatManager>.Instance.StartAutoBattle (isOn);
            _buttonsAnimator.Play(isOn ? HIDE_BUTTONS_ANIM : SHOW_BUTTONS_ANIM);
            UpdateButtonsState();
        }

        protected void OnMenuButtonClick ()
        {
            Singleton<GuiPauseScreen>.Instance.Show ();
        }



        /// <summary>
        /// Acts only during an active tutorial step and switches on StepId, while the finish calls
        /// pass StepData.dataId. For "billSpecial" it hides the cancel button that OnSpellClick may
        /// just have shown, since it runs after MakeSpellTurn.
        /// </summary>
        private void OnTutAttackButtonClick ()
        {
            if (_tutorialStep != null && _tutorialStep.State == TypeOfTutStepState.active)
            {
                switch (_tutorialStep.StepId)
                {
                    case "billMain":
                        AnalyticsWrapper.TutorialEvent (_tutorialStep.StepData.dataId, true);
                        Singleton<TutorialManager>.Instance.FinishStep (_tutorialStep.StepData.dataId);
                        break;
                    case "tedSpecial":
                        AnalyticsWrapper.TutorialEvent (_tutorialStep.StepData.dataId, true);
                        Singleton<TutorialManager>.Instance.FinishStep (_tutorialStep.StepData.dataId);
                        break;
                    case "billSpecial":
                        CancelButton.gameObject.SetActive (false);
                        break;
                }
            }
        }
    }
}
