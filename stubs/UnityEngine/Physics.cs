// Stand-in for the Unity engine's Physics (headless): flat hit test on enabled colliders of active objects.
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            // Unlike Unity, ignores maxDistance and hits the nearest collider within 0.5 in x and
            // y.
            float best = 0.5f;
            foreach (GameObject go in EngineHost.objects)
            {
                Collider c = go.GetComponent<Collider>();
                if (c != null && c.enabled && go.activeInHierarchy)
                {
                    Vector3 p = go.transform.position;
                    float d = new Vector2(p.x - ray.origin.x, p.y - ray.origin.y).magnitude;
                    if (d <= best)
                    {
                        best = d;
                        hitInfo.collider = c;
                    }
                }
            }
            return hitInfo.collider != null;
        }
    }
}
