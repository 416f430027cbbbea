using UnityEngine;

/// <summary>
/// Restarts the game without quitting: the screens and scenes end, then a new Boot starts. Boot
/// keeps the resident _System managers and only remakes what is missing.
/// </summary>
public static class SoftwareResetter
{
	public static void SoftwareReset()
	{
		GarbezaScreenManager screenManager = Toolbox.Get<GarbezaScreenManager>();
		if (screenManager != null)
		{
			screenManager.ClearScreen();
		}

		SceneManager sceneManager = Toolbox.Get<SceneManager>();
		if (sceneManager == null || !sceneManager.ClearScene(StartBoot))
		{
			StartBoot();
		}
	}

	private static void StartBoot()
	{
		new GameObject("Boot").AddComponent<Boot>();
	}
}
