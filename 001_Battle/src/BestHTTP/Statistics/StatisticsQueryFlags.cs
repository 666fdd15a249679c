/*
 * Combinable bit flags; All (0xFF) sets every bit, and Connections|Cookies is 5.
 */
using System;

namespace BestHTTP.Statistics
{
	[Flags]
	public enum StatisticsQueryFlags : byte
	{
		Connections = 1,
		Cache = 2,
		Cookies = 4,
		All = 0xFF
	}
}
