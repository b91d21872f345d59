/*
 * Pauses time and shows a character's state in one of two layouts, chosen by
 * GameLogger.CharLogType. Dalmevan shows the previous and current states in PopupRoot. Landenia
 * shows the current state's alternative string in AlternativeRoot. Hide resets the pause and
 * closes the panel for the current log type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiDevelopmentCharacter : Singleton<GuiDevelopmentCharacter>
    {
        public Text PreviousState;
        public Text CurrentState;

        public Text AlternativeState;

        public GameObject PopupRoot;
        public GameObject AlternativeRoot;

        public Button HideButton;
        public Button AlterNativeHideBuffon;

        protected override void Awake()
        {
            base.Awake();
            // Both buttons route to Hide, so either one closes whichever layout is open.
            HideButton.onClick.AddListener(Hide);
            AlterNativeHideBuffon.onClick.AddListener(Hide);
        }

        /// <summary>
        /// The log type is read at hide time, not at show time. The pause is reset before the
        /// switch, so an unknown log type throws after time has already resumed.
        /// </summary>
        public void Hide()
        {
            Singleton<TimeManager>.Instance.ResetPause();
            switch (GameLogger.CharLogType)
            {
                case TypeOfLog.Dalmevan:
                    PopupRoot.gameObject.SetActive(false);
                    break;
                case TypeOfLog.Landenia:
                    AlternativeRoot.gameObject.SetActive(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Show(BattleCharacter character)
        {
            Singleton<TimeManager>.Instance.SetPause();

            switch (GameLogger.CharLogType)
            {
                case TypeOfLog.Dalmevan:
                    PreviousState.text = character.PreviousCharacterState.ToString();
                    CurrentState.text = character.CurrentCharacterState.ToString();
                    PopupRoot.gameObject.SetActive(true);
                    break;
                case TypeOfLog.Landenia:
                    AlternativeState.text = character.CurrentCharacterState.ToAlternativeString();
                    AlternativeRoot.gameObject.SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
