/*
 * A health stretch bar that can mirror itself for enemies and tints two images from colour curves
 * according to the current fraction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiHealthBar : GuiParameterStretchBar
    {
        public int ParentBorderOffset = 4;
        public ColorCurves Color1Curves;
        public ColorCurves Color2Curves;

        public Image HealthValue2;

        bool isEnemy;
        public bool IsEnemy
        {
            get { return isEnemy; }
            set
            {
                isEnemy = value;
                OnIsEnemyChanged();
            }
        }

        void OnIsEnemyChanged()
        {
            // Enemy bars flip the parent's x scale and move the fill's pivot and inset to the
            // right edge. Friendly bars use the left edge. Both keep ParentBorderOffset from that
            // edge.
            int isEnemyFactor = isEnemy ? -1 : 1;
            int isEnemyPivotFactor = isEnemy ? 1 : 0;
            HealthValue.rectTransform.pivot = new Vector2(isEnemyPivotFactor, HealthValue.rectTransform.pivot.y);
            HealthValue.transform.parent.localScale = new Vector3(isEnemyFactor, 1, 1);

            if (isEnemy)
                HealthValue.rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, ParentBorderOffset, HealthValue.rectTransform.rect.width);
            else
                HealthValue.rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, ParentBorderOffset, HealthValue.rectTransform.rect.width);

            // Reassigning the value reruns the setter, so the width is reapplied with the new
            // anchoring and the colours are re-evaluated.
            ParameterValue = ParameterValue; //reset parameter value
        }

        protected override void OnParameterValueChanged(float newValue)
        {
            base.OnParameterValueChanged(newValue);

            // Both colours are sampled at the raw value, for example 0.25 for a quarter of health.
            HealthValue.color = Color1Curves.Evaluate(newValue);
            HealthValue2.color = Color2Curves.Evaluate(newValue);
        }
    }
}
