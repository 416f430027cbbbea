// Stand-in for the Unity engine: Shader (found by any name, blank; global values are kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Color> s_globalColors = new Dictionary<string, Color>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Shader s;
			// Unity returns null for a name that no shader has; this makes a new blank one.
			if (!s_shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}

		public static void SetGlobalColor(string propertyName, Color color)
		{
			s_globalColors[propertyName] = color;
		}
	}
}
