/*
 * Plays one Spine hit effect on a target. Play sets the render sorting, moves the effect under the
 * target, loads the skeleton data, starts its first animation once and activates the object. Stop
 * moves the effect back to its earlier parent and deactivates it, and does nothing unless Play has
 * run since the last Stop.
 */
using UnityEngine;
using Spine.Unity;
using System.Linq;

namespace BAT
{
    public class HitAnimationController : AutocachedBehaviour<SkeletonAnimation, Renderer, Transform>
    {
        Transform parent;
        bool isPlaying;

        public void Play(SkeletonDataAsset animationData, Transform target, string sortingLayer, int sortingOrder)
        {
            isPlaying = true;

            Cached2.sortingLayerName = sortingLayer;
            Cached2.sortingOrder = sortingOrder;


            // The current parent is saved so that Stop can move the effect back.
            parent = Cached3.parent;
            Cached3.SetParent(target, false);
            Cached3.position = target.position;

            SetAnimation(animationData);

            gameObject.SetActive(true);
        }

        private void SetAnimation(SkeletonDataAsset animationData)
        {
            Cached1.timeScale = Singleton<TimeManager>.Instance.AnimationSpeed;
            Cached1.disableRenderingOnOverride = true;
            Cached1.skeletonDataAsset = animationData;
            Cached1.Initialize(true);

            var animation = Cached1.skeleton.Data.Animations.FirstOrDefault();
            // Plays the first animation in the data on track 0, without looping.
            Cached1.state.SetAnimation(0, animation.Name, false);
        }

        public void Stop()
        {
            if (!isPlaying) return;

            isPlaying = false;
            Cached3.SetParent(parent, false);
            gameObject.SetActive(false);
        }
    }
}
