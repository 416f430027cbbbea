/*
 * Runs the equipment hub scene. On creation it sets the sound state from the home background type;
 * once ScreenEquipment exists it plays its BGM and fades in. Each menu button calls
 * SendButtonAction, which stores the scene to push in m_PushSceneName, sets shared StaticGameVarbs
 * list settings and posts a server request behind a fade. ResponsedSceneChange then pushes the
 * stored scene on success, or resumes the fade on failure.
 */
using System;
using UnityEngine;
 
/// <summary>
/// シーン：装備画面
/// </summary>
public class SceneEquipment : SceneBase
{
	private ScreenEquipment currentScreen;
	/// <summary>
	/// Scene that ResponsedSceneChange pushes once the server reply for the last button press
	/// arrives.
	/// </summary>
	private string m_PushSceneName = string.Empty;
	
	// シーン生成時のみ一回だけ呼ばれる処理を記述します
	protected override void OnCreate()
	{
		Sound.SetStateParameter("menu", "customize");

		// Values 0, 1 and 2 map to morning, day and night. Any other value only logs an error and
		// leaves the time parameter as it was.
		switch (StaticGameVarbs.ServiceStatus.HomeBgType)
		{
			default:
				{
					Console.LogError("StaticGameVarbs.ServiceStatus.HomeBgType == Not Id!");
					break;
				}
			case 0:
				{
					Sound.SetStateParameter("time", "morning");
					break;
				}
			case 1:
				{
					Sound.SetStateParameter("time", "day");
					break;
				}
			case 2:
				{
					Sound.SetStateParameter("time", "night");
					break;
				}
		}

		StaticGameVarbs.EnhanceEvoClear();
	}
	
	// 初期化処理
	// Initialize 結果が true と OnStart が呼ばれます
	// 時間のかかる処理が行われる場合、Initialize を継続し false を戻したのちコルーチンで処理を行い
	// 終了時に true を戻すと次のフェーズに移行します
	protected override bool OnInitialize()
	{
		// 画面クリア&外見を生成
		ScreenManager.SetScreen("ScreenEquipment", null, () => {
			this.currentScreen = ScreenManager.CurrentScreen as ScreenEquipment;
		});

		// Returns false until the SetScreen callback has stored a ScreenEquipment, which keeps the
		// scene in its initialize phase. A current screen of another type also leaves the field
		// null.
		return currentScreen == null ? false : true;
	}

	// 開始処理
	// この関数から trueで抜けると OnUpdate が毎フレーム呼ばれシーンがアクティブになります
	protected override bool OnStart()
	{
		Sound.PlayBgm( "bgm_004" );
		ScreenMaskFade.FadeResume( FadeType.NoneSelected );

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
	
	// 指定したシーン遷移ボタン
	public void	SendButtonAction(string sceneName)
	{
		// This is the default target. The reinforce, evolution, sell and catalogue buttons all
		// push SceneItemList and differ only in the list type, filter, sort and order they write
		// to StaticGameVarbs. For example, "SceneBoxSell" gives a Warehouse list sorted by sale
		// price in descending order and requests CarryItems.
		m_PushSceneName = "SceneItemList";

		ReqID connectReqId = ReqID.None;
		switch(sceneName)
		{
			// 着せ替え
			case "SceneChangeEquipment":
			{
				m_PushSceneName = "SceneChangeEquipment";
				connectReqId = ReqID.CharacterDetails;
				StaticGameVarbs.ChangeEquipmentLastPage = -1;
				break;
			}
			// 強化
			case "SceneReinforce":
			{
				StaticGameVarbs.EnhancementStatus = null;
				StaticGameVarbs.ItListType = ItemListType.SelectBase;
				StaticGameVarbs.FilCategory = FilterCategory.All;
				StaticGameVarbs.ListOrderType = ListOrder.Ascend;

				connectReqId = ReqID.EnhancementItems;
				break;
			}
			// 進化
			case "SceneEvolution":
			{
				StaticGameVarbs.ItListType = ItemListType.SelectEvolution;
				StaticGameVarbs.FilCategory = FilterCategory.All;
				StaticGameVarbs.ListOrderType = ListOrder.Ascend;

				connectReqId = ReqID.EvoCarryItems;
				break;
			}
			// 進化素材
			case "SceneEvolutionItem":
			{
				m_PushSceneName = "SceneEvolutionItem";
				connectReqId = ReqID.EvoMaterialItems;
				break;
			}
			// 倉庫(売却)
			case "SceneBoxSell":
			{
				StaticGameVarbs.ItListType = ItemListType.Warehouse;
				StaticGameVarbs.FilCategory = FilterCategory.All;
				StaticGameVarbs.SoCategory = SortCategory.SalePrice;
				StaticGameVarbs.ListOrderType = ListOrder.Descend;

				connectReqId = ReqID.CarryItems;
				break;
			}
			// カタログ
			case "SceneCyclopedia":
			{
				StaticGameVarbs.ItListType = ItemListType.PictureBook;
				StaticGameVarbs.FilCategory = FilterCategory.All;
				StaticGameVarbs.ListOrderType = ListOrder.Ascend;

				connectReqId = ReqID.LibraryUpdate;
				break;
			}
			// An unknown name posts no request, so no response would arrive to turn input back on;
			// it is turned back on here instead.
			default :
				Console.LogWarning("Not Scene!!");
				ScreenManager.SetEventReceiver(true);
				return;
		}

		if( connectReqId != ReqID.None )
		{
			// The request is posted from the fade's callback. Its response reaches
			// ResponsedSceneChange, which uses m_PushSceneName.
			ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0, 0.3f, 0.3f, 0.3f, true,
							   () => {
								   Toolbox.Get<ServerConnectManager>().PostRequest(connectReqId);
							   });
		}
	}
	
	// ホームボタン
	public void	SendHomeButton()
	{
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome);
	}

	// サーバ通信成功後
	public void	ResponsedSceneChange( bool fSuccess )
	{
		ScreenManager.SetEventReceiver(true);
		if( fSuccess )
		{
			Toolbox.Get< SceneManager >().PushScene(m_PushSceneName);	
		}
		else
		{
			// On failure the scene stays, and resuming the fade uncovers the screen that the
			// button fade covered.
			ScreenMaskFade.FadeResume( FadeType.NoneSelected );
		}
	}
}
