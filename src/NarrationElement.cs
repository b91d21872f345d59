using UnityEngine;

namespace BAT
{
    /// <summary>
    /// One narration page as the narration screen shows it.
    /// </summary>
    public class NarrationElement
    {
        public string Message;
        public Sprite Sprite;
    }
}
