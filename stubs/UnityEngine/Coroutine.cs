// Stand-in for the Unity engine's Coroutine (headless): a running IEnumerator stepped by EngineHost.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly IEnumerator routine;
        object wait;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready()
        {
            if (wait is WWW www)
            {
                www.Wait();
                return true;
            }
            // Unity waits out WaitForSeconds or a yielded Coroutine; here any yield but a WWW
            // resumes next frame.
            return Time.frameCount > frame;
        }

        internal void Step()
        {
            try
            {
                if (routine.MoveNext())
                {
                    wait = routine.Current;
                    frame = Time.frameCount;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
        }
    }
}
