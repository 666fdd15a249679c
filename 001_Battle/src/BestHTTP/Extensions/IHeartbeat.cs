/*
 * Periodic update hook; implementers receive a TimeSpan difference on each call.
 */
using System;

namespace BestHTTP.Extensions
{
	public interface IHeartbeat
	{
		void OnHeartbeatUpdate(TimeSpan dif);
	}
}
