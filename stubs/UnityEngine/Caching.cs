// Stand-in for the Unity engine: the cache of downloaded bundles, by file name and version under the data dir.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Caching
	{
		static string Folder
		{
			get { return Path.Combine(Engine.DataDir, "Caching"); }
		}

		// A bundle is known by its url's file name (no query), like the engine's cache.
		internal static string PathOf(string url, int version)
		{
			string name = url ?? "";
			int q = name.IndexOfAny(new char[] { '?', '#' });
			if (q >= 0) name = name.Substring(0, q);
			name = name.Substring(name.LastIndexOf('/') + 1);
			foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
			if (name.Length == 0 || name == "." || name == "..") name = "_";
			return Path.Combine(Folder, name, version.ToString());
		}

		public static bool ready
		{
			get { return true; }
		}

		public static long spaceOccupied
		{
			get
			{
				if (!Directory.Exists(Folder)) return 0;
				long total = 0;
				foreach (string f in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories)) total += new FileInfo(f).Length;
				return total;
			}
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
			return true;
		}

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(PathOf(url, version));
		}
	}
}
