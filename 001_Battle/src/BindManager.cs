/*
 * Binds CPK archives or single files into one shared CRI file-system binder through coroutines,
 * and reports every outcome to the request's callback rather than throwing. Bind checks three
 * things in order: the 200-entry cap, whether the file exists on disk, and whether the path is
 * already cached. It then waits for the bind and caches each success, so a later Bind of the same
 * path reuses it. ForceBind skips the cache lookup and never adds to the cache. UnBind and
 * BindClear release bind ids, and AllClear unbinds the cached ids before it disposes the binder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class BindManager : Singleton<BindManager> {
    [Serializable]
	public class BindRequest {
		public string Path;
		public BindType BindType;
		public UnityAction<BindResponse> Callback;

		public BindRequest(string path, UnityAction<BindResponse> callback) {
			this.Path = path;
			this.Callback = callback;
		}

		/// <summary>
		/// Copies the path and type but not the callback, so a cached response keeps no reference
		/// to the caller's delegate.
		/// </summary>
		public BindRequest Clone() {
			return new BindRequest(this.Path, null) {
				BindType = this.BindType,
			};
		}
	}

    [Serializable]
	public class BindResponse {
		public string name;
		public UInt32 BindId;
		public string ErrorMessage;
		public bool IsError;
		public BindRequest request;
	}

	public enum BindType {
		Cpk,
		File
	}

	public CriFsBinder Binder {
		get;
		private set;
	}

	/// <summary>
	/// Holds only successful Bind responses. The 200-entry cap checks its Count, so ForceBind
	/// binds, which are never added, do not count toward it.
	/// </summary>
	public List<BindResponse> cacheBindList;

	void Awake() {
		// Binderサンプル https://game.criware.jp/manual/unity_plugin/latest/sample_ui.html#cri-fs-sample-openstreamingasset
		// binderの中身は GetFile(filepath) GetCPK(filepath)
		// 参考サンプルパス /plugin/SampleProject/Sample03_XX__FileSystem_Load.zip/Scripts/LoadStreamingResourcesSample.cs
		Init();
	}

	/// <summary>
	/// Must run before Bind, which reads both cacheBindList and Binder; calling it again replaces
	/// both.
	/// </summary>
	public void Init() {
		cacheBindList = new List<BindResponse>();
		Binder = new CriFsBinder();
	}

	public IEnumerator Bind(BindRequest request) {
		if (cacheBindList.Count >= 200) {
			if (request.Callback != null) {
				BindResponse res = new BindResponse();
				res.ErrorMessage = "max bind";
				res.IsError = true;
				request.Callback(res);
			}
			yield break;
		}

		if (!File.Exists(request.Path)) {
			// cheat対応
			BindResponse res = new BindResponse();
			res.ErrorMessage = "not file exists : " + request.Path;
			res.IsError = true;
			if (request.Callback != null) {
				request.Callback(res);
			}
			yield break;
		}

		// A path that is already bound hands its cached response, with the original BindId, to the
		// new callback without binding again.
		BindResponse contains = containsBindPath(request.Path);
		if (contains != null) {
			if (request.Callback != null) {
				request.Callback(contains);
			}
			yield break;
		}

		// The enum picks BindCpk for Cpk and BindFile otherwise; WaitForDone yields until the CRI
		// request finishes.
		CriFsBindRequest progress = (request.BindType == BindType.Cpk) ? CriFsUtility.BindCpk(this.Binder, request.Path) : CriFsUtility.BindFile(this.Binder, request.Path);
		yield return progress.WaitForDone(this);

		BindResponse response = new BindResponse();
		response.name = System.IO.Path.GetFileName(request.Path);
		response.request = request.Clone();
		response.BindId = progress.bindId;
		// A failed bind is reported with its id but is not cached, so a later request for the same
		// path binds again.
		if (progress.error != null) {
			response.IsError = true;
			response.ErrorMessage = progress.error;
			if (request.Callback != null) {
				request.Callback(response);
			}
			yield break;
		}

		cacheBindList.Add(response);

		if (request.Callback != null) {
			request.Callback(response);
		}
	}

	public IEnumerator ForceBind(BindRequest request) {
		if (cacheBindList.Count >= 200) {
			if (request.Callback != null) {
				BindResponse res = new BindResponse();
				res.ErrorMessage = "max bind";
				res.IsError = true;
				request.Callback(res);
			}
			yield break;
		}

		if (!File.Exists(request.Path)) {
			// cheat対応
			BindResponse res = new BindResponse();
			res.ErrorMessage = "not file exists : " + request.Path;
			res.IsError = true;
			if (request.Callback != null) {
				request.Callback(res);
			}
			yield break;
		}

		CriFsBindRequest progress = (request.BindType == BindType.Cpk) ? CriFsUtility.BindCpk(this.Binder, request.Path) : CriFsUtility.BindFile(this.Binder, request.Path);
		yield return progress.WaitForDone(this);

		BindResponse response = new BindResponse();
		response.request = request;
		response.BindId = progress.bindId;
		if (progress.error != null) {
			response.IsError = true;
			response.ErrorMessage = progress.error;
			if (request.Callback != null) {
				request.Callback(response);
			}
			yield break;
		}

		if (request.Callback != null) {
			request.Callback(response);
		}
	}

	public bool ContainsBindIds(UInt32 bindId) {
		int index = cacheBindList.FindIndex(x => x.BindId == bindId);
		// 無かったらオリジナルファイル
		return index >= 0;
	}

	BindResponse containsBindPath(string path) {
		return cacheBindList.Find(x => x.request.Path == path);
	}

	public void UnBind(UInt32 bindId) {
		// The id is unbound in CRI even when it is not in the cache, for example an id from
		// ForceBind.
		CriFsBinder.Unbind(bindId);
		int index = cacheBindList.FindIndex(x => x.BindId == bindId);
		if (index >= 0) {
			cacheBindList.RemoveAt(index);
		}
	}

	public void BindClear() {
		if(this.cacheBindList == null) {
			return;
		}
		
		if (this.cacheBindList.Count > 0) {
			foreach(BindResponse r in this.cacheBindList) {
				CriFsBinder.Unbind(r.BindId);
			}
		}
	}

	public void AllClear() {
		BindClear();
		if(this.Binder != null) {
			this.Binder.Dispose();
			this.Binder = null;
		}
	}

	/// <summary>
	/// Cue sheets are removed and their registrations cleared before the binds under them are
	/// released and the binder is disposed.
	/// </summary>
	void OnApplicationQuit() {
		Singleton<CriSoundLoader>.Instance.RemoveDefaultCueSheet();
    	Singleton<CriSoundLoader>.Instance.ClearAllRegister();
		AllClear();
	}
}
