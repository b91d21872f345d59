/*
 * Sends a tutorial analytics event, with the configured step id and hard flag, each time the
 * Button on the same object is clicked.
 */
using UnityEngine.UI;

namespace BAT
{
    public class AnalyticsTutorialButtonEvent : AutocachedBehaviour<Button> {
        public string StepId;
        public bool IsHard = true;
        private void Awake()
        {
            Cached.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            AnalyticsWrapper.TutorialEvent(StepId, IsHard);
        }
    }
}
