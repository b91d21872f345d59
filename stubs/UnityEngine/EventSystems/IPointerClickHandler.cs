// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (Unity UI): receiver of the PointerClick event.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
