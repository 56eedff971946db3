// Stand-in for GameAnalytics' resource flow kinds.
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1
    }
}
