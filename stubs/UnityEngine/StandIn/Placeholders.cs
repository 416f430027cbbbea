// Stand-in for the Unity engine: blank placeholders for prefabs, scenes and assets that do not exist.
// A prefab's layout file, <Engine.ResourcesDir>/<path>.layout.txt (path as given to Resources.Load or a bundle's
// LoadAsset), names the children the prefab holds, made in file order: each line that is not empty or a `#` comment
// is a child path under the prefab root, `/`-separated, optionally followed by ` : Type1, Type2` (component types
// by simple name, found with Engine.FindType) to add on that child. Each line makes its last part as a new child;
// the parts before it are the first child of that name, made when missing. The path `.` is the prefab root itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholders
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// A prefab (not in the scene) named after the last part of the path, holding the component asked
		// or else the behaviour of that name.
		internal static GameObject MakePrefab(string path, Type component)
		{
			string name = LastPart(path);
			GameObject go = new GameObject(name, true);
			go.placeholder = true;
			ApplyLayout(go, path);
			Type named = Engine.FindBehaviour(name);
			Type t = component;
			if (t == null || (named != null && t.IsAssignableFrom(named))) t = named;
			if (t != null && CanAdd(t)) Engine.AddComponent(go, t, true);
			return go;
		}

		static void ApplyLayout(GameObject root, string path)
		{
			string file = Path.Combine(Engine.ResourcesDir, path + ".layout.txt");
			if (string.IsNullOrEmpty(path) || !File.Exists(file)) return;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int colon = line.IndexOf(':');
				string[] parts = (colon < 0 ? line : line.Substring(0, colon)).Trim().Split('/');
				GameObject go = root;
				for (int i = 0; i < parts.Length && parts[0] != "."; i++)
				{
					Transform found = i < parts.Length - 1 ? ChildNamed(go.transform, parts[i]) : null;
					go = found != null ? found.gameObject : MakeChild(go, parts[i]);
				}
				if (colon < 0) continue;
				foreach (string typeName in line.Substring(colon + 1).Split(','))
				{
					Type t = Engine.FindType(typeName.Trim());
					if (t == null) Debug.LogError(file + ": no type " + typeName.Trim());
					else if (!Engine.Holds(go, t)) Engine.AddComponent(go, t, true);
				}
			}
		}

		static Transform ChildNamed(Transform parent, string name)
		{
			foreach (Transform c in parent.children)
			{
				if (c.name == name && !c.destroyed) return c;
			}
			return null;
		}

		internal static string LastPart(string path)
		{
			string name = path ?? "";
			int slash = name.LastIndexOf('/');
			if (slash >= 0) name = name.Substring(slash + 1);
			int dot = name.LastIndexOf('.');
			if (dot > 0) name = name.Substring(0, dot);
			return name;
		}

		internal static GameObject MakeChild(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, parent.asset);
			go.placeholder = true;
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition;
		}

		internal static Component AddMissing(GameObject go, Type type)
		{
			if (!CanAdd(type)) return null;
			if (go.transform.parent != null && HeldAbove(go.transform.parent.gameObject, type) != null) return null;
			return Engine.AddComponent(go, type, true);
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// Fills the serialized fields of a component on a placeholder, as the asset would have held them.
		internal static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!IsSerialized(f) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					object value = null;
					if (ft == typeof(GameObject)) value = MakeChild(c.go, f.Name);
					else if (ft == typeof(Transform)) value = MakeChild(c.go, f.Name).transform;
					else if (typeof(Component).IsAssignableFrom(ft))
					{
						value = HeldAbove(c.go, ft);
						if (value == null && CanAdd(ft)) value = Engine.AddComponent(MakeChild(c.go, f.Name), ft, true);
					}
					else if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					if (value != null) f.SetValue(c, value);
				}
			}
		}

		static Component HeldAbove(GameObject go, Type type)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed) return c;
				}
			}
			return null;
		}
	}
}
