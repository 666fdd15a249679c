/*
 * Hub message carrying a ulong InvocationId, the type IHub.HasSentMessageId checks.
 */
namespace BestHTTP.SignalR.Messages
{
	public interface IHubMessage
	{
		ulong InvocationId { get; }
	}
}
