using System;
using System.Collections.Generic;

/// <summary>
/// Holds one instance per type. A destroyed engine object counts as absent.
/// </summary>
public static class Toolbox
{
	private static Dictionary<Type, object> s_items = new Dictionary<Type, object>();

	public static T Get<T>()
	{
		object item;
		if (s_items.TryGetValue(typeof(T), out item) && IsAlive(item))
		{
			return (T)item;
		}

		return default(T);
	}

	public static void Set<T>(T item)
	{
		s_items[typeof(T)] = item;
	}

	public static bool IsExist<T>()
	{
		object item;
		return s_items.TryGetValue(typeof(T), out item) && IsAlive(item);
	}

	private static bool IsAlive(object item)
	{
		if (item == null)
		{
			return false;
		}

		// Engine objects compare equal to null once destroyed.
		UnityEngine.Object engineObject = item as UnityEngine.Object;
		if ((object)engineObject != null)
		{
			return engineObject != null;
		}

		return true;
	}
}
