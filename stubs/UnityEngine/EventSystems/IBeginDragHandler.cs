// Stand-in for UnityEngine.EventSystems.IBeginDragHandler (Unity UI): receiver of the BeginDrag event.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
