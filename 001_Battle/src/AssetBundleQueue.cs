/*
 * Queue worker for AssetBundleManager's requests: each request's type picks Unwrapper.Unwrap or
 * ShaderUnwrap, both given the same network request and response.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleQueue : UniBaseRowQueue<AssetBundleQueue, AssetBundleQueue.Request, AssetBundleQueue.Response> {

	public enum AssetType {
		Asset,
		Shader,
	}

	public class Request : BaseRequest {
		public NetworkManager.NetworkRequest networkRequest;
		public AssetType type;

		public Request(NetworkManager.NetworkRequest request){
			networkRequest = request;
			type = AssetType.Asset;
		}

		public Request(NetworkManager.NetworkRequest request ,AssetType type) {
			networkRequest = request;
			this.type = type;
		}
	}

	public class Response : BaseResponse {
		public NetworkManager.NetworkResponse response;
	}

	public void Awake() {
		// Set in Awake, before the queue processes any request.
		RowCount = 8;
	}

	public override IEnumerator ProcessRequest(Request request, Response response) {

		Unwrapper Unwrapper = new Unwrapper(request.networkRequest,request.networkRequest.GetResponse());
		Coroutine coroutine = (request.type == AssetType.Asset) ?  StartCoroutine(Unwrapper.Unwrap()):StartCoroutine(Unwrapper.ShaderUnwrap());
		// ProcessRequest ends only after the chosen unwrap coroutine has finished.
		yield return coroutine;
	}
}
