// Stand-in for UnityEngine.TouchPhase (Unity engine): the phase of a touch.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began
    }
}
