// Stand-in for UnityEngine.PlayerPrefs: kept in memory, read from and written to <Engine.dataPath>/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static Store s_store;
		static string FilePath => Path.Combine(Engine.dataPath, "playerprefs.json");
		static Store S => s_store ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();

		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; }
		public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

		/// <summary>
		/// Save writes the whole store as indented JSON to a file under Engine.dataPath, whereas
		/// Unity keeps PlayerPrefs in platform storage, such as the registry on Windows.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Engine.dataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
		}
		internal static void Reset() => s_store = null;
	}
}
