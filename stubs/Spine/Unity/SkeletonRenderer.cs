// Stand-in for Spine.Unity.SkeletonRenderer (Spine runtime): builds the skeleton from its data asset; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool disableRenderingOnOverride = true;

        // Not copied by Instantiate (no blank constructor), so a copy builds its own.
        public Skeleton skeleton;

        public bool valid
        {
            get { return skeleton != null; }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>Rebuilds the skeleton from skeletonDataAsset; with overwrite false an existing one is kept.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
                return;
            if (skeletonDataAsset == null)
                skeletonDataAsset = SkeletonDataAsset.Blank(name);
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
        }
    }
}
