// Stand-in for UnityEngine.EventSystems.IPointerExitHandler (Unity UI): receiver of the PointerExit event.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
