// Stand-in for Unity (UnityEngine): Debug logging (to standard error), LogType and UnityException.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public class UnityException : Exception { }

	public static class Debug
	{
		internal static void Write(LogType t, object m, string trace = "")
		{
			var s = m == null ? "Null" : m.ToString();
			Console.Error.WriteLine(t == LogType.Log ? s : "[" + t + "] " + s);
			Application.RaiseLog(s, trace, t);
		}
		public static void Log(object m) { Write(LogType.Log, m); }
		public static void LogWarning(object m) { Write(LogType.Warning, m); }
		public static void LogError(object m) { Write(LogType.Error, m); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
	}
}
