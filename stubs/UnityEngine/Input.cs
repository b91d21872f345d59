// Stand-in for UnityEngine.Input (Unity engine): no touch screen here; the host's tap on a world object puts one finger down for a frame.
namespace UnityEngine
{
    public static class Input
    {
        private static Touch[] _touches = new Touch[0];
        private static int _frame = -1;

        public static int touchCount => touches.Length;
        public static Touch[] touches => Time.frameCount == _frame ? _touches : new Touch[0];

        /// <summary>Stand-in only: a finger that begins at this screen point in the next frame.</summary>
        public static void Touch(Vector2 position)
        {
            _touches = new[] { new Touch { phase = TouchPhase.Began, position = position } };
            _frame = Time.frameCount;
        }
    }
}
