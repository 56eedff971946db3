// Stand-in for the Java UnityPlayer class: the current activity and the message channel back to the game.
using UnityEngine;

namespace AndroidJava
{
    public static class UnityPlayer
    {
        private static Activity m_currentActivity;

        /// <summary>Started on first use; the TalvaTra payment SDK then reports "10000".</summary>
        public static Activity currentActivity
        {
            get
            {
                if (m_currentActivity == null)
                {
                    m_currentActivity = new Activity();
                    if (StandIn.Device.SdkName != "wechat")
                    {
                        UnitySendMessage(Activity.Binding, "PaymentResultCallback", "10000");
                    }
                }
                return m_currentActivity;
            }
        }

        public static void UnitySendMessage(string objectName, string method, string arg)
        {
            EngineHost.SendMessageLater(objectName, method, arg);
        }
    }
}
