// Stand-in for the Unity engine's MonoBehaviour (headless): scripts run by EngineHost, with coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            c.Step();
            if (!c.done)
            {
                EngineHost.coroutines.Add(c);
            }
            return c;
        }
    }
}
