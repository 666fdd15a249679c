// Stand-in for BestHTTP (BestHTTP): the request, response and connection types its delegates and interfaces name.
namespace BestHTTP
{
	public class HTTPRequest { }

	public class HTTPResponse { }

	internal abstract class ConnectionBase { }
}
