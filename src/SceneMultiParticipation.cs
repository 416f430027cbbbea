/*
 * Runs a multiplayer room-list scene. OnCreate connects through PhotonManager, and OnInitialize is
 * polled until a matching lobby is joined and its room list has arrived; if the lobby is not ready
 * in time, the connection is retried up to three times. The room list is filtered, capped,
 * converted to MultiSendData, and each host's character, unit, shadow and map bundle names are
 * recorded per user ID. Once the screen is set, bundles are downloaded one room at a time, and
 * each finished download builds that room's 3D models before the next room starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneMultiParticipation : SceneBase
{
	/// <summary>
	/// Rebuilt by MakeRoomList; an index into it matches the same index in
	/// m_CurrentScreen.MultiRoomDisplayList.
	/// </summary>
	public List<MultiSendData> MultiRoomList { get; set; }

	ScreenMultiParticipation m_CurrentScreen;
	PhotonManager m_PhotonManager;
	/// <summary>
	/// Index of the room whose models load next; the download callback advances it, and
	/// WaitListedProc waits until it reaches MultiRoomList.Count.
	/// </summary>
	int m_ListLoadCount;

	const string FILE_DEF_PATH = "AnchorCenter/UIScaler";							//定義ファイルのpath
	const float kJoinLobbyWaitTime = 2.0f;
	const int retryConnectNum = 3;
	/// <summary>
	/// Used twice: as the wait in OnInitialize before RetryConnect starts, and as the per-attempt
	/// timeout inside RetryConnect.
	/// </summary>
	const float readyLobbyTime = 3.0f;					// ロビー開始判定の最大時間

	GarbezaSystemText SystemText
	{
		get { return Toolbox.Get< GarbezaSystemText >(); }
	}
	AssetBundleManager ABManager
	{
		get { return Toolbox.Get< AssetBundleManager >(); }
	}
	/// <summary>
	/// Keeps the disconnect message to one showing, whichever of the polling methods notices the
	/// lost connection first.
	/// </summary>
	bool m_IsAnnouncedDisconnected = false;
	/// <summary>
	/// Set before a deliberate disconnect so that the resulting loss of connection is not reported
	/// as an error.
	/// </summary>
	bool isLegalSceneChange = false;	// 正規の手段での遷移中
	bool isSetSuspendAction = false;	// レジューム用処理を登録したか

	/// <summary>
	/// Any value of -1 or lower makes WaitingLobbyProc skip its waiting branch.
	/// </summary>
	float m_WaitJoinLobbyTimer = -1.0f;
	/// <summary>
	/// Bundle names per host user ID, filled by MakeJoinCharacterBundleName and read by
	/// MakeRoomPlayerModelData.
	/// </summary>
	Dictionary< string, Dictionary<string,int> > m_MultiPlayersBundleNames = new Dictionary<string, Dictionary< string, int >>();
	/// <summary>
	/// Kept so the download callback releases exactly the set that was requested.
	/// </summary>
	string[] m_NowBundleNames;
	float readyLobbyTimer = 0.0f;
	bool isEnteredLobby = false;		// ロビーに入ったか
	bool isStartedRetryToConnect = false;// 再接続を開始したか
	/// <summary>
	/// Set only by a successful RetryConnect; from then on, a lost connection makes OnInitialize
	/// report the disconnect.
	/// </summary>
	bool isFinishedRetry = false;		// 再接続を終了したか

	protected override void OnCreate()
	{
		// 利用回数加算
		PvCountSetter.SetIncrement(PvCountTypes.QuestCoopRoomList);

		m_PhotonManager = PhotonManager.Instance;
		m_PhotonManager.Init(StaticGameVarbs.NowPlayType);
		// The handlers are assigned before Connect, so join and leave events from this connection
		// go to the join-room handlers.
		PhotonManager.OnJoinEvent = m_PhotonManager.JoinEventInJoinRoom;
		PhotonManager.OnLeaveEvent = m_PhotonManager.LeaveEventInJoinRoom;
		m_PhotonManager.Connect();
	}


	/// <summary>
	/// Polled until it returns true. It returns true once, right after MakeRoomList, when the
	/// lobby's room list is available. Until the lobby is ready or joined, it adds frame time and
	/// returns false. After 3 s of this it resets the timer and starts RetryConnect, but only the
	/// first time.
	/// </summary>
	protected override bool OnInitialize()
	{

		if( isFinishedRetry && !m_PhotonManager.IsConnected() )
		{
			if( !m_IsAnnouncedDisconnected && !isLegalSceneChange )
			{
				m_IsAnnouncedDisconnected = true;
				AnnounceDisconnected();
			}
			return false;
		}

		// ロビーに入っていなければ接続を再試行する
		if( m_PhotonManager.IsReadyLobby() == false && m_PhotonManager.IsJoinedLobby() == false )
		{
			// ロビーに入れていないときは一定時間を演出に利用す
			if( readyLobbyTimer >= readyLobbyTime )
			{
				readyLobbyTimer = 0.0f;
				// 再接続
				if( isStartedRetryToConnect == false )
				{
					isStartedRetryToConnect = true;
					StartCoroutine( RetryConnect() );
				}

			}
			else
			{
				readyLobbyTimer += Time.deltaTime;
			}
			return false;
		}

		// シリアスサスペンド設定
		if (isSetSuspendAction == false)
		{
			// Registered once. When the app suspends while connected, this action disconnects.
			SuspendResumeProc.AddAction(() =>
			{
				if (PhotonManager.Instance.IsConnected())
				{
					PhotonManager.Instance.Disconnect();
				}

			});
			isSetSuspendAction = true;
		}

		// ここまで到達した時点が応答値が返ってきたことが保障されているので
		// 回戦してきた時以外にはここに入らない
		if( m_PhotonManager.IsReadyLobby() && !isEnteredLobby )
		{
			// The flag keeps EnterLobby to a single call even though this method runs every frame.
			isEnteredLobby = true;
			string passCode = StaticGameVarbs.MultiPasscodeDict[ m_PhotonManager.ManagePlayType ];
			string joinLobbyName = m_PhotonManager.MakeLobbyName( passCode, 0 );
			m_PhotonManager.EnterLobby(joinLobbyName, false);	// マッチング用lobbyへの切り込みを開始
		}
		if ( WaitingLobbyProc() == false) return false;
		// Requested on every poll until IsListedLobby reports the list is ready.
		m_PhotonManager.GetLobbysRoomList();	// マッチング用Lobbyの所有していルームリストを取得

		if (m_PhotonManager.IsListedLobby() == true )
		{
			MakeRoomList();
			Console.LogWarning("IsListedLobby.");	// 注意のためだけのログ
			return true;
		}
		else
		{
			if( !m_PhotonManager.IsConnected() )
			{
				if( !m_IsAnnouncedDisconnected && !isLegalSceneChange )
				{
					m_IsAnnouncedDisconnected = true;
					AnnounceDisconnected();
				}
				return false;
			}
			return false;
		}
	}

	protected override bool OnStart()
	{
		// Starting is refused while disconnected. The screen callback then builds models starting
		// at index 0, which MakeRoomList set.
		if( !m_PhotonManager.IsConnected() )
		{
			if( !m_IsAnnouncedDisconnected && !isLegalSceneChange )
			{
				m_IsAnnouncedDisconnected = true;
				AnnounceDisconnected();
			}
			return false;
		}

		ScreenManager.SetScreen("ScreenMultiParticipation", null, () =>
		{
			m_CurrentScreen = ScreenManager.CurrentScreen as ScreenMultiParticipation;
			MakeRoomPlayerModelData( );
			ScreenMaskFade.FadeResume( FadeType.NoneSelected );
		});

		return true;
	}

	protected override void OnUpdate()
	{
		// Only watches the connection, so a disconnect on the list screen produces the error
		// message.
		if( !m_PhotonManager.IsConnected() )
		{
			if( !m_IsAnnouncedDisconnected && !isLegalSceneChange )
			{
				m_IsAnnouncedDisconnected = true;
				AnnounceDisconnected();
			}
			return;
		}
	}

	protected override bool OnTerminate()
	{
		ScreenManager.ClearScreen(null);
		return true;
	}

	/// <summary>
	/// マッチング用Lobbyのリストの取得が可能になるまで待機
	/// </summary>
	bool WaitingLobbyProc()
	{
		// Returns true when the lobby is joined or the timer is disarmed. While armed and not
		// joined, it adds frame time and returns false. After 2 s it restarts the count, and it
		// returns true only if the connection has dropped, after announcing it.
		if (m_PhotonManager.IsJoinedLobby() == false && m_WaitJoinLobbyTimer > -1.0f)
		{
			if (m_WaitJoinLobbyTimer >= kJoinLobbyWaitTime)
			{
				m_WaitJoinLobbyTimer = 0.0f;
				// なぜか切り込みを行えていないので処理を行わない
				if( !m_PhotonManager.IsConnected() )
				{
					if( !m_IsAnnouncedDisconnected && !isLegalSceneChange )
					{
						m_IsAnnouncedDisconnected = true;
						AnnounceDisconnected();
					}
					return true;
				}
			}
			else
			{
				m_WaitJoinLobbyTimer += Time.deltaTime;
				Console.Log("Waiting JoinLobby...");
			}
			return false;
		}
		m_WaitJoinLobbyTimer = -1.0f;
		Console.Log("Joined Lobby.");			// 注意のためだけのログ
		return true;
	}

	// 接続成功時点でリトライしない
	// 3回リトライしても失敗した場合は回線切断などでゲームが止まっていい
	IEnumerator RetryConnect()
	{
		// Each of the three attempts disconnects if connected, yields a frame, connects, then
		// polls each frame for up to 3 s for lobby readiness. A timeout moves on to the next
		// attempt, so the worst case is about 9 s plus frames.
		bool isSuccess = false;
		for( int i = 0 ; i < retryConnectNum ; ++i )
		{
			// 他で切断すると不具合なので、切断試行
			if( m_PhotonManager.IsConnected() )
			{
				m_PhotonManager.Disconnect();
			}
			// The frame between Disconnect and Connect lets the disconnect take effect before
			// reconnecting.
			yield return 0;

			// 接続
			m_PhotonManager.Connect();

			bool isFailed = false;
			float timer = 0.0f;
			// 接続に失敗したらリトライ
			while( m_PhotonManager.IsReadyLobby() == false )
			{
				yield return 0;
				timer += Time.deltaTime;
				if( timer >= readyLobbyTime )
				{
					isFailed = true;
					break;
				}
			}
			if( isFailed == true ) continue;

			// リトライ成功
			isSuccess = true;
			break;

		}

		// After three timed-out attempts, the disconnect is announced directly, without checking
		// isLegalSceneChange.
		if( isSuccess == false )
		{
			// NOTE: 結局ここを抜けたときに通信が切断されているので
			// 切断されたときにする処理を実行して
			m_IsAnnouncedDisconnected = true;
			AnnounceDisconnected();
		}
		else
		{
			isFinishedRetry = true;
		}
	}

	/// <summary>
	/// 切断通知
	/// </summary>
	public void AnnounceDisconnected()
	{

		// ロード終了まで遅延したのでロード表示を終了する
		Toolbox.Get< LoadIndicatorManager >().SetRun( false, LoadIndicatorManager.Type.Loading );

		string errStr = SystemText.GetText("txt_error_02");
		System.Action[] resultAcs = new System.Action[1];
		resultAcs[0] = () =>
		{
			if (ScreenMaskFade.IsFading())
			{
				PopDoneButton();
			}
			else
			{
				ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
				{
					PopDoneButton();
				}, true);
			}
		};
		string[] btnTxts = new string[1] { SystemText.GetText("txt_sys_0001") };
		Toolbox.Get<MessageBoxManager>().SetActive(errStr, SystemText.GetText("txt_common_multi_003"), 22, btnTxts, resultAcs, true, null, MessageBoxManager.MsBtnActionType.Always );
	}

	void ABAsyncCharaDownloads(Dictionary< string, int > BundleNames)
	{
		// When a download is already in progress nothing starts, and m_ListLoadCount does not
		// advance.
		if (ABManager.IsDownloading == false)
		{
			m_NowBundleNames = BundleNames.Keys.ToArray();

			// The frame rate is raised to 60 during the download and set back to 30 once all
			// bundles have arrived.
			Application.targetFrameRate = 60;
			ABManager.Download(m_NowBundleNames, (AssetBundle[] bundle) => {
				// The callback acts only when every requested bundle is counted. With three rooms,
				// loading goes 0, 1, 2 and stops when the index reaches 3.
				if (ABManager.DownloadCount == ABManager.DownloadCountMax)
				{
					MakeCharacterModel(m_ListLoadCount);

					ABManager.Release(m_NowBundleNames);
					Application.targetFrameRate = 30;
					m_ListLoadCount++;
					if (m_ListLoadCount < MultiRoomList.Count)
					{
						MakeRoomPlayerModelData();
					}
				}

			}, () =>
			{
			}, ".bndl");
		}
	}

	void MakeRoomList()
	{
		// The index restarts at 0 so the next load chain begins with the first listed room.
		m_ListLoadCount = 0;
		MultiRoomList = new List<MultiSendData>();
		RoomInfo[] RoomList = m_PhotonManager.GetRoomList();
		int roomNum = RoomList.Length;
		// The cap applies before filtering, so fewer than ten may remain. With 15 rooms, of which
		// two among the first ten are full, 8 are listed.
		if (roomNum > 10)
		{
			roomNum = 10;
		}
		for (int i = 0; i < roomNum; ++i)
		{
			RoomInfo filteredRoom = FilterRoom( RoomList[ i ] );
			if( filteredRoom == null ) continue;

			MultiSendData RoomData = m_PhotonManager.GetHostData(filteredRoom);
			StageQuestData questData = m_PhotonManager.GetQuestData(filteredRoom);
			// Only the host's first character is fetched. Rooms missing host, quest or character
			// data are left out.
			MultiCharacterData Character = m_PhotonManager.GetHostCharaData( filteredRoom ,1);	// 1人目の主のキャラクターの情報を取ってくる

			// Nullならリストに含めない( 主が部屋にいない場合がある? )
			if ( RoomData == null || questData == null || Character == null )
			{
				continue;
			}
			RoomData.QuestInfo = questData;
			RoomData.Characters = new List<MultiCharacterData>();
			RoomData.Characters.Add(Character);		// 1入れ物に主キャラクター情報を渡す
			RoomData.LobbyName = m_PhotonManager.LobbyName;
			RoomData.MaxJoinUserNum = filteredRoom.maxPlayers; // room情報では最大人数規定されてない?
			// Player count is clamped to the maximum: a room reporting 5 of 4 shows 4.
			RoomData.JoinUserNum = ( filteredRoom.playerCount > filteredRoom.maxPlayers ) ? filteredRoom.maxPlayers : filteredRoom.playerCount;		// CurrentRoom?のメンバー数;

			MultiRoomList.Add(RoomData);
			// Stored under the host's UserID, so a later room from the same user replaces the
			// earlier entry.
			MakeJoinCharacterBundleName(RoomData);
		}
	}

	/// <summary>
	/// 表示するルームのフィルター
	/// </summary>
	RoomInfo FilterRoom( RoomInfo room )
	{
		// マルチのルームの最大人数は登録させられてないぽい
		if ( room.playerCount == PhotonManager.Instance.MaxPlayerNum || room.playerCount == 0)
		{
			return null;
		}

		return room;
	}

	/// <summary>
	/// モデル読み込み非同期開始
	/// </summary>
	void MakeRoomPlayerModelData()
	{
		// Loads the room at m_ListLoadCount. If that user has no bundle entry, nothing starts and
		// the chain stops there.
		if (MultiRoomList.Count == 0) return;

		string UserID = MultiRoomList[m_ListLoadCount].UserID;

		if (m_MultiPlayersBundleNames.ContainsKey(UserID))
		{
			ABAsyncCharaDownloads(m_MultiPlayersBundleNames[UserID]);
		}

	}

	void MakeJoinCharacterBundleName(MultiSendData MultiPlayerData)
	{
		string UserID = MultiPlayerData.UserID;
		// Each character builds a fresh set that is stored under the user ID; MakeRoomList
		// supplies one character per room.
		m_MultiPlayersBundleNames[UserID] = new Dictionary<string, int>();
		int MemberNum = MultiPlayerData.Characters.Count;
		for (int i = 0; i < MemberNum; ++i)
		{
			string HeadId			= MultiPlayerData.Characters[i].HeadModelId;
			string BodyId			= MultiPlayerData.Characters[i].BodyModelId;
			string WeaponId			= MultiPlayerData.Characters[i].WeaponModelId;
			string UnitId			= MultiPlayerData.Characters[i].UnitModelId;

			Dictionary<string, int> BundleNames = new Dictionary<string, int>();

			// The shadow bundle is always included because MakeCharacterModel loads "shadow" for
			// every room.
			BundleNames["shadow"] = 1;

			Dictionary<string,int> CharacterBNames = Toolbox.Get<ModelCreator>().GetCharacterBundleNames( HeadId, BodyId, WeaponId, LoadAnimType.IdleOnly );
			StaticGameVarbs.MergedBundleNameList(ref BundleNames, CharacterBNames);

			Dictionary<string, int> UnitBNames = Toolbox.Get<ModelCreator>().GetUnitBundleNames( BattleSide.Player, UnitId, true );
			StaticGameVarbs.MergedBundleNameList(ref BundleNames, UnitBNames);

			// The map image bundle is included so MakeCharacterModel can look it up with the same
			// id.
			string mapId = MakeMapImageId( MultiPlayerData.QuestInfo.MapId );
			BundleNames[mapId] = 1;

			m_MultiPlayersBundleNames[UserID] = BundleNames;
		}
	}

	string MakeMapImageId( string mapId )
	{
		// Keeps the text before the first underscore and appends the difficulty and "_mpm". For
		// example, "abc_xyz" with difficulty 2 gives "abc_2_mpm".
		int difficulty = StageMaker.GetVarDiff(mapId);
		string[] splitParam = { "_" };
		string[] mapIdSplits = mapId.Split(splitParam, System.StringSplitOptions.None);
		mapId = string.Format("{0}_{1}_mpm", mapIdSplits[0], difficulty);
		return mapId;
	}
	/// <summary>
	/// 3Dモデル作成
	/// </summary>
	public bool MakeCharacterModel(int no = 0)
	{
		// Returns false if the anchor object is missing. Otherwise it parents the character, unit
		// and shadow under display entry no, sets that entry's layers to GUI, and plays idle
		// animations.
		MultiCharacterData ID = MultiRoomList[no].Characters[0];
		GameObject AnchorMulti3DPlayer = ScreenManager.GetGameObject("AnchorMultiParticipation");

		if (AnchorMulti3DPlayer == null)
		{
			return false;
		}

		MultiCharaResourceData Prm = new MultiCharaResourceData();

		UnitData.SIZE UnitSize =	ModelStaticData.GetUnitSize(ID.UnitModelId);
		string UnitSizeString = UnitData.GetSizeStringLower(UnitSize);

		Transform PlayerChild_3DPlayer = m_CurrentScreen.MultiRoomDisplayList[no].transform.FindChild("PU_All/3DPlayer");
		// The child name includes the lowercase unit size, so each size has its own mount point.
		Transform PlayerChild_3DUnit	= m_CurrentScreen.MultiRoomDisplayList[no].transform.FindChild("PU_All/3DUnit_" + UnitSizeString);
		Transform PlayerChild_3DShadow = m_CurrentScreen.MultiRoomDisplayList[no].transform.FindChild("PU_All/3DShadow");

		Prm.Model = modelCreator.CreateCharacterNonController(ID.HeadModelId, ID.BodyModelId, ID.WeaponModelId);
		Prm.UnitModel = modelCreator.CreateUnitNonController(BattleSide.Player, ID.UnitModelId, false);

		Prm.Model.Body.transform.SetParent( PlayerChild_3DPlayer, false );
		Prm.UnitModel.transform.SetParent( PlayerChild_3DUnit, false );

		Prm.CharaAnim = new CharacterAnimationPlayer(Prm.Model);
		Prm.UnitAnim = new UnitAnimationPlayer(Prm.UnitModel, UnitSize, ID.UnitModelId);

		Prm.ShadowModel = modelCreator.GetAssetBundleLoader().LoadBundleObject("shadow") as GameObject;
		Prm.ShadowModel.transform.SetParent( PlayerChild_3DShadow, false );
		Prm.ShadowModel.SetActive(true);


		Prm.Model.Body.SetActive(true);
		GarbezaUIUtility.SetLayerRecursively(m_CurrentScreen.MultiRoomDisplayList[no].gameObject, "GUI");
		Prm.CharaAnim.Play(AnimationType.Idle);
		Prm.UnitModel.SetActive(true);
		GarbezaUIUtility.SetLayerRecursively(m_CurrentScreen.MultiRoomDisplayList[no].gameObject, "GUI");
		Prm.UnitAnim.Play(AnimationType.Idle);

		// Large units also restart the mount's particle controller, if present, and set particle
		// sorting order 0.
		if (UnitSize == UnitData.SIZE.LAEGE)
		{
			UnitParticleController UnitParticleCont = PlayerChild_3DUnit.GetComponent<UnitParticleController>();
			if ( UnitParticleCont != null )
			{
				UnitParticleCont.ReInitialize();
				UnitParticleCont.Play(0.0f);
			}
			ParticleSortingLayer particleSortingLayer = null;
			particleSortingLayer = Utility.SetComponent< ParticleSortingLayer >(Prm.UnitModel);
			particleSortingLayer.SetOrderInLayer(0);
		}

		string mapId = MakeMapImageId( MultiRoomList[no].QuestInfo.MapId );
		AssetBundle bundle = ABManager.GetBundle(mapId);
		// The map texture is set only if its bundle is loaded; the loading indicator is hidden
		// either way.
		if( bundle != null )
		{
			m_CurrentScreen.SetFrameMapImage( no, bundle.LoadAsset<Texture2D>(mapId) );
		}

		m_CurrentScreen.SetIndicatorObjActive( no, false );

		return true;
	}

	public void PopDoneButton()
	{
		// Set before ProcDisconnect so the disconnect it causes does not show the error message.
		isLegalSceneChange = true;

		// 切断
		m_PhotonManager.ProcDisconnect();

		SceneManager.PopScene();
	}

	public void PopHomeButton()
	{
		// Same as PopDoneButton but does not pop the scene.
		isLegalSceneChange = true;

		// 切断
		m_PhotonManager.ProcDisconnect();
	}

	/// <summary>
	/// マップ情報画面へ移動
	/// </summary>
	public void SendDoneButton(string roomName, string lobbyName)
	{
		// The next scene reads the chosen lobby and room from StaticGameVarbs.
		StaticGameVarbs.SelectedMultiLobbyName = lobbyName;
		StaticGameVarbs.SelectedMultiRoomName = roomName;

		SceneChange("SceneMultiRoomLastConfirmation");
	}

	public void SceneChange(string sceneName)
	{
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.5f, 0.3f, true, () =>
		{
			// Pushed rather than replaced, so this scene remains underneath.
			SceneManager.PushScene(sceneName);
		}, true);
	}
	
	public void RoomListUpdateDoneButton()
	{
		// The update button stays disabled until WaitListedProc finishes reloading every room.
		m_PhotonManager.InitLobby();					// キャッシュを無効にして再取得
		m_PhotonManager.GetLobbysRoomList();			// マッチング用Lobbyの所有していルームリストを取得
		m_CurrentScreen.SetUpdateBtnEnabled(false);
		StartCoroutine(WaitListedProc());
	}

	/// <summary>
	/// マッチング用Lobbyのリストの取得
	/// </summary>
	IEnumerator WaitListedProc()
	{
		// Polls every 0.1 s for the refreshed list, then rebuilds the list, scroll view and room
		// parameters.
		while (!m_PhotonManager.IsListedLobby())
		{
			yield return new WaitForSeconds(0.1f);
		}

		MakeRoomList();
		m_CurrentScreen.CreateScrollView();				// list生成
		m_CurrentScreen.UpdateMultiRoomPrm();

		Toolbox.Get<ModelCreator>().Unload();
		// New model loading starts only after ModelCreator reports that unloading is finished.
		while (Toolbox.Get<ModelCreator>().IsUnloading())
		{
			yield return 0;
		}

		MakeRoomPlayerModelData();
		// With an empty list the loop ends at once, since 0 is not less than 0. The button returns
		// 5 s after the last room loads.
		while (m_ListLoadCount < MultiRoomList.Count)
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(5.0f);
		m_CurrentScreen.SetUpdateBtnEnabled(true);

        ScreenManager.SetEventReceiver(true);
	}
}
