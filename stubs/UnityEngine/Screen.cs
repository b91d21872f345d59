// Stand-in for UnityEngine.Screen (Unity engine): a fixed 1920x1080 landscape display.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;

        /// <summary>The desktop's logical resolution in dots per inch.</summary>
        public static float dpi => 96f;
    }
}
