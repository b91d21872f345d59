// Stand-in for UnityEngine.UI.ContentSizeFitter (Unity UI): present on objects only; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
