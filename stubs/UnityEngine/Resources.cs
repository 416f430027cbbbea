// Stand-in for the Unity engine: Resources; text assets come from Engine.ResourcesDir (an empty <path>.png there marks a
// texture), anything else is a blank placeholder.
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
			// An empty <path>.png marks a texture, as a bundle's .png entry does: an untyped load gives it blank.
			if (systemTypeInstance == typeof(Object) && File.Exists(Path.Combine(Engine.ResourcesDir, path + ".png"))) o = Assets.Make(path, typeof(Texture2D), null);
			else o = Assets.Make(path, systemTypeInstance, ReadText(path));
			if (o != null) loaded[key] = o;
			return o;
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
