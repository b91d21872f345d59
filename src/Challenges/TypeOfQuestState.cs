/*
 * Quest states; unlike achievement states, these also include declined.
 */
namespace BAT.Challenges
{
    public enum TypeOfQuestState
    {
        progress,
        declined,
        finished,
        rewarded
    }
}
