/*
 * Keeps one GuiBattleHealthBar per fighter during a battle, driven by CombatManager state changes.
 * Init walks the player field, then the enemy field, and hands out bars in list order. New bars
 * come from the pool only when the list runs out, and leftover bars are detached with Init(null).
 * Battle end detaches all bars, the attack state hides them, and turn end refreshes marks on
 * visible bars. Bars go back to the pool only through ReleaseIndicators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviZa;
using UnityEngine;

namespace BAT
{
    public class GuiBattleIndicators : Singleton<GuiBattleIndicators>
    {
        /// <summary>
        /// CreateHealthBar and ReleaseIndicators must use this same pool key.
        /// </summary>
        private const string KeyIndicator = "CharIndicators";
        /// <summary>
        /// Subscribe runs from both Awake and every Init, so this flag keeps StateChanged from
        /// being hooked twice.
        /// </summary>
        private bool _isSubscribed;
        /// <summary>
        /// A bar's index is its fighter slot: player fighters come first, then enemies.
        /// </summary>
        private List<GuiBattleHealthBar> _healthBars = new List<GuiBattleHealthBar>();

        private CombatManager Manager
        {
            get { return Singleton<CombatManager>.Instance; }
        }

        protected override void Awake()
        {
            base.Awake();
            Subscribe();
        }

        private void Subscribe()
        {
            if (_isSubscribed)
                return;

            _isSubscribed = true;
            Manager.StateChanged += OnStateChanged;
        }

        public GuiBattleHealthBar GetWithMarks()
        {
            return _healthBars.FirstOrDefault(x => x.ActiveMarksCount() > 0);
        }

        /// <summary>
        /// Any state without a case throws, so each new TypeOfActionState member needs a case here.
        /// Riposte leaves the bars unchanged.
        /// </summary>
        private void OnStateChanged(BattleCharacter current, TypeOfActionState state)
        {
            switch (state)
            {
                case TypeOfActionState.BattleFinished:
                    UninitIndicators();
                    break;
                case TypeOfActionState.BattleInitialized:
                    Init();
                    break;
                case TypeOfActionState.TurnStart:
                    Init();
                    break;
                case TypeOfActionState.Thinking:
                    Init();
                    break;
                case TypeOfActionState.Attack:
                    HideIndicators();
                    break;
                case TypeOfActionState.Riposte:
                    break;
                case TypeOfActionState.Reaction:
                    Init();
                    break;
                case TypeOfActionState.TurnFinished:
                    // Hidden bars are skipped and keep their marks until their next Init.
                    foreach (var healthBar in _healthBars)
                    {
                        if (healthBar.gameObject.activeSelf)
                            healthBar.SetStatusEffects();
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void UninitIndicators()
        {
            foreach (var healthBar in _healthBars)
            {
                healthBar.Init(null);
            }
        }

        /// <summary>
        /// Reuses bars in list order and creates new ones only when the list runs short. Player
        /// fighters without a cell are skipped, while enemy entries are all passed on. Bars beyond
        /// the current count are detached.
        /// </summary>
        private void Init()
        {
            Subscribe();

            var activeBarsCount = 0;
            foreach (BattleCharacter character in Manager.PlayerField.BattleCommand)
            {
                if (character == null || character.Cell == null)
                    continue;

                // Example: with three bars and five fighters, fighters 0 to 2 reuse bars and
                // fighters 3 and 4 each get a newly pooled bar.
                var healthBar = activeBarsCount >= _healthBars.Count
                    ? CreateHealthBar()
                    : _healthBars[activeBarsCount];

                healthBar.Init(character);
                activeBarsCount++;
            }


            // Enemy entries are not filtered, so a null enemy still takes a slot, and Init(null)
            // hides that bar.
            foreach (var character in Manager.EnemyField.BattleCommand)
            {
                var healthBar = activeBarsCount >= _healthBars.Count
                    ? CreateHealthBar()
                    : _healthBars[activeBarsCount];

                healthBar.Init(character);
                activeBarsCount++;
            }

            // Surplus bars stay in the list, detached and hidden, ready for the next Init.
            for (var i = activeBarsCount; i < _healthBars.Count; i++)
            {
                _healthBars[i].Init(null);
            }
        }

        private GuiBattleHealthBar CreateHealthBar()
        {
            // The bar is parented under this singleton's transform and its scale is reset to one.
            // It is then appended, so its index matches the next slot.
            var healthBar = PoolObjects.Get<GuiBattleHealthBar>(KeyIndicator,
                Singleton<GuiBattleIndicators>.Instance.transform);
            healthBar.transform.localScale = Vector3.one;

            _healthBars.Add(healthBar);
            return healthBar;
        }

        /// <summary>
        /// Once the list is empty, the next Init takes fresh bars from the pool.
        /// </summary>
        public void ReleaseIndicators()
        {
            foreach (var healthBar in _healthBars)
            {
                PoolObjects.Release(healthBar, KeyIndicator);
            }

            _healthBars.Clear();
        }


        /// <summary>
        /// Only the GameObjects are deactivated. Characters and subscriptions remain, and a later
        /// Init shows the bars again.
        /// </summary>
        public void HideIndicators()
        {
            foreach (var healthBar in _healthBars)
            {
                healthBar.Activate(false);
            }
        }
    }
}
