using System;

namespace BAT
{
    /// <summary>
    /// Paths of the config files on the content store; kept by BackendManager but not read.
    /// </summary>
    [Serializable]
    public class sConfigPathes
    {
    }
}
