// Stand-in for Spine.Unity.SkeletonGraphic (Spine runtime): a UI skeleton whose animation state advances every frame.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;

        private Skeleton skeleton;
        private AnimationState state;

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        public AnimationState AnimationState
        {
            get { return state; }
        }

        /// <summary>Rebuilds skeleton and state from skeletonDataAsset and starts startingAnimation on track 0.</summary>
        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite)
                return;
            if (skeletonDataAsset == null)
                skeletonDataAsset = SkeletonDataAsset.Blank(name);
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            state = new AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(startingAnimation))
                state.SetAnimation(0, startingAnimation, startingLoop);
        }

        private void Awake()
        {
            Initialize(false);
        }

        private void Update()
        {
            if (state != null)
                state.Update(Time.deltaTime * timeScale);
        }
    }
}
