// Stand-in for the Unity engine's Input (headless): keys pressed by the host through EngineHost.PressKey.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return EngineHost.keysDown.Contains(key);
        }
    }
}
