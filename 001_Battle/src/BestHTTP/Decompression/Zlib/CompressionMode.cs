/*
 * Stream direction: Compress (0) or Decompress (1).
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionMode
	{
		Compress,
		Decompress
	}
}
