// The game's own text table: GetText(key) gives the text the game shows for a key.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Texts by key. Reads the plain table Resources/SystemText.tsv (key, a tab, the text; "\n" for a
/// line break; # starts a comment). Once SystemTextUtility sets its look-up, that comes first. A
/// key with no text reads as the key itself.
/// </summary>
public class GarbezaSystemText : IToolboxSingleton
{
	private const string TableName = "SystemText.tsv";

	private Dictionary<string, string> m_texts;
	private Func<string, string> m_getText;
	private Func<int> m_getCount;
	private Func<string[]> m_getKeys;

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
		m_getCount = getCount;
		m_getKeys = getKeys;
	}

	private static Dictionary<string, string> LoadTable()
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		string path = FindTable();
		if (path == null)
		{
			Console.LogWarning("GarbezaSystemText: " + TableName + " not found", true);
			return texts;
		}

		foreach (string line in File.ReadAllLines(path))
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

			texts[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
		}

		return texts;
	}

	/// <summary>
	/// Resources/SystemText.tsv beside the assembly, or src/Resources/SystemText.tsv in a folder above it.
	/// </summary>
	private static string FindTable()
	{
		string beside = Path.Combine(AppContext.BaseDirectory, "Resources", TableName);
		if (File.Exists(beside))
		{
			return beside;
		}

		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (dir != null)
		{
			string inSource = Path.Combine(dir.FullName, "src", "Resources", TableName);
			if (File.Exists(inSource))
			{
				return inSource;
			}

			dir = dir.Parent;
		}

		return null;
	}
}
