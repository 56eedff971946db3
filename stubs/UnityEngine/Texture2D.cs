// Stand-in for the Unity engine's Texture2D (headless): keeps the image bytes, draws nothing.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        byte[] m_data = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            m_data = data;
            return data != null && data.Length > 0;
        }
    }
}
