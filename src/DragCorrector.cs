/*
 * Scales the EventSystem's pixel drag threshold with screen density, so a drag needs a similar
 * physical distance on different screens.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BAT

{
    [RequireComponent(typeof(EventSystem))]
    [AddComponentMenu("UI/Extensions/DragCorrector")]
    public class DragCorrector : MonoBehaviour
    {
        public int BaseTH = 3;
        public int BasePPI = 100;
        public int DragTH;

        EventSystem _es;
        EventSystem es
        {
            get
            {
                if (_es == null)
                    _es = GetComponent<EventSystem>();
                return _es;
            }
        }

        void Start()
        {
            Recalculate();
        }

        public void Recalculate()
        {
            // E.g. BaseTH 3, BasePPI 100 and 326 dpi give 9.78, rounded to 10 pixels; each call
            // overwrites DragTH.
            DragTH = Mathf.RoundToInt(BaseTH * Screen.dpi / BasePPI);
            es.pixelDragThreshold = DragTH;
        }
    }
}
