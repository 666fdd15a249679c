// Stand-in for the native storage check plug-in (DiskSpace): it answers from the free space of the drive that holds the app's data.
using System.IO;
using UnityEngine;

public static class DiskSpace
{
	public static bool isMaxStorage(long bytes)
	{
		try { return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace <= bytes; }
		catch (System.Exception) { return false; }
	}
}
