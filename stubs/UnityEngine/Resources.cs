// Stand-in for the Unity engine: Resources; text assets come from Engine.ResourcesDir, anything else is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", "" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object o;
			if (loaded.TryGetValue(key, out o) && o) return o;
			o = Blank(path, systemTypeInstance) ?? Assets.Make(path, systemTypeInstance, ReadText(path));
			if (o != null) loaded[key] = o;
			return o;
		}

		// A file of a kind of art (path.png, .anim, .mat, .ttf; empty) is a blank asset of that kind, as a bundle's entry is.
		static Object Blank(string path, Type type)
		{
			foreach (KeyValuePair<string, Type> kind in AssetBundle.kinds)
			{
				if (!type.IsAssignableFrom(kind.Value) || !File.Exists(Path.Combine(Engine.ResourcesDir, path + kind.Key))) continue;
				Object blank = Engine.Create(kind.Value) as Object;
				if (blank != null) blank.name = Placeholders.LastPart(path);
				return blank;
			}
			return null;
		}

		static byte[] ReadText(string path)
		{
			string dir = Engine.ResourcesDir;
			foreach (string ext in textExtensions)
			{
				string file = Path.Combine(dir, path + ext);
				if (File.Exists(file)) return File.ReadAllBytes(file);
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		internal static void ClearCache()
		{
			foreach (Object o in loaded.Values) o.destroyed = true;
			loaded.Clear();
		}
	}
}
