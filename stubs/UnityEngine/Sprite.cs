// Stand-in for UnityEngine.Sprite (Unity engine): a named image asset with no pixels.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
