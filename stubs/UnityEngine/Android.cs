// Stand-in for Unity (UnityEngine): the Android Java bridge and device calls; each call is logged and returns a default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; Log("new", args); }
		protected void Log(string what, object[] args) { Debug.Log("[Android] " + className + "." + what + "(" + string.Join(", ", args ?? new object[0]) + ")"); }
		/// <summary>
		/// Unity returns the Java result; here an AndroidJavaObject result is a new logging stub,
		/// and any other type gets default(T).
		/// </summary>
		static T Default<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
		public void Call(string methodName, params object[] args) { Log(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Default<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Default<T>(methodName); }
		public T Get<T>(string fieldName) { Log("get " + fieldName, null); return Default<T>(fieldName); }
		public void Set<T>(string fieldName, T val) { Log("set " + fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName) { Log("get " + fieldName, null); return Default<T>(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
