/*
 * Runs the gacha result scene: it builds ScreenGachaResult, keeps a reference to it and caps the
 * frame rate at 30. Each request method turns off event reception and posts a server request. The
 * responders turn reception back on, then either pop back to the previous scene after a fade or
 * forward the stage list result to the current screen.
 */
using System;
using UnityEngine;
 
/// <summary>
/// シーン：ガシャ結果画面
/// </summary>
public class SceneGachaResult : SceneBase
{
	private ScreenGachaResult m_screen;
	
	// シーン生成時のみ一回だけ呼ばれる処理を記述します
	protected override void OnCreate()
	{
		// 画面クリア&外見を生成
		ScreenManager.SetScreen("ScreenGachaResult", null, () =>
		{
			m_screen = ScreenManager.CurrentScreen as ScreenGachaResult;
			Console.Log(m_screen);
			Application.targetFrameRate = 30;
		});
	}
	
	// 初期化処理
	// Initialize 結果が true と OnStart が呼ばれます
	// 時間のかかる処理が行われる場合、Initialize を継続し false を戻したのちコルーチンで処理を行い
	// 終了時に true を戻すと次のフェーズに移行します
	protected override bool OnInitialize()
	{
		return true;
	}

	// 開始処理
	// この関数から trueで抜けると OnUpdate が毎フレーム呼ばれシーンがアクティブになります	
	protected override bool OnStart()
	{
		return true;
	}
	
	// 更新処理
	// シーンがアクティブな間、毎フレーム呼ばれる処理を記述します
	protected override void OnUpdate()
	{
	}
	
	// 終了処理
	// falseを戻しつづけているとずっと切り替わりません。
	// フェードアウトなどの処理を行う場合は、待ってから true を戻すと次のフェーズに移行します
	protected override bool OnTerminate()
	{
		Toolbox.Get< GarbezaScreenManager >().ClearScreen();

		return true;
	}
	
	// 前のシーンに戻る
	public void	BackSceneGachaRequest()
	{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.GachaUpdateBack);
	}
	
	// サーバ通信成功後
	public void	ResponsedGachaUpdate(bool fSuccess)
	{
		ScreenManager.SetEventReceiver(true);
		// On failure input is restored but the scene stays, with no fade.
		if (fSuccess)
		{
			ScreenMaskFade.Run( FadeType.LeftWave, Color.black, 0, 0.3f, 1.0f, 0.3f, true, () =>
			{
				Toolbox.Get< SceneManager >().PopScene();
			});
		}
	}
	
	
	// ホーム画面へ
	public void TransitionHomeScene()
	{
		ScreenManager.SetEventReceiver(false);
		// The callback is stored on the current scene before the home request is posted, so
		// ChanceTime is cleared once the return home finishes.
		SceneManager.CurrentScene.BackHomeFinishCallback = () =>
		{
			StaticGameVarbs.ChanceTime	= null;
		};
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.UpdateHome);
	}

	// ステージ情報
	public void RequestStageListWithUD()
	{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.StageListWithUD);
	}
	
	// サーバ通信成功後
	public void	ResponseStageListWithUD(bool isSuccess)
	{
		ScreenManager.SetEventReceiver(true);
		
		// The current screen is looked up afresh here rather than through m_screen.
		ScreenGachaResult screen = ScreenManager.CurrentScreen as ScreenGachaResult;
		if( screen != null ) {
			screen.ResponseStageListWithUD(isSuccess);
		} else {
			Console.LogError( "Not CurrentScreen ScreenChanceTime" );
		}
	}
}
