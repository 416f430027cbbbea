/*
 * Runs the last confirmation screen of a multiplayer room over Photon, up to the moment the battle
 * scene is loaded. The host connects, enters a lobby named from its passcode and creates a room
 * with a GUID name, retrying with a coroutine if the join does not arrive in time. A guest
 * switches to the chosen lobby and joins the chosen room. Participant data reaches dataQueue from
 * SyncJoinUserInfo, SetUserIdToSlotCoroutine and FillEmptySlot, and OnUpdate hands the head of the
 * queue to ShowJoinPlayerInfo when m_JoinCreateEvent is set. That entry's bundles are then
 * downloaded and MakeCharacterModel builds its models and removes it from the queue. Pressing
 * battle start posts BeginBattlePlay, and BattleStartOperateFinish then has the host lock the
 * room, fill empty slots and change scene after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

/// <summary>
/// One class serves both roles and branches on StaticGameVarbs.IsMultiPlayerHost; its fields are
/// shared by Photon event handlers, coroutines and the per-frame OnUpdate, so flags such as
/// announcedDisconnected and isLegalSceneChange keep those paths from repeating dialogs.
/// </summary>
public class SceneMultiRoomLastConfirmation : SceneBase, SceneRoom
{
	/// <summary>マルチプレイヤー最大人数.</summary>
	public const int PLAYER_MULTI_MAX = 4;

	/// <summary>ファイルデフォパス</summary>
	public const string FILE_DEF_PATH = "AnchorCenter/UIScaler";

	// hostのバトル開始までの待機時間
	private const float StartWaitSecHost = 2.0f;
	// guestのバトル開始までの待機時間
	private const float StartWaitSecGuest = 0.5f;
	
	// 途中参加時にホストがユーザ情報を送信
	private const float syncJoinUserTime = 1.0f;
	// 最初の表示が10秒以内に完了しなければ強制切断
	private const float ForceDisconnectTime = 10.0f;
	// ルーム生成リトライ回数
	private const int RETRY_NUM = 3;
	// ロビー準備完了を待つための時間上限
	private const float READY_LOBBY_TIME = 3f;
	// ロビー入室を待つための時間上限
	private const float JOIN_LOBBY_TIME = 3f;
	// ゲームが存在しない場合のエラーコード
	private const int ERROR_CODE_GAME_DOES_NOT_EXIST = 32758;
	// メッセージボックスのボタンサイズ種別
	private const int MESSAGE_BUTTON_SIZE_TYPE = 22;

	// 現在読み込んでいるAB名
	private string[] NowBundleNames = null;
	/// <summary>
	/// Fetched from Toolbox on every access; supplies the titles, button labels and bodies of all
	/// the error dialogs below.
	/// </summary>
	private GarbezaSystemText SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}	
	// マルチプレイヤーリソース名リスト.
	private Dictionary<string, Dictionary<string, int>> m_MultiPlayersBundleNames = new Dictionary<string, Dictionary<string, int>>();
	// マルチプレイヤーリソースデータ.
	private Dictionary<string, MultiCharaResourceData> m_MultiPlayersResourceDict = new Dictionary<string, MultiCharaResourceData>();
	// マルチプレイヤーオブジェクト達.
	private GameObject[]					m_PlayerObjAll = new GameObject[PLAYER_MULTI_MAX];
	/// <summary>
	/// Filled only for large units, at their ShowIndex, by MakeCharacterModel; OnTerminate calls
	/// DetachReinstateScale on every non-null entry.
	/// </summary>
	private UnitParticleController[] m_UnitParticleControllerAll = new UnitParticleController[PLAYER_MULTI_MAX];
	// 入室完了数
	private int m_JoinCreateCount = 0;
	// 入室イベントが発生したか
	private bool m_JoinCreateEvent =false;
	
	// アセットバンドル管理.
	public AssetBundleManager ABManager
	{
		get;
		set;
	}
	// マルチプレイヤーデータリスト.
	public Dictionary<string, MultiSendData> MultiPlayersDict
	{
		get;
		set;
	}
	// 作成が完了するまで表示できないデータ
	private List<MultiSendData> dataQueue = new List<MultiSendData>();
	// 削除対象のユーザID
	private List<string> removeUserIdList = new List<string>();

	// 最初の画面表示が完了したかどうか
	private bool isCompletedFirstView = false;
	// 対戦開始が完了していない場合、特定時間この値がトリガーされる
	private float syncJoinUserTimer = 0f;
	// 万が一ルームに入室できない時に利用
	private float waitJoinedRoomTimer = 0f;
	// 最初の表示が完了するまでの経過時間
	private float forceDisconnectTimer = 0f;
	// 強制切断を行ったかどうか
	private bool isForceDisconnected = false;
	// 初回表示で待つユーザ数とその完了数
	private int firstSyncUserNum;
	/// <summary>
	/// Counts models built before the first view; when it reaches firstSyncUserNum, which
	/// SyncJoinUserInfo sets to 1, the first view completes and the screen fade resumes, so one
	/// counted model is enough.
	/// </summary>
	private int firstSyncUserCounter;

    // バトル開始操作が行われたかどうか
    private bool pushedBattleStart = false;
    /// <summary>
    /// Comma-separated Photon ids saved at battle start; StartBattleProc splits and parses it back
    /// into a list.
    /// </summary>
    private string joinUserPhotonId;
	/// <summary>
	/// Set before the disconnect dialog is shown so that OnStart and OnUpdate do not show it again
	/// on later frames.
	/// </summary>
	private bool announcedDisconnected = false;
	private bool announcedFailedMakeRoom = false;
	/// <summary>
	/// Set whenever this scene disconnects or leaves on purpose, so the resulting loss of
	/// connection is not reported as an error.
	/// </summary>
	private bool isLegalSceneChange = false;
	/// <summary>
	/// Keeps OnStart from starting RetryCreateRoom a second time; after the first retry the join
	/// timer keeps cycling without new retries.
	/// </summary>
	private bool isStartedRetryCreateRoom = false;
	/// <summary>
	/// Set only when RetryCreateRoom created a room; from then on OnStart treats a dropped
	/// connection as a disconnect.
	/// </summary>
	private bool isFinishedRetry = false;
	/// <summary>
	/// Registers the suspend action once even though OnInitialize runs repeatedly.
	/// </summary>
	private bool isSetSuspendAction = false;
	private bool isEnableMultiLog = true;
	/// <summary>
	/// Makes the host call EnterLobby only once; later calls just wait on IsJoinedLobby.
	/// </summary>
	private bool isEnteredLobby = false;

	// 画面
	private ScreenMultiRoomLastConfirmation currentScreen;
    /// <summary>
    /// Cached singleton that every Photon step of this scene goes through; set in OnCreate before
    /// any other method uses it.
    /// </summary>
    private PhotonManager photonManager;
    /// <summary>
    /// Regenerated as a new GUID on every creation attempt, so a retried room never reuses the
    /// failed name.
    /// </summary>
    private string madeRoomName;

	// Photon Cloudのルーム入室を待つことができる時間
	private float WaitJoinedRoomTime 
	{
		// Limit for waitJoinedRoomTimer in OnStart: 4 seconds for MultiPvp, 2 seconds for any
		// other play type.
		get 
		{
			if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
			{
				return 4f;
			}
			else
			{
				return 2f;
			}
		}
	}

	/// <summary>
	/// Records a page view, shows the screen and turns off screen sleep, then initializes
	/// PhotonManager for the play type and routes its join and leave events to the manager's
	/// in-room handlers before any connection starts. The host connects; a guest only requests the
	/// lobby change here and OnInitialize repeats it until it succeeds.
	/// </summary>
	protected override void OnCreate()
	{
		PvCountSetter.SetIncrement(PvCountTypes.QuestCoopLastConfirmation);

		ScreenManager.SetScreen("ScreenMultiRoomLastConfirmation");
		currentScreen = ScreenManager.CurrentScreen as ScreenMultiRoomLastConfirmation;

		ABManager = Toolbox.Get<AssetBundleManager>();
		// 画面タイムアウトを無効にする
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		photonManager = PhotonManager.Instance;

        photonManager.Init(StaticGameVarbs.NowPlayType);

		PhotonManager.OnJoinEvent = photonManager.JoinEventInJoinRoom;
		PhotonManager.OnLeaveEvent = photonManager.LeaveEventInJoinRoom;

		// ホストはPhoton Cloudに接続する
		// ゲストはホストが接続しているロビーに入る
		if (StaticGameVarbs.IsMultiPlayerHost)
		{
			photonManager.Connect();
		}
		else
		{
			photonManager.changeLobby(StaticGameVarbs.SelectedMultiLobbyName);
		}
	}

	/// <summary>
	/// Returns false while a step is still pending and true once setup is done or an error dialog
	/// is up. The host waits for the lobby to be ready, enters the passcode lobby once, waits to be
	/// in it, then creates the room. A guest changes lobby, joins the selected room, waits for room
	/// properties and leaves again if the room is already locked.
	/// </summary>
	protected override bool OnInitialize()
	{
		// Disconnecting on suspend makes an app returning from background see a lost connection,
		// which OnUpdate then reports.
		if (!isSetSuspendAction)
		{
			// サスペンド時にPhotonから切断する
			SuspendResumeProc.AddAction(() =>
	        {
	        	if (PhotonManager.Instance.IsConnected())
	        	{
	        		PhotonManager.Instance.Disconnect();
	        	}
	        });

	        isSetSuspendAction = true;
		}
		
		// ロビーの入室処理
		// ホストとゲストで入室する部屋が異なっている
		if (StaticGameVarbs.IsMultiPlayerHost)
		{
			if (photonManager.IsReadyLobby() && !isEnteredLobby)
			{
				isEnteredLobby = true;
				// パスワードからロビー名を作成する
				string pw = StaticGameVarbs.MultiPasscodeDict[photonManager.ManagePlayType];
				string lobbyName = photonManager.MakeLobbyName(pw);
				photonManager.EnterLobby(lobbyName);
			}

			if (!photonManager.IsJoinedLobby())
			{
				return false;
			}
		}
		else
		{
			// ゲスト入室時のフロー
			if (!photonManager.changeLobby(StaticGameVarbs.SelectedMultiLobbyName))
			{
				return false;
			}
			
			if (!photonManager.IsJoinedRoom())
			{
				// ルームに入れていない場合
				bool joinResult = photonManager.JoinRoom(StaticGameVarbs.SelectedMultiRoomName);
				// A nonzero code means the join failed; ERROR_CODE_GAME_DOES_NOT_EXIST gets the
				// invalid-room dialog, and any other code is shown inside the generic Photon error
				// text.
				if (photonManager.LastOperationResponseReturnCode != 0)
				{
					if (photonManager.LastOperationResponseReturnCode == ERROR_CODE_GAME_DOES_NOT_EXIST)
					{
						// 無効な部屋メッセージを表示
                        AnnounceInvalidRoom();
					}
					else
					{
						// 汎用的な部屋入室エラーメッセージを表示
						AnnouncePhotonError(photonManager.LastOperationResponseReturnCode);
					}

					// Cleared so a later call does not react to the same code again; returning
					// true ends setup with the dialog on screen.
					photonManager.LastOperationResponseReturnCode = 0;
					return true;
				}
			}
		}

		// ルームの作成
		if (StaticGameVarbs.IsMultiPlayerHost)
		{
			// ルーム名の決定(guid)
			madeRoomName = System.Guid.NewGuid().ToString();

			// On success the join is not awaited here; OnStart waits for IsJoinedRoom. On failure
			// the dialog is shown only once and setup still ends.
			bool fResult = photonManager.CreateRoom(madeRoomName);
			if (fResult)
			{
			}
			else
			{
				// ルーム作成に失敗
				if (!announcedFailedMakeRoom)
				{
					announcedFailedMakeRoom = true;
					AnnounceFailedMakeRoom();
				}
				return true;
			}
		}
		else
		{
			// ルームプロパティの設定完了を待つ
			if (!photonManager.ExistsRoomProperties())
			{
				// Guest waits until the room's properties arrive, because IsLocked below reads the
				// room state.
				return false;
			}


			// ルーム入室時にすでにロック中の場合は退室する
			if (photonManager.IsLocked())
        	{
        		// If the leave request fails, returning false makes the next call try the leave
        		// again; only a successful leave shows the invalid-room dialog.
        		if (photonManager.LeaveRoom())
        		{
        			// 無効な部屋メッセージを表示
                    AnnounceInvalidRoom();
        			return true;
        		}
        		else
        		{
        			return false;
        		}
        	}
		}

        return true;
	}

	/// <summary>
	/// ルームの作成を成功するまで最大RETRY_NUM回リトライする.
	/// </summary>
	private IEnumerator RetryCreateRoom()
	{
		bool isSuccess = false;

		// Each of up to RETRY_NUM (3) attempts disconnects, waits one frame, reconnects, waits up
		// to READY_LOBBY_TIME for lobby readiness, enters the passcode lobby, waits up to
		// JOIN_LOBBY_TIME to be in it and creates a fresh room; any timeout or a failed create
		// uses up the attempt. Worst case is about 3 × (one frame + 3 s + 3 s).
		for (int i = 0; i < RETRY_NUM; i++)
		{
			// 接続中なら一度切断する
			if (photonManager.IsConnected())
			{
				photonManager.Disconnect();
			}

			// One frame passes between Disconnect and Connect.
			yield return 0;

			// 再接続
			photonManager.Connect();

			bool isFailedReadyLobby = false;
			float readyTimer = 0f;
			while (!photonManager.IsReadyLobby())
			{
				yield return 0;
				// Time is added after each yielded frame, so at 30 fps the 3-second limit is hit
				// after about 90 frames.
				readyTimer += Time.deltaTime;

				if (readyTimer >= READY_LOBBY_TIME)
				{
					// リトライに失敗し、全体リトライ回数を消費
					isFailedReadyLobby = true;
					break;
				}
			}

			if (isFailedReadyLobby)
			{
				continue;
			}

			// 再入室
			string pw = StaticGameVarbs.MultiPasscodeDict[photonManager.ManagePlayType];
			string lobbyName = photonManager.MakeLobbyName(pw);
			photonManager.EnterLobby(lobbyName);

			bool isFailedJoinLobby = false;
			float joinLobbyTimer = 0f;
			while (!photonManager.IsJoinedLobby())
			{
				yield return 0;
				joinLobbyTimer += Time.deltaTime;

				if (joinLobbyTimer >= JOIN_LOBBY_TIME)
				{
					// リトライに失敗し、全体リトライ回数を消費
					isFailedJoinLobby = true;
					break;
				}
			}

			if (isFailedJoinLobby)
			{
				continue;
			}

			// ルーム名の決定(guid)
			madeRoomName = System.Guid.NewGuid().ToString();

			bool result = photonManager.CreateRoom(madeRoomName);
			if (!result)
			{
				continue;
			}
			else
			{
				isSuccess = true;
				break;
			}
		}

		// Only after all three attempts fail is the disconnect dialog shown; success means the
		// room was requested, and OnStart still waits for the join.
		if (!isSuccess)
		{
			announcedDisconnected = true;
			AnnounceDisconnected();
		}
		else
		{
			isFinishedRetry = true;
		}
	}

	/// <summary>
	/// Returns false while the host has not yet joined its room; a guest passes straight through
	/// because it joined during OnInitialize.
	/// </summary>
	protected override bool OnStart()
	{
		// リトライ後に切断されていた場合
		if (isFinishedRetry && !photonManager.IsConnected())
		{
			if (!announcedDisconnected && !isLegalSceneChange)
			{
				announcedDisconnected = true;
				AnnounceDisconnected();
			}

			return false;
		}

		// ルームの作成完了を待つ
		if (StaticGameVarbs.IsMultiPlayerHost && !photonManager.IsJoinedRoom())
		{
			// 一定時間入室できない場合を検知
			if (waitJoinedRoomTimer >= WaitJoinedRoomTime)
			{
				waitJoinedRoomTimer = 0f;
				// ルーム作成をリトライ
				if (!isStartedRetryCreateRoom)
				{
					isStartedRetryCreateRoom = true;
					StartCoroutine(RetryCreateRoom());
				}
			}
			else
			{
				waitJoinedRoomTimer += Time.deltaTime;
			}

			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Runs every frame: reports a lost connection, shows the next queued participant, lets the
	/// host broadcast user info each second and enforces the first-view timeout.
	/// </summary>
	protected override void OnUpdate()
	{
		// A lost connection stops the rest of the update; the dialog appears once and not at all
		// when this scene caused the disconnect.
		if (!photonManager.IsConnected())
		{
			if (!announcedDisconnected && !isLegalSceneChange)
			{
				announcedDisconnected = true;
				AnnounceDisconnected();
			}

			return;
		}

        // The flag is cleared before showing, so one queued entry is handled per event; it is set
        // again after a model is built, after a failed download so the same entry retries, and by
        // SyncJoinUserInfo before the first view.
        if (m_JoinCreateEvent && dataQueue.Count > 0)
        {
	        m_JoinCreateEvent = false;
        	ShowJoinPlayerInfo();
        }

		// 対戦開始が完了していない場合、定期的にホストがユーザ情報を送信
		if (!pushedBattleStart)
		{
			// Once the timer passes 1 s it resets, so the host calls SyncJoinUser about once a
			// second until battle start is pushed; guests only reset the timer.
			if (syncJoinUserTimer >= syncJoinUserTime)
	        {
	        	syncJoinUserTimer = 0f;

	        	if (StaticGameVarbs.IsMultiPlayerHost)
	        	{
	        		photonManager.SyncJoinUser();
	        	}
	        }
	        else
	        {
	        	syncJoinUserTimer += Time.deltaTime;
	        }
	    }

		// If no counted model is built within 10 s, the scene disconnects, marking it legal so no
		// disconnect dialog follows, and shows the invalid-room dialog whose button posts
		// UpdateHome.
		if (!isCompletedFirstView && !isForceDisconnected)
		{
			// 最初の表示が10秒以内に完了しなければ強制切断
			if (forceDisconnectTimer >= ForceDisconnectTime)
	        {
	        	isForceDisconnected = true;
	        	forceDisconnectTimer =0f;
	        	if (photonManager.IsConnected())
	        	{
	        		isLegalSceneChange = true;
	           		photonManager.Disconnect();
	           	}
		        AnnounceInvalidRoom(true);
		    }
		    else
		    {
		    	forceDisconnectTimer += Time.deltaTime;
		    }
	    }
	}

	/// <summary>
	/// Restores the scale of large-unit particles, releases the scene's character resources, clears
	/// the screen and resets the stored Photon return code so the next scene does not read it.
	/// </summary>
	protected override bool OnTerminate()
	{
		for (int i = 0; i < m_UnitParticleControllerAll.Length; i++)
		{
			if (m_UnitParticleControllerAll[i] != null)
			{
				m_UnitParticleControllerAll[i].DetachReinstateScale();
			}
		}

		CharaResourceData.SceneReleaseAllCharaResource();
		ScreenManager.ClearScreen();
		photonManager.LastOperationResponseReturnCode=0;
		return true;
	}
	/// <summary>
	/// While the fade is paused, the pending back-home callback runs at most once, both callbacks
	/// are cleared and the home scene is set directly; otherwise the base handling applies.
	/// </summary>
	public override void SceneBackHome()
	{
		if(ScreenMaskFade.IsFadePause())
		{
			if(BackHomeFinishCallback != null)
			{
				BackHomeFinishCallback();
				BackHomeFinishCallback = null;
				ErrorBackHomeFinishCallback = null;
			}
			Toolbox.Get<SceneManager>().SetScene("SceneHome", null);
		}
		else
		{
			base.SceneBackHome();
		}
	}
	
	/// <summary>
	/// Does nothing while another download is running. The local user's model is built at once from
	/// cached resources using dataQueue[0], so the caller must pass the user at the head of the
	/// queue; other users' bundles are downloaded first and the model is built in the completion
	/// callback.
	/// </summary>
	private void ABAsyncCharaDownloads(string userId, Dictionary<string, int> BundleNames)
	{
		// 何かリソースを読み込んでいたら無視
		if( !ABManager.IsDownloading )
		{
			// 自身のモデルはキャッシュから作成
			if ( userId.Equals (StaticGameVarbs.MyMultiSendData.UserID))
			{
				// キャラクターの作成
                MakeCharacterModel(dataQueue[0]);
				// Counting the creation and raising the event lets OnUpdate show the next queued
				// entry on a later frame.
				m_JoinCreateCount++;
				m_JoinCreateEvent =true;

				// ホストは初回だけ、この処理で最初の画面を有効にする
				if (StaticGameVarbs.IsMultiPlayerHost && !isCompletedFirstView)
				{
					firstSyncUserCounter++;
					if (firstSyncUserCounter >= firstSyncUserNum)
					{
						isCompletedFirstView = true;
						ScreenMaskFade.FadeResume();
					}
				}
			}
			// 他ユーザーのモデルはリソースをダウンロード
        	else
        	{
				// Bundle名の取得
                NowBundleNames = BundleNames.Keys.ToArray<string>();
                // Frame rate is raised to 60 during the download and put back to 30 in both the
                // success and failure callbacks.
                Application.targetFrameRate = 60;

				// ダウンロード開始.
				ABManager.Download(
					NowBundleNames,
					// ダウンロード完了.
					delegate( AssetBundle[] Bundle )
					{
						// Acts only once every requested bundle is counted as downloaded.
						if ( ABManager.DownloadCount == ABManager.DownloadCountMax )
						{
							// キューにデータが無ければスルー
							if ( dataQueue.Count == 0 )
							{
								m_JoinCreateCount++;
								m_JoinCreateEvent = true;
								ABManager.Release(NowBundleNames);
								Application.targetFrameRate = 30;
								return;
							}

							// キャラクターの作成.
                            MakeCharacterModel(dataQueue[0]);
							m_JoinCreateCount++;
							m_JoinCreateEvent =true;

							// 初回だけ、この処理で最初の画面を有効にする
							if (!isCompletedFirstView)
							{
								firstSyncUserCounter++;
								if (firstSyncUserCounter >= firstSyncUserNum)
								{
									isCompletedFirstView = true;
									ScreenMaskFade.FadeResume();
								}
							}
							
							// ファイルの解放
							ABManager.Release(NowBundleNames);
							Application.targetFrameRate = 30;
						}
					},
					// ダウンロード失敗.
					delegate()
					{
						// 失敗したユーザはキューに残し、次の更新で再度読み込む
						ABManager.Release(NowBundleNames);
						// The failed entry stays at the head of the queue and the raised event
						// makes OnUpdate try it again.
						Application.targetFrameRate = 30;
						m_JoinCreateEvent = true;
					},
					".bndl" );
        	}
        }
	}

	/// <summary>
	/// キャラクターのGameObjectを作成する.
	/// </summary>
    public bool MakeCharacterModel(MultiSendData data)
    {
    	// Only the first character is shown; its ShowIndex selects slot Player_0N with N =
    	// ShowIndex + 1, e.g. ShowIndex 2 resolves
    	// "AnchorCenter/UIScaler/PlayerAll/Player_03/Player_03/PU_All". Any failed lookup returns
    	// false before the queue is touched.
    	string		  userId	   = data.UserID;
    	int			  positionIndex = data.Characters[0].ShowIndex;
    	// MultiPlayersDict must already hold userId; ShowJoinPlayerInfo stores the entry there
    	// before the download starts.
    	MultiCharacterData makeMultiCharaData = MultiPlayersDict[userId].Characters[0];

       	// ステージオブジェクトに対してキャラクターをくっつける.
        GameObject parentObj = ScreenManager.GetGameObject("AnchorMultiRoomLastConfirmation");
        if ( parentObj == null )
        {
        	return false;
        }

        // プレイヤーオブジェクト設定.
        bool fFindChild;
        string rootTransform = FILE_DEF_PATH + "/PlayerAll";
        // The out argument stores the found slot object in m_PlayerObjAll at the same index, which
        // later steps and layer changes use.
        fFindChild = Utility.FindChildNullCheck( parentObj.transform,
        										rootTransform + "/Player_0"+(positionIndex+1)+"/Player_0"+(positionIndex+1)
        										+ "/"+"PU_All",
												out m_PlayerObjAll[positionIndex]);
        if (!fFindChild)
        {
        	return false;
        }

		// 指定データがあった場合は、一旦破棄する
		if(m_MultiPlayersResourceDict.ContainsKey(userId))
		{
			m_MultiPlayersResourceDict.Remove(userId);
		}

		// キャラクターデータ作成.
		MultiCharaResourceData charaResource = new MultiCharaResourceData();
		MultiCharacterData	makeCharaData = makeMultiCharaData;
			
		// キャラクターの作成.
		UnitData.SIZE unitSize = ModelStaticData.GetUnitSize(makeCharaData.UnitModelId);
		
		// モンスターサイズ.
		string unitSizeString = UnitData.GetSizeStringLower(unitSize);
		
		// プレイヤーとユニットの親Transformを取得する。
		Transform playerTransform = m_PlayerObjAll[positionIndex].transform.FindChild("3DPlayer");
		// The unit parent is chosen by lowercase size string, so each unit size has its own child
		// under the slot.
		Transform unitTransform   = m_PlayerObjAll[positionIndex].transform.FindChild("3DUnit_" + unitSizeString);

		UnitParticleController unitPCorresponds = null;
		// Large units need a UnitParticleController on their parent; without it the whole build
		// fails.
		if (unitSize == UnitData.SIZE.LAEGE)
		{
			if (!Utility.ComponentNullCheck<UnitParticleController>(unitTransform.gameObject, out unitPCorresponds))
			{
				return false;
			}
		}

		// 既にキャラクターが設定されていたら失敗。
		if (playerTransform.childCount != 0)
		{
			// An occupied player slot fails the build and leaves the entry queued, since
			// RemoveIndexQue is not reached.
			Console.Log("既にキャラクターが設定されています。", true);
			return false;
		}

		// プレイヤーの作成.
		if (userId.Equals(StaticGameVarbs.MyMultiSendData.UserID))
        {
			// 自身のキャラクターはキャッシュを使用.
			charaResource.Model		=
				Toolbox.Get<ModelCreator>().CreateCharacterCacheModelNoneAdd2D(makeCharaData.Id,
																		  playerTransform, 
																		  makeCharaData.HeadModelId, 
																		  makeCharaData.BodyModelId,
																		  makeCharaData.WeaponModelId,
																		  AnimationType.Idle, 
																		  IdleAnimType.None ).Model;
																		
            // The local user's models come from the cache already parented, and its animation
            // players are reused from CharacterResourceDict, which must contain the character Id.
            charaResource.UnitModel =
                Toolbox.Get<ModelCreator>().CreateCacheUnitAdd2D(unitTransform,
															makeCharaData.Id,
                                                            BattleSide.Player,
                                                            makeCharaData.UnitModelId);

			charaResource.CharaAnim = StaticGameVarbs.CharacterResourceDict[makeCharaData.Id].CharaAnim;
			charaResource.UnitAnim  = StaticGameVarbs.CharacterResourceDict[makeCharaData.Id].UnitAnim;
        }
        else
        {
			// 他ユーザーのキャラクターはキャッシュを使用しない.
			charaResource.Model =
				Toolbox.Get<ModelCreator>().CreateCharacterNonController(makeCharaData.HeadModelId,
                                                                    makeCharaData.BodyModelId,
                                                                    makeCharaData.WeaponModelId,
                                                                    IdleAnimType.None);

            charaResource.UnitModel =
                Toolbox.Get<ModelCreator>().CreateUnit(BattleSide.Player,
                                           makeCharaData.UnitModelId);	

			// オブジェクトの親子関係を明示
			charaResource.Model.Body.transform.SetParent(playerTransform, false);
			// SetParent with worldPositionStays false keeps the new models' local transforms, so
			// they take the slot's position and scale.
			charaResource.UnitModel.transform.SetParent(unitTransform, false);

			// アニメーション処理初期化
			charaResource.CharaAnim = new CharacterAnimationPlayer(charaResource.Model);
			charaResource.UnitAnim  = new UnitAnimationPlayer(charaResource.UnitModel, unitSize, makeCharaData.UnitModelId);
		
			// モデル有効化
			charaResource.Model.Body.SetActive(true);
			// Layerを変更する
			GarbezaUIUtility.SetLayerRecursively(m_PlayerObjAll[positionIndex], "GUI");
			// 待機アニメーションを再生
			charaResource.CharaAnim.Play(AnimationType.Idle);

			// Unitモデル有効化
			charaResource.UnitModel.SetActive(true);
			// Layerを変更する
			GarbezaUIUtility.SetLayerRecursively(m_PlayerObjAll[positionIndex], "GUI");
			// Unitアニメーション再生
			charaResource.UnitAnim.Play(AnimationType.Idle);
        }

		// ユニットのパーティクルの描画順を設定する
		ParticleSortingLayer particleOrderLayerSettings = Utility.SetComponent<ParticleSortingLayer>(charaResource.UnitModel);
		// Sets the sorting order of the unit's particles to 0 when the component is available.
		if (particleOrderLayerSettings != null)
		{
			particleOrderLayerSettings.SetOrderInLayer(0);
		}

		// 大型ユニットのパーティクルを再生する
		if(unitPCorresponds != null)
		{
			// Large-unit particles restart from the beginning; the controller is stored so
			// OnTerminate can restore its scale.
			unitPCorresponds.ReInitialize();
			unitPCorresponds.Play(0f);
			m_UnitParticleControllerAll[positionIndex] = unitPCorresponds;
		}
		
		// キャラクターリソースを登録.
		m_MultiPlayersResourceDict.Add(userId, charaResource);
		
		// プレイヤーアイコン更新
		currentScreen.UpdateConfirmationPlayerIndicator(positionIndex);

		// 表示キューから削除する
		RemoveIndexQue(positionIndex);

        // Reached only after the model is registered and every queued entry with this ShowIndex
        // has been removed, so other queued entries for the same slot are dropped as well.
        return true;
    }

	/// <summary>
	/// キャラクターモデルを削除.
	/// </summary>
    public bool RemoveCharacterModel(string userId)
    {
		// リソースが未作成の場合は表示キューから削除する
		if (!m_MultiPlayersResourceDict.ContainsKey(userId))
		{
			// A user whose model was never built is only taken out of the queue; the method
			// returns true in both cases.
			RemoveUserIdQue(userId);
			return true;
		}

		MultiCharaResourceData	resourceData = m_MultiPlayersResourceDict[userId];
		
		// キャラクターの削除.
		GameObject removeObj = resourceData.Model.Body;
		if (removeObj != null)
		{
			// Objects parented under the cache object are left in place; others are detached first
			// because Destroy takes effect only at the end of the frame, and the slot's childCount
			// check must see an empty slot at once.
			if (removeObj.transform.parent != CharaResourceData.CacheGameObj.transform)
			{
				removeObj.transform.parent = null;
				Object.Destroy(removeObj);
			}
		}

		// ユニットの削除.
		removeObj = resourceData.UnitModel;
		if (removeObj != null)
		{
			if (removeObj.transform.parent != CharaResourceData.CacheGameObj.transform)
			{
				removeObj.transform.parent = null;
				Object.Destroy(removeObj);
			}
		}
		
		m_MultiPlayersResourceDict.Remove(userId);

        return true;
    }

	/// <summary>
	/// 最後の画面で表示しているキャラクターだけを削除する.
	/// </summary>
    public void RemoveAllLastConfirmationModel()
    {
		// Same destruction rule as RemoveCharacterModel applied to every registered user, after
		// which the resource dictionary is emptied.
		foreach(MultiCharaResourceData resourceData in m_MultiPlayersResourceDict.Values)
		{	
			// キャラクターの削除.
			GameObject removeObj = resourceData.Model.Body;
			if (removeObj != null)
			{
				if (removeObj.transform.parent != CharaResourceData.CacheGameObj.transform)
				{
					removeObj.transform.parent = null;
					Object.Destroy(removeObj);
				}
			}

			// ユニットの削除.
			removeObj = resourceData.UnitModel;
			if (removeObj != null)
			{
				if (removeObj.transform.parent != CharaResourceData.CacheGameObj.transform)
				{
					removeObj.transform.parent = null;
					Object.Destroy(removeObj);
				}
			}
		}
		m_MultiPlayersResourceDict.Clear();
    }

	/// <summary>
	/// 対象のキャラクターを表示するキューを削除.
	/// </summary>
    private void RemoveIndexQue(int index)
    {
		// Iterates backwards so RemoveAt does not shift unvisited entries; all entries with that
		// slot index are removed.
		for (int i = dataQueue.Count - 1; i >= 0 ; i--)
		{
			if (dataQueue[i].Characters[0].ShowIndex == index)
			{
				dataQueue.RemoveAt(i);
			}
		}
    }

	/// <summary>
	/// 対象のキャラクターを表示するキューを削除.
	/// </summary>
    private void RemoveUserIdQue(string userId)
    {
		// Backwards removal of every queued entry for the user, including duplicates.
		for (int i = dataQueue.Count - 1; i >= 0 ; i--)
		{
			if (dataQueue[i].UserID.Equals(userId))
			{
				dataQueue.RemoveAt(i);
			}
		}
    }


	/// <summary>
	/// ホストのルーム入室処理.
	/// </summary>
	private void JoinRoomHost()
	{
       	// プレイヤー情報のメモリ確保.
       	m_JoinCreateCount = 0;
    	// Resets the participant dictionary, puts both of the host's characters at slot 0, which
    	// needs at least two characters, and shows the host at once instead of waiting for an
    	// update event.
    	MultiPlayersDict = new Dictionary<string, MultiSendData>();

		// ホストのポジションを反映させる
        StaticGameVarbs.MyMultiSendData.Characters[0].ShowIndex = 0;
        StaticGameVarbs.MyMultiSendData.Characters[1].ShowIndex = 0;

		dataQueue.Add(StaticGameVarbs.MyMultiSendData);
	    ShowJoinPlayerInfo();
	}

	/// <summary>
	/// ゲストのルーム入室処理.
	/// </summary>
	private void JoinRoomGest(int indexPos)
	{
       	// プレイヤー情報のメモリ確保.
       	m_JoinCreateCount = 0;
    	// Guest counterpart of JoinRoomHost: both characters take the slot assigned by the room,
    	// then the guest is shown at once.
    	MultiPlayersDict = new Dictionary<string, MultiSendData>();

        StaticGameVarbs.MyMultiSendData.Characters[0].ShowIndex = indexPos;
        StaticGameVarbs.MyMultiSendData.Characters[1].ShowIndex = indexPos;

        dataQueue.Add(StaticGameVarbs.MyMultiSendData);

	    ShowJoinPlayerInfo();
	}


	/// <summary>
	/// 参加ユーザ情報の表示.
	/// </summary>
	private void ShowJoinPlayerInfo()
	{
		// Takes the head of the queue without removing it; removal happens only in
		// MakeCharacterModel, so callers must ensure the queue is not empty, as OnUpdate does.
		MultiLog("===== ShowJoinPlayerInfo Start =====");
		// 表示するユーザデータ
		MultiSendData data = dataQueue[0];
		MultiLog("$ UserID:" + data.UserID);

        // Stored before the bundle names are built, because both MakeJoinCharacterBundleName and
        // MakeCharacterModel read the user from this dictionary.
        MultiPlayersDict[data.UserID] = data;
		MakeJoinCharacterBundleName(MultiPlayersDict[data.UserID]);
       
		// Indicatorの該当部分を消す
		currentScreen.RemoveConfirmationIndicator(data.Characters[0].ShowIndex);

		// キャラクターの作成
        ABAsyncCharaDownloads(data.UserID, m_MultiPlayersBundleNames[data.UserID]);

		// 参加ユーザ名の表示.
		currentScreen.UpdateConfirmationPlayerList(data.UserID, data.Characters[0].ShowIndex);

		// The decision button is enabled once more than one user has completed joining.
		if (photonManager.GetCompletedJoinUserCount() > 1)
		{
			currentScreen.DecisionBtn.IsEnableLabel = true;
			currentScreen.DecisionBtn.SetEnable(true);
			currentScreen.DecisionButtonPlayerIn();
		}
		MultiLog("===== ShowJoinPlayerInfo  End  =====");
	}

	/// <summary>
	/// キャラクターのBundle名を作成.
	/// </summary>
	private void MakeJoinCharacterBundleName(MultiSendData MultiPlayerData)
    {
		string userId = MultiPlayerData.UserID;
        // Rebuilt on every call; "shadow" is always included and the idle-only character bundles
        // and unit bundles of every character the user sends are merged into one dictionary.
        m_MultiPlayersBundleNames[userId] = new Dictionary<string, int>();

        Dictionary<string, int> makeChildNames = new Dictionary<string, int>();
        // 影は常に読み込む.
        makeChildNames["shadow"] = 1;
        int multiCount = MultiPlayerData.Characters.Count;
        for( int i = 0 ; i < multiCount ; i++ )
        {
        	// バトルで使用するモデルID.
            string headModelId = MultiPlayerData.Characters[i].HeadModelId;
            string bodyModelId = MultiPlayerData.Characters[i].BodyModelId;
            string weaponModelId = MultiPlayerData.Characters[i].WeaponModelId;
            string unitModelId = MultiPlayerData.Characters[i].UnitModelId;

            // 静的データからBundle名取得.
            Dictionary<string, int>  charaNames = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(
																             headModelId, 
																             bodyModelId, 
																             weaponModelId, 
																			 LoadAnimType.IdleOnly, 
																			 string.Empty, 
																			 IdleAnimType.None );
	        StaticGameVarbs.MergedBundleNameList(ref makeChildNames, charaNames);

            // Unitモデル.
	        Dictionary<string, int>  unitNames = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, 
																          unitModelId, true, false);
	        StaticGameVarbs.MergedBundleNameList(ref makeChildNames, unitNames);
        }

		// 作成した情報を格納.
		m_MultiPlayersBundleNames[userId] = makeChildNames;
    }

	/// <summary>
	/// 参加者情報を離脱者がいた場合に削除する.
	/// </summary>
	public void RemoveMultiPlayerData(string removeUserId, int JoinUserPosition)
	{
		// The local user is matched against PlayerUserStatus and only has its cached resource
		// reference released; other users' models are destroyed before their data is dropped.
		if (removeUserId.Equals(StaticGameVarbs.PlayerUserStatus.UserID))
		{
			// 自分のキャラクターはリソース参照を解放する
			MultiCharacterData makeMultiCharaData = MultiPlayersDict[removeUserId].Characters[0];
			StaticGameVarbs.CharacterResourceDict[makeMultiCharaData.Id].SceneReleaseResource();
		}
		else
		{
			// ユーザーデータを削除する前に、該当ユーザのキャラクターリソースを削除する.
			RemoveCharacterModel(removeUserId);
		}

		// 各マルチプレイヤー情報を削除.
		// MultiPlayersDict, m_MultiPlayersBundleNames, m_MultiPlayersResourceDict
		MultiPlayersDict.Remove(removeUserId);
		m_MultiPlayersBundleNames.Remove(removeUserId);
		m_MultiPlayersResourceDict.Remove(removeUserId);

		// 表示リストとインジケーターを更新する
		currentScreen.RemoveConfirmationPlayerList(JoinUserPosition);
        currentScreen.UpdateConfirmationPlayerIndicator(JoinUserPosition);
       
		// With fewer than two completed-join users the decision button is disabled and hidden
		// again.
		if (photonManager.GetCompletedJoinUserCount() < 2)
		{
			currentScreen.DecisionBtn.IsEnableLabel = false;
			currentScreen.DecisionBtn.SetEnable(false);
			currentScreen.DecisionButtonPlayerHide();
		}
	}

	/// <summary>
	/// ダミーの参加者情報を削除する.
	/// </summary>
	public void RemoveDummyMultiPlayerData(string removeDummyUserId, int dummyUserIndex)
	{
		// Drops a filler entry's model and data and its player-list row, without touching the
		// indicator or the decision button.
		RemoveCharacterModel(removeDummyUserId);

		MultiPlayersDict.Remove(removeDummyUserId);
		m_MultiPlayersBundleNames.Remove(removeDummyUserId);
		m_MultiPlayersResourceDict.Remove(removeDummyUserId);

		currentScreen.RemoveConfirmationPlayerList(dummyUserIndex);
	}

	/// <summary>
	/// フェードでウェーブを流しながらバトルシーンに遷移する.
	/// </summary>
	public void ChangeSceneToBattleWithFade()
    {
    	// Runs a left-wave fade to black and sets the multi-battle scene from the fade's
    	// completion callback.
    	ScreenMaskFade.Run(
            FadeType.LeftWave, Color.black,
            0f,0.1f,1.2f,1f,false,
            () =>{
                SceneManager.SetScene(new SceneManager.SceneParameter("SceneMultiBattle"));
            },
            true );
    }

	/// <summary>
	/// バトル開始を全体に通知.
	/// </summary>
	public void SendStartCheck()
	{
		// 不使用
	}

	/// <summary>
	/// 無効なルームへの入室エラーメッセージ.
	/// </summary>
	public void AnnounceInvalidRoom(bool isForceDisconnected=false)
	{
		// Stops the load indicator and shows a one-button dialog; after a forced disconnect the
		// button posts UpdateHome, otherwise it pops the scene.
		Toolbox.Get<LoadIndicatorManager>().SetRun(false);

        string title = SystemText.GetText("txt_error_01");
        System.Action[] onDecide = new System.Action[1];
        string[] btnMessage = new string[1];
        btnMessage[0] = SystemText.GetText("txt_sys_0001");
        if (isForceDisconnected)
        {
        	onDecide[0] = () =>
			{
				Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
			};
        }
        else
        {
	        onDecide[0] = () =>
	        {
	        	SceneManager.PopScene();
	        };
	    }
		Toolbox.Get<MessageBoxManager>().SetActive(title,
													SystemText.GetText("txt_common_multi_004"),
													MESSAGE_BUTTON_SIZE_TYPE, 
													btnMessage,
													onDecide,
													true,
													null,
													MessageBoxManager.MsBtnActionType.Always);
	}

    /// <summary>
	/// 部屋の作成に失敗したエラーメッセージ.
	/// </summary>
	public void AnnounceFailedMakeRoom()
	{
		// Resumes an active fade, marks the coming disconnect as legal, runs the manager's general
		// error handling and shows a dialog whose button posts StageList.
		if (ScreenMaskFade.IsFading())
		{
			ScreenMaskFade.FadeResume();
		}

		isLegalSceneChange = true;

		photonManager.GeneralErrorProc();

		string title = SystemText.GetText("txt_error_02");
        System.Action[] onDecide = new System.Action[1];
        string[] btnMessage = new string[1];
        btnMessage[0] = SystemText.GetText("txt_sys_0001");
        onDecide[0] = () =>
        {
        	Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StageList, string.Empty);
        };

		Toolbox.Get<MessageBoxManager>().SetActive(title,
													SystemText.GetText("txt_common_multi_005"),
													MESSAGE_BUTTON_SIZE_TYPE, 
													btnMessage,
													onDecide,
													true,
													null,
													MessageBoxManager.MsBtnActionType.Always);
	}


	/// <summary>
	/// Photon処理のエラーメッセージ.
	/// </summary>
	public void AnnouncePhotonError(int errorCode)
	{
		if (ScreenMaskFade.IsFading())
		{
			ScreenMaskFade.FadeResume();
		}

		photonManager.GeneralErrorProc();

		string title = SystemText.GetText("txt_error_02");
        System.Action[] onDecide = new System.Action[1];
        string[] btnMessage = new string[1];
        btnMessage[0] = SystemText.GetText("txt_sys_0001");
        
        onDecide[0] = () =>
        {
        	Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
        };

        // The error code is inserted into the localized message with string.Format.
        string errorMsg = string.Format(SystemText.GetText("txt_common_multi_006"), errorCode.ToString());
		Toolbox.Get<MessageBoxManager>().SetActive(title,
													errorMsg,
													MESSAGE_BUTTON_SIZE_TYPE, 
													btnMessage,
													onDecide,
													true,
													null,
													MessageBoxManager.MsBtnActionType.Always);
	}

	/// <summary>
	/// Photonから切断された
	/// </summary>
	public void AnnounceDisconnected()
	{
		// One-button dialog whose button posts UpdateHome; callers set announcedDisconnected
		// before calling so it appears once.
		Toolbox.Get<LoadIndicatorManager>().SetRun(false);

        string title = SystemText.GetText("txt_error_02");
        System.Action[] onDecide = new System.Action[1];
        string[] btnMessage = new string[1];
        btnMessage[0] = SystemText.GetText("txt_sys_0001");
        
        onDecide[0] = () =>
        {
        	Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
        };

        Toolbox.Get<MessageBoxManager>().SetActive(title,
													SystemText.GetText("txt_common_multi_003"),
													MESSAGE_BUTTON_SIZE_TYPE, 
													btnMessage,
													onDecide,
													true,
													null,
													MessageBoxManager.MsBtnActionType.Always);
	}

	public void SceneChange()
	{
		// During an active fade the lobby is reset and the scene switched at once; otherwise the
		// same two steps run after a new fade finishes.
		if(ScreenMaskFade.IsFading())
		{
			photonManager.InitLobby();
			SceneManager.SetScene("SceneMultiBattle", null);
		}
		else
		{
			
			ScreenMaskFade.Run(
				FadeType.LeftWave, Color.black,
				0f,0.5f,1.5f,0.5f,true,
				() => {
					photonManager.InitLobby();
					SceneManager.SetScene("SceneMultiBattle", null);
				},
				true );
		}
	}

	public void SceneChange(string sceneName)
	{
		// Fades and then loads the given scene without resetting the lobby.
		ScreenMaskFade.Run(
			FadeType.LeftWave, Color.black,
			0f,0.3f,1.5f,0.3f,true,
			() => {
				SceneManager.SetScene(sceneName, null);
			},
			true );
	}

	/// <summary>
	/// 原因不明の部屋を破棄する必要があるエラーの際の切断後のシーン遷移先.
	/// </summary>
	public void ServerErrorSceneChange()
	{
		// Goes through SceneBackHome, so a paused fade leads straight to the home scene.
		SceneBackHome();
	}

	/// <summary>
	/// 切断して前のシーンに戻る.
	/// </summary>
	public void PopDoneButton()
	{
		// The legal flag is set before disconnecting so OnUpdate does not report the disconnect;
		// the host returns to stage selection, a guest to home.
		isLegalSceneChange = true;
		ProcDisconnect();

		if (StaticGameVarbs.IsMultiPlayerHost)
		{
			SceneChange("SceneSelectStage");
		}
		else
		{
			SceneChange("SceneHome");
		}
	}

	public void PopHomeButton()
	{
		// Disconnects only; any scene change is left to the caller.
		isLegalSceneChange = true;
		ProcDisconnect();
	}

	/// <summary>
	/// 切断処理.
	/// </summary>
	private void ProcDisconnect()
	{
        // The lobby is reset and the room left only while connected, and the connection is dropped
        // only when the leave request succeeded.
        if (photonManager.IsConnected())
        {
            photonManager.InitLobby();
            bool joinResult = photonManager.LeaveRoom();
            if (joinResult)
            {
           		// 退室できたら切断する
                photonManager.Disconnect();
            }
        }
	}
	/// <summary>
	/// 「バトル開始」押下時の処理.
	/// </summary>
	public void SendLastConfirmationDoneButton()
	{
        // Stops the periodic user sync, hides the room and blocks further joins before the
        // participant list is captured.
        pushedBattleStart = true;
		photonManager.SetRoomVisible(false);
		List<int> senderIdList = photonManager.GetCompletedJoinPhotonIdList();

		photonManager.IsLockJoinRoom = true;

		// 参加者のPhotonIdをカンマ区切りで連結する
		string idList = string.Empty;
		// Builds a comma list with a trailing comma and then trims it, e.g. ids [1, 2, 4] give
		// "1,2,4,", then "1,2,4"; an empty list stays empty.
		for (int i = 0; i < senderIdList.Count; i++)
		{
			idList += senderIdList[i] + ",";
		}
		if (!string.IsNullOrEmpty(idList))
		{
			idList = idList.Substring(0, idList.Length - 1);
		}
		joinUserPhotonId = idList;

		// 参加ユーザ情報の保持
		SendUsersData(senderIdList);

		// バトル開始APIを発行する
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.BeginBattlePlay, string.Empty);
	}

	/// <summary>
	/// 参加ユーザの情報をまとめてバトル用に保持する.
	/// </summary>
	private void SendUsersData(List<int> senderIdList)
	{
		// Replaces the whole list on each call; each entry holds userId, photonId and an array of
		// every character Id, e.g. a user with two characters gives charaId of length 2.
		StaticGameVarbs.MultiPlayUserList = new  List<Dictionary<string, object>>();
		for (int i = 0; i < senderIdList.Count; i++)
		{
			int senderId = senderIdList[i];

			MultiSendData data = photonManager.GetPlayerData(senderId);
			
			Dictionary<string, object> dict = new Dictionary<string, object>();
		    dict["userId"] = data.UserID;
		    dict["photonId"] = senderId;
			int[] charaIdList = new int[data.Characters.Count];
			for (int charaIndex = 0; charaIndex < data.Characters.Count; charaIndex++)
			{
				charaIdList[charaIndex] = data.Characters[charaIndex].Id;
			}
			dict["charaId"] = charaIdList;

			StaticGameVarbs.MultiPlayUserList.Add(dict);
		}
	}

   /// <summary>
   /// シーン遷移を行う
   /// </summary>
	public void BattleStartOperateFinish(bool fSuccess)
    {
    	// On success the host runs the locking and slot-filling sequence while a guest changes
    	// scene at once; on failure the decision button is reset.
    	if (fSuccess)
    	{
    		if (StaticGameVarbs.IsMultiPlayerHost)
	    	{
	    		StartCoroutine(StartBattleProc());
		    }
		    else
		    {
	        	// ゲストは待つ必要がない
	        	SceneChange();
		    }
	    }
	    else
	    {
	    	currentScreen.ResetDecisionButtonPlayerIn();
	    }
    }

    /// <summary>
    /// 画面遷移処理本体
    /// </summary>
    private IEnumerator StartBattleProc()
    {
    	// Waits until the room is locked so no one can join while slots are assigned, then draws
    	// the attack pattern with Random.Range(1, 7), an integer from 1 to 6.
    	yield return StartCoroutine(LockRoomCoroutine());

    	// 攻撃パターンNoを抽選
        StaticGameVarbs.AttackPatternNo = Random.Range(1, 7);

        // バトル開始イベントを送信
        photonManager.SendPushBattleStartEventToTarget(StaticGameVarbs.AttackPatternNo, joinUserPhotonId);

        // ローカルのPhotonIdListを作る
        List<int> idList = new List<int>();
        // Turns the saved comma list back into integers, in the order the ids were captured.
        string[] idListText = joinUserPhotonId.Split(',');
		for (int i = 0; i < idListText.Length; i++)
		{
			idList.Add(int.Parse(idListText[i]));
		}

		// When the slot table holds a different number of ids, it is cleared and refilled in list
		// order, each id taking the lowest free slot.
		if (idList.Count != photonManager.GetValidSenderIdNum())
		{
			photonManager.ClearSenderIdSlot();
			for (int i = 0; i < idList.Count; i++)
			{
				photonManager.SetSenderIdToMinBlankSlot(idList[i]);
			}
		}

		// Filler entries go to the display queue, then the scene changes after StartWaitSecHost (2
		// s).
		FillEmptySlot(idList);

		StartCoroutine(StartWait(StartWaitSecHost));
    }

    /// <summary>
    /// 部屋がロックされるまで待つ
    /// </summary>
    private IEnumerator LockRoomCoroutine()
    {
    	// Requests the lock and polls every 0.25 s until IsLocked holds, with no upper time limit.
    	photonManager.LockRoom();
		photonManager.SetRoomVisible(false);
		while (!photonManager.IsLocked())
		{
			yield return new WaitForSeconds(0.25f);
		}
    }
    
    /// <summary>
    /// 空きスロットを埋めてバトル開始を待つ
    /// </summary>
    public void ShowEmptyPlayers(List<int> senderIdList)
    {
		// Guest-side counterpart of the host's slot rebuild; user data is stored before
		// FillEmptySlot, which changes the list, and the wait is StartWaitSecGuest (0.5 s).
		if (senderIdList.Count != photonManager.GetValidSenderIdNum())
		{
			photonManager.ClearSenderIdSlot();
			for (int i = 0; i < senderIdList.Count; i++)
			{
				photonManager.SetSenderIdToMinBlankSlot(senderIdList[i]);
			}
		}

		SendUsersData(senderIdList);
		FillEmptySlot(senderIdList);
		StartCoroutine(StartWait(StartWaitSecGuest));
    }

    /// <summary>
    /// 全プレイヤースロット表示用のスロットを作る
    /// </summary>
    private void FillEmptySlot(List<int> senderIdList)
    {
		// ローカルIdリストの数で分岐する
       	switch (senderIdList.Count)
       	{
       		// Two players leave two of four slots empty: the second character of the player with
       		// Photon id 1 fills the first empty slot, and the other player's second character, if
       		// it has one, fills the second. Field-by-field copies get their own ShowIndex without
       		// changing the stored player data.
       		case 2:
       			// 空きスロットのIndexを取得
				int makeKey = photonManager.GetEmptySenderIdSlotIndex();
				int baseUserKey = 1;

				// ベースユーザーの2体目で空きスロットを埋める
				MultiSendData baseUserPlayerData = photonManager.GetPlayerData(baseUserKey);
				MultiSendData baseUserMultiPlayerData = new MultiSendData();
				baseUserMultiPlayerData.UserID = baseUserPlayerData.UserID;
				baseUserMultiPlayerData.UserLevel = baseUserPlayerData.UserLevel;
				baseUserMultiPlayerData.UserName = baseUserPlayerData.UserName;
				baseUserMultiPlayerData.UserNiceCount = baseUserPlayerData.UserNiceCount;
				baseUserMultiPlayerData.ClassRank = baseUserPlayerData.ClassRank;
				baseUserMultiPlayerData.Characters = new List<MultiCharacterData>();

				MultiCharacterData indexBaseCharaData = new MultiCharacterData();
				indexBaseCharaData.BodyModelId			= baseUserPlayerData.Characters[1].BodyModelId;
				indexBaseCharaData.CLevel				= baseUserPlayerData.Characters[1].CLevel;
				indexBaseCharaData.CRarity				= baseUserPlayerData.Characters[1].CRarity;
				indexBaseCharaData.HeadModelId			= baseUserPlayerData.Characters[1].HeadModelId;
				indexBaseCharaData.Id					= baseUserPlayerData.Characters[1].Id;
				indexBaseCharaData.Level				= baseUserPlayerData.Characters[1].Level;
				indexBaseCharaData.Luck					= baseUserPlayerData.Characters[1].Luck;
				indexBaseCharaData.LuckMax				= baseUserPlayerData.Characters[1].LuckMax;
				indexBaseCharaData.Name					= baseUserPlayerData.Characters[1].Name;
				indexBaseCharaData.ShowIndex			= makeKey;
				indexBaseCharaData.UnitModelId			= baseUserPlayerData.Characters[1].UnitModelId;
				indexBaseCharaData.WeaponModelId		= baseUserPlayerData.Characters[1].WeaponModelId;
				indexBaseCharaData.WLevel				= baseUserPlayerData.Characters[1].WLevel;
				indexBaseCharaData.WRarity				= baseUserPlayerData.Characters[1].WRarity;
				indexBaseCharaData.Hp					= baseUserPlayerData.Characters[1].Hp;
				indexBaseCharaData.Defense				= baseUserPlayerData.Characters[1].Defense;
				indexBaseCharaData.Attack				= baseUserPlayerData.Characters[1].Attack;
				indexBaseCharaData.WeaponAttackType		= baseUserPlayerData.Characters[1].WeaponAttackType;
				indexBaseCharaData.Ability				= baseUserPlayerData.Characters[1].Ability;
				indexBaseCharaData.SkillName			= baseUserPlayerData.Characters[1].SkillName;

				baseUserMultiPlayerData.Characters.Add(indexBaseCharaData);
				// List<int>.Remove removes the value 1, not index 1, so senderIdList[0] afterwards
				// is the other player; the caller's list is changed in place.
				senderIdList.Remove(baseUserKey);

				dataQueue.Add(baseUserMultiPlayerData);

				// 2個目のユーザー（ホスト以外）がいるの場合
				int makeKeySub = photonManager.GetSecondEmptySenderIdIndex(makeKey);

				MultiSendData data = photonManager.GetPlayerData(senderIdList[0]);
				MultiSendData multiPlayerData = new MultiSendData();
				multiPlayerData.UserID = data.UserID;
				multiPlayerData.UserLevel = data.UserLevel;
				multiPlayerData.UserName = data.UserName;
				multiPlayerData.UserNiceCount = data.UserNiceCount;
				multiPlayerData.ClassRank = data.ClassRank;
				multiPlayerData.Characters = new List<MultiCharacterData>();

				if (data.Characters.Count > 1)
				{
					MultiCharacterData charaData = new MultiCharacterData();
					charaData.BodyModelId			= data.Characters[1].BodyModelId;
					charaData.CLevel				= data.Characters[1].CLevel;
					charaData.CRarity				= data.Characters[1].CRarity;
					charaData.HeadModelId			= data.Characters[1].HeadModelId;
					charaData.Id					= data.Characters[1].Id;
					charaData.Level					= data.Characters[1].Level;
					charaData.Luck					= data.Characters[1].Luck;
					charaData.LuckMax				= data.Characters[1].LuckMax;
					charaData.Name					= data.Characters[1].Name;
					charaData.ShowIndex				= makeKeySub;
					charaData.UnitModelId			= data.Characters[1].UnitModelId;
					charaData.WeaponModelId			= data.Characters[1].WeaponModelId;
					charaData.WLevel				= data.Characters[1].WLevel;
					charaData.WRarity				= data.Characters[1].WRarity;
					charaData.Hp					= data.Characters[1].Hp;
					charaData.Defense				= data.Characters[1].Defense;
					charaData.Attack				= data.Characters[1].Attack;
					charaData.WeaponAttackType		= data.Characters[1].WeaponAttackType;
					charaData.Ability				= data.Characters[1].Ability;
					charaData.SkillName				= data.Characters[1].SkillName;

					multiPlayerData.Characters.Add(charaData);
					// Removes by value the id just used, so the list ends up empty in both
					// branches.
					senderIdList.Remove(senderIdList[0]);
					dataQueue.Add(multiPlayerData);
				}
				else
				{
					senderIdList.Remove(senderIdList[0]);
				}

				break;
       		// Three players leave one empty slot, filled with the second character of the player
       		// with Photon id 1; with four players or any other count nothing is added.
       		case 3:
       			int makeKey2 = photonManager.GetEmptySenderIdSlotIndex();

				int baseUserKey2 = 1;
				
				// ベースユーザーの2体目で空きスロットを埋める
				MultiSendData data2 = photonManager.GetPlayerData(baseUserKey2);
				MultiSendData baseUserMultiPlayerData2 = new MultiSendData();
				baseUserMultiPlayerData2.UserID = data2.UserID;
				baseUserMultiPlayerData2.UserLevel = data2.UserLevel;
				baseUserMultiPlayerData2.UserName = data2.UserName;
				baseUserMultiPlayerData2.UserNiceCount = data2.UserNiceCount;
				baseUserMultiPlayerData2.ClassRank = data2.ClassRank;
				baseUserMultiPlayerData2.Characters = new List<MultiCharacterData>();

				MultiCharacterData indexBaseCharaData2 = new MultiCharacterData();
				indexBaseCharaData2.BodyModelId			= data2.Characters[1].BodyModelId;
				indexBaseCharaData2.CLevel				= data2.Characters[1].CLevel;
				indexBaseCharaData2.CRarity				= data2.Characters[1].CRarity;
				indexBaseCharaData2.HeadModelId			= data2.Characters[1].HeadModelId;
				indexBaseCharaData2.Id					= data2.Characters[1].Id;
				indexBaseCharaData2.Level				= data2.Characters[1].Level;
				indexBaseCharaData2.Luck				= data2.Characters[1].Luck;
				indexBaseCharaData2.LuckMax				= data2.Characters[1].LuckMax;
				indexBaseCharaData2.Name				= data2.Characters[1].Name;
				indexBaseCharaData2.ShowIndex			= makeKey2;
				indexBaseCharaData2.UnitModelId			= data2.Characters[1].UnitModelId;
				indexBaseCharaData2.WeaponModelId		= data2.Characters[1].WeaponModelId;
				indexBaseCharaData2.WLevel				= data2.Characters[1].WLevel;
				indexBaseCharaData2.WRarity				= data2.Characters[1].WRarity;
				indexBaseCharaData2.Hp					= data2.Characters[1].Hp;
				indexBaseCharaData2.Defense				= data2.Characters[1].Defense;
				indexBaseCharaData2.Attack				= data2.Characters[1].Attack;
				indexBaseCharaData2.WeaponAttackType	= data2.Characters[1].WeaponAttackType;
				indexBaseCharaData2.Ability				= data2.Characters[1].Ability;
				indexBaseCharaData2.SkillName			= data2.Characters[1].SkillName;

				baseUserMultiPlayerData2.Characters.Add(indexBaseCharaData2);
				dataQueue.Add(baseUserMultiPlayerData2);
	       		break;
        	default:
        		break;
       	}
    }

   /// <summary>
   /// wait時間後にシーン遷移
   /// </summary>
    private IEnumerator StartWait(float sec)
    {
		// After the delay the host changes scene, while a guest posts BeginBattlePlay.
		yield return new WaitForSeconds(sec);
        if (StaticGameVarbs.IsMultiPlayerHost)
        {
            SceneChange();
        }
        else
		{		
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.BeginBattlePlay, string.Empty);
        }
    }


   /// <summary>
   /// 時間がかかりすぎたので、ロビーから離脱させる
   /// </summary>
    public void ForceLeaveRoom()
    {
    	// Leaves and disconnects, then shows a one-button dialog that pops the scene.
    	ProcDisconnect();

        string title = SystemText.GetText("txt_error_03");
        System.Action[] onDecide = new System.Action[1];
        string[] btnMessage = new string[1];
        btnMessage[0] = SystemText.GetText("txt_sys_0001");
        onDecide[0] = () =>
        {
			SceneManager.PopScene();
        };

        Toolbox.Get<MessageBoxManager>().SetActive(title,
													SystemText.GetText("txt_common_multi_007"),
													MESSAGE_BUTTON_SIZE_TYPE, 
													btnMessage,
													onDecide,
													true,
													null,
													MessageBoxManager.MsBtnActionType.Always);
    }

	/// <summary>
	/// ユーザーIDをスロットに追加する.
	/// </summary>
	public void SetUserIdToSlot(int photonId)
	{
		// Runs the wait as a coroutine so the caller returns immediately.
		StartCoroutine(SetUserIdToSlotCoroutine(photonId));
	}

	/// <summary>
	/// Photonからユーザーidの取得に成功するまで待ってスロットに入れる.
	/// </summary>
	private IEnumerator SetUserIdToSlotCoroutine(int photonId)
	{
		string userId = null;
		// Polls every 0.5 s without limit; the wait runs even after a successful lookup, so the
		// slot is filled at least 0.5 s later, and the player's data is then queued.
		while (userId == null)
		{
			userId = photonManager.GetUserIdFromPhotonId(photonId);
			yield return new WaitForSeconds(0.5f);
		}

		photonManager.SetUserIdToMinBlankSlot(userId);

		MultiSendData data = photonManager.GetPlayerData(photonId);
		dataQueue.Add(data);
	}
	/// <summary>
	/// 接続しているユーザ情報と表示中のユーザ情報を同期する
	/// </summary>
	public void SyncJoinUserInfo(List<MultiSendData> list)
	{
		// 未作成なら作成する
		if (MultiPlayersDict == null)
		{
			// Creates the dictionary when the first sync arrives before any join method has run.
			MultiPlayersDict = new Dictionary<string,MultiSendData>();
		}

		// One counted model completes the first view, whatever the number of users in the list.
		firstSyncUserNum = 1;

		// Users to remove are collected first and removed afterwards, because removing from
		// MultiPlayersDict inside its foreach would throw.
		removeUserIdList.Clear();

		// 送信したユーザが居なくなった時
		if (MultiPlayersDict.Count > list.Count)
		{
			// 削除対象を控える
			foreach (KeyValuePair<string, MultiSendData> pair in MultiPlayersDict)
			{
				MultiSendData checkDictData = pair.Value;
				bool IsContains= false;

				for (int i = 0; i < list.Count; i++)
				{
					MultiSendData checkListData = list[i];
					if (checkListData.UserID.Equals(checkDictData.UserID))
					{
						IsContains = true;
					}
				}

				if (!IsContains)
				{
					removeUserIdList.Add(checkDictData.UserID);
				}
			}
			
			// リストから削除を行う
			for (int removeIndex = 0; removeIndex < removeUserIdList.Count; removeIndex++)
			{
				string removeUserId = removeUserIdList[removeIndex];
				// The slot index is read before RemoveMultiPlayerData deletes the entry it comes
				// from.
				int removeIndexPos = MultiPlayersDict[removeUserId].Characters[0].ShowIndex;
				RemoveMultiPlayerData( removeUserId, removeIndexPos);
			}
		}

		// 居なくなって、入ってきたユーザが同一人数の場合、
		// 表示位置が変わったデータを強制的に削除する
		if (MultiPlayersDict.Count == list.Count)
		{
			// A user whose slot moved is removed here, which leaves the dictionary smaller than
			// the list, so the next block queues that user again at the new slot; e.g. three
			// shown, three sent, one moved from slot 2 to 3, so the dictionary drops to 2 and that
			// user is re-queued.
			for (int checkIndex = 0; checkIndex < list.Count; checkIndex++)
			{
				MultiSendData checkData = list[checkIndex];

				if (MultiPlayersDict.ContainsKey(checkData.UserID))
				{
					// show中のデータとIndex位置を比較する
					MultiSendData dictUserData = MultiPlayersDict[checkData.UserID];
					
					if (dictUserData.Characters[0].ShowIndex != checkData.Characters[0].ShowIndex)
					{
						// 強制的に削除
						RemoveMultiPlayerData(dictUserData.UserID, dictUserData.Characters[0].ShowIndex);
					}
				}
			}
		}

		// 送信したユーザ数がshow中の人数よりも多い場合
		if (list.Count > MultiPlayersDict.Count)
		{
			// Only users not in the dictionary are queued; before the first view the event flag is
			// also raised so OnUpdate starts showing them.
			for (int joinCheckIndex = 0; joinCheckIndex < list.Count; joinCheckIndex++)
			{
				MultiSendData addData = list[joinCheckIndex];
				if (MultiPlayersDict.ContainsKey(addData.UserID))
				{
					continue;
				}

				// 表示されていないユーザはキューに追加する
				if (!isCompletedFirstView)
				{
					m_JoinCreateEvent = true;
				}
				dataQueue.Add(addData);
			}
		}
		// Logs the keys left in MultiPlayersDict after the sync.
		MultiLog("===== MultiPlayerDict Start =====");
		foreach (KeyValuePair<string, MultiSendData> pair in MultiPlayersDict)
		{
			MultiLog("$ userId:" + pair.Key);
		}
		MultiLog("===== MultiPlayerDict  End  =====");
	}

	/// <summary>
	/// Sends the message as a warning log only while isEnableMultiLog is true.
	/// </summary>
	private void MultiLog(string message)
	{
		if (isEnableMultiLog)
		{
			Console.LogWarning(message, true);
		}
	}
}
