/*
 * Runs the menu scene's screens: the control panel's toggles and buttons assign CurrentScreen.
 * OnScreenChanged sets currency and control panel visibility and turns on the toggle matching a
 * screen selected by code. The control panel also carries markers for abilities, challenges and
 * equipment, and the abilities marker is rechecked when spell points change. Subscriptions made in
 * Awake are released when GameManager starts loading a scene. StartMission switches to the dial
 * screen, places the selected mission's location prefab, enables the loading animator and starts
 * the mission; OnLoadingAnimationFinish then lets loading continue.
 */
using TMPro;
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BAT.Challenges;
using BAT.Tutorial;

namespace BAT 
{
    public class GuiMenuManager : GuiManager<GuiMenuManager>
    {
        /// <summary>
        /// Taken from this GameObject in Init; StartMission enables it and OnLoadingAnimationFinish
        /// disables it again.
        /// </summary>
        private Animator _loadingAnimator;

        public GameObject CurrencyPanel;
        /// <summary>
        /// Shown or hidden together by LockCurrencies.
        /// </summary>
        public List<Image> TutorialCurrencyLockers = new List<Image>();

        protected GuiControlPanel Controls;
        public GameObject Particles;
        public GameObject GuiBlocker;
        /// <summary>
        /// Deactivated when a mission starts loading.
        /// </summary>
        public List<GameObject> DisableOnMissionLoading = new List<GameObject>();
        public Transform MissionLoadingZoneParent;
        /// <summary>
        /// Init is reached from both Awake and OnScreenChanged; this flag keeps listeners from
        /// being added twice.
        /// </summary>
        private bool isInited = false;

        private ResourceRequest _missionZonePrefabRequest;

        protected override void Awake()
        {
            base.Awake();
            // Init runs before any subscription, so Controls is set when the first balance event
            // arrives.
            Init();
            GameManager.Instance.StartSceneLoadingEH += OnSceneLoading;
            SubscribeEvents();
        }

        /// <summary>
        /// Overrides should be paired with UnsubscribeEvents, which runs when a scene starts
        /// loading.
        /// </summary>
        protected virtual void SubscribeEvents()
        {
            PlayerManager.Instance.BalanceChangedEH += OnBalanceChanged;
        }

        private void OnBalanceChanged(IWallet player, Backend.CurrencyAmount currencyAmount)
        {
            // Other currencies are ignored; the abilities marker's fallback check depends on spell
            // points.
            if (currencyAmount.currencyId != "spellPoints")
            {
                return;
            }
            CheckAbilitiesMarker();
        }

        protected virtual void UnsubscribeEvents()
        {
            PlayerManager.Instance.BalanceChangedEH -= OnBalanceChanged;
        }

        public void LockCurrencies(bool isLocked)
        {
            foreach (var img in TutorialCurrencyLockers)
            {
                img.gameObject.SetActive(isLocked);
            }
        }

        private void OnSceneLoading(string sceneName)
        {
            // One-shot: detaches itself and the balance handler as soon as a scene starts loading.
            GameManager.Instance.StartSceneLoadingEH -= OnSceneLoading;
            UnsubscribeEvents();
        }

        /// <summary>
        /// Hooks every control panel toggle and button to its screen once, then sets the three
        /// markers from current data.
        /// </summary>
        private void Init()
        {
            if (isInited) return;
            isInited = true;

            _loadingAnimator = GetComponent<Animator>();

            Controls = GuiControlPanel.Instance;
            Controls.MissionsToggle.onValueChanged.AddListener(OnMissionsToggle);
            Controls.CharacterToggle.onValueChanged.AddListener(OnCharacterToggle);
            Controls.AbilitiesToggle.onValueChanged.AddListener(OnAbilitiesToggle);
            Controls.ShopToggle.onValueChanged.AddListener(OnShopToggle);
            Controls.SettingsButton.onClick.AddListener(OnSettingsButton);
            Controls.CallButton.onClick.AddListener(OnCallButton);
            Controls.AchievementsButton.onClick.AddListener(OnAchievButtonClick);
            Controls.QuestItemsButton.onClick.AddListener(OnQuestItemsButton);

            CheckAbilitiesMarker();
            CheckChallengesMarker();
            CheckEquipMarker();
        }

