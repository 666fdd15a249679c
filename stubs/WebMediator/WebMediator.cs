// Stand-in for the WebMediator web-view plug-in: no device web view, so the page address and whether it is shown are kept, but nothing is shown and no page sends a message.
using System.Collections;

public static class WebMediator
{
	public class WebMediatorMessage
	{
		public string path;
		public Hashtable args = new Hashtable();
	}

	static bool installed, visible;
	static string url;

	public static void Install() { installed = true; }
	public static void LoadUrl(string u) { url = u; }
	public static void SetMargin(int l, int t, int r, int b) { }
	public static void Show() { visible = installed; }
	public static void Hide() { visible = false; }
	public static bool IsVisible() => visible;
	public static void SetClearCache() { }
	public static WebMediatorMessage PollMessage() => null;
}
