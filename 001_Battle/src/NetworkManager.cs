using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

/// <summary>
/// Sends form POSTs from coroutines and returns the response object at once. Callers poll IsDone,
/// which is set last.
/// </summary>
public class NetworkManager : Singleton<NetworkManager> {

	public class NetworkRequest {
		public string Url;
		public bool IsRetry;
		public int Version;
		public bool IsDownloadOnly;
		public bool IsCommon;
		public bool isNotHaveHash;
		public string Hash;
		public int intDontDestroyType;
		public Action<NetworkRequest, NetworkResponse> CallBack;
		private NetworkResponse response;

		/// <summary>
		/// Created lazily and then kept, so a retried send fills the same response object the
		/// caller already holds.
		/// </summary>
		public NetworkResponse GetResponse() {
			if (response == null) {
				response = new NetworkResponse();
			}
			return response;
		}
	}

	public class NetworkResponse : IDisposable {
		public bool IsDone;
		public string Error;
		public bool isTimeout;
		public float progress;
		public float commonProgress;
		public string Hash;
		public string Text;
		public JsonData JsonData;
		public UnityEngine.Object AssetBundle;
		public AssetBundle AssetBundleData;

		public void Dispose() {
			Text = null;
			JsonData = null;
			AssetBundle = null;
			AssetBundleData = null;
		}
	}

	// timeCountを指定した通信のタイムアウト(秒)
	private const double TimeOutSecond = 30.0;

	private string sessionId = string.Empty;

	public NetworkResponse Download(string url, bool isRetry, bool needHash) {
		return Download(url, null, isRetry, needHash);
	}

	// サーバーAPI通信。成功したJSONはGameDataManagerへ反映する
	public NetworkResponse Download(string url, Dictionary<string, string> QueryParams = null, bool isRetry = true, bool needHash = false, UnityAction callback = null, bool timeCount = false, bool isUseSessionId = false, bool isMakeSessionIdOnEmpty = false) {
		var param = CreateParams(QueryParams, needHash);
		if (isUseSessionId) {
			// A new id is made only when none exists and the caller asks for one. Otherwise the
			// current value, possibly empty, is sent as sid.
			if (string.IsNullOrEmpty(sessionId) && isMakeSessionIdOnEmpty) {
				sessionId = Guid.NewGuid().ToString("N");
			}
			param["sid"] = sessionId;
		}
		return Send(url, param, isRetry, callback, timeCount, true);
	}

	public NetworkResponse request(string controller, string action, Dictionary<string, string> postData) {
		return Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/" + controller + "/" + action, postData, true, true, null, true);
	}

	// JSONとして解釈せずにテキストのまま受け取る
	public NetworkResponse DownLoadJsonText(string url, Dictionary<string, string> QueryParams, bool isRetry, bool needHash) {
		return Send(url, CreateParams(QueryParams, needHash), isRetry, null, false, false);
	}

	public NetworkResponse DownloadLocal(string url, bool isRetry = true, bool isJson = false) {
		var request = new NetworkRequest { Url = url, IsRetry = isRetry };
		var res = request.GetResponse();
		try {
			res.Text = File.ReadAllText(url.StartsWith("file://") ? url.Substring(7) : url);
		} catch (Exception e) {
			res.Error = e.Message;
		}
		res.progress = 1f;
		res.IsDone = true;
		return res;
	}

	// 結果を待たずに送るだけの通信
	public IEnumerator UdpSend(string url, Dictionary<string, string> QueryParams) {
		// Disposing after IsDone clears Text and JsonData, so nothing from this response can be
		// used afterwards.
		using (var res = Download(url, QueryParams, false, false)) {
			while (!res.IsDone) {
				yield return 0;
			}
		}
	}

	// cache: リトライ, crash: ダウンロードのみ, timeOut: 破棄しない種別, cacheKey: ハッシュ指定
	public NetworkResponse LoadAssetBundle(string path, bool cache = true, bool crash = false, int timeOut = 0, string cacheKey = "") {
		return Singleton<AssetBundleManager>.Instance.GetAssetBundle(path, cache, crash, timeOut, cacheKey);
	}

