// Stand-in for the Unity engine: AnimationClip (its length and its events; blank: length 0, no events). A bundle's
// "<clip>.anim" entry holds them as text: a line with one number is the length, a line with a WrapMode name its wrap mode,
// a line "time function argument" an event.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal readonly List<KeyValuePair<float, string[]>> events = new List<KeyValuePair<float, string[]>>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		internal static AnimationClip Read(string name, byte[] text)
		{
			AnimationClip clip = new AnimationClip { name = name };
			foreach (string line in Encoding.UTF8.GetString(text ?? new byte[0]).Split('\n'))
			{
				string[] w = line.Trim().Split(new[] { ' ' }, 3, System.StringSplitOptions.RemoveEmptyEntries);
				float t;
				WrapMode mode;
				if (w.Length == 1 && char.IsLetter(w[0][0]) && System.Enum.TryParse(w[0], out mode)) clip.wrapMode = mode;
				if (w.Length == 0 || !float.TryParse(w[0], NumberStyles.Float, CultureInfo.InvariantCulture, out t)) continue;
				if (w.Length == 1) clip.length = t;
				else clip.events.Add(new KeyValuePair<float, string[]>(t, new[] { w[1], w.Length > 2 ? w[2] : null }));
			}
			return clip;
		}
	}
}
