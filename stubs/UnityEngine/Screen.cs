// Stand-in for the Unity engine's Screen (headless): a fixed portrait screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 720;

        public static int height { get; } = 1280;
    }
}
