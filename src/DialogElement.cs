using UnityEngine;

namespace BAT
{
    /// <summary>
    /// One replica as the dialog screen shows it, typed out letter by letter.
    /// </summary>
    public class DialogElement
    {
        /// <summary>
        /// Typing speed in letters per second.
        /// </summary>
        public const float CharsPerSecond = 30f;

        public string HeadName;
        public string Message;
        public Sprite Sprite;
        public bool IsLeft;

        public float StartTime { get; set; }
        public int MessageLength { get; set; }

        /// <summary>
        /// Share of the message typed by the given time: 0 at StartTime, 1 or more once all of it
        /// is shown.
        /// </summary>
        public float GetProgress(float time)
        {
            if (MessageLength <= 0)
                return 1f;
            return Mathf.Max(0f, time - StartTime) * CharsPerSecond / MessageLength;
        }
    }
}
