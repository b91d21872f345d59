// Stand-in for Spine.Skeleton (Spine runtime): a skeleton instance of its data.
namespace Spine
{
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
    }
}
