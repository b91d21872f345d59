// Stand-in for UnityEngine.UI.Mask (Unity UI): present on objects only; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }
}
