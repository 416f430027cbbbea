// Stand-in for the Unity engine: PlayerPrefs, kept as JSON in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object s_lock = new object();
		static Store s_store;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Store Data
		{
			get
			{
				if (s_store == null)
				{
					string path = FilePath;
					s_store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
				}
				return s_store;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_lock)
			{
				int v;
				return Data.Ints.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			lock (s_lock)
			{
				float v;
				return Data.Floats.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (s_lock)
			{
				string v;
				return Data.Strings.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static void SetInt(string key, int value)
		{
			lock (s_lock)
			{
				Remove(key);
				Data.Ints[key] = value;
				// Each Set writes the whole file at once, while Unity keeps changes in memory
				// until Save or quit.
				Write();
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_lock)
			{
				Remove(key);
				Data.Floats[key] = value;
				Write();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_lock)
			{
				Remove(key);
				Data.Strings[key] = value ?? "";
				Write();
			}
		}

		public static void DeleteAll()
		{
			lock (s_lock)
			{
				s_store = new Store();
				Write();
			}
		}

		public static void Save()
		{
			lock (s_lock)
			{
				Write();
			}
		}

		static void Remove(string key)
		{
			Data.Ints.Remove(key);
			Data.Floats.Remove(key);
			Data.Strings.Remove(key);
		}

		static void Write()
		{
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(Data));
		}
	}
}
