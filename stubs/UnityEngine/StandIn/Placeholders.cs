// Stand-in for the Unity engine: blank placeholders for prefabs, scenes and assets that do not exist.
// View data: a prefab's layout file, <Engine.ResourcesDir>/<path>.layout.txt (path as given to Resources.Load or a
// bundle's LoadAsset; a scene's is Scenes/<scene name>.layout.txt), says what the prefab holds, in file order. Each
// line that is not empty or a `#` comment is one of:
//   path                       a new child: `/`-separated under the root; the parts before the last are the first
//                              child of that name (made when missing); the path `.` is the root itself
//   path : Type1, Type2        that child, holding those components (simple names, found with Engine.FindType)
//   path : Type.field = value  a serialized value the prefab sets on that object's component of that Type (added
//                              when missing); the object is the first of that path, made when missing.
//                              `GameObject.layer = NAME` sets the object's layer by name.
// A value is read as the field's type: a number, true/false, an enum member's name, text, a vector as `x y z`, a
// GameObject or component as the resource path of a prefab (loaded as Resources.Load does); an array or a list is its
// elements split by `,`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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
			if (t != null && CanAdd(t) && !Engine.Holds(go, t)) Engine.AddComponent(go, t, true);
			return go;
		}

		internal static void ApplyLayout(GameObject root, string path)
		{
			string file = Path.Combine(Engine.ResourcesDir, path + ".layout.txt");
			if (string.IsNullOrEmpty(path) || !File.Exists(file)) return;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int colon = line.IndexOf(':');
				string what = colon < 0 ? "" : line.Substring(colon + 1).Trim();
				int eq = what.IndexOf('=');
				string[] parts = (colon < 0 ? line : line.Substring(0, colon)).Trim().Split('/');
				GameObject go = root;
				for (int i = 0; i < parts.Length && parts[0] != "."; i++)
				{
					Transform found = i < parts.Length - 1 || eq >= 0 ? ChildNamed(go.transform, parts[i]) : null;
					go = found != null ? found.gameObject : MakeChild(go, parts[i]);
				}
				if (eq >= 0)
				{
					SetValue(go, what.Substring(0, eq).Trim(), what.Substring(eq + 1).Trim(), file);
					continue;
				}
				if (colon < 0) continue;
				foreach (string typeName in what.Split(','))
				{
					Type t = Engine.FindType(typeName.Trim());
					if (t == null) Debug.LogError(file + ": no type " + typeName.Trim());
					else if (!Engine.Holds(go, t)) Engine.AddComponent(go, t, true);
				}
			}
		}

		static void SetValue(GameObject go, string member, string value, string file)
		{
			int dot = member.LastIndexOf('.');
			Type t = dot < 0 ? null : Engine.FindType(member.Substring(0, dot));
			string name = member.Substring(dot + 1);
			if (t == typeof(GameObject) && name == "layer")
			{
				go.layer = LayerMask.NameToLayer(value);
				return;
			}
			Component c = null;
			foreach (Component held in go.components) if (t != null && t.IsInstanceOfType(held) && !held.destroyed) c = held;
			if (c == null && t != null) c = Engine.AddComponent(go, t, true);
			FieldInfo f = null;
			for (Type bt = t; f == null && bt != null; bt = bt.BaseType) f = bt.GetField(name, Fields);
			if (c == null || f == null)
			{
				Debug.LogError(file + ": no field " + member);
				return;
			}
			f.SetValue(c, Parse(f.FieldType, value));
		}

		static object Parse(Type type, string value)
		{
			if (type == typeof(string)) return value;
			bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
			if (type.IsArray || list)
			{
				Type et = list ? type.GetGenericArguments()[0] : type.GetElementType();
				string[] items = value.Length == 0 ? new string[0] : value.Split(',');
				Array a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Parse(et, items[i].Trim()), i);
				return list ? Activator.CreateInstance(type, a) : a;
			}
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type == typeof(Vector3) || type == typeof(Vector2))
			{
				string[] n = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				float[] v = new float[3];
				for (int i = 0; i < n.Length && i < 3; i++) v[i] = float.Parse(n[i], CultureInfo.InvariantCulture);
				return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
			}
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(value, type);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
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
			go.layer = parent.layer;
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
