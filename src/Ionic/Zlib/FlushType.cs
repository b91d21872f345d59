/*
 * Flush modes numbered 0 to 4, like zlib's Z_NO_FLUSH through Z_FINISH.
 */
namespace Ionic.Zlib
{
    public enum FlushType
    {
        None = 0,
        Partial = 1,
        Sync = 2,
        Full = 3,
        Finish = 4
    }
}
