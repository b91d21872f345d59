/*
 * Keeps a toggle in step with the game pause. Each frame it copies IsPause into the toggle, and a
 * change made by the player sets or resets the pause.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BAT
{
    public class GuiPauseToggle : AutocachedBehaviour<Toggle>
    {
        private void Start()
        {
            Cached.onValueChanged.AddListener(OnClick);
        }

        private void OnClick(bool value)
        {
            if (value)
            {
                TimeManager.Instance.SetPause();
            }
            else
            {
                TimeManager.Instance.ResetPause();
            }
        }

        void Update()
        {
            Cached.isOn = TimeManager.Instance.IsPause;
        }
    }
}
