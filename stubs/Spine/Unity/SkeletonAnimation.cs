// Stand-in for Spine.Unity.SkeletonAnimation (Spine runtime): a world skeleton whose animation state advances every frame.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state;
        public float timeScale = 1f;
        public bool loop;

        [SerializeField] protected string _animationName;

        /// <summary>
        /// Plays the named animation on track 0 (empty clears it). Before the skeleton is valid the
        /// name is only stored, and Initialize starts it.
        /// </summary>
        public string AnimationName
        {
            get { return _animationName; }
            set
            {
                if (state == null)
                {
                    _animationName = value;
                    return;
                }
                if (_animationName == value)
                    return;
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                    state.ClearTrack(0);
                else
                    state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
                return;
            base.Initialize(overwrite);
            state = new AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(_animationName))
                state.SetAnimation(0, _animationName, loop);
        }

        private void Update()
        {
            if (state != null)
                state.Update(Time.deltaTime * timeScale);
        }
    }
}
