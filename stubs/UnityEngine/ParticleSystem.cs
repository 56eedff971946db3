// Stand-in for the Unity engine's ParticleSystem (headless): state only.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            public bool enabled { get; set; }
        }

        public bool isStopped { get; private set; } = true;

        public float startSize { get; set; } = 1f;

        public float startSpeed { get; set; } = 1f;

        public EmissionModule emission
        {
            // Unlike Unity's write-through module, this fresh copy ignores enabled.
            get { return new EmissionModule(); }
        }

        public void Play(bool withChildren = true)
        {
            isStopped = false;
        }

        public void Stop(bool withChildren = true)
        {
            isStopped = true;
        }
    }
}
