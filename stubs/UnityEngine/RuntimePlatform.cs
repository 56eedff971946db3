// Stand-in for the Unity engine's RuntimePlatform (headless).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11
    }
}