        /// <summary>
        /// Called from the CurrentScreen setter after the new screen is shown. Turning on the
        /// matching toggle fires its handler, which assigns the same screen again; the setter
        /// ignores that assignment. As a result, this only syncs the toggle when the screen was set
        /// by code, as Start does.
        /// </summary>
        protected override void OnScreenChanged(IGuiScreen current)
        {
            if (current == null)
            {
                return;
            }
            Init();
            CurrencyPanel.SetActive(current.IsCurrencyPanel);
            if (current.IsControlsPanel)
            {
                Controls.Show();
            }
            else
            {
                Controls.Hide();
            }

            if (ReferenceEquals(current, GuiShop.Instance) && 
                !Controls.ShopToggle.isOn)
            {
                Controls.ShopToggle.isOn = true;
            } 
            else if (ReferenceEquals(current, GuiMissionsScreen.Instance) && 
                !Controls.MissionsToggle.isOn)
            {
                Controls.MissionsToggle.isOn = true;
            }
            else if (ReferenceEquals(current, GuiCharacterScreen.Instance) && 
                !Controls.CharacterToggle.isOn)
            {
                Controls.CharacterToggle.isOn = true;
            }
            else if (ReferenceEquals(current, GuiAbilityUpgradesScreen.Instance) && 
                !Controls.AbilitiesToggle.isOn)
            {
                Controls.AbilitiesToggle.isOn = true;
            }
        }

        protected virtual void Start()
        {
            // Goes through the setter, so the missions screen is shown and its toggle is turned on
            // via OnScreenChanged.
            CurrentScreen = GuiMissionsScreen.Instance;
        }

        /// <summary>
        /// Toggle handlers act only when turned on; turning a toggle off changes nothing here.
        /// </summary>
        private void OnMissionsToggle(bool isOn)
        {
            if (isOn)
            {
                CurrentScreen = GuiMissionsScreen.Instance;
            }
        }
        private void OnCharacterToggle(bool isOn)
        {
            if (isOn)
            {
                CurrentScreen = GuiCharacterScreen.Instance;
                var step = TypeOfSoftTutStep.EquipmentsScreen;
                // The tutorial window opens only if ActivateSoftStep reports that the step
                // started.
                bool isStepStarted = Singleton<TutorialManager>.Instance.ActivateSoftStep(step);
                if (isStepStarted)
                {
                    var softWnd = TutorialMenuManager.Instance.GetSoftScreen(step, 0);
                    softWnd.Show();
                }
            }
        }
        public void OnAbilitiesToggle(bool isOn)
        {
            if (isOn)
            {
                CurrentScreen = GuiAbilityUpgradesScreen.Instance;
            }
        }
        private void OnShopToggle(bool isOn)
        {
            if (isOn)
            {
                AnalyticsWrapper.GuiEvent(AnalyticsWrapper.AnalyticsGuiTap.metagame_shop);
                CurrentScreen = GuiShop.Instance;
            }
        }
        private void OnSettingsButton()
        {
            CurrentScreen = GuiSettingsScreen.Instance;
        }
        private void OnCallButton()
        {
            CurrentScreen = GuiDialScreen.Instance;
        }

        private void OnQuestItemsButton()
        {
            CurrentScreen = GuiQuestItemsScreen.Instance;
        }

        private void OnAchievButtonClick()
        {
            CurrentScreen = GuiChallengesScreen.Instance;
        }

        /// <summary>
        /// Lets GameManager continue loading through AllowLoad and stops the loading animator.
        /// </summary>
        public void OnLoadingAnimationFinish()
        {
            GameManager.Instance.AllowLoad();
            _loadingAnimator.enabled = false;
        }

