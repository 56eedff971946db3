// Stand-in for the GameAnalytics SDK's design and resource events: recorded only.
using StandIn;

namespace GameAnalyticsSDK.Wrapper
{
    /// <summary>
    /// Every event only adds a line to Device.Calls; nothing is sent.
    /// </summary>
    public static class GA_Wrapper
    {
        public static void AddDesignEvent(string eventName)
        {
            Device.Record("GA.AddDesignEvent", eventName);
        }

        public static void AddDesignEvent(string eventName, double value)
        {
            Device.Record("GA.AddDesignEvent", eventName, value);
        }

        public static void AddResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Device.Record("GA.AddResourceEvent", flowType, currency, amount, itemType, itemId);
        }
    }
}
