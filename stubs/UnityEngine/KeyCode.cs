// Stand-in for the Unity engine's KeyCode (headless): the keys the game reads.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
