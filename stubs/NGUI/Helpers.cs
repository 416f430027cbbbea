// Stand-in for the NGUI UI kit: NGUIText, NGUITools, NGUIMath helpers and Localization.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	static readonly Regex mSymbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisu]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	/// <summary>
	/// Size of text printed at fontSize, by character count: half the size for ASCII, the full size
	/// for others, one line per fontSize; lines wrap at maxWidth when it is above 0.
	/// </summary>
	internal static Vector2 CalculatePrintedSize(string text, int fontSize, int maxWidth)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		string[] lines = mSymbols.Replace(text, "").Split('\n');
		float width = 0f;
		int rows = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			float w = 0f;
			foreach (char c in lines[i])
			{
				w += c < 128 ? fontSize * 0.5f : fontSize;
			}
			if (maxWidth > 0 && w > maxWidth)
			{
				rows += Mathf.CeilToInt(w / maxWidth);
				w = maxWidth;
			}
			else
			{
				rows++;
			}
			width = Mathf.Max(width, w);
		}
		return new Vector2(width, rows * fontSize);
	}
}

public static class NGUITools
{
	/// <summary>Gives go a box collider the size of its widget, unless it has a collider.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0)
		{
			return colliders[0] as BoxCollider;
		}
		BoxCollider box = go.AddComponent<BoxCollider>();
		UIWidget[] widgets = go.GetComponents<UIWidget>();
		if (widgets.Length > 0)
		{
			box.size = new Vector3(widgets[0].width, widgets[0].height, 0f);
		}
		return box;
	}

	/// <summary>Destroys every child of t; they leave t at once.</summary>
	public static void DestroyChildren(Transform t)
	{
		if (t == null)
		{
			return;
		}
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			children.Add(t.GetChild(i));
		}
		for (int i = 0; i < children.Count; i++)
		{
			children[i].parent = null;
			Object.Destroy(children[i].gameObject);
		}
	}

	/// <summary>The first T on go or its ancestors (nothing is added).</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T[] comps = t.GetComponents<T>();
			if (comps.Length > 0)
			{
				return comps[0];
			}
		}
		return null;
	}

	/// <summary>Sets go's state; activating also activates everything below it.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
		{
			Activate(t.GetChild(i));
		}
	}
}

public static class NGUIMath
{
	/// <summary>From moved towards to by a spring of the given strength over deltaTime.</summary>
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}
}

public static class Localization
{
	static readonly Dictionary<string, Dictionary<string, string>> mDictionaries = new Dictionary<string, Dictionary<string, string>>();
	static string mLanguage;

	/// <summary>The languages loaded, null while none is.</summary>
	public static string[] knownLanguages
	{
		get
		{
			if (mDictionaries.Count == 0)
			{
				return null;
			}
			string[] names = new string[mDictionaries.Count];
			mDictionaries.Keys.CopyTo(names, 0);
			return names;
		}
	}

	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (value != null && (mDictionaries.Count == 0 || mDictionaries.ContainsKey(value)))
			{
				mLanguage = value;
			}
		}
	}

	/// <summary>Loads (or replaces) the key -> text dictionary of a language; the first one loaded is selected.</summary>
	public static void Load(string languageName, Dictionary<string, string> entries)
	{
		mDictionaries[languageName] = entries ?? new Dictionary<string, string>();
		if (mLanguage == null || !mDictionaries.ContainsKey(mLanguage))
		{
			mLanguage = languageName;
		}
	}

	/// <summary>The text of key in the selected language, or key itself.</summary>
	public static string Get(string key)
	{
		Dictionary<string, string> dict;
		string text;
		if (key != null && mLanguage != null && mDictionaries.TryGetValue(mLanguage, out dict) && dict.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
}
