using System;

namespace BAT.AI
{
    /// <summary>
    /// The loaded AI config with its branches linked. It keeps the fields of sAIManagerData, so a
    /// saved copy loads again as the config.
    /// </summary>
    [Serializable]
    public class AIManagerData : sAIManagerData
    {
    }
}
