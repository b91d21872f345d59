/*
 * Plays animator states for a toggle: a transition state when the value changes, and the settled
 * state whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BAT
{
    public class GuiAnimatedToggle : AutocachedBehaviour<Toggle, Animator>
    {
        public string startSwitchOn;
        public string switchedOn;
        public string startSwitchOff;
        public string switchedOff;

        private void Awake()
        {
            Cached1.onValueChanged.AddListener(OnToggle);
        }

        /// <summary>
        /// Re-enabling jumps straight to the rest state that matches isOn, skipping the transition.
        /// </summary>
        private void OnEnable()
        {
            Cached2.Play(Cached1.isOn ? switchedOn : switchedOff);
        }

        private void OnToggle(bool isOn)
        {
            Cached2.Play(isOn ? startSwitchOn : startSwitchOff);
        }
    }
}
