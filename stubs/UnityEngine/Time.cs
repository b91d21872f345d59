// Stand-in for UnityEngine.Time (Unity engine): simulated time, advanced by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;

        public static float time { get; internal set; }

        public static float deltaTime => Engine.FrameStep * scale;

        public static float unscaledTime { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            time += deltaTime;
            unscaledTime += Engine.FrameStep;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
