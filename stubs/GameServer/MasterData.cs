// Stand-in for the game server's master data: the plain JSON files in the data folder, read as MiniJSON reads them.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public class MasterData
	{
		readonly Dictionary<string, object> files = new Dictionary<string, object>();

		public string Folder { get; private set; }

		public MasterData(string folder)
		{
			Folder = folder;
			if (!Directory.Exists(folder))
			{
				throw new DirectoryNotFoundException("master data folder not found: " + folder);
			}
			foreach (string path in Directory.GetFiles(folder, "*.json"))
			{
				object value = MiniJSON.Json.Deserialize(File.ReadAllText(path));
				if (value == null)
				{
					throw new InvalidDataException("not JSON: " + path);
				}
				files[Path.GetFileNameWithoutExtension(path)] = value;
			}
		}

		// A fresh copy of a file's top object (callers may change what they get).
		public Dictionary<string, object> Get(string name)
		{
			object value;
			if (!files.TryGetValue(name, out value)) return new Dictionary<string, object>();
			return (Dictionary<string, object>)MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(value));
		}

		public bool Has(string name)
		{
			return files.ContainsKey(name);
		}

		public static Dictionary<string, object> Dict(object o)
		{
			return o as Dictionary<string, object> ?? new Dictionary<string, object>();
		}

		public static List<object> List(object o)
		{
			return o as List<object> ?? new List<object>();
		}

		public static long Long(object o, long fallback = 0)
		{
			if (o is long) return (long)o;
			if (o is double) return (long)(double)o;
			if (o is string && long.TryParse((string)o, out long v)) return v;
			return fallback;
		}
	}
}
