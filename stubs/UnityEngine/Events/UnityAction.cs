// Stand-in for UnityEngine.Events.UnityAction (Unity engine): a parameterless listener.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
