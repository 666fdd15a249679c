using System.Collections;

public class UniJsonQueue : UniBaseRowQueue<UniJsonQueue, UniJsonQueue.Request, UniJsonQueue.Response> {
	public class Request : BaseRequest {
	}

	public class Response : BaseResponse {
	}

	public override IEnumerator ProcessRequest(UniJsonQueue.Request request, UniJsonQueue.Response response) {
		// Completes at once, so callbacks receive an empty Response with IsError false.
		yield break;
	}
}
