/*
 * Draws a pooled health bar that follows one BattleCharacter on screen, with its normalized
 * health, a signed damage or heal number, a thinking image and a row of status effect marks.
 * Init(character) moves the character event subscriptions from the old character to the new one
 * and does one-time wiring. It then refreshes visibility, health, position and marks. Character
 * events and CombatManager events feed the same handlers, so the bar stays current between Init
 * calls. Init(null) drops the character and hides the bar.
 */
using System;
using System.Linq;
using MelviZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiBattleHealthBar : GuiTransformedElement, IPoolable
    {
        public GuiLongPressButton ShowActiveModifiersButton;
        public GuiHealthBar HealthBar;
        public Image DamageTextBG;
        public TextMeshProUGUI DamageText;
        public Image ThinkingImage;

        private BattleCharacter _character;
        private RectTransform _marksTransform;
        /// <summary>
        /// Filled once from every Image under ShowActiveModifiersButton, inactive ones included. A
        /// mark is found by its GameObject name: an effect's enum name, "dot", "buffed" or
        /// "debuffed".
        /// </summary>
        private Image[] _statusEffectMarks;
        private GridLayoutGroup _marksGrid;

        public RectTransform IndicatorsRoot;
        public Color HealColor = Color.green;
        public Color DamageColor = Color.red;
        public Vector2 Offset;

        /// <summary>
        /// Guards the parameterless Init, so CombatManager events and the click listener are added
        /// only once per instance, even when the bar is reused from the pool.
        /// </summary>
        private bool isInited;
        private Array statusEffectValues = Enum.GetValues(typeof(TypeOfStatusEffect));

        public BattleCharacter Character
        {
            get { return _character; }
        }

        /// <summary>
        /// activeSelf ignores the parent's state, so a hidden bar can still report marks.
        /// GuiBattleIndicators.GetWithMarks uses this count.
        /// </summary>
        public int ActiveMarksCount()
        {
            var count = 0;
            for (int i = 0; i < _statusEffectMarks.Length; i++)
            {
                if (_statusEffectMarks[i].gameObject.activeSelf)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Rebuilds the marks from scratch. Every mark is hidden first so that ended effects
        /// disappear. Then, for a living character, each flag set in State turns on the mark of the
        /// same name; a flag with no matching Image shows nothing. The button stays visible only if
        /// some mark ended up active.
        /// </summary>
        public void SetStatusEffects()
        {
            foreach (var mark in _statusEffectMarks)
            {
                mark.gameObject.SetActive(false);
            }

            if (_character != null && _character.IsAlive)
            {
                var effectMask = _character.State;
                foreach (TypeOfStatusEffect value in statusEffectValues)
                {
                    if (!effectMask.HasFlag(value))
                        continue;

                    var effectMark = _statusEffectMarks.FirstOrDefault(x => x.name == value.ToString());
                    if (effectMark != null)
                        effectMark.gameObject.SetActive(true);
                }

                // dot
                var hasDot = _character.activeModifiers.spellDamages.Any(x => x.durationTurns > 0);
                // A spell damage counts as ongoing while its durationTurns is above zero.
                if (hasDot)
                {
                    var dotEffectMark = _statusEffectMarks.FirstOrDefault(x => x.name == "dot");
                    dotEffectMark.gameObject.SetActive(true);
                }

                // buffed
                if (_character.IsBuffed())
                {
                    var buffedMark = _statusEffectMarks.FirstOrDefault(x => x.name == "buffed");
                    buffedMark.gameObject.SetActive(true);
                }

                // debuffed
                if (_character.IsDebuffed())
                {
                    var debuffedMark = _statusEffectMarks.FirstOrDefault(x => x.name == "debuffed");
                    debuffedMark.gameObject.SetActive(true);
                }
            }

            ShowActiveModifiersButton.gameObject.SetActive(_statusEffectMarks.Any(x => x.gameObject.activeSelf));
        }

        private void Awake()
        {
        }

        /// <summary>
        /// Order matters. Unsubscribe works on whatever _character holds, so it must run before the
        /// field is replaced. One-time setup must also run before OnCharacterChanged and
        /// SetStatusEffects, which read the marks it caches.
        /// </summary>
        public void Init(BattleCharacter battleCharacter)
        {
            Unsubscribe();
            _character = battleCharacter;
            Subscribe();

            Init();

            OnCharacterChanged(_character);
            UpdatePosition();

            SetStatusEffects();
        }

        private void Subscribe()
        {
            if (_character == null)
                return;

            _character.HealthChanged += BattleCharacter_HealthChanged;
            _character.DamageReceived += OnDamageReceived;
            _character.ParametersUpdated += OnParametersUpdated;
            _character.Dodge += OnDodge;
            _character.Miss += OnMiss;
        }

        private void OnParametersUpdated(BattleCharacter sender)
        {
            SetStatusEffects();
        }

        private void Unsubscribe()
        {
            if (_character != null)
            {
                _character.HealthChanged -= BattleCharacter_HealthChanged;
                _character.DamageReceived -= OnDamageReceived;
                _character.ParametersUpdated -= OnParametersUpdated;
                _character.Dodge -= OnDodge;
                _character.Miss -= OnMiss;
            }
        }

        private void Init()
        {
            if (isInited)
                return;

            // These subscriptions are not removed by this class, so they stay across pool reuse.
            // OnAttackFinished therefore returns when there is no character or the bar is
            // inactive.
            Singleton<CombatManager>.Instance.StateChanged += OnEffectStateChanged;
            Singleton<CombatManager>.Instance.AttackFinished += OnAttackFinished;

            ShowActiveModifiersButton.onShortClick.AddListener(OnShowActiveModifiersButton);

            _statusEffectMarks = ShowActiveModifiersButton.GetComponentsInChildren<Image>(true);
            _marksTransform = ShowActiveModifiersButton.transform as RectTransform;
            _marksGrid = ShowActiveModifiersButton.GetComponent<GridLayoutGroup>();
            isInited = true;
        }

        private void OnShowActiveModifiersButton()
        {
            if (_character != null)
                Singleton<GuiBattleControlsScreen>.Instance.ActiveModifiersPopup.Show(_character,
                    _marksTransform.position);
        }

        /// <summary>
        /// Repositions the bar, then acts on this character's result. With no result, the number
        /// and images are cleared. Divine and dodge results go through OnTextState. An affected
        /// result reuses the health handler with the reported delta. Other affections change
        /// nothing.
        /// </summary>
        private void OnAttackFinished(TotalAttackResult result)
        {
            if (_character == null || !gameObject.activeSelf)
                return;

            UpdatePosition();

            var characterResult = result.GetCharactResult(_character);
            if (characterResult == null)
            {
                DamageText.enabled = false;
                DamageTextBG.enabled = false;
                ThinkingImage.enabled = false;
                return;
            }

            switch (characterResult.Affection)
            {
                case TypeOfAffection.divine:
                    OnTextState("Divine");
                    break;
                case TypeOfAffection.dodge:
                    OnTextState("Dodge");
                    break;
                case TypeOfAffection.affected:
                    BattleCharacter_HealthChanged(Character, characterResult.DeltaHealth,
                        characterResult.ResultHealh);
                    break;
            }
        }

        /// <summary>
        /// Shows the thinking image only while this bar's own character is thinking and is on the
        /// enemy field. Any other state change hides it, including another character's.
        /// </summary>
        private void OnEffectStateChanged(BattleCharacter character, TypeOfActionState state)
        {
            if (state == TypeOfActionState.Thinking && Character == character &&
                character.Field == Singleton<CombatManager>.Instance.EnemyField)
                ThinkingImage.enabled = true;
            else
                ThinkingImage.enabled = false;
        }

        private void OnDodge(BattleCharacter receiver)
        {
            OnTextState("Dodge");
        }

        private void OnMiss(BattleCharacter receiver)
        {
            OnTextState("Miss");
        }

        private void OnTextState(string text)
        {
            DamageText.enabled = false;
            DamageTextBG.enabled = false;
            ThinkingImage.enabled = false;
            if (!gameObject.activeSelf)
                return;
        }

        private void OnDamageReceived(BattleCharacter receiver, BattleCharacter dealer, int amount)
        {
            OnTextState("Attack");
        }

        private void OnCharacterChanged(BattleCharacter character)
        {
            if (character != null && character.IsAlive)
                Activate(true);
            else
                Activate(false);


            DamageText.text = string.Empty;
            StopAllCoroutines();
            DamageText.enabled = false;
            DamageTextBG.enabled = false;
            ThinkingImage.enabled = false;

            if (character != null)
            {
                // A zero delta refreshes the fill without writing a number.
                BattleCharacter_HealthChanged(character, 0, 0);

                var isAlive = _character != null && _character.IsAlive;

                if (isAlive)
                {
                    HealthBar.IsEnemy =
                        _character.Field == Singleton<CombatManager>.Instance.EnemyField;

                    HealthBar.ParameterValue = _character.NormalizedHealth;
                }
            }
            else
            {
                BattleCharacter_HealthChanged(null, 0, 0);
            }
        }

        private void Instance_CharacterMoved(BattleCharacter sender)
        {
            if (sender != _character)
                return;

            UpdatePosition();
        }

        /// <summary>
        /// Reads _character rather than the sender, so null calls work. A dead or missing character
        /// hides the whole bar. For example, dif 15 gives "+15" in HealColor, dif -7 gives "-7" in
        /// DamageColor, and dif 0 leaves the text as it was.
        /// </summary>
        private void BattleCharacter_HealthChanged(BattleCharacter character, int dif, int newValue)
        {
            var isAlive = _character != null && _character.IsAlive;
            if (!isAlive)
            {
                this.gameObject.SetActive(false);
                return;
            }

            HealthBar.ParameterValue = _character.NormalizedHealth;

            if (dif > 0)
            {
                DamageText.text = "+" + dif;
                DamageText.color = HealColor;
            }
            else if (dif < 0)
            {
                DamageText.text = dif.ToString();
                DamageText.color = DamageColor;
            }
        }

        public void Activate(bool value)
        {
            this.gameObject.SetActive(value);
        }

        /// <summary>
        /// Places the bar at the screen projection of a point above the character's cell. The
        /// height is half the collider height plus its vertical offset: size.y 2 and offset.y 0.5
        /// give 1.5, or 1.275 when IsSabreAspectRatio is set. The horizontal Offset is subtracted
        /// for player-side characters and added for enemies.
        /// </summary>
        private void UpdatePosition()
        {
            if (_character == null)
                return;

            var camera = Camera.main;

            var higher = _character.CharCollider.size.y * 0.5f;
            var offset = _character.CharCollider.offset.y;

            higher += offset;

            // char have pivot in center. We should get bounds of char to position the health bar precisely
            if (Singleton<GameManager>.Instance.IsSabreAspectRatio)
                higher *= 0.85f;

            var point = _character.Cell.Transf.position;
            point += new Vector3(0, higher, 0);

            var result = camera.WorldToScreenPoint(point);

            var isPlayer = _character.Field == Singleton<CombatManager>.Instance.PlayerField;

            result.y += Offset.y;
            result.x += isPlayer ? -Offset.x : Offset.x;

            RectTransf.position = result;

            // Anchors the marks row to the left edge for players and the right edge for enemies.
            // It is inset by minus the grid's left padding and keeps its current width.
            var edge = isPlayer ? RectTransform.Edge.Left : RectTransform.Edge.Right;

            _marksTransform.SetInsetAndSizeFromParentEdge(edge, -_marksGrid.padding.left, _marksTransform.rect.width);
        }

        public void OnReturnToPool()
        {
            Init(null);
            gameObject.SetActive(false);
        }

        #region IPoolable

        public bool CanUse => true;

        #endregion
    }
}
