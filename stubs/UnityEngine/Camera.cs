// Stand-in for the Unity engine's Camera (headless): flat projection, screen x,y = world x,y minus the camera's.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Ray(new Vector3(position.x + p.x, position.y + p.y, p.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position - transform.position;
        }
    }
}
