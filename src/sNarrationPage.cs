using System;

namespace BAT
{
    /// <summary>
    /// One narration page: the text's localization key and the picture's resource path.
    /// </summary>
    [Serializable]
    public class sNarrationPage : ISData
    {
        public string text;
        public string image;
    }
}
