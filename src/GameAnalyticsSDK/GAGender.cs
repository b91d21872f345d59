/*
 * Gender values for GameAnalytics, with Undefined as the zero default.
 */
namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}
