/*
 * Shows ScreenRuby with the menu sound state set to customize, holds start until the fade ends,
 * and leaves through a fade that pops this scene or pushes a named one.
 */
using UnityEngine;

/// <summary>
/// カスタムシーンクラス.
/// </summary>
public class SceneRuby : SceneBase
{
	protected override void OnCreate()
	{
		ScreenManager.SetScreen("ScreenRuby", null, () =>
		{
			Sound.SetStateParameter("menu", "customize");
		});
	}

	protected override bool OnInitialize()
	{
		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);

		return true;
	}

	protected override bool OnStart()
	{
		// フェードが終わってたら入力可能に
		if (ScreenMaskFade.IsFading())
		{
			// Start stays unfinished while the fade resumed in OnInitialize is still running.
			return false;
		}

		return true;
	}

	protected override bool OnTerminate()
	{
		Toolbox.Get<GarbezaScreenManager>().ClearScreen();

		return true;
	}

	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// カスタムシーンから出る。
	/// </summary>
	public void BackScene()
	{
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0, 0.3f, 1.0f, 0.3f, true, () =>
		{
			Toolbox.Get<SceneManager>().PopScene();
		});
	}

	/// <summary>
	/// 装備変更画面へ
	/// </summary>
	public void SceneChange(string sceneName)
	{
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0, 0.3f, 1.0f, 0.3f, true, () =>
		{
			Toolbox.Get<SceneManager>().PushScene(sceneName);
		});
	}
}
