// Stand-in for Unity (UnityEngine): Resources, AssetBundle and Caching; every asset they hand out is a blank placeholder.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>
		/// Unity returns null for a path with no asset; here every path yields a new blank object.
		/// </summary>
		internal static Object Blank(Type type, string path)
		{
			var name = Path.GetFileName(path ?? "");
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return GameObject.Asset(name);
			if (typeof(Component).IsAssignableFrom(type)) return GameObject.Asset(name).AddComponent(type);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			var o = (Object)Object.New(type);
			o.name = name;
			return o;
		}
		public static Object Load(string path) => Blank(typeof(GameObject), path);
		public static Object Load(string path, Type systemTypeInstance) => Blank(systemTypeInstance, path);
		public static T Load<T>(string path) where T : Object => (T)Blank(typeof(T), path);
		public static Object GetBuiltinResource(Type type, string path) => Blank(type, path);
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset => Resources.Blank(typeof(GameObject), name);
		public bool Contains(string name) => true;
		public Object LoadAsset(string name) => Resources.Blank(typeof(GameObject), name);
		public Object LoadAsset(string name, Type type) => Resources.Blank(type, name);
		public T LoadAsset<T>(string name) where T : Object => (T)Resources.Blank(typeof(T), name);
		public Object[] LoadAllAssets() => new Object[0];
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool CleanCache() => true;
	}
}
