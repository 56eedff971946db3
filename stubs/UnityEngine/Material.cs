// Stand-in for the Unity engine's Material (headless): the texture it would draw.
namespace UnityEngine
{
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }
}
