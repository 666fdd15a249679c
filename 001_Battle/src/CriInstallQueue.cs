using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// ゲームデータ更新
/// ゲーム中にサーバーから最新のファイルをダウンロードしているキュー
/// </summary>
public class CriInstallQueue : UniBaseRowQueue<CriInstallQueue, CriInstallQueue.Request, CriInstallQueue.Response> {
	// 5MB
	private static readonly int asyncFileWriteSize = 5000000;

	public class Request : BaseRequest {
		public string serverDirectory;
		public string saveDirectory;
		public string fileName;

		/// <summary>
		/// プログレスバー用のコールバック
		/// </summary>
		public UnityAction<CriInstallQueue.Response> progressCallback;
		public float progressWeight;

		public Request(string fileName, UnityAction<CriInstallQueue.Response> callback) {
			this.fileName = fileName;
			this.Callback = callback;
		}
		
		public Request(string serverDirectory, string saveDirectory, string fileName, UnityAction<CriInstallQueue.Response> callback) {
			this.fileName = fileName;
			this.serverDirectory = serverDirectory;
			this.saveDirectory = saveDirectory;
			this.Callback = callback;
		}
		
	}

	public class Response : BaseResponse {
		public bool isTimeout = false;
	}

	void Awake() {
		RowCount = 8;
	}

	public override IEnumerator ProcessRequest(CriInstallQueue.Request request, CriInstallQueue.Response response) {
		float StartAt = Time.time;
		float TimeOutSecond = 240.0f;	// タイムアウトに設定する秒数

		WWW _loadingWWW = new WWW(request.serverDirectory + request.fileName);
		int count = 0;

		response.isTimeout = false;
		float tempProgress = 0.0f;

		while (_loadingWWW.isDone == false && response.isTimeout == false) {
			request.Progress = _loadingWWW.progress * 0.99f;
			yield return 0;

			//途中で100%になったままWWWの終了待ちに入ってタイムアウトすることがあるので10フレーム毎に進捗をチェックしてタイムアウトを検知する。
			if (count % 10 == 0) {
				int compare1 = Mathf.FloorToInt(tempProgress * 10);
				int compare2 = Mathf.FloorToInt(request.Progress * 10);
				if (compare2 > compare1) {
					StartAt = Time.time;
				}

				if ((Time.time - StartAt) > TimeOutSecond) {
					response.isTimeout  = true;
				}
				tempProgress = request.Progress;	//チェックした進捗度更新
			}

			if (request.progressCallback != null) {
				request.progressCallback(response);
			}
			count++;
		}

		request.Progress = 0.99f;

		if (response.isTimeout) {
			response.ErrorMessage = "timeout";
			response.IsError = true;
			
		} else if (_loadingWWW.error != null) {
			response.ErrorMessage = _loadingWWW.error;

			if (response.ErrorMessage.HasString("Timeout") ||
				response.ErrorMessage.HasString("couldn't connect to host") ||
				response.ErrorMessage.HasString("connect failed") ||
				response.ErrorMessage.HasString("offline") ||
				response.ErrorMessage.HasString("Connection was reset") ||
				response.ErrorMessage.HasString("connection was lost") ||
				response.ErrorMessage.HasString("not connect")
			) {
				response.isTimeout = true;
				response.ErrorMessage = "timeout";
				response.IsError = true;

			} else if(response.ErrorMessage.HasString("java.io.EOFException")){	// 通信エラーの場合に再アタックする
				response.ErrorMessage = null;
				response.IsError = false;
				_loadingWWW.AsyncDispose();
				yield return StartCoroutine(ProcessRequest(request, response));
				yield break;
			}else {
				response.IsError = true;
				_loadingWWW.AsyncDispose();
				yield break;
			}
		}

		if (_loadingWWW.error == null && response.isTimeout == false) {

			// 端末内のpersistDataにファイルを保存
			if (!Directory.Exists(request.saveDirectory)) {
				Directory.CreateDirectory(request.saveDirectory);
			}

			// 最大容量判定
			if (DiskSpace.isMaxStorage(_loadingWWW.bytesDownloaded)) {
				response.IsError = true;
				response.ErrorMessage = "storage max";
				_loadingWWW.AsyncDispose();
				yield break;
			}

			// AsyncFileWrite
			if (_loadingWWW.bytesDownloaded > asyncFileWriteSize) {
				// 大きいファイルはマルチスレッドで書き込みを行う
				UnityAction<CriInstallQueue.Response, byte[]> tempAction = new UnityAction<CriInstallQueue.Response, byte[]>(this.writeBinary);

				// 二つ目のパラメータがnullだと、writeBinaryの２つ目のパラメータがnullが渡されてしまう。
				// なので、一度byte配列のコピーを作り引数で渡す。
				bool isEndWriteFile = false;
				byte[] tempBytes = null;
				tempBytes = _loadingWWW.bytes;
				System.Threading.Tasks.Task.Run(() => tempAction(response, tempBytes)).ContinueWith(delegate (System.Threading.Tasks.Task result) {
					isEndWriteFile = true;
				});

				while (!isEndWriteFile) {
					#if DEBUG_DOWNLOAD
					Debug.Log("wait write bytes now...");
					#endif
					yield return 0;
				}

				// 一度作ったコピーを破棄する
				tempBytes = null;
				tempAction = null;
			} else {
				writeBinary(response, _loadingWWW.bytes);
			}
			
			request.Progress = 1f;
			if (request.progressCallback != null) {
				request.progressCallback(response);
			}
		}

		_loadingWWW.AsyncDispose();
	}

	public List<CriInstallQueue.Request> GetWorkingRequests() {
		return this.workingRequestList;
	}

	private CriFsInstallRequest installFile(string serverPath, string saveDirectory, string fileName) {
		if (!Directory.Exists(Path.GetDirectoryName(saveDirectory))) {
			Directory.CreateDirectory(Path.GetDirectoryName(saveDirectory));
		}

		return CriFsUtility.Install(serverPath + fileName, saveDirectory + fileName);
	}

	// writeBinaryは大きいファイルを書き込むと、UnityのCrashにクリティカル。なので、writeBinaryはマルチスレッドで動かす必要がある。
	private void writeBinary(CriInstallQueue.Response response, byte[] bytes) {
		FileStream fileStream = null;
		BinaryWriter writer = null;

		try {
			fileStream = new FileStream(response.request.saveDirectory + response.request.fileName, FileMode.Create);
			writer = new BinaryWriter(fileStream);
			writer.Write(bytes);

		} catch (System.Exception e) {
			Debug.LogError("binary write exception " + e + " : " + e.Message);
			response.IsError = true;
			response.ErrorMessage = "timeout";
		} finally {
			if (writer != null) {
				writer.Close();
				writer = null;
			}
			
			if (fileStream != null) {
				fileStream.Close();
				fileStream = null;
			}
		}
		bytes = null;
	}
}
