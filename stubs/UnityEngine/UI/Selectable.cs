// Stand-in for UnityEngine.UI.Selectable (Unity UI): base of the controls, with interactable state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerExitHandler
    {
        [SerializeField] private bool m_Interactable = true;
        private Image m_Image;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>The target graphic; unless set, the Image on the same object, as a new control has it.</summary>
        public Image image
        {
            get { return m_Image != null ? m_Image : (m_Image = GetComponent<Image>()); }
            set { m_Image = value; }
        }

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
