/*
 * Internal states a compression step reports: NeedMore, BlockDone, FinishStarted, FinishDone.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum BlockState
	{
		NeedMore,
		BlockDone,
		FinishStarted,
		FinishDone
	}
}
