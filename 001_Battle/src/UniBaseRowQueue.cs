using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// At most RowCount requests run at once, and the rest wait in FIFO order.
/// </summary>
public abstract class UniBaseRowQueue<T, TRequest, TResponse> : Singleton<T>
	where T : MonoBehaviourCustom
	where TRequest : UniBaseRowQueue<T, TRequest, TResponse>.BaseRequest
	where TResponse : UniBaseRowQueue<T, TRequest, TResponse>.BaseResponse, new()
{
	public class BaseRequest {
		public UnityAction<TResponse> Callback;
		public float Progress;
		public bool Cancelled;
	}

	public class BaseResponse {
		public TRequest request;
		public bool IsError;
		public string ErrorMessage;
	}

	public int RowCount = 1;
	protected List<TRequest> workingRequestList = new List<TRequest>();
	protected Queue<TRequest> waitingRequestQueue = new Queue<TRequest>();

	public abstract IEnumerator ProcessRequest(TRequest request, TResponse response);

	public void Enqueue(TRequest request) {
		waitingRequestQueue.Enqueue(request);
		Next();
	}

	public void CancelAll() {
		// Waiting requests are skipped. Running ones finish, but their callbacks are suppressed.
		foreach (var request in waitingRequestQueue) { request.Cancelled = true; }
		foreach (var request in workingRequestList) { request.Cancelled = true; }
	}

	public void ClearAll() {
		// Stops everything without invoking any callbacks.
		StopAllCoroutines();
		waitingRequestQueue.Clear();
		workingRequestList.Clear();
	}

	private void Next() {
		while (workingRequestList.Count < RowCount && waitingRequestQueue.Count > 0) {
			var request = waitingRequestQueue.Dequeue();
			// Cancelled requests are dropped without a callback and do not use a slot.
			if (request.Cancelled) {
				continue;
			}
			workingRequestList.Add(request);
			StartCoroutine(Run(request));
		}
	}

	private IEnumerator Run(TRequest request) {
		var response = new TResponse();
		response.request = request;
		yield return StartCoroutine(ProcessRequest(request, response));
		// Removed before the callback, so a callback can enqueue work and Next can start it.
		workingRequestList.Remove(request);
		if (!request.Cancelled && request.Callback != null) {
			request.Callback(response);
		}
		Next();
	}
}
