/*
 * Exposes this object's transform as a RectTransform, cast once on first access and then reused.
 */
using UnityEngine;

namespace BAT
{
    public class GuiTransformedElement : MonoBehaviour
    {
        private RectTransform rTr;

        public RectTransform RectTransf
        {
            get
            {
                if (rTr == null)
                {
                    rTr = (RectTransform)transform;
                }

                return rTr;
            }
        }
    }
}
