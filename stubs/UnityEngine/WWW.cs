// Stand-in for Unity (UnityEngine): WWW and WWWForm (url-encoded fields) doing real HTTP over HttpClient (a poll of isDone waits for the answer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal sealed class HttpCall
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		public byte[] bytes;
		public string error;
		public long code;
		public bool done { get { try { task.Wait(); } catch (AggregateException) { } return true; } }
		public HttpCall(string method, string url, byte[] body, IDictionary<string, string> reqHeaders) { task = Run(method, url, body, reqHeaders); }
		async Task Run(string method, string url, byte[] body, IDictionary<string, string> reqHeaders)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://"))
				{
					var path = url.Contains("://") ? new Uri(url).LocalPath : url;
					bytes = await File.ReadAllBytesAsync(path).ConfigureAwait(false); code = 200; return;
				}
				using (var req = new HttpRequestMessage(new HttpMethod(method), url))
				{
					if (body != null) req.Content = new ByteArrayContent(body);
					if (reqHeaders != null)
						foreach (var h in reqHeaders)
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) { req.Content ??= new ByteArrayContent(new byte[0]); req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
					using (var resp = await client.SendAsync(req).ConfigureAwait(false))
					{
						code = (long)resp.StatusCode;
						bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!resp.IsSuccessStatusCode) error = code + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e) { error = (e.InnerException ?? e).Message; }
		}
		public static string Text(byte[] b) => b == null ? "" : Encoding.UTF8.GetString(b).TrimStart('\uFEFF');
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly HttpCall call;
		public string url { get; }
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			call = new HttpCall(postData == null ? "GET" : "POST", url, postData, headers);
		}
		/// <summary>
		/// Unlike Unity, where isDone returns at once, reading it here blocks until the request
		/// ends, so it is always true and progress always 1.
		/// </summary>
		public bool isDone => call.done;
		public float progress => isDone ? 1f : 0f;
		public string error => isDone ? call.error : null;
		public byte[] bytes => isDone && call.bytes != null ? call.bytes : new byte[0];
		public int bytesDownloaded => bytes.Length;
		public string text => isDone ? HttpCall.Text(call.bytes) : "";
		public override bool keepWaiting => !isDone;
		public void Dispose() { }
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in fields) sb.Append(sb.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
