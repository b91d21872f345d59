/*
 * Describes a trackable challenge: progress of a current amount toward a target, soft and hard
 * reward amounts, and a reward action.
 */
namespace BAT.Challenges
{
    public interface IChallenge
    {
        string DataId { get; }

        int SoftReward { get; }

        int HardReward { get; }

        int CurrentAmount { get; }

        int TargetAmount { get; }

        string TargetId { get; }

        float NormalizedAmount { get; }

        void RewardPlayer();
    }
}
