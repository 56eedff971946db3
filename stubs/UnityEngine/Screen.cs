// Stand-in for the Unity engine's Screen (headless): a fixed portrait screen the host may change.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 720;

        public static int height { get; set; } = 1280;
    }
}
