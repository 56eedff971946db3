// Stand-in for the Unity engine's Animation (headless): plays nothing.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public void Play()
        {
        }

        public void Rewind()
        {
        }
    }
}
