// Stand-in for the Unity engine: finds a script's messages (Awake, Update, SendMessage targets...) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The method of that name, whatever its access, declared by the script or its bases above MonoBehaviour.
		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				cache[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo oneArg = null;
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0) { found = m; break; }
					if (n == 1 && oneArg == null) oneArg = m;
				}
				if (found == null) found = oneArg;
				if (found != null) break;
			}
			byName[name] = found;
			return found;
		}

		// Calls a message with no argument; an IEnumerator one runs as a coroutine. False when the script has none.
		internal static bool Call(MonoBehaviour b, string name)
		{
			return Send(b, name, null);
		}

		internal static bool Send(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value };
			if (ps.Length == 1 && value == null && ps[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(ps[0].ParameterType);
			object result;
			try
			{
				result = m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return true;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && b.go != null && b.go.activeInHierarchy) Coroutines.Start(b, routine);
			return true;
		}
	}
}
