/*
 * Stream framing formats: zlib, raw deflate or gzip, numbered consecutively from 1950.
 */
namespace Ionic.Zlib
{
    internal enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
