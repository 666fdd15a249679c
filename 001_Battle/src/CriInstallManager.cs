/*
 * Decides whether a sound, movie or asset-bundle file under persistent data is stale, queues its
 * download on CriInstallQueue and records the server version after success. DownloadingDic serves
 * as an in-flight set keyed by file path. Each download coroutine waits while its path is present,
 * adds the path before enqueueing and removes it in the completion delegate. A second request for
 * the same file therefore waits, then checks again whether the file is stale. Sound and movie
 * files compare a server version table with a PlayerPrefs string stored under the file path; asset
 * bundles compare MD5 hashes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class CriInstallManager : Singleton<CriInstallManager> {
	public enum InstallType {
		Sound,
		Movie,
		AssetBundle
	}

	/// <summary>
	/// 現在ダウンロード中のキー
	/// </summary>
	private Dictionary<string, bool> DownloadingDic = new Dictionary<string, bool>();

	/// <summary>
	/// When no update is needed, both callbacks receive null. Otherwise callback receives the
	/// response's ErrorMessage, which is null on success, and the coroutine yields until the
	/// completion delegate has run.
	/// </summary>
	public IEnumerator DownloadFile(string filePath, InstallType type, UnityAction<string> callback = null, UnityAction<CriInstallQueue.Response> progressCallback = null) {
		// 同時にリクエストしたファイルがダウンロードされるのを待機する
		while (DownloadingDic.ContainsKey(filePath))
			yield return null;
		
		if (!checkUpdateVersion(filePath, type)) {
			if (callback != null) {
				callback(null);
			}
			if (progressCallback != null) {
				progressCallback(null);
			}
			yield break;
		}
		bool isInstallDone = false;

		DownloadingDic.Add(filePath, false);

		// Every type other than Sound, AssetBundle included, uses the movie server path and the
		// /Movie/ folder here.
		string serverPath = (type == InstallType.Sound) ? Singleton<GameDataManager>.Instance.GetSoundAssetPath() : Singleton<GameDataManager>.Instance.GetMovieAssetPath();
		string folder = (type == InstallType.Sound) ? "/Sound/" : "/Movie/";

		var request = new CriInstallQueue.Request(serverPath, Singleton<GameDataManager>.Instance.GetPersistentDataPath() + folder, filePath, delegate(CriInstallQueue.Response response) {
			isInstallDone = true;
			if (callback != null) {
				callback(response.ErrorMessage);
			}
			DownloadingDic.Remove(filePath);
			if (!response.IsError) {
				saveFileVersion(filePath, type);
			}
		});

		// Relative progress weight: AssetBundle 1, Sound 10, Movie 150.
		request.progressWeight = (type == InstallType.AssetBundle) ? 1 : (type == InstallType.Sound) ? 10 : 150;
		request.progressCallback = progressCallback;

		Singleton<CriInstallQueue>.Instance.Enqueue(request);

		while (!isInstallDone)
			yield return null;
	}

	public IEnumerator FirstDownloadFile(string filePath, InstallType type, UnityAction<CriInstallQueue.Response> callback, UnityAction<CriInstallQueue.Response> progressCallback) {
		// 同時にリクエストしたファイルがダウンロードされるのを待機する
		while (DownloadingDic.ContainsKey(filePath))
			yield return null;

		// An asset-bundle path is cut to its last segment with .ab removed, so "ui/title.ab"
		// becomes "title". That name is then used for the version check, the in-flight key and the
		// saved file.
		if (type == InstallType.AssetBundle) {
			var paths = filePath.Split('/');
			var cpkPath = paths[paths.Length - 1].Replace(".ab", string.Empty);
			filePath = cpkPath;
		}

		if (!checkUpdateVersion(filePath, type)) {
			// An up-to-date file gets a built successful response carrying the same weight a real
			// download would have.
			var response = new CriInstallQueue.Response();
			response.request = new CriInstallQueue.Request(filePath, null);
			response.request.progressWeight = (type == InstallType.AssetBundle) ? 1 : (type == InstallType.Sound) ? 10 : 150;
			response.ErrorMessage = null;
			response.IsError = false;

			if (callback != null) {
				callback(response);
			}
			yield break;
		}

		bool isInstallDone = false;

		DownloadingDic.Add(filePath, false);

		// サーバーからファイルをDLしローカル保存
		string serverPath = (type == InstallType.Sound) ? Singleton<GameDataManager>.Instance.GetSoundAssetPath() : Singleton<GameDataManager>.Instance.GetMovieAssetPath();
		string folder = (type == InstallType.Sound) ? "/Sound/" : "/Movie/";

		// Asset bundles switch to the general asset server path, with a trailing slash added when
		// it is missing, because the file name is appended directly after it.
		if (type == InstallType.AssetBundle) {
			serverPath = Singleton<GameDataManager>.Instance.GetServerAssetPath();
			folder = "/AssetBundle/";
			// 最後尾の文字列を参照して末尾に/が付与されているか判定
			if(serverPath[serverPath.Length - 1] != '/') {
				// 付与されていない場合は付与する
				serverPath += "/";
			}
		}

		var request = new CriInstallQueue.Request(serverPath, Singleton<GameDataManager>.Instance.GetPersistentDataPath() + folder, filePath, delegate(CriInstallQueue.Response response) {
			isInstallDone = true;
			if (callback != null) {
				callback(response);
			}
			DownloadingDic.Remove(filePath);
			if (!response.IsError) {
				saveFileVersion(filePath, type);
			}
		});

		request.progressWeight = (type == InstallType.AssetBundle) ? 1 : (type == InstallType.Sound) ? 10 : 150;
		request.progressCallback = progressCallback;

		Singleton<CriInstallQueue>.Instance.Enqueue(request);
	}

	/// <summary>
	/// サーバーに置いたファイルバージョン情報から最新情報の確認
	/// true:更新必要　false:更新不要
	/// </summary>
	public bool checkUpdateVersion(string filePath, InstallType type) {
		uint latestVersion = 0;
		Dictionary<string, uint> dic = (type == InstallType.Sound) ? CacheManager.SoundVersionData : CacheManager.MovieVersionData;

		// ファイルが存在しない場合、サーバーから落としてくる
		// ファイルが存在するが、バージョン情報がない場合はローカルデータで処理する
		if (FileExists(filePath, type) == false) {
			return true;
		}

		// The local file's MD5 is compared with the CacheManager.AssetHashData entry, which must
		// exist or the indexer throws; any mismatch means an update is needed.
		if (type == InstallType.AssetBundle) {
			var tempHashString = HashUtility.MD5(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/AssetBundle/" + filePath);
			var hashString = CacheManager.AssetHashData[filePath];
			return !(tempHashString == hashString);
		}

		// An existing file with no server version entry counts as current and is not downloaded
		// again.
		if(dic.ContainsKey(filePath) == false) {
			return false;
		}

		latestVersion = System.Convert.ToUInt32(dic[filePath]);
		// The stored version defaults to "0". A file on disk whose server version is 3, with
		// nothing recorded, compares 3 > 0 and is updated.
		uint version = System.Convert.ToUInt32(PlayerPrefs.GetString(filePath, "0"));

		return (latestVersion > version);
	}

	public bool FileExists(string filePath, InstallType type) {
		string folder = (type == InstallType.Sound) ? "/Sound/" : "/Movie/";
		if (type == InstallType.AssetBundle) {
			folder = "/AssetBundle/";
		}
		// 永続ファイルを覗いてみる
		return File.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + folder + filePath);
	}

	/// <summary>
	/// Only ever raises the stored version: a server version of 5 over a stored 7 leaves 7. Files
	/// missing from the table are skipped.
	/// </summary>
	public void saveFileVersion(string filePath, InstallType type) {
		Dictionary<string, uint> latestInfo = (type == InstallType.Sound) ? CacheManager.SoundVersionData : CacheManager.MovieVersionData;

		if (latestInfo.ContainsKey(filePath) == false)
			return;

		uint latestVersion = (latestInfo.ContainsKey(filePath)) ? System.Convert.ToUInt32(latestInfo[filePath]) : 0;
		uint version = System.Convert.ToUInt32(PlayerPrefs.GetString(filePath, "0"));

		if (latestVersion <= version)
			return;

		PlayerPrefs.SetString(filePath, latestVersion.ToString());
	}

	/// <summary>
	/// Forgets all in-flight keys, which lets any coroutine waiting on a path continue.
	/// </summary>
	public void ClearDownloadingDic() {
		DownloadingDic.Clear();
	}

	public void DeleteAllMovieFile() {
		if (Directory.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie")) {
			Directory.Delete(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie", true);
		}
	}

	/// <summary>
	/// Releases every cue sheet, including each BGM sheet, and unbinds the sound files before the
	/// Sound folder is deleted recursively.
	/// </summary>
	public void DeleteAllSoundFile() {
		Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
        Singleton<CriSoundLoader>.Instance.RemoveAllCueSheet();
        //BGMシートを解放
        foreach (string bgmName in CriSoundModel.BGMName) {
            Singleton<CriSoundLoader>.Instance.RemoveCueSheet(bgmName);
		}

		Singleton<CriSoundInstaller>.Instance.AllUnbindSound();

		if (Directory.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound")) {
			Directory.Delete(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound", true);
		}
		
		// サウンドキャッシュ削除
		if (!Directory.Exists(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound")) {
			return;
		}

		if (CacheManager.SoundVersionData == null) {
			return;
		}
		
		foreach (string file in Directory.GetFiles(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound")) {
			string fileName = file.Replace(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Sound\\", string.Empty);
			if (!CacheManager.SoundVersionData.ContainsKey(fileName)) {
				File.Delete(file);
			}
		}
	}
}
