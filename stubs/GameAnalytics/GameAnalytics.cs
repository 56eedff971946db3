// Stand-in for the GameAnalytics SDK's business events: recorded only.
using StandIn;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Only records to Device.Calls; the Google Play call leaves out receipt and signature.
    /// </summary>
    public static class GameAnalytics
    {
        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Device.Record("GA.NewBusinessEvent", currency, amount, itemType, itemId, cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
            string cartType, string receipt, string signature)
        {
            Device.Record("GA.NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType);
        }
    }
}
