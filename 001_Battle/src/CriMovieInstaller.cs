/*
 * Copies movie files from the movie asset path into the persistent "/Movie/" folder with
 * CriFsUtility.Install and records each file's version in PlayerPrefs under its file path. Install
 * runs a copy directly and marks the path in DownloadingDic meanwhile. DownloadFile waits out any
 * such copy of the same path, skips the work when checkUpdateVersion finds no newer version, and
 * otherwise enqueues the copy on CriInstallQueue, waiting for its callback. A stored version is
 * only written after a copy reports no error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// CRIムービーのインストーラー
/// </summary>
public class CriMovieInstaller : Singleton<CriMovieInstaller>
{
	public enum MovieType
	{
		OPENING,	// オープニング
		TUTORIAL,	// チュートリアル
		GACHA	// ガシャ演出
	}
	/// <summary>
	/// Keys are paths with an Install in progress; the bool value is never read, only key presence.
	/// </summary>
	private Dictionary<string, bool> DownloadingDic = new Dictionary<string, bool>();

	/// <summary>
	/// インストール処理
	/// </summary>
	/// <param name="callback">エラー内容(正常時はnull)</param>
	public IEnumerator Install(string filePath, CriMovieInstaller.MovieType type, UnityAction<string> callback)
	{
		// Dictionary.Add throws if the same path is already installing, so Install cannot overlap
		// itself for one file.
		DownloadingDic.Add(filePath, false);
		yield return StartCoroutine(install(Singleton<GameDataManager>.Instance.GetMovieAssetPath(), filePath, 0, type, (string error) => {
			// The callback always removes the key, and saves the version only when no error came
			// back.
			DownloadingDic.Remove(filePath);
			if (error == null)
			{
				saveFileVersion(filePath);
			}
			if (callback != null)
			{
				callback(error);
			}
		}));
	}

	/// <summary>
	/// インストール処理
	/// </summary>
	/// <param name="retryCount">現在のリトライカウント</param>
	/// <param name="callback">エラー内容(正常時はnull)</param>
	private IEnumerator install(string srcDirectory, string filePath,  int retryCount, CriMovieInstaller.MovieType type, UnityAction<string> callback)
	{
		// Destination is the persistent data path + "/Movie/" + filePath, matching what FileExists
		// checks.
		CriFsInstallRequest request = installFile(srcDirectory, Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/", filePath, type);
		yield return request.WaitForDone(this);
		if (request.error != null) //エラー
		{
			callback(request.error);
			yield break;
		}
		callback(request.error);
	}

	/// <summary>
	/// ファイルインストール
	/// </summary>
	/// <param name="srcDirectory">コピー元ディレクトリパス</param>
	/// <param name="saveDirectory">コピー先ディレクトリパス</param>
	/// <param name="fileName">コピー対象ファイル名</param>
	private CriFsInstallRequest installFile(string srcDirectory, string saveDirectory, string fileName, CriMovieInstaller.MovieType type)
	{
			// インストール先フォルダ作成(ディレクトリがあればスルーされる)
		if(!System.IO.Directory.Exists(Path.GetDirectoryName(saveDirectory)))
		{
			// For "…/Movie/" the trailing slash makes GetDirectoryName return ".../Movie", so the
			// Movie folder itself is created.
			Directory.CreateDirectory(Path.GetDirectoryName(saveDirectory));
		}

		// インストール開始(リクエスト情報を返す。リクエスト情報に不備があればnullを返す)
		return CriFsUtility.Install(srcDirectory + fileName, saveDirectory + fileName);
	}

	/// <summary>
	/// ダウンロード
	/// </summary>
	public IEnumerator DownloadFile(string filePath, CriMovieInstaller.MovieType type, UnityAction<string> callback)
	{
		// Polls each frame while Install is copying the same path, so the version check sees that
		// copy's result.
		while (DownloadingDic.ContainsKey(filePath))
		{
			yield return null;
		}
		// When no update is needed the callback gets null, meaning success, without touching the
		// file.
		if (!checkUpdateVersion(filePath))
		{
			if (callback != null)
			{
				callback(null);
			}
			yield break;
		}
		// Set in the queue callback; the loop below keeps this coroutine running until the copy
		// finishes.
		var isInstallDone = false;
		Singleton<CriInstallQueue>.Instance.Enqueue(new CriInstallQueue.Request(Singleton<GameDataManager>.Instance.GetMovieAssetPath(), Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/",
		                                                                        filePath, (CriInstallQueue.Response response) => 
			{
				isInstallDone = true;
				if (callback != null)
				{
					callback(response.ErrorMessage);
				}
				// The version is saved only after an error-free copy, so a failed copy is retried
				// on the next check.
				if(response.IsError == false)
				{
					this.saveFileVersion(filePath);
				}
			}));

		while (isInstallDone == false)
		{
			yield return null;
		}
	}


	/// <summary>
	/// ファイルのバージョンチェック
	/// 更新有の場合は、trueを、更新なしの場合は、falseを返却
	/// </summary>
	/// <returns><c>true</c>, if update version was checked, <c>false</c> otherwise.</returns>
	/// <param name="filePath">File path.</param>
	private bool checkUpdateVersion(string filePath)
	{
		uint clientFileVersion = 0;

		// 存在チェック
		if (!FileExists(filePath))
		{
			// A file missing from the Movie folder always needs a download.
			return true;
		}

		// バージョンチェック
		if (!CacheManager.MovieVersionData.ContainsKey (filePath)) {
			// Asset版ハッシュコードに含まれないファイルの中から端末にダウンロードされているムービーデータが存在しない場合はダウンロード
			return !FileExists (filePath);
		}

		clientFileVersion = Convert.ToUInt32(CacheManager.MovieVersionData[filePath]);

		// The stored version defaults to "0". Example: remote 3, stored "2" deletes the file and
		// returns true; stored "3" returns false.
		uint local = Convert.ToUInt32(PlayerPrefs.GetString(filePath, "0"));

		if (clientFileVersion > local)
		{
			this.DeleteFile(filePath);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// ファイルの削除
	/// </summary>
	/// <param name="filePath">File path.</param>
	public void DeleteFile(string filePath)
	{
		// Returns early when the Movie folder does not exist.
		string detectedPath = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/";
		if (!Directory.Exists(detectedPath))
		{
			return;
		}
		if (File.Exists(filePath))
		{
			File.Delete(filePath);
		}
	}

	/// <summary>
	/// ファイル存在チェック
	/// </summary>
	/// <param name="filePath">File path.</param>
	public bool FileExists(string filePath)
	{
		// filePath is relative to the Movie folder under the persistent data path.
		return File.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/" + filePath);
	}

	/// <summary>
	/// ファイルのバージョン情報の保存
	/// </summary>
	/// <param name="filePath">File path.</param>
	private void saveFileVersion(string filePath)
	{
		// Saves nothing when the path has no AssetHashData entry; otherwise writes only a larger
		// value, so the stored version never decreases.
		if (CacheManager.AssetHashData == null || !CacheManager.AssetHashData.ContainsKey (filePath)) {
			return;
		}


		uint clientFileVersion = CacheManager.AssetHashData.ContainsKey (filePath) ? Convert.ToUInt32 (CacheManager.AssetHashData [filePath]) : 0;

		uint local = Convert.ToUInt32(PlayerPrefs.GetString(filePath, "0"));
		if (clientFileVersion <= local)
		{
			return;
		}

		PlayerPrefs.SetString(filePath, clientFileVersion.ToString());
	}

	/// <summary>
	/// After this, checkUpdateVersion returns true for every file because FileExists fails,
	/// whatever PlayerPrefs holds.
	/// </summary>
	public void DeleteAllMovieFile()
	{
		if(Directory.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie"))
		{
			Directory.Delete(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie", true);
		}
	}
}
