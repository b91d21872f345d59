// Stand-in for Spine.AnimationState (Spine runtime): tracks that play animations over simulated time and raise Complete.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>Raised each time an animation reaches its end: once for a single play, every cycle for a loop.</summary>
        public event TrackEntryDelegate Complete;

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = data.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            var entry = new TrackEntry { animation = animation, loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count)
                tracks[trackIndex] = null;
        }

        /// <summary>
        /// Advances every track by delta seconds. A handler may set a new animation on the track
        /// it was called for; the new one starts from the beginning.
        /// </summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null || entry.completed)
                    continue;
                entry.trackTime += delta;
                float duration = entry.animation.duration;
                if (entry.trackTime < duration)
                    continue;
                if (entry.loop)
                    entry.trackTime = duration > 0f ? entry.trackTime % duration : 0f;
                else
                    entry.completed = true;
                if (Complete != null)
                    Complete(entry);
            }
        }
    }
}
