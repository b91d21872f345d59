// Stand-in for UnityEngine.Handheld (Unity engine): no vibration motor here, so the request is logged.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("[Handheld] Vibrate");
        }
    }
}
