// Stand-in for UnityEngine.Texture (Unity engine): an image asset's size, no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
