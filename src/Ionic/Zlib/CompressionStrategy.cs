/*
 * Deflate strategies with explicit values 0 to 2, matching zlib's strategy constants.
 */
namespace Ionic.Zlib
{
    public enum CompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2
    }
}
