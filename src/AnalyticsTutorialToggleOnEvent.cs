/*
 * Sends a tutorial analytics event for the configured step, always flagged hard, when the Toggle
 * on the same object turns on. Turning it off sends nothing.
 */
using UnityEngine.UI;

namespace BAT
{
    public class AnalyticsTutorialToggleOnEvent : AutocachedBehaviour<Toggle> {
        public string StepId;
        private void Awake()
        {
            Cached.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            if (isOn)
            {
                AnalyticsWrapper.TutorialEvent(StepId, true);
            }
        }
    }
}
