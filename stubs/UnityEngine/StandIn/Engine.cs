// Stand-in for the Unity engine: the frame loop, the scene list and the entry points the start and tests use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		internal const float FrameStep = 1f / 30f;

		// Scene name -> class name of the behaviour its root holds, where that differs from the scene name (the start's table).
		public static readonly Dictionary<string, string> SceneRoots = new Dictionary<string, string>();

		// Set by Application.Quit; the start ends its loop when it sees it.
		public static bool QuitRequested { get; internal set; }

		// Folder of persistent data, caches and downloaded bundles: env GAME_DATA_DIR, else ./gamedata.
		public static string DataDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
				return Path.GetFullPath(dir);
			}
		}

		// Folder of the text assets Resources.Load reads (path + .txt/.json/.csv/.bytes): env GAME_RESOURCES_DIR, else ./Resources.
		public static string ResourcesDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
				return Path.GetFullPath(dir);
			}
		}

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> sceneQueue = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// Advances the frame loop by one frame.
		public static void Step()
		{
			// Each frame first waits for every HTTP request in flight to get its answer, for up to
			// 10 s, so downloads finish in step with the frames; Unity's frames never wait for a
			// download.
			Http.WaitForAnswers();
			ApplySceneLoads();
			Time.frames++;
			Time.gameTime += Time.deltaTime;
			// Unscaled time advances by the fixed FrameStep of 1/30 s each frame, where Unity
			// measures the real time that passed, so a run's timing does not depend on the
			// machine.
			Time.unscaledTimeTotal += FrameStep;
			StartPending();
			// FixedUpdate runs exactly once per frame here, before Update; Unity runs it zero or
			// more times per frame on its own fixed timestep.
			CallAll("FixedUpdate");
			// Behaviours added during FixedUpdate (a download's callback) get their Start before any Update of this frame.
			StartPending();
			CallAll("Update");
			Coroutines.Run(Coroutines.Phase.Update);
			Animation.Tick();
			StartPending();
			CallAll("LateUpdate");
			Coroutines.Run(Coroutines.Phase.EndOfFrame);
			ProcessDestroys();
		}

		// Destroys every object and clears scenes, coroutines, time and frame count.
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			sceneQueue.Clear();
			Coroutines.Reset();
			Time.Reset();
			Resources.ClearCache();
			QuitRequested = false;
		}

		// A type by simple name (or full name) among the loaded assemblies; the game's global types first.
		public static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			LoadReferences();
			Type fallback = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types; }
				foreach (Type t in all)
				{
					if (t == null || (t.Name != name && t.FullName != name)) continue;
					if (t.FullName == name || string.IsNullOrEmpty(t.Namespace)) { found = t; break; }
					string an = a.GetName().Name;
					if (fallback == null || (!an.StartsWith("System") && !an.StartsWith("Microsoft"))) fallback = t;
				}
				if (found != null) break;
			}
			found = found ?? fallback;
			types[name] = found;
			return found;
		}

		// For the networking stand-in: a bundle from downloaded bytes (a zip of text assets by name); null when not one.
		public static AssetBundle LoadAssetBundle(byte[] bytes)
		{
			return AssetBundle.FromBytes(bytes);
		}

		// For the networking stand-in: a bundle kept by Caching under that url's file name and version, or null.
		public static byte[] CachedBundle(string url, int version)
		{
			string path = Caching.PathOf(url, version);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		// For the networking stand-in: keeps a downloaded bundle under its url's file name and version.
		public static void CacheBundle(string url, int version, byte[] bytes)
		{
			string path = Caching.PathOf(url, version);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
		}

		static bool referencesLoaded;

		static void LoadReferences()
		{
			if (referencesLoaded) return;
			referencesLoaded = true;
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry == null) return;
			foreach (AssemblyName n in entry.GetReferencedAssemblies())
			{
				try { Assembly.Load(n); }
				catch (Exception) { }
			}
		}

		// A MonoBehaviour class of that name that can be added, or null.
		internal static Type FindBehaviour(string name)
		{
			Type t = FindType(name);
			if (t == null || !typeof(MonoBehaviour).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) return null;
			return t;
		}

		static bool Runnable(MonoBehaviour b)
		{
			return !b.destroyed && b.enableCalled && b.go != null && b.go.activeInHierarchy;
		}

		static void StartPending()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (Runnable(b) && !b.started) StartBehaviour(b);
			}
		}

		static void StartBehaviour(MonoBehaviour b)
		{
			b.started = true;
			Messages.Call(b, "Start");
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!Runnable(b)) continue;
				if (!b.started)
				{
					StartBehaviour(b);
					if (!Runnable(b)) continue;
				}
				Messages.Call(b, message);
			}
		}

		// Hierarchy

		internal static void AddRoot(GameObject go)
		{
			if (!go.asset && !roots.Contains(go)) roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			roots.Remove(go);
		}

		internal static IEnumerable<GameObject> AllActiveObjects()
		{
			foreach (GameObject root in roots.ToArray())
			{
				if (root.destroyed) continue;
				foreach (GameObject go in GameObject.Walk(root, false)) yield return go;
			}
		}

		internal static GameObject FindObject(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in AllActiveObjects()) if (go.name == name) return go;
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			IEnumerable<GameObject> starts = fromRoot ? (IEnumerable<GameObject>)roots.ToArray() : AllActiveObjects();
			foreach (GameObject start in starts)
			{
				if (start.name != parts[0] || !start.activeInHierarchy) continue;
				Transform t = start.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					Transform next = null;
					foreach (Transform c in t.children) if (c.name == parts[i] && c.gameObject.activeInHierarchy) { next = c; break; }
					t = next;
				}
				if (t != null) return t.gameObject;
			}
			return null;
		}

		// Components and messages

		// fill: a placeholder's own component, whose serialized fields are filled as the asset would have held them.
		internal static Component AddComponent(GameObject go, Type type, bool fill)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
			{
				Debug.LogError("AddComponent: cannot add " + (type == null ? "a missing type" : type.FullName) + " to " + go.name);
				return null;
			}
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type need in new Type[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				{
					if (need != null && !Holds(go, need)) AddComponent(go, need, fill);
				}
			}
			Component c = (Component)Create(type);
			if (c == null) return null;
			c.go = go;
			go.components.Add(c);
			if (fill) Placeholders.Fill(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				behaviours.Add(b);
				Activate(b);
			}
			return c;
		}

		internal static bool Holds(GameObject go, Type type)
		{
			foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) return true;
			return false;
		}

		internal static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (MissingMethodException)
			{
				object o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				Object uo = o as Object;
				if (uo != null)
				{
					uo.NewId();
					uo.name = "";
				}
				return o;
			}
			return null;
		}

		// Awake on first activation, then OnEnable when enabled.
		internal static void Activate(MonoBehaviour b)
		{
			if (b.destroyed || b.go == null || !b.go.activeInHierarchy) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Call(b, "Awake");
				if (b.destroyed || !b.go.activeInHierarchy) return;
			}
			if (b.isEnabled && !b.enableCalled)
			{
				b.enableCalled = true;
				Messages.Call(b, "OnEnable");
			}
		}

		internal static void Deactivate(MonoBehaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Messages.Call(b, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (b.isEnabled) Activate(b);
			else Deactivate(b);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was != now) Propagate(go, now);
		}

		internal static void Propagate(GameObject go, bool now)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (now) Activate(b);
				else
				{
					Deactivate(b);
					Coroutines.StopAll(b);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.go.active && !child.destroyed) Propagate(child.go, now);
			}
		}

		// Destruction

		internal static void ScheduleDestroy(Object obj, float when)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, when));
		}

		static void ProcessDestroys()
		{
			List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
			destroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
			{
				if (Object.Alive(p.Key)) DestroyNow(p.Key);
			}
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Propagate(go, false);
				DestroyTree(go);
				Transform p = go.transform.parent;
				if (p != null) p.children.Remove(go.transform);
				roots.Remove(go);
				return;
			}
			Component c = obj as Component;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			if (c != null)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
				{
					Deactivate(b);
					Coroutines.StopAll(b);
					if (b.awoken) Messages.Call(b, "OnDestroy");
				}
				c.destroyed = true;
				if (c.go != null) c.go.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed)
				{
					Coroutines.StopAll(b);
					if (b.awoken) Messages.Call(b, "OnDestroy");
				}
				c.destroyed = true;
			}
			go.destroyed = true;
		}

		// Scenes

		internal static void QueueScene(string name, LoadSceneMode mode)
		{
			sceneQueue.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
		}

		static void ApplySceneLoads()
		{
			while (sceneQueue.Count > 0)
			{
				KeyValuePair<string, LoadSceneMode> load = sceneQueue[0];
				sceneQueue.RemoveAt(0);
				if (load.Value == LoadSceneMode.Single)
				{
					foreach (GameObject root in roots.ToArray())
					{
						if (!root.dontDestroyOnLoad && !root.destroyed) DestroyNow(root);
					}
				}
				string cls;
				if (!SceneRoots.TryGetValue(load.Key, out cls)) cls = load.Key;
				// A scene is not read from saved scene data as in Unity. It is one new placeholder
				// root named after the scene, laid out from Scenes/<name>.layout.txt, and it holds
				// the behaviour whose class SceneRoots names, or else the behaviour named like the
				// scene.
				GameObject sceneRoot = new GameObject(load.Key);
				sceneRoot.placeholder = true;
				Placeholders.ApplyLayout(sceneRoot, "Scenes/" + load.Key);
				Type t = FindBehaviour(cls);
				if (t != null) AddComponent(sceneRoot, t, true);
				Debug.Log("Scene loaded: " + load.Key + (t == null ? " (no behaviour " + cls + ")" : ""));
			}
		}
	}
}
