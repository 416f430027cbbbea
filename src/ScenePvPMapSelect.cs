/*
 * Shows the PvP map selection screen and handles the lobby name request. Input is disabled while
 * the request runs and restored in the response handler. On success the scene fades and pushes the
 * opponent confirmation scene; on failure it only restores input.
 */
using UnityEngine;

/// <summary>
/// PvPマップ選択Scene
/// </summary>
public class ScenePvPMapSelect : SceneBase {

	/// <summary>
	/// シーンに入った際に呼び出される処理
	/// </summary>
	protected override void OnCreate(){
		ScreenManager.SetScreen("ScreenPvPMapSelect", null);
	}

	/// <summary>
	/// 初期化処理（遷移アニメーション開始前）
	/// </summary>
	/// <returns></returns>
	protected override bool OnInitialize() {
		return true;
	}

	/// <summary>
	/// 開始時処理（遷移アニメーション開始後）
	/// </summary>
	protected override bool OnStart() {
		return true;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdate() {
	}

	protected override bool OnStop() {
		return true;
	}

	/// <summary>
	/// シーンを離れる際の処理
	/// </summary>
	/// <returns></returns>
	protected override bool OnTerminate(){
		Toolbox.Get<GarbezaScreenManager>().ClearScreen();
		return true;
	}

	public void ConnRequestLobbyName(){
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get<ServerConnectManager>().PostRequest (ReqID.LobbyName, string.Empty);
	}

	/// <summary>
	/// Runs for both outcomes, so input is always restored.
	/// </summary>
	public void ConnResponsedLobbyName(bool isSuccess){
		ScreenManager.SetEventReceiver(true);

		if (isSuccess) {
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () => {
				Toolbox.Get<SceneManager>().PushScene("ScenePvPOpponentConfirm");
			});
		}
	}
}
