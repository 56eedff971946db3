// Stand-in for the Unity engine's Renderer (headless): state only.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
    }
}
