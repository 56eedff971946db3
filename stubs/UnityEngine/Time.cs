// Stand-in for the Unity engine's Time (headless): game time advanced by EngineHost.Tick.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;

        public static float time
        {
            get { return (float)s_time; }
        }

        public static float realtimeSinceStartup
        {
            // Same as game time here, whereas Unity's follows the real clock.
            get { return (float)s_time; }
        }

        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            s_time += dt;
            frameCount++;
        }
    }
}
