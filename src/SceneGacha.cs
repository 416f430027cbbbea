/*
 * Runs the gacha scene. OnCreate builds ScreenGacha and, once it exists, caches it in m_screen,
 * caps the frame rate and fades in. Each Send method turns off event reception and posts a server
 * request. The matching Responsed method turns reception back on, hands off to the screen, or
 * moves to another scene; a successful draw fades out and pushes SceneGachaResult. While the
 * tutorial runs or is being viewed, OnStart plays one of two story events chosen by
 * Tutorial.progress, and the second leads through a download to the first home screen.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// シーン：ガシャ画面
/// </summary>
public class SceneGacha : SceneBase
{
	private ScreenGacha m_screen;
	
	// シーン生成時のみ一回だけ呼ばれる処理を記述します
	protected override void OnCreate()
	{
		PvCountSetter.SetIncrement( PvCountTypes.Gacha );
		PlayerPreference.InGachaShopMem = false;
		// 画面クリア&外見を生成
		ScreenManager.SetScreen("ScreenGacha", null, () =>
		{
			// m_screen is set only here. ResponsedGetDescription, ResponsedGetDetail and
			// EndFirstStory call into it, so they rely on this callback having run.
			m_screen = ScreenManager.CurrentScreen as ScreenGacha;
			Application.targetFrameRate = 30;
			Sound.SetStateParameter("menu", "customize");
			ScreenMaskFade.FadeResume( FadeType.NoneSelected );
		});

		if( Tutorial.isInProgress || Tutorial.isViewer )
		{
			// Input stays off during the tutorial until StartTutorial turns it on to play a story.
			ScreenManager.SetEventReceiver( false );
		}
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
		StartTutorial();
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
		EffectManager.instance.StopEffect();
		
		// Hides the user data anchor before the screen is cleared, as ResponsedGacha also does
		// before leaving.
		GameObject parent = ScreenManager.GetGameObject( "AnchorUserData" );
		if( parent != null ) {
			parent.gameObject.SetActive( false );
		}
		
		Toolbox.Get< GarbezaScreenManager >().ClearScreen();
		
		return true;
	}
	
	// 前のシーンに戻る
	public void BackScene()
	{
		ScreenMaskFade.DefaultRun( FadeType.LeftWave, () =>
								   {
									   Toolbox.Get< SceneManager >().PopScene();
								   });
	}

	// サーバ通信エラー時
	public void	ResponsedError()
	{
		ScreenManager.SetEventReceiver(true);
	}

	// ビートル市売却所へ
	public void SendShopSceneChange()
	{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.ShopUpdate);
	}
	
	// サーバ通信成功後
	public void	ResponsedShopSceneChange( bool fSuccess )
	{
		ScreenManager.SetEventReceiver(true);
		
		if( fSuccess )
		{
			ScreenMaskFade.DefaultRun( FadeType.LeftWave, () =>
									   {
										   // If the scene parameter at index 1 already names
										   // SceneShop, ReplaceCurrentAndPrevScene is used instead
										   // of pushing another SceneShop.
										   if( SceneManager.GetSceneParameter( 1 ).SceneName.Equals( "SceneShop" ) )
										   {
											   SceneManager.ReplaceCurrentAndPrevScene();
										   }
										   else
										   {
											   SceneManager.PushScene( "SceneShop" );
										   }

									   });
		}
		else
		{
			ScreenMaskFade.FadeResume( FadeType.NoneSelected );
		}
	}
	
	// カードプール確率表示
	public void SendGetDescription()
	{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.GachaDescription);
	}
	
	// サーバ通信成功後
	public void	ResponsedGetDescription( bool fSuccess )
	{
		ScreenManager.SetEventReceiver(true);
		
		if( fSuccess )
		{
			m_screen.ShowDescription();
		}
	}

	// アイテム確率表示（一覧）
	public void SendGetDetail()
	{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.GachaDetail);
	}
	
	// サーバ通信成功後
	public void	ResponsedGetDetail( bool fSuccess )
	{
		// On success input is left off here; only the failure path turns it back on.
		if( fSuccess )
		{
			m_screen.ShowProvideList();
		}
		else
		{
			ScreenManager.SetEventReceiver(true);
		}
	}

	// ガシャをひく
	public void SendGacha()
	{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get< ServerConnectManager >().PostRequest(ReqID.GachaSend);
	}
	
	// サーバ通信成功後
	public void	ResponsedGacha( bool fSuccess )
	{
		if( fSuccess )
		{
			// Moving the tutorial to GachaResult makes StartTutorial pick the second story the
			// next time it runs.
			if( Tutorial.progress == Tutorial.Progress.Gacha )
			{
				Tutorial.progress = Tutorial.Progress.GachaResult;
				// 以下の処理ガシャ結果画面へ移行の処理を進めていくため、チュートリアルの状態偽装はしない
			}

			ScreenMaskFade.DefaultRun( FadeType.LeftWave, () =>
			{
				GameObject parent = ScreenManager.GetGameObject( "AnchorUserData" );
				if( parent != null ) {
					parent.gameObject.SetActive( false );
				}
				
				// The provided-item object is destroyed from the FrontGUI layer before
				// SceneGachaResult is pushed.
				GameObject obj = ScreenManager.GetGameObject( "AnchorGachaProvideItem" );
				ScreenManager.RemoveObjectDestroy( GarbezaScreenManager.Layer.FrontGUI, obj );
				Toolbox.Get< SceneManager >().PushScene( "SceneGachaResult" );
			});
		}
		else
		{
			ScreenManager.SetEventReceiver(true);
		}
	}

	// ストーリイベント開始
	private void StartStory( string a_stroyId, Action< StoryEventManager.StoryEventFinish > a_finishCallback )
	{
		ScreenManager.SetEventReceiver( true );
		// Stories play on the TopGUI layer. The callback receives a finish state, which tells a
		// normal end from a skip.
		StoryEventManager.EventPlay( a_stroyId, false, false, a_finishCallback, GarbezaScreenManager.Layer.TopGUI );
	}

	// １回目ストーリイベント終了
	private void EndFirstStory( StoryEventManager.StoryEventFinish a_finishState )
	{
		if( a_finishState == StoryEventManager.StoryEventFinish.Skip )
		{
			// A skipped story has its ID recorded through PvCountSetter.
			PvCountSetter.SetDictSkipStoryID( StoryEventManager.PlayStoryID );
		}
		m_screen.ShowTapGuide();
	}

	// ２回目ストーリイベント終了
	private void EndSecondStory( StoryEventManager.StoryEventFinish a_finishState )
	{
		if( a_finishState == StoryEventManager.StoryEventFinish.Skip )
		{
			PvCountSetter.SetDictSkipStoryID( StoryEventManager.PlayStoryID );
		}
		ScreenMaskFade.DefaultRun( FadeType.Normal, () =>
		{
			Toolbox.Get< LoadIndicatorManager >().SetRun( true, LoadIndicatorManager.Type.Loading );
			// After the fade, a loading indicator runs while Tutorial.SetDownload works as a
			// coroutine, and GoFirstHome is its completion callback.
			StartCoroutine( Tutorial.SetDownload( GoFirstHome ) );
		});
	}

	// チュートリアル開始
	private void StartTutorial()
	{
		// No story plays once the tutorial has ended, unless it is being viewed again. Progress
		// values other than Gacha and GachaResult also play nothing.
		if( Tutorial.isEnd && !Tutorial.isViewer ) { return; }
		
		if( Tutorial.progress == Tutorial.Progress.Gacha )
		{
			ScreenManager.SetEventReceiver( true );
			// The story ID embeds the age string of the selected age, with the suffix _01 for the
			// first story and _02 for the second.
			StartStory( string.Format( "story_tutorial_Gacha_{0}_01", Tutorial.GetAgeString( StaticGameVarbs.SelectAgeData ) ), EndFirstStory );
		}
		else if( Tutorial.progress == Tutorial.Progress.GachaResult )
		{
			ScreenManager.SetEventReceiver( true );
			StartStory( string.Format( "story_tutorial_Gacha_{0}_02", Tutorial.GetAgeString( StaticGameVarbs.SelectAgeData ) ), EndSecondStory );
		}
	}

	// 最初のホーム画面へ
	private void GoFirstHome()
	{
		// A viewer goes straight to the tutorial menu scene. A first-time player instead requests
		// the first home update and sends a tracking event.
		if( Tutorial.isViewer )
		{
			Toolbox.Get< SceneManager >().SetScene( Tutorial.SceneMenu );
		}
		else
		{
			Toolbox.Get< ServerConnectManager >().PostRequest( ReqID.FirstUpdateHome );
			Toolbox.Get< PartytrackManager >().SendEvent( 58209 );
		}
	}

	// ホーム画面へ
	public void SceneGoToHome()
	{
		if( Tutorial.isEnd && !Tutorial.isViewer ) { return; }
		ScreenManager.SetEventReceiver( true );
		// A missing stage selection is filled with a new StageQuestData for the saved selected age
		// before SceneHome is set.
		if( StaticGameVarbs.SelectStageData == null )
		{
			StaticGameVarbs.SelectStageData = new StageQuestData();
			StaticGameVarbs.SelectStageData.Age = PlayerPreference.SelectedAge;
		}
		Toolbox.Get< SceneManager >().SetScene( "SceneHome" );
	}
}
