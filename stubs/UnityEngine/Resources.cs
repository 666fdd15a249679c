// Stand-in for Unity (UnityEngine): Resources, AssetBundle and Caching; every asset they hand out is a blank placeholder.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	public static class Resources
	{
		internal static Object Blank(Type type, string path)
		{
			var name = Path.GetFileName(path ?? "");
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return GameObject.Asset(name);
			if (typeof(Component).IsAssignableFrom(type)) return GameObject.Asset(name).AddComponent(type);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			Object o;
			try { o = (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
			o.name = name;
			return o;
		}
		public static Object Load(string path) => Blank(typeof(GameObject), path);
		public static Object Load(string path, Type systemTypeInstance) => Blank(systemTypeInstance, path);
		public static T Load<T>(string path) where T : Object => (T)Blank(typeof(T), path);
		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(GameObject));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Blank(type, path) };
		public static Object GetBuiltinResource(Type type, string path) => Blank(type, path);
		public static T GetBuiltinResource<T>(string path) where T : Object => (T)Blank(typeof(T), path);
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset => Resources.Blank(typeof(GameObject), name);
		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;
		public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path);
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => LoadFromFile(path);
		public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : new AssetBundle();
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc) => LoadFromMemory(binary);
		public bool Contains(string name) => true;
		public Object LoadAsset(string name) => Resources.Blank(typeof(GameObject), name);
		public Object LoadAsset(string name, Type type) => Resources.Blank(type, name);
		public T LoadAsset<T>(string name) where T : Object => (T)Resources.Blank(typeof(T), name);
		public Object[] LoadAllAssets() => new Object[0];
		public T[] LoadAllAssets<T>() where T : Object => new T[0];
		public Object[] LoadAllAssets(Type type) => (Object[])Array.CreateInstance(type, 0);
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool enabled { get; set; } = true;
		public static bool CleanCache() => true;
		public static bool ClearCache() => true;
	}
}
