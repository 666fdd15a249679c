/*
 * Loads asset bundles through a shared queue and caches the loaded objects by hash. GetAssetBundle
 * builds a network request, resolves its hash and starts one coroutine per request. The coroutine
 * waits for a free slot, which means QueueCount below QueueMaxCount, and waits while the same hash
 * is already loading. It then either serves the cached object straight to the callback or marks
 * the hash as loading and enqueues it on AssetBundleQueue. The callback stores the result, clears
 * the loading mark, finishes or retries the response, and frees the slot. Shader bundles take the
 * same path with their own dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class AssetBundleManager : Singleton<AssetBundleManager> {
	
	/// <summary>
	/// Slots in use, shared by the asset and shader paths: the coroutines increment it and the
	/// callbacks decrement it, clamping at zero.
	/// </summary>
	public int QueueCount = 0;
	public int CommonQueueCount = 0;
	/// <summary>
	/// Set to 32 here; Awake lowers it to 5 on devices reporting 512 MB of system memory or less.
	/// </summary>
	private int QueueMaxCount = 32;

	public AssetBundleQueue assetBundleQueue = null;
	public bool isClearCacheWait = false;

	/// <summary>
	/// Cache of loaded objects keyed by request hash; a present key makes later requests for that
	/// hash skip loading.
	/// </summary>
	public Dictionary<string, UnityEngine.Object> AssetBundlesObjList = new Dictionary<string, UnityEngine.Object>();
	/// <summary>
	/// Hashes currently loading; a second request for the same hash waits until the callback
	/// removes the key, then finds the cached object.
	/// </summary>
	public Dictionary<string, bool> AssetBundlesListCheck = new Dictionary<string, bool>();
	/// <summary>
	/// Hash to clear type; these entries survive ClearCache(0) and go only with ClearType 99 or a
	/// matching type.
	/// </summary>
	public Dictionary<string, int> AssetBundlesDontDestroy = new Dictionary<string, int>();

	public Dictionary<string, UnityEngine.Object> ShaderAssetBundlesObjList = new Dictionary<string, UnityEngine.Object>();
	public Dictionary<string, bool> ShaderAssetBundlesListCheck = new Dictionary<string, bool>();

	void Awake() {
		if (assetBundleQueue == null) {
			assetBundleQueue = Singleton<AssetBundleQueue>.Instance;
		}
		if(SystemInfo.systemMemorySize <= 512){
			QueueMaxCount = 5;
		}
	}

	/// <summary>
	/// Returns the response at once, and the caller watches IsDone. Example: "chara/001" becomes
	/// "chara/001.ab", the URL becomes server path + "/chara/001.ab", and the hash key becomes
	/// "001.cpk". A non-empty hash argument skips the AssetHashData lookup.
	/// </summary>
	public NetworkManager.NetworkResponse GetAssetBundle(string FilePath,bool isRetry,bool isDownloadOnly,int intDontDestroyType = 0,string hash = "") {
		
		if (FilePath.Right(3) != ".ab") {
			FilePath = string.Concat(FilePath,".ab");
		}

		NetworkManager.NetworkRequest request = new NetworkManager.NetworkRequest();
		request.Url = GetAssetBundlePath(FilePath);
		request.IsRetry = isRetry;
		request.Version = Singleton<GameMasterManager>.Instance.GetAssetVersion();
		request.IsDownloadOnly = isDownloadOnly;
		string[] FilePathArray = request.Url.Split('/');
		// The last URL segment with ".ab" replaced by ".cpk" is both the AssetHashData key and,
		// below, the request Url.
		string FilePathStr = FilePathArray[FilePathArray.Length -1].Replace(".ab",".cpk");
		FilePath = FilePathArray[FilePathArray.Length -1];

		if (!string.IsNullOrEmpty (hash)) {
			request.isNotHaveHash = true;
			request.Hash = hash;
			request.GetResponse().Hash = request.Hash;
		} else {
			if (CacheManager.AssetHashData.ContainsKey (FilePathStr)) {
				request.Hash = CacheManager.AssetHashData [FilePathStr].ToString ();
				request.GetResponse ().Hash = request.Hash;
			} else {
				// With no known hash a title-return error popup is raised and the response is
				// returned without starting a coroutine, so IsDone is not set here.
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				return request.GetResponse();
			}
		}

		// Any URL containing "Shader" takes the shader path. Only the asset path records
		// intDontDestroyType and uses QueueCallback.
		if (!request.Url.HasString ("Shader")) {
			request.Url = FilePathStr;
			request.intDontDestroyType = intDontDestroyType;
			request.CallBack = QueueCallback;
			StartCoroutine("GetAssetBundleCoroutine", request);
		} else {
			request.Url = FilePathStr;
			request.CallBack = ShaderQueueCallback;
			StartCoroutine("GetShaderAssetBundleCoroutine", request);
		}

		return request.GetResponse();
	}

	/// <summary>
	/// Reuses the same request object; the coroutine resets Error, isTimeout and progress before
	/// waiting again.
	/// </summary>
	void RetryGetAssetBundle(NetworkManager.NetworkRequest request) {
		StartCoroutine("GetAssetBundleCoroutine", request);
	}

	/// <summary>
	/// Zeroes both counters before stopping every coroutine of this component, including ones
	/// waiting for a slot, then cancels and clears the queue.
	/// </summary>
	public void CancelLoad() {

		QueueCount = 0;
		CommonQueueCount = 0;

		StopAllCoroutines();
		assetBundleQueue.CancelAll();
		assetBundleQueue.ClearAll();
	}

	IEnumerator GetAssetBundleCoroutine(NetworkManager.NetworkRequest request) {
		lock (request) {
			NetworkManager.NetworkResponse res = request.GetResponse ();
			res.Error = null;
			res.isTimeout = false;
			res.commonProgress = 0.0f;
			// Checks once per frame until a slot frees up.
			while (QueueCount >= QueueMaxCount) {
				yield return 0;
			}
			QueueCount++;

			// Waiting here means duplicate requests for one hash load it once; the later request
			// then finds it in AssetBundlesObjList.
			lock (AssetBundlesListCheck) {
				if (AssetBundlesListCheck.ContainsKey (request.Hash)) {
					while (AssetBundlesListCheck.ContainsKey (request.Hash)) {
						yield return 0;
					}
				}
			}

			// すでにアセットバンドルが貯められていたらスルー
			if (AssetBundlesObjList.ContainsKey (request.Hash) && AssetBundlesObjList [request.Hash] != null ||
				request.IsDownloadOnly == true &&AssetBundlesObjList.ContainsKey (request.Hash)) {
				// Reached when a non-null object is cached, or when a download-only request finds
				// the key even with a null value. QueueCallback then finishes the response and
				// frees the slot without loading.
				lock (AssetBundlesObjList) {
					request.GetResponse ().AssetBundle = AssetBundlesObjList [request.Hash];
				}
				QueueCallback (request, request.GetResponse ());
			} else {
				// A leftover key with a null value is removed so QueueCallback's own ContainsKey
				// check lets the new result be stored.
				if (AssetBundlesObjList.ContainsKey (request.Hash)) {
					AssetBundlesObjList.Remove (request.Hash);
				}
				lock (AssetBundlesListCheck) {
					AssetBundlesListCheck.Add (request.Hash, true);
				}
				// The queued request keeps CallBack = QueueCallback, set in GetAssetBundle.
				assetBundleQueue.Enqueue (new AssetBundleQueue.Request (request, AssetBundleQueue.AssetType.Asset));
			}
		}
	}

	IEnumerator GetShaderAssetBundleCoroutine(NetworkManager.NetworkRequest request) {
		NetworkManager.NetworkResponse res = request.GetResponse ();
		res.Error = null;
		res.isTimeout = false;

		while (QueueCount >= QueueMaxCount) {
			yield return 0;
		}
		QueueCount++;

		if (ShaderAssetBundlesListCheck.ContainsKey(request.Hash)) {
			while (ShaderAssetBundlesListCheck.ContainsKey(request.Hash)) {
				yield return 0;
			}
		}

		// すでにアセットバンドルが貯められていたらスルー
		if(ShaderAssetBundlesObjList.ContainsKey(request.Hash) && ShaderAssetBundlesObjList[request.Hash] != null) {
			// The shader cache has no download-only shortcut; a present key needs a non-null value
			// to be served.
			lock(ShaderAssetBundlesObjList) {
				request.GetResponse().AssetBundle = (AssetBundle)ShaderAssetBundlesObjList[request.Hash];
			}
			// CallBack here is ShaderQueueCallback, set in GetAssetBundle.
			request.CallBack(request, request.GetResponse());
		} else {
			if(ShaderAssetBundlesObjList.ContainsKey(request.Hash)) {
				ShaderAssetBundlesObjList.Remove(request.Hash);
			}
			lock(ShaderAssetBundlesListCheck){
				ShaderAssetBundlesListCheck.Add(request.Hash,true);
			}
			assetBundleQueue.Enqueue (new AssetBundleQueue.Request (request, AssetBundleQueue.AssetType.Shader));
		}
	}

	/// <summary>
	/// Stores a result only if the hash is absent, the load did not time out and the bundle is
	/// non-null, so a failed load leaves no entry and the next request loads again.
	/// </summary>
	private void QueueCallback(NetworkManager.NetworkRequest Request, NetworkManager.NetworkResponse Response) {
		lock (AssetBundlesObjList) {
			if (!AssetBundlesObjList.ContainsKey (Request.Hash) && !Response.isTimeout && Response.AssetBundle != null) {

				// 残す特殊リソースは、破壊しない記録のみ登録
				if (Request.intDontDestroyType > 0 && !AssetBundlesDontDestroy.ContainsKey (Request.Hash))
				{
					AssetBundlesDontDestroy.Add(Request.Hash, Request.intDontDestroyType);
				}
				AssetBundlesObjList.Add (Request.Hash, Response.AssetBundle);
			}
		}
		lock (AssetBundlesListCheck) {
			if (AssetBundlesListCheck.ContainsKey (Request.Hash)) {
				AssetBundlesListCheck.Remove (Request.Hash);
			}
		}

		// タイムアウトしている場合にリトライするかどうか
		if (!Response.isTimeout) {
			Response.progress = 1.0f;
			Response.IsDone = true;
		} else {
			// On timeout with IsRetry the request restarts and IsDone stays false; the slot is
			// still released below, and the restarted coroutine takes a new one.
			if (Request.IsRetry) {
				RetryGetAssetBundle (Request);
			} else {
				Response.progress = 1.0f;
				Response.IsDone = true;
			}
		}

		// The clamp keeps extra decrements, for example after CancelLoad zeroed the count, from
		// driving it negative.
		QueueCount--;
		if (QueueCount < 0) {
			QueueCount = 0;
		}
	}

	/// <summary>
	/// Same as QueueCallback for shaders, but with no don't-destroy record and no progress update
	/// on success.
	/// </summary>
	private void ShaderQueueCallback(NetworkManager.NetworkRequest Request, NetworkManager.NetworkResponse Response) {
		lock (ShaderAssetBundlesObjList) {
			if (!ShaderAssetBundlesObjList.ContainsKey (Request.Hash) && !Response.isTimeout && Response.AssetBundle != null) {
				ShaderAssetBundlesObjList.Add (Request.Hash, Response.AssetBundle);
			}
		}
		lock (ShaderAssetBundlesListCheck) {
			if (ShaderAssetBundlesListCheck.ContainsKey (Request.Hash)) {
				ShaderAssetBundlesListCheck.Remove (Request.Hash);
			}
		}

		// タイムアウトしている場合にリトライするかどうか
		if (!Response.isTimeout) {
			Response.IsDone = true;
		} else {
			if (Request.IsRetry) {
				StartCoroutine("GetShaderAssetBundleCoroutine", Request);
			} else {
				Response.progress = 1.0f;
				Response.IsDone = true;
			}
		}

		QueueCount--;
		if (QueueCount < 0) {
			QueueCount = 0;
		}
	}

	// シェーダーをアンロードする
	public void ShaderClearCache()
	{
		// Unload(true) also destroys objects loaded from each bundle; the dictionary itself is not
		// changed here.
		foreach(var value in ShaderAssetBundlesObjList.Values)
		{
			((AssetBundle)value).Unload(true);
		}
	}

	/// <summary>
	/// ClearType 0 drops every entry without a don't-destroy record, and 99 drops everything. Any
	/// other value drops only entries recorded with that type, removes their records, then calls
	/// Resources.UnloadUnusedAssets. Example: records {h1:2} and cache {h1,h2}: ClearType 0 removes
	/// h2, and ClearType 2 removes h1.
	/// </summary>
	public void ClearCache(int ClearType = 0) {

		List<string> RevoveList = new List<string>();

		// On low-memory devices types 0 and 99 drop every cached entry regardless of don't-destroy
		// records, leave the records themselves, and return early.
		if(SystemInfo.systemMemorySize <= 512){
			if(ClearType == 0 || ClearType == 99){
				foreach (var value in AssetBundlesObjList) {
					RevoveList.Add (value.Key);
				}
				foreach (string value in RevoveList) {
					if (AssetBundlesObjList.ContainsKey (value)) {
						AssetBundlesObjList[value] = null;
						AssetBundlesObjList.Remove (value);
					}
				}
				AssetBundlesObjList.Clear ();
				AssetBundlesListCheck.Clear ();
				return;
			}
		}
		// 全リソースを破棄
		// 初期自動起動の場合は、初回終了直後のものと、ジャンプ後にロード済みのものは、残して破棄する
		// それ以外の場合は、リソース種別を指定し、そのリソース種別のものだけ破棄する
		foreach (var value in AssetBundlesObjList) {
			if ( ClearType == 99 ) {
				RevoveList.Add (value.Key);
			} else if ( ClearType == 0 && !AssetBundlesDontDestroy.ContainsKey(value.Key) ) {
				RevoveList.Add (value.Key);
			} else if ( AssetBundlesDontDestroy.ContainsKey(value.Key) && AssetBundlesDontDestroy[value.Key] == ClearType ) {
				AssetBundlesDontDestroy.Remove(value.Key);
				RevoveList.Add (value.Key);
			}
		}
		foreach (string value in RevoveList) {
			if (AssetBundlesObjList.ContainsKey (value)) {
				AssetBundlesObjList[value] = null;
				AssetBundlesObjList.Remove (value);
			}
		}
		if ( ClearType == 99 )
		{
			AssetBundlesObjList.Clear ();
		}
		// Loading marks are cleared for every ClearType on this path.
		AssetBundlesListCheck.Clear ();

		if ( ClearType != 0 && ClearType != 99 )
		{
			Resources.UnloadUnusedAssets();
		}
	}

	// AssetBundleフォルダ以下ごと削除する。
	public void DeleteAllAssetBundle()
	{
		// Removes the AssetBundle folder under the persistent data path along with everything
		// inside it.
		if(Directory.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/AssetBundle"))
		{
			Directory.Delete(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/AssetBundle", true);
		}
	}

	/// <summary>
	/// A path starting with "http:" is returned unchanged; otherwise a leading "/" is ensured and
	/// the server asset path is prepended, for example "x.ab" becomes server path + "/x.ab".
	/// </summary>
	private string GetAssetBundlePath(string path) {
			
		if (path.Left (5) == "http:") {
			return path;
		}

		if (path.Left (1) != "/") {
			path = "/" + path;
		}

		string returnPath = Singleton<GameDataManager>.Instance.GetServerAssetPath() + path;

		return returnPath;
	}
}
