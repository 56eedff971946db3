// Stand-in for the MSDK event hub: answers reach the game on the next frame through a GameObject, as the real SDK's do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Msdk
{
    public class MsdkEvent : MonoBehaviour
    {
        private static MsdkEvent m_instance;
        private readonly Queue<Action> m_pending = new Queue<Action>();

        public event Action<LoginRet> LoginEvent;
        public event Action<WakeupRet> WakeupEvent;
        public event Func<string> CrashReportMessageEvent;
        public event Func<byte[]> CrashReportDataEvent;

        public static MsdkEvent Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GameObject("MsdkEvent").AddComponent<MsdkEvent>();
                }
                return m_instance;
            }
        }

        /// <summary>handled runs after the game's handlers, e.g. to store the login record.</summary>
        internal void Notify(LoginRet ret, Action handled)
        {
            Later(delegate
            {
                if (LoginEvent != null)
                {
                    LoginEvent(ret);
                }
                handled();
            });
        }

        internal void Notify(WakeupRet ret)
        {
            Later(delegate { if (WakeupEvent != null) WakeupEvent(ret); });
        }

        private void Later(Action raise)
        {
            m_pending.Enqueue(raise);
            EngineHost.SendMessageLater("MsdkEvent", "Deliver", string.Empty);
        }

        private void Deliver(string arg)
        {
            m_pending.Dequeue()();
        }
    }
}
