// Stand-in for the Unity engine: Instantiate's deep copy of an object, its children and their components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Skip = new object();

		internal static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null) return go.transform;
			Component c = o as Component;
			return c == null ? null : c.transform;
		}

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Transform source = TransformOf(original);
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source.gameObject, null, map);
			root.name = source.gameObject.name + "(Clone)";
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
				if (pair.Value is Animation) ((Animation)pair.Value).OwnStates();
			}
			if (root.activeInHierarchy) Engine.Propagate(root, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(from.name);
			go.active = from.active;
			go.placeholder = from.placeholder;
			go.tag = from.tag;
			go.layer = from.layer;
			map[from] = go;
			map[from.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = from.transform.localPosition;
			go.transform.localRotation = from.transform.localRotation;
			go.transform.localScale = from.transform.localScale;
			foreach (Component c in from.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Engine.Create(c.GetType());
				if (copy == null) continue;
				copy.go = go;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).isEnabled = b.isEnabled;
				go.components.Add(copy);
				map[c] = copy;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null) Engine.behaviours.Add(mb);
			}
			foreach (Transform child in from.transform.children)
			{
				if (!child.destroyed) CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral) continue;
					object v = f.GetValue(from);
					if (engineType)
					{
						Object o = v as Object;
						Object mapped;
						if (o != null && map.TryGetValue(o, out mapped)) v = mapped;
						f.SetValue(to, v);
						continue;
					}
					if (!Placeholders.IsSerialized(f)) continue;
					object copy = CopyValue(v, map, 0);
					if (copy != Skip) f.SetValue(to, copy);
				}
			}
		}

		// A serialized value as the engine copies it: references into the copied hierarchy remapped,
		// arrays, lists and serializable classes copied, what it does not serialize left as made.
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null stays null in the copy, while Unity cannot serialize null for a serializable
			// class and gives such a field or element a new instance.
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
			if (depth > 7) return Skip;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) return Skip;
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), map, depth + 1);
					na.SetValue(e == Skip ? null : e, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object c = CopyValue(e, map, depth + 1);
					list.Add(c == Skip ? null : c);
				}
				return list;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(t)) return Skip;
			// The copy is made as the value's own runtime type, so a subclass in a base-typed
			// field stays a subclass; Unity serializes by the declared field type and copies only
			// the base part.
			object n = Engine.Create(t);
			if (n == null) return Skip;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(Fields))
				{
					if (!Placeholders.IsSerialized(f)) continue;
					object c = CopyValue(f.GetValue(v), map, depth + 1);
					if (c != Skip) f.SetValue(n, c);
				}
			}
			return n;
		}
	}
}
