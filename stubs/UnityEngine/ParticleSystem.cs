// Stand-in for the Unity engine's ParticleSystem (headless): state only.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_emitting = true;

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.m_emitting; }
                set { system.m_emitting = value; }
            }
        }

        public bool isPlaying { get; private set; }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        public float startSize { get; set; } = 1f;

        public float startSpeed { get; set; } = 1f;

        public EmissionModule emission
        {
            get { return new EmissionModule { system = this }; }
        }

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            isPlaying = false;
        }
    }
}
