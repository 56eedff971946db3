// Stand-in for the Unity engine's Coroutine (headless): a running IEnumerator stepped by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int frame;
        double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (wait is Coroutine c)
            {
                return c.done;
            }
            if (wait is WWW www)
            {
                www.Wait();
                return true;
            }
            return Time.frameCount > frame && Time.s_time >= until;
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                frame = Time.frameCount;
                until = wait is WaitForSeconds w ? Time.s_time + w.seconds : 0;
                return;
            }
            done = true;
        }
    }
}
