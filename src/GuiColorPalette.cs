/*
 * Each frame, also in edit mode, evaluates the four curves at Value (0 to 1) and stores the
 * resulting RGBA in Color.
 */
using UnityEngine;

namespace BAT
{
    [ExecuteInEditMode]
    public class GuiColorPalette : MonoBehaviour
    {
        public Color Color;
        public ColorCurves Curves;
        [Range(0, 1)] public float Value;

        public void Update()
        {
            float r = Curves.R.Evaluate(Value);
            float g = Curves.G.Evaluate(Value);
            float b = Curves.B.Evaluate(Value);
            float a = Curves.A.Evaluate(Value);
            Color = new Color(r, g, b, a);
        }
    }
}
