// Stand-in for the Unity engine's Collider (headless): what Physics.Raycast can hit.
namespace UnityEngine
{
    public class Collider : Behaviour
    {
    }
}