	public string GetUrl(string url, Dictionary<string, string> QueryParams = null, bool isAddUser = false) {
		// A copy is made so the caller's dictionary is never changed. With isAddUser, any caller
		// login_id is overwritten.
		var param = QueryParams == null ? new Dictionary<string, string>() : new Dictionary<string, string>(QueryParams);
		if (isAddUser) {
			param["login_id"] = Singleton<GameDataManager>.Instance.GetLoginId();
		}
		if (param.Count == 0) {
			return url;
		}
		// Joins with & when the url already has a query. For example, "a?x=1" plus {k:"v w"} gives
		// "a?x=1&k=v%20w".
		return url + (url.Contains("?") ? "&" : "?") + string.Join("&", param.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)).ToArray());
	}

	public string GetWebviewUrl(string url, bool isAddUser = false) {
		return GetUrl(url, null, isAddUser);
	}

	public IEnumerator ClearCache() {
		var manager = Singleton<AssetBundleManager>.Instance;
		manager.isClearCacheWait = true;
		manager.ClearCache();
		yield return Resources.UnloadUnusedAssets();
		manager.isClearCacheWait = false;
	}

	private Dictionary<string, string> CreateParams(Dictionary<string, string> QueryParams, bool needHash) {
		// login_id is always set and overrides the caller's value. A null retry hash is sent as an
		// empty string.
		var param = QueryParams == null ? new Dictionary<string, string>() : new Dictionary<string, string>(QueryParams);
		param["login_id"] = Singleton<GameDataManager>.Instance.GetLoginId();
		if (needHash) {
			param["hash"] = Singleton<GameDataManager>.Instance.GetRetryHash() ?? string.Empty;
		}
		return param;
	}

	private NetworkResponse Send(string url, Dictionary<string, string> param, bool isRetry, UnityAction callback, bool timeCount, bool isJson) {
		var request = new NetworkRequest { Url = url, IsRetry = isRetry };
		StartCoroutine(SendCoroutine(request, param, callback, timeCount, isJson));
		return request.GetResponse();
	}

	private IEnumerator SendCoroutine(NetworkRequest request, Dictionary<string, string> param, UnityAction callback, bool timeCount, bool isJson) {
		var res = request.GetResponse();
		// Reset because a retry reuses the same response object.
		res.Error = null;
		res.isTimeout = false;

		var form = new WWWForm();
		foreach (var p in param) {
			form.AddField(p.Key, p.Value ?? string.Empty);
		}
		var www = new WWW(GameDataManager.ToLocalServer(request.Url), form);
		var startAt = DateTime.UtcNow;
		while (!www.isDone) {
			res.progress = www.progress;
			// Wall-clock seconds are used, and the limit applies only with timeCount. After 30 s
			// the WWW is abandoned.
			if (timeCount && (DateTime.UtcNow - startAt).TotalSeconds > TimeOutSecond) {
				res.isTimeout = true;
				break;
			}
			yield return 0;
		}
		// On timeout the text is not read, even if the WWW has finished meanwhile.
		string error = res.isTimeout ? "timeout" : www.error;
		if (error == null) {
			res.Text = www.text;
		}
		// Text is copied out before disposing, because the WWW cannot be read afterwards.
		www.Dispose();

		if (error != null) {
			// リトライ可能ならポップアップでリトライを選ばせ、完了はリトライ結果を待つ
			if (request.IsRetry) {
				// The same request is resent through the popup. IsDone stays false here and is set
				// only when a resend completes.
				Singleton<GameUIManager>.Instance.ctrlPopup.MakePostRetryPopup(request, param, (req, p) => StartCoroutine(SendCoroutine(req, p, callback, timeCount, isJson)));
				yield break;
			}
			res.Error = error;
			// A failure that cannot be retried is also flagged isTimeout, whatever the real error
			// was.
			res.isTimeout = true;
		} else if (isJson) {
			SetJson(request, res, callback);
		}
		// Set after SetJson so pollers see JsonData or Error before IsDone.
		res.progress = 1f;
		res.IsDone = true;
	}

	// サーバーのJSONは {"returnCode": "0", "data": {...}}。0以外はエラー
	private void SetJson(NetworkRequest request, NetworkResponse res, UnityAction callback) {
		try {
			// On invalid JSON, Error is set and neither SetData nor the callback runs.
			res.JsonData = JsonMapper.ToObject(res.Text);
		} catch (JsonException e) {
			res.Error = e.Message;
			return;
		}
		var json = res.JsonData;
		// A reply with no returnCode counts as success. The callback is not called on success.
		if (!json.KeyExists("returnCode") || json["returnCode"].ToString() == "0") {
			Singleton<GameDataManager>.Instance.SetData(json);
			return;
		}
		var data = json.KeyExists("data") && json["data"].IsObject ? json["data"] : null;
		// The data.error text takes priority, and the raw returnCode is the fallback, e.g. "3".
		res.Error = data != null && data.KeyExists("error") ? data["error"].ToString() : json["returnCode"].ToString();
		// The popup receives the callback in place of calling it here. It is used only for
		// retryable requests that carry a message.
		if (request.IsRetry && data != null && data.KeyExists("message")) {
			string title = data.KeyExists("summary") ? data["summary"].ToString() : "エラー";
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeErrorPopUp(title, data["message"].ToString(), callback);
		} else if (callback != null) {
			callback();
		}
	}
}
