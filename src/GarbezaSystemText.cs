using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key. Loads the plain table Resources/SystemText (key, a tab, the text; "\n" for a
/// line break; # starts a comment). Once SystemTextUtility sets its look-up, that comes first. A
/// key with no text reads as the key itself.
/// </summary>
public class GarbezaSystemText : IToolboxSingleton
{
	private const string TableName = "SystemText";

	private Dictionary<string, string> m_texts;
	private Func<string, string> m_getText;

	protected override void Awake()
	{
		base.Awake();
		m_texts = LoadTable();
		Toolbox.Set(this);
	}

	public string GetText(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}

		if (m_getText != null)
		{
			string text = m_getText(key);
			if (!string.IsNullOrEmpty(text))
			{
				return text;
			}
		}

		string own;
		if (m_texts != null && m_texts.TryGetValue(key, out own))
		{
			return own;
		}

		return key;
	}

	/// <summary>
	/// Hands the look-up over to SystemTextUtility's merged tables.
	/// </summary>
	public void SetMethod(Func<string, string> getText, Func<int> getCount, Func<string[]> getKeys)
	{
		m_getText = getText;
	}

	private static Dictionary<string, string> LoadTable()
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		TextAsset table = Resources.Load<TextAsset>(TableName);
		if (table == null)
		{
			Console.LogWarning("GarbezaSystemText: " + TableName + " not found", true);
			return texts;
		}

		foreach (string line in table.text.Split('\n'))
		{
			if (line.Length == 0 || line[0] == '#')
			{
				continue;
			}

			int tab = line.IndexOf('\t');
			if (tab <= 0)
			{
				continue;
			}

			texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
		}

		return texts;
	}
}
