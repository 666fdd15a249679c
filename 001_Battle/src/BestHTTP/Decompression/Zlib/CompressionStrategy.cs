/*
 * Deflate strategies: Default, Filtered or HuffmanOnly.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}
}
