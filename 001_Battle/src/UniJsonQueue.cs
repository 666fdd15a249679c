using System.Collections;
using LitJson;
using UnityEngine.Events;

public class UniJsonQueue : UniBaseRowQueue<UniJsonQueue, UniJsonQueue.Request, UniJsonQueue.Response> {
	public class Request : BaseRequest {
		public string Text;
		public Request(string text, UnityAction<UniJsonQueue.Response> callback) {
			this.Text = text;
			this.Callback = callback;
		}
	}

	public class Response : BaseResponse {
		public JsonData JsonData;
	}

	public override IEnumerator ProcessRequest(UniJsonQueue.Request request, UniJsonQueue.Response response) {
		try {
			response.JsonData = JsonMapper.ToObject(request.Text);
		} catch (JsonException e) {
			response.IsError = true;
			response.ErrorMessage = e.Message;
		}
		yield break;
	}
}
