/*
 * Reads and writes game data under the persistent data path: binary IStorageBaseClass records go
 * in the storage subdirectory, and UTF-8 chat text goes in the chat subdirectory. dataPath is a
 * shared static that Save, Load, SaveAppend, SaveFirstLine and LoadLast refresh from
 * GameDataManager, while delete, DeleteChatFile and deleteDirectory use whatever value it last
 * held. On Android, Load can set a flag and then move files from an older external-storage folder
 * into the current path; DeleteAndroidDirectory later removes the old subfolders and clears the
 * flag. Most I/O failures are swallowed, so callers get no exception.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

public static class Storage
{
	/// <summary>
	/// Stays empty until one of the refreshing methods runs; paths are joined by plain
	/// concatenation with the slash-wrapped subdirectory names.
	/// </summary>
	static string dataPath = string.Empty;
    /// <summary>
    /// Assigned only by the Android checks, so DeleteAndroidDirectory needs one of them to have run
    /// in the same session.
    /// </summary>
    static string oldDataPath = string.Empty;

	/// <summary>
	/// Returns quietly when the folder does not exist.
	/// </summary>
	public static void DeleteDirectory(string stDirPath)
	{
		if (!Directory.Exists(stDirPath)) { return; }
		DeleteDirectory(new DirectoryInfo(stDirPath));
	}
	/// <summary>
	/// Clears the read-only attribute on each file, recurses into each subfolder, clears the
	/// attribute on this folder too, and only then deletes recursively, because read-only entries
	/// can make Delete fail.
	/// </summary>
	public static void DeleteDirectory( DirectoryInfo hDirectoryInfo )
	{
		foreach (FileInfo hFileInfo in hDirectoryInfo.GetFiles())
		{
			if ((hFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				hFileInfo.Attributes = FileAttributes.Normal;
			}
		}

		foreach (DirectoryInfo hDirInfo in hDirectoryInfo.GetDirectories())
		{
			DeleteDirectory(hDirInfo);
		}

		if ((hDirectoryInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
		{
			hDirectoryInfo.Attributes = FileAttributes.Directory;
		}

		hDirectoryInfo.Delete(true);
	}

	/// <summary>
	/// ディレクトリ削除メソッド
	/// </summary>
	/// <param name="dirName">削除するディレクトリ名</param>
	public static void deleteDirectory(string dirName)
	{
		// This delete is non-recursive, so it succeeds only on an empty folder; otherwise the
		// IOException reaches the caller.
		if (Directory.Exists(dataPath + dirName))
		{
			Directory.Delete(dataPath + dirName);
		}
	}

	/// <summary>
	/// A missing folder or file is a no-op.
	/// </summary>
	public static void delete(string fileName)
	{
		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE]))
		{
			return;
		}
		
		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE] + fileName;

		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	public static void DeleteChatFile(string fileName)
	{
		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]))
		{
			return;
		}
		
		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT] + fileName;
		// Delete errors, such as a file held open elsewhere, are ignored.
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch (Exception) {}
	}

	/// <summary>
	/// 指定ファイルに保存する
	/// </summary>
	/// <param name="data">保存するデータ</param>
	/// <param name="fileName">保存するファイル名</param>
	public static void Save(IStorageBaseClass data, string fileName)
	{
		dataPath = Singleton<GameDataManager>.Instance.GetPersistentDataPath();

		// The folder is created on demand so that the first save can open its file.
		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE]))
		{
			Directory.CreateDirectory(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE]);
		}

		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE] + fileName;

		// FileMode.Create truncates an existing file before data.save writes to it, and
		// FileShare.None makes the open fail while another handle holds the file. Any exception,
		// whether from the open or from data.save, is swallowed, so the caller cannot tell whether
		// the write happened.
		try
		{
			//ファイルを使った際にロック状態になってないか判定します
			using (var stream = File.Open(path, FileMode.Create,FileAccess.ReadWrite,FileShare.None))
			using (var writer = new BinaryWriter(stream))
			{
				lock(stream) {
					//オブジェクトをタグと値の
					//セットにして出力する
					data.save(writer);


					//もしファイルクローズが出来なかった場合は保存していないのでバグになります
					stream.Close();
				}
			}
		}
		catch { }
	}

	/// <summary>
	/// Append mode creates the chat file if it is missing; the encoding writes no byte-order mark,
	/// which matches the UTF-8 decoding that LoadLast and SaveFirstLine use.
	/// </summary>
	public static void SaveAppend(MessageStorageData data, string fileName)
	{
		dataPath = Singleton<GameDataManager>.Instance.GetPersistentDataPath();

		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]))
		{
			Directory.CreateDirectory(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]);
		}

		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT] + fileName;

		try
		{
			UTF8Encoding SJIS = new UTF8Encoding(false);
			using (var sw = new StreamWriter(path, true, SJIS))
			{
				data.SaveAppendText(sw);
			}
		}
		catch { }
	}

	/// <summary>
	/// Rewrites a chat file through a sibling file named "temp" plus fileName: AppendFirstLine
	/// reads the original and writes the new content to the temp file, and the temp file then
	/// replaces the original. It returns false and leaves the original unchanged if the original is
	/// missing or reading or writing fails. Errors from the later Copy and Delete are not caught.
	/// </summary>
	public static bool SaveFirstLine(MessageStorageData data, string fileName)
	{
		dataPath = Singleton<GameDataManager>.Instance.GetPersistentDataPath();

		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]))
		{
			Directory.CreateDirectory(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]);
		}

		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT] + fileName;
		var tempPath = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT] + "temp" + fileName;

		try
		{
			UTF8Encoding SJIS = new UTF8Encoding(false);
			using (var rd = new StreamReader(path, SJIS))
			using (var sw = new StreamWriter(tempPath, false, SJIS))
			{
				data.AppendFirstLine(rd, sw);
			}
		}
		catch (Exception)
		{
			return false;
		}
		
		// Runs only after both streams are disposed, so the temp file is complete and the original
		// is no longer open.
		File.Copy(tempPath, path, true);
		File.Delete(tempPath);
		
		return true;
	}

	/// <summary>
	/// 指定ファイルから復元する
	/// </summary>
	/// <param name="cData">格納するデータ</param>
	/// <param name="fileName">保存されているファイル名</param>
	public static void Load(IStorageBaseClass cData, string fileName)
	{
		dataPath = Singleton<GameDataManager>.Instance.GetPersistentDataPath();

		// The Android check only sets the AndroidUpdata flag; the files are moved in
		// CreateStorageDirectory.
		if (Application.platform == RuntimePlatform.Android)
		{
			CheckAndroidDirectory();
		}

		// While the flag is set, migration runs on every Load even if the storage folder already
		// exists, until DeleteAndroidDirectory removes the key.
		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE]) || PlayerPrefs.HasKey ( "AndroidUpdata" ) )
		{
			CreateStorageDirectory();
		}

		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE] + fileName;

		// A missing file (FileMode.Open) or a read error is swallowed, and cData keeps whatever
		// load filled in before the failure.
		try
		{
			using (var stream = File.Open(path, FileMode.Open))
			using (var reader = new BinaryReader(stream))
			{
				lock(stream) {
					//読み取ったデータを
					//各パラメータに計算して格納する
					cData.load(reader);
					
					stream.Close();
				}
			}
		}
		catch{ }
	}

	/// <summary>
	/// Android側ディレクトリの変更を検知
	/// </summary>
	public static void CheckAndroidDirectory()
	{
		using ( AndroidJavaClass cls = new AndroidJavaClass( "android.os.Environment" ) )
		{
			using( AndroidJavaObject ajoPath = cls.CallStatic<AndroidJavaObject>( "getExternalStorageDirectory" ))
			{
				oldDataPath = ajoPath.Call<string>( "toString" ) +  "/Android/data/com.dorbetor.sokulibe";

				// Migration is requested only when the current dataPath is not the old files
				// folder and that old folder still exists.
				if (dataPath != (oldDataPath + "/files") && Directory.Exists(oldDataPath + "/files"))
				{
					PlayerPrefs.SetInt("AndroidUpdata", 1);
				}
			}
		}
	}

	/// <summary>
	/// ストレージディレクトリ作成
	/// </summary>
	public static void CreateStorageDirectory()
	{

		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE]))
		{
			Directory.CreateDirectory(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.STORAGE]);
		}

		// Without the flag, only the folder is created and the Android-specific calls below are
		// skipped.
		if (!PlayerPrefs.HasKey ( "AndroidUpdata" ) )
		{
			return;
		}
		
		using ( AndroidJavaClass cls = new AndroidJavaClass( "android.os.Environment" ) )
		{
			using( AndroidJavaObject ajoPath = cls.CallStatic<AndroidJavaObject>( "getExternalStorageDirectory" ))
			{
				oldDataPath = ajoPath.Call<string>( "toString" ) +  "/Android/data/com.dorbetor.sokulibe";

				// Top-level files move into dataPath itself rather than the storage subfolder;
				// subfolders keep their names and are moved file by file through DirectoryCopy.
				string[] files = Directory.GetFiles(oldDataPath + "/files");
				foreach(var file in files)
				{
					File.Move(file, dataPath + Path.GetFileName(file));
				}

				string[] dirs = Directory.GetDirectories(oldDataPath + "/files");
				foreach(var dir in dirs)
				{	
					DirectoryCopy ( dir, dataPath + "/" + Path.GetFileName(dir) );
				}
			}
		}
	}
	
	/// <summary>
	/// AndroidStorageDirectory 削除
	/// </summary>
	public static void DeleteAndroidDirectory()
	{
		// Deletes every subfolder of the old path recursively and then clears the flag; files
		// directly inside oldDataPath are kept.
		if (!PlayerPrefs.HasKey ( "AndroidUpdata" ) )
		{
			return;
		}

		string[] dirs = Directory.GetDirectories(oldDataPath);
		foreach(var dir in dirs)
		{
		   Directory.Delete(dir, true);
		}

		PlayerPrefs.DeleteKey("AndroidUpdata");
	}

	/// <summary>
	/// ディレクトリコピー
	/// </summary>
	/// <param name="sourceDirName">sourceDirName</param>
	/// <param name="destDirName">destDirName</param>
	private static void DirectoryCopy(string sourceDirName, string destDirName)
    {
        // Moves files rather than copying them: each source file replaces any destination file
        // with the same name, then each subfolder is handled recursively, so the source tree is
        // left with empty folders.
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);
 
        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }
 
        DirectoryInfo[] dirs = dir.GetDirectories();

        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }
 
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
			if ( File.Exists ( temppath ) ) { File.Delete ( temppath ); }

            file.MoveTo ( temppath );
        }
 
        foreach (DirectoryInfo subdir in dirs)
        {
            string temppath = Path.Combine(destDirName, subdir.Name);
            DirectoryCopy(subdir.FullName, temppath);
        }
    }

	/// <summary>
	/// 指定ファイルの末尾から指定行数取得
	/// </summary>
	/// <param name="loadCount">取得する行数</param>
	/// <param name="data">格納するデータ</param>
	/// <param name="fileName">保存されているファイル名</param>
	public static bool LoadLast(int loadCount,MessageStorageData data, string fileName)
	{
		// The scan looks for one more newline than the number of lines wanted and starts reading
		// just after it. E.g. loadCount 2 on the file "a\nb\nc\n" targets 3 newlines; the third is
		// found after a, so "b\nc\n" is loaded.
		loadCount++;
		// The file is read backwards in 32-byte blocks; cnt counts the blocks already scanned and
		// count counts the newlines found so far.
		int bufferSize = 32;
		byte[] buffer = new byte[bufferSize];
		int count = 0;
		byte target = (byte)0x0A;
		target = (byte)0x0A;

		dataPath = Singleton<GameDataManager>.Instance.GetPersistentDataPath();

		if (!Directory.Exists(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]))
		{
			Directory.CreateDirectory(dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT]);
		}

		var path = dataPath + GameDirectory.dirName[GameDirectory.DIR_NAME.CHAT] + fileName;

		try{
			using (var stream = new FileStream(path, FileMode.Open))
			{
				var cnt = 0;
				while(true)
				{
					// Once every byte has been scanned without reaching the target, the whole file
					// is loaded and true signals that the start of the file was reached.
					if (stream.Length <= (cnt * bufferSize))
					{
						stream.Seek(0, SeekOrigin.Begin);

						var enc = new System.Text.UTF8Encoding(false);
						using (var reader = new StreamReader(stream, enc))
						{
							data.LoadText(reader.ReadToEnd());
						}

						return true;
					}

					// offset is the distance from the end of the file to the start of this block,
					// capped at the file length so the last block read can be partial. E.g. for a
					// 70-byte file, cnt 0 reads bytes 38-69, cnt 1 reads 6-37, and cnt 2 has
					// offset 70 and size 6, reading bytes 0-5.
					var offset = Math.Min((int)stream.Length, (cnt + 1) * bufferSize);

					stream.Seek(-offset, SeekOrigin.End );
					var size = offset - bufferSize * cnt;
					int j = 0;
					// Read may return fewer bytes than requested, so it is repeated until the
					// block is filled.
					while (j < size)
					{
						j += stream.Read(buffer, j, size - j);
					}

					// Each block is scanned from its last byte backwards, so newlines are counted
					// in order from the end of the file across all blocks.
					for (int i = (size - 1); i >= 0; --i)
					{
						if (buffer[i] == target)
						{
							count++;
							if (count == loadCount)
							{
								// -offset + i is the newline's position measured from the end, so
								// +1 starts just past it; false then means only the tail of the
								// file was loaded.
								stream.Seek(-offset + i +1, SeekOrigin.End );
								
								var enc = new System.Text.UTF8Encoding(false);
								using (var reader = new StreamReader(stream, enc))
								{
									data.LoadText(reader.ReadToEnd());
								}
								
								return false;
							}
						}
					}

					cnt++;
				}
			}
		}
		catch{
			// A missing file or any other exception also returns true, and LoadText may not have
			// been called.
			return true;
		}
	}
}
