/*
 * Mirrors a Toggle onto two object lists: while it is on, ToEnable objects are active and
 * ToDisable objects inactive, and the reverse while it is off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BAT
{
    public class GuiSwitchObjectsToggle: AutocachedBehaviour<UnityEngine.UI.Toggle>
    {
        public List<GameObject> ToEnable = new List<GameObject>();
        public List<GameObject> ToDisable = new List<GameObject>();

        /// <summary>
        /// The state is applied in Awake and again in every OnEnable, so the lists match isOn even
        /// without a value change.
        /// </summary>
        private void Awake ()
        {
            Cached.onValueChanged.AddListener (OnValueChanged);

            OnValueChanged (Cached.isOn);
        }

        private void OnEnable ()
        {
            OnValueChanged (Cached.isOn);
        }

        private void OnValueChanged (bool isOn)
        {
            foreach (var go in ToEnable)
            {
                go.SetActive (isOn);
            }

            foreach (var go in ToDisable)
            {
                go.SetActive (!isOn);
            }
        }
    }
}
