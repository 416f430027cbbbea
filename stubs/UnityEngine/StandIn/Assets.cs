// Stand-in for the Unity engine: what loading an asset by name gives, from Resources or a bundle.
using System;

namespace UnityEngine.StandIn
{
	internal static class Assets
	{
		// text: the asset's bytes where a text asset of that name exists, else null.
		internal static Object Make(string path, Type type, byte[] text)
		{
			string name = Placeholders.LastPart(path);
			if (type == null) type = typeof(Object);
			if (text != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(name, text);
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(AnimationClip)) return AnimationClip.Read(name, text);
			if (type == typeof(Object) || type == typeof(GameObject)) return Placeholders.MakePrefab(path, null);
			if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				GameObject prefab = Placeholders.MakePrefab(path, type.IsInterface ? null : type);
				foreach (Component c in prefab.components)
				{
					if (type.IsInstanceOfType(c)) return c;
				}
				return null;
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			Object blank = Engine.Create(type) as Object;
			if (blank != null) blank.name = name;
			return blank;
		}
	}
}
