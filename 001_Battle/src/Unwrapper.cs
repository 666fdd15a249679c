using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class Unwrapper
{
	private NetworkManager.NetworkRequest _Request;
	private NetworkManager.NetworkResponse _Response;
	private WWW _loadingWWW;

	public Unwrapper (NetworkManager.NetworkRequest Request, NetworkManager.NetworkResponse Response)
	{
		_Request = Request;
		_Response = Response;
	}

	float TimeOutSecond = 240f;

	private static readonly int asyncFileWriteSize = 5000000;

	private bool checkAssetHash (string path, string fileName, bool isNotHaveHash)
	{
		if (!File.Exists (path + fileName)) {
			return true;
		}

		if (isNotHaveHash) {
			return false;
		}

		return HashUtility.MD5 (path + fileName) != CacheManager.AssetHashData [fileName];
	}

	public IEnumerator Unwrap ()
	{
		uint bindId = 0;

		if (checkAssetHash (Singleton<GameDataManager>.Instance.GetPersistentDataPath () + "/AssetBundle/", _Request.Url, _Request.isNotHaveHash)) {
			
			float StartAt = Time.time;
			
			WWW _loadingWWW = new WWW( Singleton<GameDataManager>.Instance.GetServerAssetPath() + "/" + _Request.Url );
			
			int count = 0;
			
			_Response.isTimeout = false;
			
			while(!_loadingWWW.isDone && !_Response.isTimeout){
				
				_Response.progress = _loadingWWW.progress * 0.9f;

				yield return 0 ;
				
				if(count % 10 == 0 && Time.time - StartAt > TimeOutSecond){
					_Response.isTimeout = true;
				}
				count ++;
			}
			
			_Response.progress = 0.9f;
			
			if(_Response.isTimeout){
				
				_Response.Error = "timeout";
				
			}else if(_loadingWWW.error != null){
				
				_Response.Error = _loadingWWW.error;
				_Response.isTimeout = true;
			}
			
			if(_loadingWWW.error == null && ! _Response.isTimeout){
				
				if (!Directory.Exists (Singleton<GameDataManager>.Instance.GetPersistentDataPath () + "/AssetBundle")) {
					Directory.CreateDirectory (Singleton<GameDataManager>.Instance.GetPersistentDataPath () + "/AssetBundle");
				}				

				#if UNITY_ANDROID || UNITY_IOS
				// ストレージに空きがあるか
				if (DiskSpace.isMaxStorage(_loadingWWW.bytesDownloaded)) {
					// ストレージ不足を表示
					if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup == null) {
						Singleton<GameUIManager>.Instance.ctrlPopup.MakeStorageMax(); 
					}
					_loadingWWW.AsyncDispose(); 
					yield break;
				} else 
				#endif
				if (_loadingWWW.bytesDownloaded > asyncFileWriteSize) {
					// 非同期でファイルを書き込みます
					Action<NetworkManager.NetworkRequest, NetworkManager.NetworkResponse, byte[]> taskWriteBinary = writeBinary;
					bool isEndWriteFile = false;
					byte[] bytes = _loadingWWW.bytes; // WWWから取得したバイト列
					System.Threading.Tasks.Task.Run(() => taskWriteBinary(_Request, _Response, bytes)).ContinueWith(result => { isEndWriteFile = true; });
					while (!isEndWriteFile) {
						yield return 0;
					}
					bytes = null;
					taskWriteBinary = null;
				} else {
					// キャッシュ保存
					writeBinary(_Request, _Response, _loadingWWW.bytes);
				}
				
				//完了
				_Response.progress = 1f ;
			}
			_loadingWWW.AsyncDispose();
		}
		
		if(_Request.IsDownloadOnly){
			
			if(_Request.CallBack != null){
				_Request.CallBack(_Request,_Response);
			}
			
			yield break;
		}
		
		// -------- bind load
		CriBindQueue.Request bindRequest = new CriBindQueue.Request (Singleton<GameDataManager>.Instance.GetPersistentDataPath () + "/AssetBundle/" + _Request.Url, res => {
			bindId = res.bindResponse.BindId;
		});
		
		CriBindQueue.Response bindResponse = new CriBindQueue.Response ();
		
		bindResponse.request = bindRequest;

		yield return Singleton<CriBindQueue>.Instance.StartCoroutine (Singleton<CriBindQueue>.Instance.ProcessRequest (bindRequest, bindResponse));

		if (bindRequest.Callback != null) {
			bindRequest.Callback.Invoke (bindResponse);
		}
		
		if (bindResponse.bindResponse.IsError) {
			_Response.isTimeout = true;
			_Response.Error = bindResponse.bindResponse.ErrorMessage;
			
			if(_Request.CallBack != null){
				_Request.CallBack(_Request,_Response);
			}

			yield break;
		}

		// Cpk loadしているtarget ABはcpk化する前のもの
		// cpkからそのABを読み込むようにする
		String abPath = _Request.Url.Replace(".cpk", ".ab");
		var progress = CriFsUtility.LoadAssetBundle(Singleton<BindManager>.Instance.Binder, abPath, 1 * 1024 * 1024);
		while (!progress.isDone) {
			yield return null;
		}

		if (progress.error != string.Empty && progress.error != null) {
			_Response.isTimeout = true;
			_Response.Error = progress.error;
			
			if(_Request.CallBack != null){
				_Request.CallBack(_Request,_Response);
			}
			
			yield break;
		}
		
		_Response.AssetBundle = progress.assetBundle.mainAsset;
		
		//staticなリソースだけ、破棄しません。
		if(_Request.IsCommon){
			_Response.AssetBundleData = progress.assetBundle;
		}else{
			progress.assetBundle.Unload( false );
		}
		
		Singleton<BindManager>.Instance.UnBind (bindId);
		
		if(_Request.CallBack != null){
			_Request.CallBack(_Request,_Response);
		}
	}
	
	
	public IEnumerator ShaderUnwrap ()
	{
		
		float StartAt = Time.time;
		
		_Response.Error = null;
		_Response.isTimeout = false;
		
		uint bindId = 0;
		
		if(checkAssetHash(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/AssetBundle/" , _Request.Url, _Request.isNotHaveHash )){
			
			WWW _loadingWWW = new WWW( Singleton<GameDataManager>.Instance.GetServerAssetPath() + "/" + _Request.Url );
			
			int count = 0;
			
			_Response.isTimeout = false;
			
			while(!_loadingWWW.isDone && ! _Response.isTimeout){
				
				_Response.progress = _loadingWWW.progress;
				
				yield return 0 ;
				
				if(count % 10 == 0 && Time.time - StartAt > TimeOutSecond){
					
					_Response.isTimeout = true;
				}
				
				count ++;
				
			}
			
			_Response.progress = _loadingWWW.progress;
			
			if(_Response.isTimeout){

				_Response.Error = "timeout";
				
			}else if(_loadingWWW.error != null){
				
				_Response.Error = _loadingWWW.error;
				_Response.isTimeout = true;
			}
			
			if(_loadingWWW.error == null && ! _Response.isTimeout){
				FileStream fs  = new FileStream(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/AssetBundle/" + _Request.Url, FileMode.Create);
				BinaryWriter bw = new BinaryWriter(fs);
				bw.Write( _loadingWWW.bytes );
				bw.Close();
				fs.Close();
			}
			
			_loadingWWW.AsyncDispose();
		}
		
		CriBindQueue.Request bindRequest = new CriBindQueue.Request (Singleton<GameDataManager>.Instance.GetPersistentDataPath () + "/AssetBundle/" + _Request.Url, res => {
			bindId = res.bindResponse.BindId;
		});
		
		CriBindQueue.Response bindResponse = new CriBindQueue.Response ();
		
		bindResponse.request = bindRequest;

		yield return Singleton<CriBindQueue>.Instance.StartCoroutine (Singleton<CriBindQueue>.Instance.ProcessRequest (bindRequest, bindResponse));
		
		if (bindRequest.Callback != null) {
			bindRequest.Callback.Invoke (bindResponse);
		}
		
		if (bindResponse.bindResponse.IsError) {
			_Response.isTimeout = true;
			_Response.Error = bindResponse.bindResponse.ErrorMessage;
			
			if(_Request.CallBack != null){
				_Request.CallBack(_Request,_Response);
			}
			
			yield break;
		}

		// Cpk loadしているtarget ABはcpk化する前のもの
		// cpkからそのABを読み込むようにする
		String abPath = _Request.Url.Replace(".cpk", ".ab");
		var progress = CriFsUtility.LoadAssetBundle(Singleton<BindManager>.Instance.Binder, abPath, 1 * 1024 * 1024);
		while (!progress.isDone) {
			yield return null;
		}
		if (progress.error != string.Empty && progress.error != null) {
			_Response.isTimeout = true;
			_Response.Error = progress.error;
			
			if(_Request.CallBack != null){
				_Request.CallBack(_Request,_Response);
			}
			
			yield break;
		}
		
		_Response.AssetBundleData = progress.assetBundle;
		_Response.AssetBundle = progress.assetBundle;
		progress.assetBundle.LoadAllAssets();
		
		Singleton<BindManager>.Instance.UnBind (bindId);
		
		if(_Request.CallBack != null){
			_Request.CallBack(_Request,_Response);
		}
	}

	private void writeBinary(NetworkManager.NetworkRequest request, NetworkManager.NetworkResponse response, byte[] bytes) {
		FileStream fs = null;
		BinaryWriter bw = null;
		try {
			fs = new FileStream(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/AssetBundle/" + request.Url, FileMode.Create);
			bw = new BinaryWriter(fs);
			bw.Write(bytes);
		} catch (Exception e) {
			Debug.LogError("binary write exception " + e + " : " + e.Message);
			response.isTimeout = true;
			response.Error = "timeout";
		} finally {
			if (bw != null) {
				bw.Close();
				bw = null;
			}
			if (fs != null) {
				fs.Close();
				fs = null;
			}
		}
		
	}
}
