// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys evaluated by linear interpolation.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Keys;

        /// <summary>
        /// 0 with no keys; before the first key and after the last the end values hold; between
        /// two keys the value is interpolated linearly.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys == null || m_Keys.Length == 0)
                return 0f;
            if (time <= m_Keys[0].time)
                return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe next = m_Keys[i];
                if (time <= next.time)
                {
                    Keyframe prev = m_Keys[i - 1];
                    float span = next.time - prev.time;
                    if (span <= 0f)
                        return next.value;
                    return prev.value + (next.value - prev.value) * (time - prev.time) / span;
                }
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
