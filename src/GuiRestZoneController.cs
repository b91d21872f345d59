/*
 * Runs the rest-zone screen between mission parts. Showing it hides the panels, wires button
 * listeners once, starts the rest-zone music and fades through the black screen. Once the screen
 * is dark, the panels appear and each party member gets a heal card. Fight fades out the same way,
 * then tells the current mission module to finish the rest zone, restores the music and raises
 * RestZoneFinished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiRestZoneController : GuiScreen<GuiRestZoneController>
    {
        GuiHealButton[] guiHealButtons;

        public GameObject GuiRestZone;
        public GameObject CurrencyPanel;
        public GuiBlackScreen BlackScreen;
        public GuiBlessingMenu BlesssingMenu;
        public GameObject Controls;

        public GameObject ShopMenu;
        public Toggle ShopToggle;
        public Toggle BlessingToggle;
        public Button BackButton1;
        public Button BackButton2;

        public Button FightButton;
        public Button MenuButton;

        public event Action RestZoneFinished;

        bool isInited;

        /// <summary>
        /// Guarded by isInited so repeated shows do not add the listeners twice.
        /// </summary>
        protected void OnInit()
        {
            if (isInited)
                return;

            isInited = true;
            ShopToggle.onValueChanged.AddListener(OnShopToggle);
            BlessingToggle.onValueChanged.AddListener(OnBlessingToggle);
            FightButton.onClick.AddListener(ContinueMission);

            BackButton1.onClick.AddListener(OnBackButton);
            BackButton2.onClick.AddListener(OnBackButton);

            MenuButton.onClick.AddListener(OnMenuButton);
        }

        public void OnMenuButton()
        {
            Singleton<GuiPauseScreen>.Instance.Show();
        }

        void OnBlessingToggle(bool isOn)
        {
            BlesssingMenu.gameObject.SetActive(isOn);

            if (isOn)
            {
                GuiRestZone.SetActive(false);
                MenuButton.gameObject.SetActive(false);
            }
            else if (!BlessingToggle.group.AnyTogglesOn())
            {
                GuiRestZone.SetActive(true);
            }
        }

        void OnShopToggle(bool isOn)
        {
            ShopMenu.SetActive(isOn);

            if (isOn)
            {
                GuiRestZone.SetActive(false);
                MenuButton.gameObject.SetActive(false);
            }
            else if(!BlessingToggle.group.AnyTogglesOn())
            {
                GuiRestZone.SetActive(true);
            }
        }

        public void OnBackButton()
        {
            ShopMenu.SetActive(false);
            GuiRestZone.SetActive(true);
            BlesssingMenu.gameObject.SetActive(false);
            MenuButton.gameObject.SetActive(true);
            // Resets to the plain rest-zone view, whatever was open.
            ShopToggle.group.SetAllTogglesOff();
        }

        void Init()
        {
            // Includes inactive cards, because unused ones are disabled at the end and must be
            // found again on the next show.
            guiHealButtons = screenRoot.GetComponentsInChildren<GuiHealButton>(true);

            var mission = Singleton<GameManager>.Instance.Mission;
            var count = 0;
            // Cards are bound in party order, and there must be at least as many cards as party
            // members; for example, 3 members and 4 cards leave the fourth inactive.
            for (int i = 0; i < mission.PlayerCommand.Count; i++)
            {
                var character = mission.PlayerCommand[i];

                var button = guiHealButtons[count];

                button.gameObject.SetActive(true);

                button.Character = character;
                count++;
            }

            for(int i = count; i < guiHealButtons.Length; i++)
            {
                guiHealButtons[i].gameObject.SetActive(false);
            }
        }

        protected override void OnShow()
        {
            GuiRestZone.SetActive(false);
            Controls.SetActive(false);
            CurrencyPanel.SetActive(false);
            OnInit();

            Singleton<GameSoundManager>.Instance.PlayRestZoneMusic();

            // Panels are switched in OnBlackScreenShown while the screen is covered, and the black
            // screen is disabled once it has cleared.
            BlackScreen.Activate(OnBlackScreenShown, OnBlackScreenHidden);
        }

        public void ContinueMission()
        {
            BlackScreen.Activate(OnExitBlackScreenShown, OnExitBlackScreenHidden);
        }

        void OnBlackScreenShown()
        {
            GuiRestZone.SetActive(true);
            Controls.SetActive(true);
            CurrencyPanel.SetActive(true);

            Init();
        }

        void OnBlackScreenHidden()
        {
            BlackScreen.gameObject.SetActive(false);
        }

        void OnExitBlackScreenShown()
        {
            GuiRestZone.SetActive(false);
            ShopMenu.SetActive(false);
            Controls.SetActive(false);
            CurrencyPanel.SetActive(false);
            BlesssingMenu.gameObject.SetActive(false);
        }

        void OnExitBlackScreenHidden()
        {
            BlackScreen.gameObject.SetActive(false);
            var encounter = Singleton<GameManager>.Instance.Mission.CurrentModule;
            // The current module must be a RestZonePart here. The finish call comes after the
            // fade, so the rest zone is left only once the screen has cleared.
            var restZone = encounter as RestZonePart; 
            restZone.FinishRestZone();
            Singleton<GameSoundManager>.Instance.PlayMusic();

            RestZoneFinished?.Invoke();
        }
    }
}
