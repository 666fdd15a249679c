// Stand-in for the game's API server: answers the start's server check and login with plain values, 404 for any other path.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

static class Program
{
	static void Main()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
		// The "data" of each answer, by the end of the request's path.
		Dictionary<string, string> answers = new Dictionary<string, string>
		{
			// The server check (LogoManager.CheckServer): the API and the chat on this machine, the first graphics settings.
			{ "api/check/app", "{\"api_url\":\"" + url + "\",\"chat_url\":\"" + url.TrimEnd('/') + "\",\"hit_effect\":1,\"damage_label\":1,\"screen_half\":0,\"graphic_half\":0,\"init_light_weight\":0}" },
			// The login (LogoManager.CheckTitle): to the title screen.
			{ "api/user/login", "{\"title\":1}" },
		};
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		Console.WriteLine("Game server stand-in at " + url);
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			string path = ctx.Request.Url.AbsolutePath, data = null;
			foreach (KeyValuePair<string, string> a in answers) if (path.EndsWith(a.Key)) data = a.Value;
			Console.WriteLine((data == null ? "404 " : "200 ") + path);
			byte[] body = Encoding.UTF8.GetBytes(data == null ? "" : "{\"returnCode\":\"0\",\"data\":" + data + "}");
			ctx.Response.StatusCode = data == null ? 404 : 200;
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
	}
}
