// Stand-in for the native clipboard plug-in (ClipBoard): the device clipboard is a text kept in memory.
public static class ClipBoard
{
	static string text = "";
	public static void ExportString(string s) { text = s ?? ""; }
}
