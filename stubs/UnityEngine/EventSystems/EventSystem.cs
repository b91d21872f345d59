// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current event system; input comes from the host, not a pointer.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public int pixelDragThreshold = 10;

        /// <summary>The host's commands reach UI by name, not by a pointer over the screen, so no pointer is ever over a UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        private void OnEnable()
        {
            if (current == null)
                current = this;
        }

        private void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }
}
