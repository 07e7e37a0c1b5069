// Stand-in for Unity's PlayerPrefs: kept in playerprefs.json in the folder named by UNITY_PLAYERPREFS_DIR
// (default ~/.dragracerworld), read on first use and written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps every value in one store of three typed dictionaries, loaded from the file on first
	/// use; each Set first removes the key from all three and then writes the whole store to disk
	/// at once, unlike Unity, which writes only on Save or on quit.
	/// </summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;

		static string File
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dragracerworld");
				return Path.Combine(dir, "playerprefs.json");
			}
		}

		static Store Data
		{
			get
			{
				if (store == null) store = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(File)) : new Store();
				return store;
			}
		}

		// For tests: forget what was read, so the next call reads the file (or UNITY_PLAYERPREFS_DIR) again.
		public static void Reload() { store = null; }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(File));
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Data));
		}

		public static int GetInt(string key, int defaultValue = 0) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }
		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }
		static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
		public static void DeleteAll() { store = new Store(); Save(); }
	}
}
