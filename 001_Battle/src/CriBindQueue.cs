/*
 * Runs bind requests through a queue base whose RowCount is set to 16 in Awake. Each path goes to
 * BindManager.Bind, and the result is stored on the queue's response.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class CriBindQueue : UniBaseRowQueue<CriBindQueue, CriBindQueue.Request, CriBindQueue.Response> {
	void Awake() {
		RowCount = 16;
	}
	public class Request : BaseRequest {
		public string Path;
		public BindManager.BindType BindType;
		public Request(string path, UnityAction<CriBindQueue.Response> callback) {
			this.Path = path;
			this.Callback = callback;
		}
	}

	public class Response : BaseResponse {
		public BindManager.BindResponse bindResponse;
	}
	
	public override IEnumerator ProcessRequest(CriBindQueue.Request request, CriBindQueue.Response response) {
		// ユニットボイスはワールドタイプ設定が終わってから呼び出す
		if(!Singleton<CriSoundManager>.Instance.GetIsLoadVoice() && request.Path.Contains("CharacterVoice")) {
			// Character voice paths end here with bindResponse left null until the sound manager
			// reports that voices can be loaded.
			yield break;	
		}

		yield return StartCoroutine(Singleton<BindManager>.Instance.Bind(new BindManager.BindRequest(request.Path, 
			delegate (BindManager.BindResponse bindResponse) {
				response.bindResponse = bindResponse;
			}))
		);
	}
}
