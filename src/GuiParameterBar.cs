/*
 * Drives a filled UI Image as a bar, either setting its fill at once or animating it over a fixed
 * number of short waits. Horizontal and vertical fills also slide the image back from its starting
 * position by the empty share of its size. A target set while the object is inactive is kept and
 * animated when the object is enabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    [Serializable]
    public class GuiParameterBar : MonoBehaviour
    {
        private const float animationTime = 0.25f;
        private Image image;
        private Vector2 startPosition;
        private bool isInit;
        private float valueToSet;

        protected virtual void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (isInit)
            {
                return;
            }

            image = GetComponent<Image>();
            // The start position is recorded once, and every later shift is measured from it.
            startPosition = image.rectTransform.localPosition;
            isInit = true;
        }

        private void OnEnable()
        {
            // Awake has already run when OnEnable first fires, so image is set. A pending target
            // that differs from the fill by more than 0.0001 is animated.
            if (Math.Abs(valueToSet - image.fillAmount) > 0.0001f)
            {
                StopAllCoroutines();
                StartCoroutine(SetValueCoroutine(valueToSet));
            }
        }

        public void SetValueAnimated(float value)
        {
            valueToSet = value;
            StopAllCoroutines();
            if (base.gameObject.activeInHierarchy)
            {
                StartCoroutine(SetValueCoroutine(value));
            }
            else
            {
                valueToSet = value;
            }
        }

        private IEnumerator SetValueCoroutine(float targetValue)
        {
            float value = image.fillAmount;
            targetValue = Mathf.Clamp01(targetValue);
            // The target is clamped to 0..1. The speed is the change per second needed over
            // animationTime; for example, going from 0.2 to 0.8 gives 0.6 / 0.25 = 2.4.
            float animSpeed = (targetValue - value) / animationTime;
            float dt = 0.010416667f;
            WaitForSeconds wait = new WaitForSeconds(dt);
            for (int i = 0; i < 24; i++)
            {
                value += animSpeed * dt;
                SetFillAmount(value);
                yield return wait;
            }
            // A final snap to the target means stepping error never leaves the bar short of it.
            SetFillAmount(targetValue);
        }

        public void SetValueImmediately(float value)
        {
            valueToSet = value;
            SetFillAmount(value);
        }

        private void SetFillAmount(float value)
        {
            if (image == null)
            {
                return;
            }

            image.fillAmount = value;
            if (image.fillMethod == Image.FillMethod.Horizontal)
            {
                float length = image.rectTransform.rect.width;
                // For example, width 200 and value 0.75 give a delta of 50, so the image sits 50
                // units left of its start.
                float delta = (1f - value) * length;
                image.rectTransform.localPosition = startPosition - new Vector2(delta, 0f);
            }
            else if (image.fillMethod == Image.FillMethod.Vertical)
            {
                float length = image.rectTransform.rect.height;
                float delta = (1f - value) * length;
                image.rectTransform.localPosition = startPosition - new Vector2(0f, delta);
            }
        }
    }
}
