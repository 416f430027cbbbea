/*
 * Debug switches are looked up by name in the Programer dictionary, which is built on its first
 * read with one entry per name in ProgramerNames; Awake registers the instance with Toolbox so
 * other code can reach it there.
 */
using System.Collections.Generic;

/// <summary>
/// Debug switches by programmer name. All flags start off and the debug menu is never enabled.
/// </summary>
public class DebugManager : IToolboxSingleton
{
	public class ProgramerData
	{
		public ProgramerData(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public bool Flag;
	}

	private static readonly string[] ProgramerNames =
	{
		"debug_programmer", "devuser", "devtester", "dev1", "dev2", "dev3", "dev4", "dev5",
	};

	private Dictionary<string, ProgramerData> m_programer;

	public Dictionary<string, ProgramerData> Programer
	{
		get
		{
			if (m_programer == null)
			{
				m_programer = new Dictionary<string, ProgramerData>();
				// Dictionary.Add throws on a repeated key, so each name in ProgramerNames must be
				// unique.
				foreach (string name in ProgramerNames)
				{
					m_programer.Add(name, new ProgramerData(name));
				}
			}

			return m_programer;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	public bool IsEnableDebugMenu()
	{
		return false;
	}
}
