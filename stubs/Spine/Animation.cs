// Stand-in for Spine.Animation (Spine runtime): a named animation of a skeleton with its length.
namespace Spine
{
    public class Animation
    {
        // Public here: the game reads the lower-case fields the Spine sources expose inside their own assembly.
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
