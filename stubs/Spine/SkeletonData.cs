// Stand-in for Spine.SkeletonData (Spine runtime): the animations a skeleton asset holds.
namespace Spine
{
    public class SkeletonData
    {
        /// <summary>Simulated length of every animation: a non-looping track completes this long after it starts.</summary>
        public const float AnimationDuration = 0.5f;

        private readonly bool acceptsAnyName;

        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>
        /// A data asset that lists no animation names stands for skeleton data this machine does not
        /// have: it holds one animation named after the asset and takes any other name asked for.
        /// </summary>
        public SkeletonData(string assetName, string[] animationNames)
        {
            acceptsAnyName = animationNames == null || animationNames.Length == 0;
            if (acceptsAnyName)
                animationNames = new[] { assetName };
            foreach (var name in animationNames)
                Animations.Add(new Animation(name, AnimationDuration));
        }

        public Animation FindAnimation(string animationName)
        {
            var animation = Animations.Find(a => a.name == animationName);
            if (animation == null && acceptsAnyName && !string.IsNullOrEmpty(animationName))
            {
                animation = new Animation(animationName, AnimationDuration);
                Animations.Add(animation);
            }
            return animation;
        }
    }
}
