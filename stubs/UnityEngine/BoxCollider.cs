// Stand-in for the Unity engine's BoxCollider (headless): a Collider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
    }
}
