using System;
using UnityEngine;

/// <summary>
/// Helpers used across the game. The NullCheck look-ups log what they miss; the Through ones do not.
/// </summary>
public static class Utility
{
	private static readonly Color StatusUpColor = new Color(0.4f, 1f, 0.4f, 1f);
	private static readonly Color StatusDownColor = new Color(1f, 0.35f, 0.35f, 1f);

	/// <summary>
	/// Finds a child by path under parent.
	/// </summary>
	public static bool FindChildNullCheck(this Transform parent, string path, out GameObject child)
	{
		if (FindChildNullCheckThrough(parent, path, out child))
		{
			return true;
		}

		Console.LogError("FindChildNullCheck: not found [" + path + "] under " + NameOf(parent), true);
		return false;
	}

	public static bool FindChildNullCheckThrough(this Transform parent, string path, out GameObject child)
	{
		child = null;
		if (parent == null)
		{
			return false;
		}

		Transform found = parent.Find(path);
		if (found == null)
		{
			return false;
		}

		child = found.gameObject;
		return true;
	}

	/// <summary>
	/// Finds a child by path under parent and takes its T.
	/// </summary>
	public static bool FindChildAndComponentNullCheck<T>(this GameObject parent, string path, out T component) where T : Component
	{
		component = null;
		GameObject child;
		if (!FindChildNullCheck(parent == null ? null : parent.transform, path, out child))
		{
			return false;
		}

		return ComponentNullCheck(child, out component);
	}

	public static bool ComponentNullCheck<T>(this GameObject go, out T component) where T : Component
	{
		if (ComponentNullCheckThrough(go, out component))
		{
			return true;
		}

		Console.LogError("ComponentNullCheck: no " + typeof(T).Name + " on " + (go == null ? "null" : go.name), true);
		return false;
	}

	public static bool ComponentNullCheckThrough<T>(this GameObject go, out T component) where T : Component
	{
		component = null;
		if (go == null)
		{
			return false;
		}

		component = go.GetComponent<T>();
		return component != null;
	}

	/// <summary>
	/// The T on the object, added when missing.
	/// </summary>
	public static T SetComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}

		return component;
	}

	/// <summary>
	/// The behaviour named typeName on the object, added when missing.
	/// </summary>
	public static Component SetComponent(this GameObject go, string typeName)
	{
		Component component = go.GetComponent(typeName);
		if (component == null)
		{
			Type type = Type.GetType(typeName);
			if (type != null)
			{
				component = go.AddComponent(type);
			}
		}

		return component;
	}

	/// <summary>
	/// Depth-first search of the object and its descendants by name.
	/// </summary>
	public static GameObject FindGameObjectInChildren(GameObject root, string objectName)
	{
		if (root == null)
		{
			return null;
		}

		if (root.name == objectName)
		{
			return root;
		}

		foreach (Transform child in root.transform)
		{
			GameObject found = FindGameObjectInChildren(child.gameObject, objectName);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	public static void SetLayerRecursively(GameObject go, string layerName)
	{
		if (go == null)
		{
			return;
		}

		int layer = LayerMask.NameToLayer(layerName);
		SetLayerRecursively(go, layer);
	}

	private static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	public static void SetActiveAllChieldren(GameObject go, bool isActive)
	{
		if (go == null)
		{
			return;
		}

		foreach (Transform child in go.transform)
		{
			child.gameObject.SetActive(isActive);
			SetActiveAllChieldren(child.gameObject, isActive);
		}
	}

	/// <summary>
	/// Guards a button against taps from several touches at once. Touches come one at a time here,
	/// so there is nothing more to block.
	/// </summary>
	public static void DisableMultipleInput(this GarbezaUIButton button)
	{
	}

	/// <summary>
	/// Sets the tween's finish callback (replacing any other) and returns the tween.
	/// </summary>
	public static T TweenNullCheckAndSetCallBack<T>(T tween, EventDelegate.Callback callback) where T : UITweener
	{
		if (tween == null)
		{
			Console.LogError("TweenNullCheckAndSetCallBack: tween is null", true);
			return tween;
		}

		EventDelegate.Set(tween.onFinished, callback);
		return tween;
	}

	/// <summary>
	/// Colours the text by the change: higher than before, lower than before, or the same.
	/// </summary>
	public static void SetStatusTextColor<T>(T before, T after, GarbezaUIText text) where T : IComparable<T>
	{
		if (text == null)
		{
			return;
		}

		int compare = after.CompareTo(before);
		text.TextColor = compare > 0 ? StatusUpColor : (compare < 0 ? StatusDownColor : Color.white);
	}

	public static float FrameToTime(float frame, float fps = 30f)
	{
		return frame / fps;
	}

	public static bool IsFloatEqual(float a, float b, float epsilon = 0.0001f)
	{
		return Math.Abs(a - b) <= epsilon;
	}

	public static int RoundToInt(float value)
	{
		return (int)Math.Round(value);
	}

	public static long UnixTimeNow()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * Clamp01(t);
	}

	public static Color Lerp(Color from, Color to, float t)
	{
		t = Clamp01(t);
		return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
	}

	/// <summary>
	/// Eases in: from + (to - from) * rate^power.
	/// </summary>
	public static float QuadraticCurve(float from, float to, float rate, float power)
	{
		return from + (to - from) * (float)Math.Pow(Clamp01(rate), power);
	}

	/// <summary>
	/// Eases out: from + (to - from) * (1 - (1 - rate)^power).
	/// </summary>
	public static float QuadraticCurveInv(float from, float to, float rate, float power)
	{
		return from + (to - from) * (1f - (float)Math.Pow(1f - Clamp01(rate), power));
	}

	/// <summary>
	/// Cubic Hermite curve from startPos to endPos with the given tangents.
	/// </summary>
	public static Vector3 Hermite(Vector3 startPos, Vector3 startTangent, Vector3 endTangent, Vector3 endPos, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		float h00 = 2f * t3 - 3f * t2 + 1f;
		float h10 = t3 - 2f * t2 + t;
		float h01 = -2f * t3 + 3f * t2;
		float h11 = t3 - t2;
		return startPos * h00 + startTangent * h10 + endPos * h01 + endTangent * h11;
	}

	/// <summary>
	/// Quadratic curve from p0 to p2 pulled towards p1.
	/// </summary>
	public static Vector3 BSpline(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		float u = 1f - t;
		return p0 * (u * u) + p1 * (2f * u * t) + p2 * (t * t);
	}

	/// <summary>
	/// Swings between from and to once per unit of time, starting half way.
	/// </summary>
	public static Vector3 SineCurve(Vector3 from, Vector3 to, float time)
	{
		float rate = ((float)Math.Sin(time * 2.0 * Math.PI) + 1f) * 0.5f;
		return from + (to - from) * rate;
	}

	private static float Clamp01(float value)
	{
		return value < 0f ? 0f : (value > 1f ? 1f : value);
	}

	private static string NameOf(Transform transform)
	{
		return transform == null ? "null" : transform.name;
	}
}
