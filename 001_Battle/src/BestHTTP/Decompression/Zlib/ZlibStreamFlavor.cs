/*
 * Stream framing formats valued ZLIB 1950, DEFLATE 1951, GZIP 1952.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum ZlibStreamFlavor
	{
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
}
