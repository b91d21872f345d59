// Stand-in for Spine.Unity.SkeletonDataAsset (Spine runtime): a skeleton asset, listing the names of its animations.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        /// <summary>Stands in for the exported skeleton file; empty for a blank asset (see SkeletonData).</summary>
        public string[] animationNames = new string[0];

        private SkeletonData skeletonData;

        /// <summary>
        /// The blank asset a scene or prefab would have wired into a skeleton component: the engine
        /// stand-in fills only the game's own fields, so the skeleton components take one themselves.
        /// </summary>
        internal static SkeletonDataAsset Blank(string name)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset.name = name;
            return asset;
        }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return skeletonData ?? (skeletonData = new SkeletonData(name, animationNames));
        }
    }
}
