// Stand-in for UnityEngine.Keyframe (Unity engine): one key (time, value) of an AnimationCurve.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }
}
