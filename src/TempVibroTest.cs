/*
 * Plays vibration patterns typed into two input fields. The fields hold comma-separated durations
 * and pauses, and the button plays them in turn: one duration, then one pause before the next
 * duration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class TempVibroTest : MonoBehaviour
    {
        public Button VibroButton;
        public InputField DurarionValue;
        public InputField PauseValue;

        private const float stepDuration = 0.2f;

        private List<float> pauses = new List<float>();
        private List<float> durations = new List<float>();

        void Awake()
        {
            VibroButton.onClick.AddListener(OnClick);
            DurarionValue.onValueChanged.AddListener(OnDurationChanged);
            PauseValue.onValueChanged.AddListener(OnPauseChanged);
        }

        /// <summary>
        /// Each edit rebuilds the list from scratch. Entries that do not parse as floats are
        /// dropped, so "0.2,x,0.5" gives [0.2, 0.5].
        /// </summary>
        void OnDurationChanged(string text)
        {
            durations.Clear();
            string[] values = text.Split(',');
            foreach (var item in values)
            {
                float val;
                if (float.TryParse(item, out val))
                {
                    durations.Add(val);
                }
            }
        }

        void OnPauseChanged(string text)
        {
            pauses.Clear();
            string[] values = text.Split(',');
            foreach (var item in values)
            {
                float val;
                if (float.TryParse(item, out val))
                {
                    pauses.Add(val);
                }
            }
        }


        void OnClick()
        {
            VibrateNext();
        }

        /// <summary>
        /// Both lists are consumed as it runs. With durations [0.2, 0.5] and pauses [1] it vibrates
        /// 0.2, waits 1, vibrates 0.5, and then stops because no pause is left. Another click does
        /// nothing until a field is edited again.
        /// </summary>
        void VibrateNext()
        {
            if (durations.Count == 0)
            {
                return;
            }
            float dur = durations[0];
            durations.RemoveAt(0);

            this.Vibrate(dur);
            if(pauses.Count == 0)
            {
                return;
            }
            float pause = pauses[0];
            pauses.RemoveAt(0);
            this.InvokeAction(VibrateNext, pause);
        }
    }
}
