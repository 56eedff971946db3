// Stand-in for the Unity engine's Animation (headless): state only.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public void Rewind()
        {
            isPlaying = false;
        }
    }
}
