// Stand-in for EasyTouch (headless): tap and swipe events the host raises.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    /// <summary>
    /// TouchObject takes the last matching active object with an enabled collider, projects it
    /// through the last enabled camera under its root, else the first one found, and raises
    /// On_SimpleTap; Swipe moves dy from screen centre.
    /// </summary>
    public static class EasyTouch
    {
        public static event Action<Gesture> On_SimpleTap;
        public static event Action<Gesture> On_SwipeStart;
        public static event Action<Gesture> On_Swipe;

        /// <summary>
        /// A tap on the shown object of that name, or "parent/name" as the host's screen prints it.
        /// </summary>
        public static bool TouchObject(string name)
        {
            GameObject target = null;
            Camera camera = null;
            foreach (GameObject go in EngineHost.AllObjects)
            {
                Collider collider = go.GetComponent<Collider>();
                if ((go.name == name || go.transform.parent != null && go.transform.parent.name + "/" + go.name == name) && go.activeInHierarchy && collider != null && collider.enabled)
                {
                    target = go;
                }
            }
            if (target == null)
            {
                return false;
            }
            foreach (GameObject go in EngineHost.AllObjects)
            {
                Camera c = go.GetComponent<Camera>();
                if (c != null && c.enabled && go.activeInHierarchy && (camera == null || go.transform.root == target.transform.root))
                {
                    camera = c;
                }
            }
            Vector3 world = target.transform.position;
            Vector3 screen = camera == null ? world : camera.WorldToScreenPoint(world);
            if (On_SimpleTap != null)
            {
                On_SimpleTap(new Gesture { position = screen });
            }
            return true;
        }

        public static void Swipe(float dy)
        {
            var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            if (On_SwipeStart != null)
            {
                On_SwipeStart(new Gesture { position = start });
            }
            if (On_Swipe != null)
            {
                On_Swipe(new Gesture { position = start + new Vector2(0, dy) });
            }
        }
    }
}
