// Stand-in for the Unity engine's Application (headless): platform and reachability are settings.
namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string dataPath
        {
            get { return EngineHost.DataPath; }
        }

        public static void Quit()
        {
            // Unity closes the player; this stub only sets a flag for the host.
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            EngineHost.OpenedURL = url;
            Debug.Log("OpenURL " + url);
        }
    }
}
