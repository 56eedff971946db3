// Stand-in for the Unity engine's Texture (headless): size only.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }
    }
}
