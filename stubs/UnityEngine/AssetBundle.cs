// Stand-in for the Unity engine: an asset bundle, a zip of its text assets by name (made by StandIn.Engine.LoadAssetBundle).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		AssetBundle()
		{
		}

		internal static AssetBundle FromBytes(byte[] bytes)
		{
			if (bytes == null) return null;
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (Stream s = e.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							bundle.entries.Add(new KeyValuePair<string, byte[]>(e.FullName, m.ToArray()));
						}
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		byte[] Entry(string name)
		{
			if (name == null) return null;
			string n = name.ToLowerInvariant();
			foreach (KeyValuePair<string, byte[]> e in entries)
			{
				string full = e.Key.ToLowerInvariant();
				if (full == n || Placeholders.LastPart(full) == n || Path.GetFileName(full) == n) return e.Value;
				int dot = full.LastIndexOf('.');
				if (dot > 0 && full.Substring(0, dot) == n) return e.Value;
			}
			return null;
		}

		public Object mainAsset
		{
			get { return entries.Count == 0 ? null : LoadAsset(entries[0].Key, typeof(TextAsset)); }
		}

		public bool Contains(string name)
		{
			return Entry(name) != null;
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			string key = name + "|" + type.FullName;
			Object o;
			if (loaded.TryGetValue(key, out o) && o) return o;
			o = Assets.Make(name, type, Entry(name));
			if (o != null) loaded[key] = o;
			return o;
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets(typeof(Object));
		}

		public Object[] LoadAllAssets(Type type)
		{
			List<Object> all = new List<Object>();
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (KeyValuePair<string, byte[]> e in entries) all.Add(LoadAsset(e.Key, typeof(TextAsset)));
			}
			Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), all.Count);
			for (int i = 0; i < all.Count; i++) arr.SetValue(all[i], i);
			return (Object[])arr;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in loaded.Values) o.destroyed = true;
			}
			loaded.Clear();
			destroyed = true;
		}
	}
}
