// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity UI): the data of one pointer event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }
}
