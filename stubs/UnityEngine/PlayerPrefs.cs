// Part of a plain stand-in of the Unity engine: PlayerPrefs, kept in memory and saved to a JSON file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Saved settings by key. Save() writes them to persistentDataPath/playerprefs.json, which the
	/// first access after start (or after Engine.Reset) reads back. A key read as another type than
	/// it was set with gives the default.
	/// </summary>
	public static class PlayerPrefs
	{
		/// <summary>The file's shape: one map per value type.</summary>
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store sStore;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Store Prefs
		{
			get
			{
				if (sStore == null)
					sStore = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return sStore;
			}
		}

		public static void SetInt(string key, int value)
		{
			DeleteKey(key);
			Prefs.ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			DeleteKey(key);
			Prefs.floats[key] = value;
		}

		public static void SetString(string key, string value)
		{
			DeleteKey(key);
			Prefs.strings[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float value;
			return Prefs.floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Prefs.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Prefs.ints.Remove(key);
			Prefs.floats.Remove(key);
			Prefs.strings.Remove(key);
		}

		public static void DeleteAll()
		{
			sStore = new Store();
		}

		/// <summary>Writes every key to the file.</summary>
		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		/// <summary>Forgets the keys held in memory; the next access reads the file again.</summary>
		internal static void Reset()
		{
			sStore = null;
		}
	}
}
