// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (Unity UI): receiver of the PointerDown event.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
