/*
 * Sizes an image's width between MinRectWidth and MaxRectWidth from a value of 0 to 1, either at
 * once or animated over AnimationTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiParameterStretchBar : MonoBehaviour
    {
        public Image HealthValue;

        public int MinRectWidth = 7;
        public int MaxRectWidth = 108;

        public float AnimationTime = 0.25f;

        private float parameterValue;
        private float EPSILON = 0.00001f;

        public float ParameterValue
        {
            get { return parameterValue; }
            set
            {
                parameterValue = value;
                // A linear map, clamped only on the width: with the default limits, 0.25 gives
                // round(7 + 101 × 0.25) = 32. The stored value itself is not clamped.
                int width = Mathf.RoundToInt(MinRectWidth + (MaxRectWidth - MinRectWidth) * parameterValue);
                width = Mathf.Clamp(width, MinRectWidth, MaxRectWidth);
                HealthValue.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

                OnParameterValueChanged(parameterValue);
            }
        }

        protected virtual void OnParameterValueChanged(float newValue)
        {
        }

        public void SetValueAnimated(float value)
        {
            // Stopping first means a new target replaces any running animation instead of two
            // animations fighting over the bar.
            StopAllCoroutines();
            StartCoroutine(SetValueCoroutine(value));
        }

        private IEnumerator SetValueCoroutine(float targetValue)
        {
            targetValue = Mathf.Clamp01(targetValue);
            var animSpeed = (targetValue - ParameterValue) / AnimationTime;

            // Moves in 24 equal steps: going from 1 to 0.5 over 0.25 s changes the value by about
            // 0.0208 every 0.0104 s. The final assignment snaps to the exact target.
            int steps = 24;
            float dt = AnimationTime / steps;

            for (int i = 0; i < steps; ++i)
            {
                ParameterValue += animSpeed * dt;
                yield return new WaitForSeconds(dt);
            }

            ParameterValue = targetValue;
        }
    }
}
