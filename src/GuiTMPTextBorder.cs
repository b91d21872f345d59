using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace BAT
{
    /// <summary>
    /// Resizes this RectTransform to fit the TMP text plus a border, and centres it on the text
    /// with the border offset.
    /// </summary>
    public class GuiTMPTextBorder : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public RectOffset Border;
        
        private RectTransform rt;

        protected RectTransform RectTransf
        {
            get
            {
                if (rt == null)
                {
                    rt = (RectTransform)transform;
                }
                return rt;
            }
        }

        void Awake ()
        {
            // Recalculates whenever the text changes, so the frame keeps tracking its content.
            Text.onTextChanged.AddListener (CalculateSize);
        }

        void OnEnable ()
        {
            // Sizes the frame immediately on enable. The deferred second call through InvokeAction
            // catches preferred sizes that TMP only settles after its own layout pass.
            CalculateSize ();

            this.InvokeAction (CalculateSize);
        }
        
        public void CalculateSize ()
        {
            // Preferred sizes come from TMP's layout of the current text and can be stale until
            // TMP has updated its mesh.
            float height = Text.preferredHeight;
            float width = Text.preferredWidth;
            
            // With Border left 10 and right 20 and a preferred width of 100, the frame width
            // becomes 130.
            RectTransf.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, width + Border.left + Border.right);
            RectTransf.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, height + Border.bottom + Border.top);

            // Shifts the centre by half of each border difference, so uneven borders stay on their
            // own side. With left 10 and right 20 the frame moves 5 of its own units (times its
            // world scale, as the position is in world units) to the right of the text's position.
            transform.position = Text.transform.position + new Vector3 (0.5f * (Border.right - Border.left) * transform.lossyScale.x, 0.5f * (Border.top - Border.bottom) * transform.lossyScale.y);
        }
    }
}
