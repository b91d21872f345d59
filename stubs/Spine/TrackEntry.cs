// Stand-in for Spine.TrackEntry (Spine runtime): one animation playing on a track.
namespace Spine
{
    public class TrackEntry
    {
        // Public here: the game reads the lower-case field the Spine sources expose inside their own assembly.
        public Animation animation;
        internal bool loop;
        internal float trackTime;
        internal bool completed;

        public Animation Animation
        {
            get { return animation; }
        }
    }
}
