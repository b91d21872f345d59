using Spine.Unity;

namespace BAT
{
    /// <summary>
    /// Pool of the Spine effects played on characters (teleports).
    /// </summary>
    public class SkeletonAnimationsPool : SimplePool<SkeletonAnimation>
    {
    }
}
