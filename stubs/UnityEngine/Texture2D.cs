// Stand-in for the Unity engine's Texture2D (headless): a loaded picture, never drawn.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }

        public void LoadImage(byte[] data)
        {
        }
    }
}
