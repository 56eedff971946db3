// Stand-in for the Unity engine's Renderer (headless): state only.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; } = new Material();
    }
}
