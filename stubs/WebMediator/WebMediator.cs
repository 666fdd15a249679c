// Stand-in for the WebMediator web-view plug-in: no device web view, so the page state is kept but nothing is shown and no page sends a message.
using System.Collections;
using System.Collections.Generic;

public static class WebMediator
{
	public class WebMediatorMessage
	{
		public string path;
		public Hashtable args = new Hashtable();
	}

	static readonly Queue<WebMediatorMessage> messages = new Queue<WebMediatorMessage>();
	static bool installed, visible, clearCache;
	static string url;
	static int left, top, right, bottom;

	public static void Install() { installed = true; }
	public static void LoadUrl(string u) { url = u; }
	public static void SetMargin(int l, int t, int r, int b) { left = l; top = t; right = r; bottom = b; }
	public static void Show() { visible = installed; }
	public static void Hide() { visible = false; }
	public static bool IsVisible() => visible;
	public static void SetClearCache() { clearCache = true; }
	public static WebMediatorMessage PollMessage() => messages.Count > 0 ? messages.Dequeue() : null;
}
