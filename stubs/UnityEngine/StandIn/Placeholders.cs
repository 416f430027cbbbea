// Stand-in for the Unity engine: blank placeholders for prefabs, scenes and assets that do not exist.
// View data: a prefab's layout file, <Engine.ResourcesDir>/<path>.layout.txt (path as given to Resources.Load or a
// bundle's LoadAsset; a scene's is Scenes/<scene name>.layout.txt), says what the prefab holds, in file order. Each
// line that is not empty or a `#` comment is one of:
//   path                       a new child: `/`-separated under the root; the parts before the last are the first
//                              child of that name (made when missing); the path `.` is the root itself
//   path : Type1, Type2        that child, holding those components (simple names, found with Engine.FindType)
//   path : Type.field = value  a serialized value the prefab sets on that object's component of that Type (added
//                              when missing; or an engine type's public property where it has no such field);
//                              the object is the first of that path, made when missing.
//                              `GameObject.layer = NAME` sets the object's layer by name. A value set on a script is
//                              told to it (OnValidate), as the editor's inspector does.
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
			// An engine component's serialized value stands behind a property here (Camera.orthographic, Transform.localPosition).
			PropertyInfo p = f == null && t != null ? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public) : null;
			if (c != null && p != null && p.CanWrite)
			{
				p.SetValue(c, Parse(p.PropertyType, value));
				return;
			}
			if (c == null || f == null)
			{
				Debug.LogError(file + ": no field " + member);
				return;
			}
			f.SetValue(c, Parse(f.FieldType, value));
			// As the editor tells a script of a value set in its inspector.
			if (c is MonoBehaviour) Messages.Call((MonoBehaviour)c, "OnValidate");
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

		// Existence: a placeholder holds what the asset's maker put there, not what the game puts there at run time. A
		// missing component is added, except a type the asking game method adds itself (it asks to learn whether one is
		// there yet), and a game behaviour that an ancestor holds (nothing nests without end).
		internal static Component AddMissing(GameObject go, Type type)
		{
			if (!CanAdd(type) || CallerAdds(type)) return null;
			bool gameType = type.Assembly == GameAssembly();
			if (gameType && go.transform.parent != null && HeldAbove(go.transform.parent.gameObject, type) != null) return null;
			return Engine.AddComponent(go, type, true);
		}

		// A missing child is made where the game's code spells its name: a string literal, literals joined (of two letters
		// or more, "LimitedTab" + "ONAll"), then a number ("Product" + 1), or a format it fills ("PS_All_{0:D2}"); a name
		// from data (a model id) is what the game puts there itself.
		internal static bool MayMake(string name)
		{
			if (spelled == null) ReadSpelled();
			if (Joined(name, 0)) return true;
			foreach (System.Text.RegularExpressions.Regex r in formats) if (r.IsMatch(name)) return true;
			return false;
		}

		static bool Joined(string name, int from)
		{
			if (from > 0 && (from == name.Length || name.Substring(from).TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').Length == 0)) return true;
			for (int end = name.Length; end >= from + 2; end--)
			{
				if (spelled.Contains(name.Substring(from, end - from)) && Joined(name, end)) return true;
			}
			return false;
		}

		static HashSet<string> spelled;
		static readonly List<System.Text.RegularExpressions.Regex> formats = new List<System.Text.RegularExpressions.Regex>();

		static Assembly GameAssembly()
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (a.GetName().Name == "Game") return a;
			return null;
		}

		static void ReadSpelled()
		{
			spelled = new HashSet<string>();
			Assembly game = GameAssembly();
			if (game == null) return;
			HashSet<string> patterns = new HashSet<string>();
			foreach (Type t in game.GetTypes())
			{
				if (t.IsEnum) foreach (string n in Enum.GetNames(t)) spelled.Add(n);
				foreach (MethodBase m in Methods(t))
				{
					foreach (int token in Tokens(m, 0x72))
					{
						if ((token >> 24) != 0x70) continue;
						string literal;
						try { literal = m.Module.ResolveString(token); }
						catch (ArgumentException) { continue; }
						foreach (string part in literal.Split('/'))
						{
							if (part.IndexOf('{') < 0) spelled.Add(part);
							else if (System.Text.RegularExpressions.Regex.Replace(part, @"\{[^}]*\}", "").Length > 0) patterns.Add(part);
						}
					}
				}
			}
			foreach (string p in patterns)
			{
				string re = "^" + System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Escape(p), @"\\\{[^}]*}", ".+") + "$";
				formats.Add(new System.Text.RegularExpressions.Regex(re));
			}
		}

		static IEnumerable<MethodBase> Methods(Type t)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (MethodInfo m in t.GetMethods(all)) yield return m;
			foreach (ConstructorInfo c in t.GetConstructors(all)) yield return c;
		}

		// The 4-byte tokens that follow an opcode byte in a method's IL (a plain scan: a token that does not resolve is skipped).
		static IEnumerable<int> Tokens(MethodBase m, byte opcode)
		{
			byte[] il = null;
			try { il = m.GetMethodBody()?.GetILAsByteArray(); }
			catch (Exception) { }
			if (il == null) yield break;
			for (int i = 0; i + 4 < il.Length; i++)
			{
				if (il[i] == opcode) yield return BitConverter.ToInt32(il, i + 1);
			}
		}

		static readonly Dictionary<MethodBase, HashSet<Type>> adds = new Dictionary<MethodBase, HashSet<Type>>();

		// True when the game method that asks (the first caller outside the stand-ins) itself adds a component of that type.
		static bool CallerAdds(Type type)
		{
			Assembly game = GameAssembly();
			foreach (System.Diagnostics.StackFrame f in new System.Diagnostics.StackTrace(2, false).GetFrames())
			{
				MethodBase m = f.GetMethod();
				if (m == null || m.DeclaringType == null || m.DeclaringType.Assembly != game) continue;
				HashSet<Type> types;
				if (!adds.TryGetValue(m, out types)) adds[m] = types = AddedTypes(m);
				return types.Contains(type);
			}
			return false;
		}

		static HashSet<Type> AddedTypes(MethodBase m)
		{
			HashSet<Type> types = new HashSet<Type>();
			bool addsByType = false;
			foreach (byte op in new byte[] { 0x28, 0x6F })
			{
				foreach (int token in Tokens(m, op))
				{
					if ((token >> 24) != 0x0A && (token >> 24) != 0x2B) continue;
					MethodBase called;
					try { called = m.Module.ResolveMethod(token, m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null); }
					catch (Exception) { continue; }
					if (called == null || called.Name != "AddComponent") continue;
					if (called.IsGenericMethod) types.Add(((MethodInfo)called).GetGenericArguments()[0]);
					else addsByType = true;
				}
			}
			if (addsByType)
			{
				foreach (int token in Tokens(m, 0xD0))
				{
					if ((token >> 24) != 0x01 && (token >> 24) != 0x02) continue;
					try { types.Add(m.Module.ResolveType(token)); }
					catch (Exception) { }
				}
			}
			return types;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// Fills the serialized fields of a component on a placeholder, as the asset would have held them: a blank child named
		// after the field (or the child of that name already there), holding the field's type.
		internal static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!IsSerialized(f) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					object value = null;
					// A child of the field's name (a layout's line, which may hold the type the game casts to) is that child.
					Transform named = ChildNamed(c.go.transform, f.Name);
					if (ft == typeof(GameObject)) value = named != null ? named.gameObject : MakeChild(c.go, f.Name);
					else if (ft == typeof(Transform)) value = named ?? MakeChild(c.go, f.Name).transform;
					else if (typeof(Component).IsAssignableFrom(ft) && !SelfRegistering(ft))
					{
						if (named != null) foreach (Component held in named.gameObject.components) if (value == null && ft.IsInstanceOfType(held)) value = held;
						if (value == null) value = named == null ? HeldAbove(c.go, ft) : null;
						if (value == null && CanAdd(ft)) value = Engine.AddComponent(named != null ? named.gameObject : MakeChild(c.go, f.Name), ft, true);
					}
					else if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					if (value != null) f.SetValue(c, value);
				}
			}
		}

		// The game's system managers register themselves in its Toolbox (they derive from IToolboxSingleton) and live once,
		// in the system scene, which no prefab can reference: a field of that type is left for the game to set.
		static bool SelfRegistering(Type t)
		{
			Type manager = Engine.FindType("IToolboxSingleton");
			return manager != null && manager.IsAssignableFrom(t);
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
