/*
 * Achievement states, declared in order: progress, finished, then rewarded.
 */
namespace BAT.Challenges
{
    public enum TypeOfAchState
    {
        progress,
        finished,
        rewarded
    }
}
