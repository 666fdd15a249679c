/*
 * Protocol handler driven through HandleEvents that exposes whether it IsClosed.
 */
namespace BestHTTP
{
	public interface IProtocol
	{
		bool IsClosed { get; }

		void HandleEvents();
	}
}
