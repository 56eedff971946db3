// Stand-in for the Unity engine's Ray (headless): a world point looked at straight ahead.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;

        public Ray(Vector3 origin)
        {
            this.origin = origin;
        }
    }
}
