// Stand-in for the Unity engine: an asset bundle, a zip of its text assets by name (made by StandIn.Engine.LoadAssetBundle);
// an entry whose extension names a kind (name.anim, .png, .mat, .ttf) is a blank asset of that kind for untyped loads.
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
		internal static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type> { { ".anim", typeof(AnimationClip) }, { ".png", typeof(Texture2D) }, { ".mat", typeof(Material) }, { ".ttf", typeof(Font) } };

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
			return Find(name).Value;
		}

		static Type Kind(string key)
		{
			Type t;
			return key != null && kinds.TryGetValue(Path.GetExtension(key).ToLowerInvariant(), out t) ? t : null;
		}

		KeyValuePair<string, byte[]> Find(string name)
		{
			if (name == null) return default(KeyValuePair<string, byte[]>);
			string n = name.ToLowerInvariant();
			foreach (KeyValuePair<string, byte[]> e in entries)
			{
				string full = e.Key.ToLowerInvariant();
				if (full == n || Placeholders.LastPart(full) == n || Path.GetFileName(full) == n) return e;
				int dot = full.LastIndexOf('.');
				if (dot > 0 && full.Substring(0, dot) == n) return e;
			}
			return default(KeyValuePair<string, byte[]>);
		}

		public Object mainAsset
		{
			// The first zip entry, read as a TextAsset, serves as the main asset in this stub;
			// Unity gives the main asset the bundle was built with.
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
			// An untyped load here takes its type from the entry's extension ("x.png" loads as
			// Texture2D, an unknown extension stays Object); Unity returns each asset as the type
			// it was stored with.
			if (type == typeof(Object)) type = Kind(Find(name).Key) ?? type;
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
			foreach (KeyValuePair<string, byte[]> e in entries)
			{
				Type k = Kind(e.Key);
				if (type.IsAssignableFrom(k ?? typeof(TextAsset))) all.Add(k == null ? LoadAsset(e.Key, typeof(TextAsset)) : LoadAsset(e.Key.Substring(0, e.Key.LastIndexOf('.')), k));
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
