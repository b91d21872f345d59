using System;

namespace BAT
{
    /// <summary>
    /// One replica: the speaker's name key, the text key (both localization keys), the portrait's
    /// resource path and the side the speaker stands on.
    /// </summary>
    [Serializable]
    public class sDialogReplica : ISData
    {
        public string speaker;
        public string text;
        public string portrait;
        public bool isLeft = true;
    }
}
