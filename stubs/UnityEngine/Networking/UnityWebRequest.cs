// Stand-in for Unity (UnityEngine.Networking): UnityWebRequest with its download/upload handlers, real HTTP over HttpClient.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data => m_Data;
		public string text => m_Data == null ? null : HttpCall.Text(m_Data);
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;
		public byte[] data => m_Data;
		public string contentType { get; set; }
		public void Dispose() { }
	}
	public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_Data = data; } }

	public class UnityWebRequest : IDisposable
	{
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		HttpCall call;
		public string url { get; set; }
		public string method { get; set; } = "GET";
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public UnityWebRequest(string url, string method, DownloadHandler d, UploadHandler u) { this.url = url; this.method = method; downloadHandler = d; uploadHandler = u; }
		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Post(string uri, WWWForm form)
		{
			var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
			foreach (var h in form.headers) r.SetRequestHeader(h.Key, h.Value);
			return r;
		}
		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
		public AsyncOperation Send() => SendWebRequest();
		public AsyncOperation SendWebRequest()
		{
			if (uploadHandler?.contentType != null && !requestHeaders.ContainsKey("Content-Type")) requestHeaders["Content-Type"] = uploadHandler.contentType;
			call = new HttpCall(method, url, uploadHandler?.data, requestHeaders);
			return new AsyncOperation(() => isDone);
		}
		public bool isDone
		{
			get
			{
				if (call == null || !call.done) return false;
				if (downloadHandler != null && downloadHandler.m_Data == null) downloadHandler.m_Data = call.bytes ?? new byte[0];
				return true;
			}
		}
		public string error => isDone ? call.error : null;
		public bool isNetworkError => isDone && call.error != null && call.code == 0;
		public bool isHttpError => isDone && call.code >= 400;
		public long responseCode => isDone ? call.code : -1;
		public string GetResponseHeader(string name) => isDone && call.headers.TryGetValue(name, out var v) ? v : null;
		public void Dispose() { }
	}
}
