// Stand-in for the game's asset server: the bundle index (plain text lines) and the bundles, each a zip of its text assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public class AssetServer
	{
		// name -> zip bytes; the index lists each as "name.bndl,All,size,1,-,crc" (name, category, size, timestamp, hash, crc).
		readonly SortedDictionary<string, byte[]> bundles = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
		// name -> the game's bundle category when bundles.txt gives one (art the game counts as a download: DesignWork3D/2D, SoundWork).
		readonly Dictionary<string, string> categories = new Dictionary<string, string>();
		readonly byte[] index;
		// Clip name pattern -> its "<clip>.anim" entry (clips.txt: its length and events, a line each).
		readonly List<KeyValuePair<Regex, string>> clipData = new List<KeyValuePair<Regex, string>>();

		public AssetServer(MasterData masters)
		{
			string folder = Path.Combine(masters.Folder, "bundles");
			List<string> names = new List<string>();
			string list = Path.Combine(masters.Folder, "bundles.txt");
			if (File.Exists(list))
			{
				foreach (string raw in File.ReadAllLines(list))
				{
					string[] words = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length > 0) names.Add(words[0]);
					if (words.Length > 1) categories[words[0]] = words[1];
				}
			}
			if (Directory.Exists(folder))
			{
				foreach (string dir in Directory.GetDirectories(folder)) names.Add(Path.GetFileName(dir));
			}
			// Each character's icon bundle (the game asks for "<modelId>_icn").
			foreach (KeyValuePair<string, object> c in masters.Get("characters"))
			{
				names.Add(MasterData.Dict(c.Value)["modelId"] + "_icn");
				categories.TryAdd(MasterData.Dict(c.Value)["modelId"] + "_icn", "DesignWork2D");
			}
			string clips = Path.Combine(masters.Folder, "clips.txt");
			if (File.Exists(clips))
			{
				foreach (string raw in File.ReadAllLines(clips))
				{
					string[] words = raw.Split('#')[0].Split('\t', 2);
					if (words.Length == 2) clipData.Add(new KeyValuePair<Regex, string>(new Regex("^(" + words[0] + ")$"), words[1].Replace(';', '\n')));
				}
			}
			foreach (string name in names)
			{
				if (!bundles.ContainsKey(name)) bundles[name] = Zip(Path.Combine(folder, name));
			}

			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, byte[]> b in bundles)
			{
				sb.Append(b.Key).Append(".bndl,").Append(categories.GetValueOrDefault(b.Key, "All")).Append(',').Append(b.Value.Length).Append(",1,-,").Append(Crc(b.Value)).Append('\n');
			}
			index = Encoding.UTF8.GetBytes(sb.ToString());
		}

		// The animation clips as the game names them (ModelCreator, ModelStaticData): a character's "<weapon>_<gender>_<anim>"
		// and the common "com_*" (each with its head's "_h"), a unit's "<unit>_<idle|run|attack|die>", a castle's
		// "<state>_<move_loop|hit|changeN>", the pandora box's, the evolution production's "evolution_*".
		static readonly Regex Clip = new Regex(@"^((s|l|h|b|g|w)_[mf]_.+|com_.+|.+_(idle|run|attack|die)|\d\d_(move_loop|hit|change\d)|gatagata_loop|open_(good|bad)|tap_reaction|evolution_.+)$");

		// A zip of the folder's files by name; with no folder (an art bundle) it is empty, but for an animation bundle
		// (Clip): one entry "<name>.anim", which the engine reads as a clip of that name (clips.txt's data, else blank).
		byte[] Zip(string dir)
		{
			using (MemoryStream m = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
				{
					if (Directory.Exists(dir))
					{
						List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
						files.Sort(StringComparer.Ordinal);
						foreach (string f in files)
						{
							ZipArchiveEntry e = zip.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/'));
							e.LastWriteTime = new DateTimeOffset(2017, 1, 1, 0, 0, 0, TimeSpan.Zero);
							using (Stream s = e.Open())
							{
								byte[] bytes = File.ReadAllBytes(f);
								s.Write(bytes, 0, bytes.Length);
							}
						}
					}
					else if (Clip.IsMatch(Path.GetFileName(dir)))
					{
						ZipArchiveEntry e = zip.CreateEntry(Path.GetFileName(dir) + ".anim");
						e.LastWriteTime = new DateTimeOffset(2017, 1, 1, 0, 0, 0, TimeSpan.Zero);
						KeyValuePair<Regex, string> data = clipData.Find(c => c.Key.IsMatch(Path.GetFileName(dir)));
						using (StreamWriter w = new StreamWriter(e.Open())) w.Write(data.Value ?? "");
					}
				}
				return m.ToArray();
			}
		}

		// The bundle's version number for the game's cache: changes when the content does.
		static uint Crc(byte[] bytes)
		{
			uint h = 2166136261;
			foreach (byte b in bytes) h = (h ^ b) * 16777619;
			return h & 0x7fffffff;
		}

		public async Task Handle(HttpContext ctx)
		{
			string path = ctx.Request.Path.Value ?? "";
			string file = path.Substring(path.LastIndexOf('/') + 1);
			byte[] body = null;
			if (file.EndsWith(".pbdl") || file == "BundleFileList.txt")
			{
				body = index;
				ctx.Response.ContentType = "text/plain";
			}
			else if (file.EndsWith(".bndl"))
			{
				// "<name>_<crc>.bndl": the game puts the index's crc into the file name.
				string name = file.Substring(0, file.Length - 5);
				int us = name.LastIndexOf('_');
				if (us > 0 && ulong.TryParse(name.Substring(us + 1), out ulong crc) && bundles.ContainsKey(name.Substring(0, us)))
				{
					name = name.Substring(0, us);
				}
				bundles.TryGetValue(name, out body);
				ctx.Response.ContentType = "application/octet-stream";
			}
			if (body == null)
			{
				ctx.Response.StatusCode = 404;
				return;
			}
			ctx.Response.StatusCode = 200;
			await ctx.Response.Body.WriteAsync(body, 0, body.Length);
		}
	}
}
