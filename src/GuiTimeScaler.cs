/*
 * The buttons raise or lower the global time scale through TimeManager, while a coroutine rewrites
 * the label from Time.timeScale every half second as long as the object is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiTimeScaler : MonoBehaviour
    {
        public Text TimeScaleText;

        public Button UpTimeButton;
        public Button DownTimeButton;

        private void Start()
        {
            UpTimeButton.onClick.AddListener(UpTime);
            DownTimeButton.onClick.AddListener(DownTime);
        }

        private IEnumerator UpdateText()
        {
            while (true)
            {
                // The "0" format rounds to a whole number, so a scale of 0.25 is shown as 0.
                TimeScaleText.text = Time.timeScale.ToString("0");
                yield return new WaitForSeconds(0.5f);
            }
        }
        

        private void UpTime()
        {
            Singleton<TimeManager>.Instance.IncreaseTimeScale();
        }

        private void DownTime()
        {
            Singleton<TimeManager>.Instance.DecreaseTimeScale();
        }

        void OnEnable ()
        {
            // Stopping first keeps a single update loop running however many times the object is
            // enabled.
            StopAllCoroutines ();
            StartCoroutine (UpdateText ());
        }

        void OnDisable ()
        {
            StopAllCoroutines ();
        }
    }
}
