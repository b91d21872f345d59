// Stand-in for UnityEngine.RectOffset (Unity engine): edge offsets of a rectangle (layout padding, borders).
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
