// Stand-in for UnityEngine.Input (Unity engine): no touch screen here, so nothing is ever touched.
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
    }
}
