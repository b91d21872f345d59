// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a normalized scroll position that raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition;

        /// <summary>
        /// The scrollbar a scene would have wired; the engine stand-in fills only the game's own
        /// fields, so unless set it is the one under the scroll view, made there if none is.
        /// </summary>
        public Scrollbar horizontalScrollbar
        {
            get
            {
                if (m_HorizontalScrollbar == null)
                    m_HorizontalScrollbar = GetComponentInChildren<Scrollbar>(true);
                if (m_HorizontalScrollbar == null)
                {
                    var bar = new GameObject("Scrollbar Horizontal");
                    bar.transform.SetParent(transform, false);
                    m_HorizontalScrollbar = bar.AddComponent<Scrollbar>();
                }
                return m_HorizontalScrollbar;
            }
            set { m_HorizontalScrollbar = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        /// <summary>Moving the content raises onValueChanged with the new position and moves a wired scrollbar along.</summary>
        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set
            {
                value = Mathf.Clamp01(value);
                if (m_NormalizedPosition.x == value)
                    return;
                m_NormalizedPosition.x = value;
                if (m_HorizontalScrollbar != null)
                    m_HorizontalScrollbar.value = value;
                onValueChanged.Invoke(m_NormalizedPosition);
            }
        }
    }
}
