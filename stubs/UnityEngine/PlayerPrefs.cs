// Stand-in for Unity (UnityEngine): PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store { public Dictionary<string, int> i { get; set; } = new(); public Dictionary<string, float> f { get; set; } = new(); public Dictionary<string, string> s { get; set; } = new(); }
		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Store Data
		{
			get
			{
				if (store == null)
				{
					try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; } catch (JsonException) { }
					store ??= new Store();
				}
				return store;
			}
		}
		static void Remove(string key) { Data.i.Remove(key); Data.f.Remove(key); Data.s.Remove(key); }
		/// <summary>
		/// Each setter writes the file at once here; Unity writes to disk only on Save or at quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Data.i[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Data.f[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.s[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => Data.i.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Data.f.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.s.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => Data.i.ContainsKey(key) || Data.f.ContainsKey(key) || Data.s.ContainsKey(key);
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
	}
}
