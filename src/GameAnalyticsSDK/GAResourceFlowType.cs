/*
 * Resource flow direction for GameAnalytics: Source for resources gained, Sink for resources
 * spent.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
}
