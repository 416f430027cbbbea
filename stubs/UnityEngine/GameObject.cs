// Stand-in for the Unity engine: GameObject, a named node of the hierarchy holding components.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool dontDestroyOnLoad;
		// Came from a placeholder asset: Find makes missing children, GetComponent adds missing components.
		internal bool placeholder;
		// A prefab (asset) rather than a scene object: its behaviours get no messages.
		internal bool asset;
		Transform tr;

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.AddRoot(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return tr; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && !asset && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			return Engine.AddComponent(this, type, false);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			if (placeholder) return Placeholders.AddMissing(this, type);
			return null;
		}

		public Component GetComponent(string type)
		{
			return GetComponent(Engine.FindType(type));
		}

		public T[] GetComponents<T>()
		{
			return Collect<T>(false, false, true);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = Collect<T>(true, includeInactive, false);
			if (all.Length > 0) return all[0];
			// On a placeholder object, a miss is answered by Placeholders.AddMissing for this
			// object, where Unity gives null.
			if (placeholder) return (T)(object)Placeholders.AddMissing(this, typeof(T));
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Collect<T>(true, false, false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Collect<T>(true, includeInactive, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components)
				{
					if (c is T && !c.destroyed) return (T)(object)c;
				}
			}
			return default(T);
		}

		T[] Collect<T>(bool children, bool includeInactive, bool selfOnly)
		{
			List<T> found = new List<T>();
			IEnumerable<GameObject> nodes = selfOnly ? new GameObject[] { this } : Walk(this, includeInactive);
			foreach (GameObject go in nodes)
			{
				foreach (Component c in go.components)
				{
					if (c is T && !c.destroyed) found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		// Depth first, this object first; inactive objects (and their children) only when asked.
		internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy && !root.asset) yield break;
			yield return root;
			foreach (Transform child in root.tr.children.ToArray())
			{
				if (child.destroyed) continue;
				foreach (GameObject go in Walk(child.gameObject, includeInactive)) yield return go;
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.FindObject(name);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// Here every primitive but Plane gets a BoxCollider, and its MeshFilter gets no mesh;
			// Unity picks a collider to fit the shape (a SphereCollider for a sphere, for one) and
			// fills the filter with the primitive's mesh. A part whose type FindType can't resolve
			// is left out.
			foreach (string part in new string[] { "MeshFilter", "MeshRenderer", type == PrimitiveType.Plane ? "MeshCollider" : "BoxCollider" })
			{
				Type t = Engine.FindType(part);
				if (t != null) go.AddComponent(t);
			}
			return go;
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (Messages.Send(b, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
