// Stand-in for the Unity engine's Texture (headless): a picture, never drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
