// Stand-in for the Unity engine's YieldInstruction (headless): base of what a coroutine may wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
