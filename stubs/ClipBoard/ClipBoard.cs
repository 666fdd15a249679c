// Stand-in for the native clipboard plug-in (ClipBoard): there is no device clipboard, so nothing is copied.
public static class ClipBoard
{
	public static void ExportString(string s) { }
}
