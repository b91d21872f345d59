/*
 * Progression event outcomes: start, complete or fail, plus Undefined at zero.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
}
