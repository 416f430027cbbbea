/// <summary>
/// 2Dワーク画面
/// </summary>
public class Scene2DWork : SceneBase
{
	/// <summary>
	/// Shows the screen when the scene is created; OnTerminate clears it again.
	/// </summary>
	protected override void OnCreate()
	{
		// 画面を生成
        Toolbox.Get<GarbezaScreenManager>().SetScreen("Screen2DWork", null);
	}

	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	/// <returns>終了したらtrue</returns>
	protected override bool OnTerminate()
	{
        // Removes the screen set in OnCreate before reporting that termination is finished.
        Toolbox.Get<GarbezaScreenManager>().ClearScreen(null);
		return true;
	}
}
