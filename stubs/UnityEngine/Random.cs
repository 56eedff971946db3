// Stand-in for the Unity engine's Random (headless).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_random = new System.Random();

        public static float Range(float min, float max)
        {
            // Excludes max, unlike Unity's inclusive float Range.
            return min + (max - min) * (float)s_random.NextDouble();
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }
    }
}
