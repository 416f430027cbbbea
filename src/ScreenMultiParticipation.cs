/*
 * Builds the screen where the player picks a multiplayer room to join. OnCreate wires the back,
 * home and update buttons under the front anchor and shows the passcode for the current play type,
 * or a system text when it is empty. OnStart fills the scroll grid with one MultiUserDataUI per
 * entry in the scene's MultiRoomList, then pushes each room's parameters into the matching row by
 * index. Each row's name carries its 1-based room number. The row button parses that number back
 * to choose the room and send its room and lobby names to the scene. OnUpdate makes both scroll
 * arrows follow the scroll bar's alpha.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 参加者選択スクリーン.
/// プレイヤーが参加するゲームルームを選択する画面.
/// </summary>
public class ScreenMultiParticipation : GarbezaScreenBase
{
	// 現在表示している（Scene）MultiParticipation
	private SceneMultiParticipation currentScene;

	// 更新ボタン
	private GarbezaUIButton  m_updateBtn;

	/// <summary>
	/// CreateScrollView looks these up once and reuses them on later calls.
	/// </summary>
	private UIScrollView m_scrollView;
	private UIGrid m_grid;

	/// <summary>
	/// The arrows and bar can stay null if a lookup fails, and OnUpdate checks each one.
	/// </summary>
	private UISprite m_arrowLeft;
	private UISprite m_arrowRight;
	private UISprite m_scrollBar;

    /// <summary>
    /// システムメッセージを扱うオブジェクトへのアクセサ
    /// </summary>
    protected GarbezaSystemText sysText
    {
        // This is resolved through Toolbox on every access.
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }


	/// <summary>
	/// マルチルームの表示リスト
	/// </summary>
	public List<MultiUserDataUI> MultiRoomDisplayList { get; set; }

	/// <summary>
	/// オブジェクト作成イベント用関数.
	/// </summary>
	protected override void OnCreate()
	{
		// シーン マルチ参加である事を確認する.
		currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiParticipation;

		// A wrong scene is only logged, and the setup below still goes on.
		if (currentScene == null)
		{
			Console.LogError("Not Now Scene SceneMultiParticipation", true);
		}

		// スケーラー オブジェクトを取得する.
		var goUIScaler = ScreenManager.GetGameObject("AnchorMultiParticipationFront");

		GarbezaUIButton garbezaUIButton = null;
		UnityEngine.GameObject nextGameObject;

		// The child and component results are checked together. If either fails, the rest of
		// OnCreate is skipped.
		bool isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/BackButtonAll/Home",
			out nextGameObject);
		bool isSuccessFindComponet = Utility.ComponentNullCheck<GarbezaUIButton>(nextGameObject, out garbezaUIButton);
		if (!isSuccessFindChild || !isSuccessFindComponet)
			return;

		garbezaUIButton.FinishCallback = delegate(GarbezaUIButton button)
		{
            // フェードイン処理
            ScreenMaskFade.Run(FadeType.LeftWave, UnityEngine.Color.black, 0.0f, 0.3f, 1.0f, 0.3f, true, () =>
			   {
					// ボタンのコールバックから画面遷移を行う.
					currentScene.PopDoneButton();
			   }, true);
		};

		//　共通ボタン.ホームボタン
		CommonHomeUI commonHomeUi = null;

		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform, 
			GameConst.FILE_DEF_PATH + "/ScreenTitleAll/GlobalMenuButtonAll", 
			out nextGameObject);

		if (!isSuccessFindChild)
			return;

		commonHomeUi = Utility.SetComponent<CommonHomeUI>(nextGameObject);
		// The home button's finish goes straight to the scene's PopHomeButton.
		commonHomeUi.FinishCallback = currentScene.PopHomeButton;



		// パスワード
		if (!Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/RockAll/PassNum", 
			out nextGameObject))
			return;

		UILabel passLabel;
		if (!Utility.ComponentNullCheck<UILabel>(nextGameObject, out passLabel))
			return;

		// The passcode stored for NowPlayType is shown when it is non-empty. Otherwise the label
		// shows system text txt_sys_0023.
		if (!string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType]) )
		{
			passLabel.text = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
		}
		else
		{
			passLabel.text = sysText.GetText("txt_sys_0023");
		}

		isSuccessFindChild = Utility.FindChildNullCheck(goUIScaler.transform,
			GameConst.FILE_DEF_PATH + "/Update",
			out nextGameObject);
		isSuccessFindComponet = Utility.ComponentNullCheck<GarbezaUIButton>(nextGameObject, out m_updateBtn);
		if (!isSuccessFindChild || !isSuccessFindComponet)
			return;

		// The click turns taps off, and the finish hands the refresh to the scene. Nothing in this
		// class turns taps back on for this path.
		m_updateBtn.ClickCallback = delegate(GarbezaUIButton btton)
		{
			ScreenManager.SetEventReceiver(false);
		};
		m_updateBtn.FinishCallback = delegate(GarbezaUIButton button)
		{
			currentScene.RoomListUpdateDoneButton();
		};
		// The list is created at the end of OnCreate, before OnStart's CreateScrollView adds rows
		// to it.
		MultiRoomDisplayList = new List<MultiUserDataUI>();
	}

	/// <summary>
	/// 初期化イベント用関数.
	/// </summary>
	/// <returns>true - 初期化を完了した, false - 初期化を失敗した</returns>
	protected override bool OnInitialize()
	{
		return true;
	}

	/// <summary>
	/// 開始イベント用関数.
	/// </summary>
	/// <returns>true - 開始を完了した, false - 開始を失敗した</returns>
	protected override bool OnStart()
	{
		// Rows must exist before UpdateMultiRoomPrm, which fills them by index.
		CreateScrollView();
		UpdateMultiRoomPrm();

		return true;
	}

	/// <summary>
	/// 更新イベント用関数.
	/// </summary>
	protected override void OnUpdate()
	{
		// Each frame both arrows copy the bar's alpha, so they fade in and out with it.
		if (m_scrollBar != null)
		{
			if (m_arrowLeft != null)
			{
				m_arrowLeft.alpha = m_scrollBar.alpha;
			}

			if (m_arrowRight != null)
			{
				m_arrowRight.alpha = m_scrollBar.alpha;
			}
		}
	}

	/// <summary>
	/// 停止イベント用関数.
	/// </summary>
	/// <returns>true - 停止を完了した, false - 停止を失敗した</returns>
	protected override bool OnStop()
	{
		return true;
	}

	/// <summary>
	/// 破棄イベント用関数.
	/// </summary>
	/// <returns>true - 破棄を完了した, false - 破棄を失敗した</returns>
	protected override bool OnTerminate()
	{
		return true;
	}


	/// <summary>
	/// アップデートボタンのEnabled変更
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void SetUpdateBtnEnabled(bool enabled)
	{
		m_updateBtn.SetEnable(enabled, true);
	}
	 
	/// <summary>
	/// Create Scroll View
	/// </summary>
	public void CreateScrollView()
	{
		UnityEngine.GameObject _tmpObj;
		
		var goAnchor = ScreenManager.GetGameObject("AnchorMultiParticipation");

		// The first call only looks up the components. Later calls destroy the existing rows and
		// rebuild them from the current room list.
		if (m_scrollView == null)
		{
			if (Utility.FindChildNullCheck(goAnchor.transform,
			        GameConst.FILE_DEF_PATH + "/ScrollAll/ScrollView",
			        out _tmpObj))
			{
				Utility.ComponentNullCheck<UIScrollView>(_tmpObj, out m_scrollView);
			}
			// The Grid child is searched under the scroll view found just above.
			if (Utility.FindChildNullCheck(m_scrollView.gameObject.transform,
			        "Grid",
			        out _tmpObj))
			{
				Utility.ComponentNullCheck<UIGrid>(_tmpObj, out m_grid);
			}

			if (Utility.FindChildNullCheck(goAnchor.transform,
			        GameConst.FILE_DEF_PATH + "/ScrollAll/ScrollBar/ArrowLeft",
			        out _tmpObj))
			{
				Utility.ComponentNullCheck<UISprite>(_tmpObj, out m_arrowLeft);
			}

			if (Utility.FindChildNullCheck(goAnchor.transform,
			        GameConst.FILE_DEF_PATH + "/ScrollAll/ScrollBar/ArrowRight",
			        out _tmpObj))
			{
				Utility.ComponentNullCheck<UISprite>(_tmpObj, out m_arrowRight);
			}

			if (Utility.FindChildNullCheck(goAnchor.transform,
			    	GameConst.FILE_DEF_PATH + "/ScrollAll/ScrollBar/Bar",
			        out _tmpObj))
			{
				Utility.ComponentNullCheck<UISprite>(_tmpObj, out m_scrollBar);
			}
		} else
		{
			// Grid Destory
			DestroyScrollView();
		}

		// There is one row per room, and the number is padded to two digits after the literal "0".
		// For example, i 2 gives num 3 and "MultiRoom_003", and num 12 gives "MultiRoom_012".
		for (int i = 0; i < currentScene.MultiRoomList.Count; i++)
		{
			int num = (i + 1);
			string strName = "MultiRoom_0" + num.ToString().PadLeft(2, '0');

			// Scroll Frame UI
			var multiUserObj = MultiUserDataUI.CreateUI(m_grid.gameObject, strName);
			multiUserObj.InitClassRank();
			multiUserObj.Btn.Action = GarbezaUIButton.ActionType.Always;
			multiUserObj.Btn.ClickCallback = delegate(GarbezaUIButton btton)
			{
				// The click turns taps off, and the finish turns them back on after sending the
				// choice.
				ScreenManager.SetEventReceiver(false);
			};
			multiUserObj.Btn.FinishCallback = delegate(GarbezaUIButton button)
			{
				// The room is read from the name of the button's parent. For example,
				// "MultiRoom_003" splits on '_' into "MultiRoom" and "003", which parses to 3.
				string ParentObjName = button.gameObject.transform.parent.name;
				string[] splitObjName = ParentObjName.Split(new char[] {'_'});
				// 所属マルチルーム識別
				if (splitObjName.Length < 1)
				{
					ScreenManager.SetEventReceiver(true);
					return;
				}
				int roomNo = int.Parse(splitObjName[1]);

				// roomNo - 1 turns the 1-based number back into a list index: 3 gives index 2.
				// HostQuestData is set before SendDoneButton is called.
				StaticGameVarbs.HostQuestData = currentScene.MultiRoomList[(roomNo - 1)].QuestInfo;

				currentScene.SendDoneButton(
					currentScene.MultiRoomList[roomNo - 1].RoomName,
					currentScene.MultiRoomList[roomNo - 1].LobbyName
				);
				ScreenManager.SetEventReceiver(true);
			}; 
			MultiRoomDisplayList.Add(multiUserObj);
		}

		// スクロールリストが偶数じゃないとき
		if (currentScene.MultiRoomList.Count % 2 != 0)
		{
			// 背景透明オブジェクト作成
			GarbezaUIUtility.CreateGameObject(
				"SkyData",
				m_grid.gameObject,
				GameConst.PARTICIPATION_RESOURCE_PATH + "SkyData"
			);
		}
		// After the rows are added, plus a SkyData filler when the room count is odd (5 rooms give
		// 6 grid children), the scroll position is reset and the grid laid out again.
		m_scrollView.ResetPosition();
		m_grid.Reposition();
	}

	/// <summary>
	/// Destroys the scroll view items.
	/// </summary>
	public void DestroyScrollView()
	{
		if (m_grid == null)
			return;

		// Each child is detached before Destroy, because Unity destroys objects only at the end of
		// the frame. Detaching takes it out of the grid at once, so a rebuild and Reposition in
		// the same frame do not see old rows. The SkyData filler is a grid child and is removed
		// too.
		var childs = m_grid.GetChildList();
		for (int i = 0; i < childs.Count; i++) {
			childs[i].parent = null;
			UnityEngine.GameObject.Destroy(childs[i].gameObject);
		}
		// The display list is cleared along with the objects, so indices restart at 0 on the next
		// CreateScrollView.
		MultiRoomDisplayList.Clear();
	}

	/// <summary>
	/// Updates the multi room prm.
	/// </summary>
	public void UpdateMultiRoomPrm()
	{
		// Display row i is paired with MultiRoomList[i], so this relies on the list order being
		// the same as when the rows were built.
		for(int i = 0; i < MultiRoomDisplayList.Count; i++) {	
			MultiRoomDisplayList[i].SetMultiRoomPrm(currentScene.MultiRoomList[i]);
		}
	}

	/// <summary>
	/// Sets the frame map image.
	/// </summary>
	/// <param name="no">No.</param>
	public void SetFrameMapImage(int no, UnityEngine.Texture2D tex2d)
	{
		// no is used as a zero-based index into MultiRoomDisplayList, in the same order as
		// MultiRoomList.
		if(no > MultiRoomDisplayList.Count)
		{
			Console.LogError("SetFrameMapImage no MultiRoomDisplayList.Count Over", true);
		}

		MultiRoomDisplayList[no].SetFrameMapImage(tex2d);
	}

	/// <summary>
	/// Sets the indicator object active.
	/// </summary>
	/// <param name="no">No.</param>
	public void SetIndicatorObjActive(int no, bool tf)
	{
		// no is a zero-based row index, as in SetFrameMapImage.
		if(no > MultiRoomDisplayList.Count)
		{
			Console.LogError("SetFrameMapImage no MultiRoomDisplayList.Count Over", true);
		}

		MultiRoomDisplayList[no].SetIndicatorObjActive(tf);
	}
}
