// Stand-in for UnityEngine.NetworkReachability (Unity engine): how the device can reach the network.
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }
}
