// Stand-in for the Unity engine: the host map that points the game's server names at this machine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
	// Read once from the file named by env GAME_HOSTS: lines "name 127.0.0.1:port", '#' starts a comment.
	// A name maps with any port, or "name:port" maps that port only.
	public static class Hosts
	{
		static readonly object s_lock = new object();
		static Dictionary<string, string> s_map;

		static Dictionary<string, string> Map
		{
			get
			{
				lock (s_lock)
				{
					if (s_map == null)
					{
						s_map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						string file = Environment.GetEnvironmentVariable("GAME_HOSTS");
						if (!string.IsNullOrEmpty(file) && File.Exists(file))
						{
							foreach (string raw in File.ReadAllLines(file))
							{
								string line = raw;
								int hash = line.IndexOf('#');
								if (hash >= 0)
								{
									line = line.Substring(0, hash);
								}
								string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
								if (parts.Length >= 2)
								{
									s_map[parts[0]] = parts[1];
								}
							}
						}
					}
					return s_map;
				}
			}
		}

		public static void Set(string name, string hostAndPort)
		{
			lock (s_lock)
			{
				Map[name] = hostAndPort;
			}
		}

		static string Lookup(string host, int port)
		{
			lock (s_lock)
			{
				string target;
				if (Map.TryGetValue(host + ":" + port, out target) || Map.TryGetValue(host, out target))
				{
					return target;
				}
				return null;
			}
		}

		public static bool Resolve(string host, int port, out string newHost, out int newPort)
		{
			newHost = host;
			newPort = port;
			string target = Lookup(host, port);
			if (target == null)
			{
				return false;
			}
			int colon = target.LastIndexOf(':');
			if (colon > 0)
			{
				newHost = target.Substring(0, colon);
				newPort = int.Parse(target.Substring(colon + 1));
			}
			else
			{
				newHost = target;
			}
			return true;
		}

		public static string Resolve(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}
			int sep = url.IndexOf("://", StringComparison.Ordinal);
			if (sep < 0)
			{
				return url;
			}
			string scheme = url.Substring(0, sep).ToLowerInvariant();
			if (scheme != "http" && scheme != "https")
			{
				return url;
			}
			int start = sep + 3;
			int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
			if (end < 0)
			{
				end = url.Length;
			}
			string authority = url.Substring(start, end - start);
			string host = authority;
			int port = scheme == "https" ? 443 : 80;
			int at = host.LastIndexOf('@');
			if (at >= 0)
			{
				host = host.Substring(at + 1);
			}
			int colon = host.LastIndexOf(':');
			if (colon >= 0 && host.IndexOf(']') < colon)
			{
				int.TryParse(host.Substring(colon + 1), out port);
				host = host.Substring(0, colon);
			}
			string newHost;
			int newPort;
			if (!Resolve(host, port, out newHost, out newPort))
			{
				return url;
			}
			// A mapped url is always rebuilt as plain http with an explicit port and without any
			// user info, so a mapped https url reaches its target without TLS, unlike a request in
			// Unity.
			return "http://" + newHost + ":" + newPort + url.Substring(end);
		}
	}
}
