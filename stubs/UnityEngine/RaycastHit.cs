// Stand-in for the Unity engine's RaycastHit (headless).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }
}