        /// <summary>
        /// The location prefab is placed only when the game is initialized and a mission is
        /// selected, since SetMissionZonePrefabInstance reads SelectedMission without checking it.
        /// The dial screen's close button is hidden after that screen becomes current.
        /// </summary>
        public void StartMission()
        {
            foreach (var go in DisableOnMissionLoading)
            {
                go.SetActive(false);
            }

            if (GameManager.Instance.IsInited && MissionManager.Instance.SelectedMission != null)
            {
                var mission = MissionManager.Instance.SelectedMission;
                var locPath = mission.location + "_" + mission.locationIndex;

                SetMissionZonePrefabInstance();
            }

            CurrentScreen = GuiDialScreen.Instance;
            GuiBlocker.SetActive(true);
            _loadingAnimator.enabled = true;
            GameManager.Instance.StartMission(false);

            GuiDialScreen.Instance.CloseButton.gameObject.SetActive(false);
        }

        private IEnumerator CheckMissionZoneLoadingProgress()
        {
            while (true)
            {
                if (!_missionZonePrefabRequest.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                SetMissionZonePrefabInstance();

                yield break;
            }
        }

        /// <summary>
        /// Loads the location prefab named location_index (location a with index 2 gives a_2),
        /// passing "Locations" to ContentLoader.Load. It parents the prefab under the loading zone
        /// without keeping world position, then resets position and scale so it sits at the zone's
        /// origin at unit size.
        /// </summary>
        private void SetMissionZonePrefabInstance()
        {
            var mission = MissionManager.Instance.SelectedMission;
            var locPath = mission.location + "_" + mission.locationIndex;
            var prefab = ContentLoader.Instance.Load<MissionLocation>(locPath, "Locations");
            var missionZoneObj = Instantiate(prefab);
            missionZoneObj.Transf.SetParent(MissionLoadingZoneParent, false);
            missionZoneObj.Transf.localPosition = Vector3.zero;
            missionZoneObj.Transf.localScale = Vector3.one;
            missionZoneObj.SetActive(true);
        }

        private void OnPrefabLoaded(UnityEngine.Object asset)
        {
            
        }

        public void EnableParticles()
        {
            Particles.SetActive(true);
        }

        public void DisableParticles()
        {
            Particles.SetActive(false);
        }

        public void CheckEquipMarker()
        {
            // The marker shows while any equipment's SlotAge is not seenInfo.
            Controls.EquipMark.enabled = PlayerManager.Instance.EquipmentInventory.Equipments.Any(x => x.SlotAge != TypeOfInfoAge.seenInfo);
        }

        public void CheckChallengesMarker()
        {
            // The challenges screen decides whether any finished mark is pending.
            var isShowed = GuiChallengesScreen.Instance.CheckFinishedMarks();
            ShowChallengesMarker(isShowed);
        }

        public void ShowChallengesMarker(bool isShowed)
        {
            Controls.ChallengeMark.enabled = isShowed;
        }

        /// <summary>
        /// Проверяет, можно ли проапгрейдить спосоности
        /// </summary>
        public void CheckAbilitiesMarker()
        {
            // The upgrade screen is initialized and refreshed first, so its upgrade rows reflect
            // current data. The first row that can upgrade turns the mark on; if none can, the
            // player's upgrade table decides from the current level and spell points.
            GuiAbilityUpgradesScreen.Instance.Init();
            GuiAbilityUpgradesScreen.Instance.UpdateAbilities();
            var upgrades = GuiAbilityUpgradesScreen.Instance.GetGuiUpgrades();
            foreach (var guiAbilityUpgrade in upgrades)
            {
                if (guiAbilityUpgrade.CanUpgrade)
                {
                    Controls.AbilitiesMark.enabled = true;
                    return;
                }
            }

            var pMan = PlayerManager.Instance;
            Controls.AbilitiesMark.enabled = pMan.Upgrades.IsCanUpgrade(pMan.CurrentLevel, pMan.SpellPoints);
        }
    } 
}
