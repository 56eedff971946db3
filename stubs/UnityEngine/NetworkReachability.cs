// Stand-in for the Unity engine's NetworkReachability (headless).
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }
}
