/*
 * Runs the PvP confirmation step over Photon for both the host and the guest chosen earlier.
 * OnCreate sets up and starts the connection. OnInitialize and OnStart are then polled until the
 * host has a lobby and a fresh room, or the guest has joined the selected room. OnUpdate has the
 * host ask for joined-user info once a second. Callbacks such as SyncJoinUserInfo,
 * CallBattleStartEvent, GuestBattleStartEvent and ResponsedBeginBattle fill the shared
 * PvP.StaticStatus and StaticGameVarbs data, and a countdown leads to SceneMultiBattle. Each
 * message box shown here has one button leading back to ScenePvPSelectMatching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class ScenePvPOpponentConfirm : SceneBase
{
    //  Photon接続　相手のホストがSearch中なら進める。
    // ●退場後は Disconnect


    /// <summary> 待機ロビーに入るまで最大で待機する時間 </summary>
    private const float kJoinLobbyWaitTime = 5f;

    /// <summary> RoomへのJOINを最大で待機する時間 </summary>
    private const float kJoinedRoomWaitTime = 5f;

    /// <summary> 対戦相手情報検索のインターバル </summary>
    private const float kSyncJoinUserTime = 1f;

    /// <summary> 対戦相手をホストが発見後の開始待ち時間 </summary>
    private const float kStartWaitSecHost = 0.5f;

    /// <summary> Guestが開始イベントを受けてからの待ち時間 </summary>
    private const float kStartWaitSecGuest = 0.5f;


    private ScreenPvPOpponentConfirm m_screen;
    private PhotonManager m_PhotonManager;
    private MultiSendData m_opponentData;

    /// <summary>
    /// Set when the disconnect message is shown, so OnInitialize and OnUpdate show it only once.
    /// </summary>
    private bool m_AnnouncedDisconnected;
    private bool m_AnnouncedFailedMakeRoom;
    /// <summary>
    /// Set before a deliberate exit or after a room-creation failure; while true, a lost connection
    /// no longer shows the disconnect message.
    /// </summary>
    private bool m_IsLegalSceneChange;
    /// <summary>
    /// Set by CallBattleStartEvent; from then on OnUpdate stops calling SyncJoinUser.
    /// </summary>
    private bool m_KickBattleStart;
    private bool m_IsInitSuspendAction;
    /// <summary>
    /// Keeps the host from entering the lobby again on later polls of OnInitialize.
    /// </summary>
    private bool m_IsEnteredLobbyName;
    /// <summary>
    /// Seconds spent waiting for the lobby. WaitingLobbyProc sets it to -1 once the wait is over,
    /// and from then on it skips the wait.
    /// </summary>
    private float m_WaitJoinLobbyTimer;
    private float m_WaitJoinedRoomTimer;
    private float m_SyncJoinUserTimer;
    private string m_MadeRoomName = string.Empty;
    /// <summary>
    /// Comma-joined Photon IDs chosen by CallBattleStartEvent; StartBattleProc later sends them to
    /// the other players.
    /// </summary>
    private string m_JoinUserPhotonId = string.Empty;

    GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
    AssetBundleManager ABManager { get { return Toolbox.Get<AssetBundleManager>(); } }


    /// <summary>
    /// True only when connected and the room holds exactly MaxPlayerNum players; checked after each
    /// countdown so the battle does not open with a player missing.
    /// </summary>
    bool IsAllPlayerConnected {
        get {
            if (m_PhotonManager == null) return false;

            return m_PhotonManager.IsConnected() && m_PhotonManager.GetPlayerNum() == m_PhotonManager.MaxPlayerNum;
        }
    }




    protected override void OnCreate()
    {
        // The screen is assigned in the callback, so m_screen can still be null for a while;
        // SyncJoinUserInfo checks for that.
        ScreenManager.SetScreen("ScreenPvPOpponentConfirm", null, ()=>{
            m_screen = ScreenManager.CurrentScreen as ScreenPvPOpponentConfirm;
        });

        m_PhotonManager = PhotonManager.Instance;

        //--------------------------------------------
        // 個別で相手を探す場合はここで終了
        //--------------------------------------------
        if( PvP.StaticStatus.SelectMatchingType == PvP.StaticStatus.MatchingType.Auto ) return;

        //--------------------------------------------
        m_PhotonManager.Init(StaticGameVarbs.NowPlayType);    //シーン遷移してきた時点でのゲームタイプで初期化をする。

        // The join and leave handlers are set before connecting, so events raised while connecting
        // already reach the manager's room handlers.
        PhotonManager.OnJoinEvent = m_PhotonManager.JoinEventInJoinRoom;
        PhotonManager.OnLeaveEvent = m_PhotonManager.LeaveEventInJoinRoom;

        // The host opens a new connection, while the guest switches to the lobby picked in
        // ScenePvPOpponentSelect; OnInitialize keeps calling changeLobby until it reports true.
        if (StaticGameVarbs.IsMultiPlayerHost)  m_PhotonManager.Connect();
        else                                    m_PhotonManager.changeLobby(PvP.StaticStatus.SelectedPvPLobbyName);
    }


    protected override bool OnInitialize()
    {
        // OnInitialize is polled until it returns true, so this flag registers the suspend action
        // only once; the action disconnects Photon if it is still connected.
        if ( !m_IsInitSuspendAction )
        {
            m_IsInitSuspendAction = true;

            SuspendResumeProc.AddAction(
                () => {
                    if ( PhotonManager.Instance.IsConnected() ) PhotonManager.Instance.Disconnect();
                }
                , null
                , null
            );
        }



        //--------------------------------------------
        // 個別で相手を探す場合はここで終了
        //--------------------------------------------
        if( PvP.StaticStatus.SelectMatchingType == PvP.StaticStatus.MatchingType.Auto ) return true;








        //=================================================================================
        //--------------------------------------------
        // Hostはゲーム用ロビーに入るのを待つ。
        //--------------------------------------------
        if( StaticGameVarbs.IsMultiPlayerHost )
        {
            //--------------------------------------------
            // 加入可能ならロビー加入へ
            //--------------------------------------------
            if( m_PhotonManager.IsReadyLobby() && m_IsEnteredLobbyName == false )
            {
                m_IsEnteredLobbyName = true;

                // The lobby name is built from the passcode stored for the manager's play type,
                // with index 0.
                string passphrase   = StaticGameVarbs.MultiPasscodeDict[m_PhotonManager.ManagePlayType];
                string lobbyName    = m_PhotonManager.MakeLobbyName(passphrase, 0);
                m_PhotonManager.EnterLobby(lobbyName,false);
            }

            // While the lobby is not joined, returning false keeps the scene in this step;
            // WaitingLobbyProc also handles the 5-second timeout.
            if( WaitingLobbyProc() == false ) return false;
        }

        //--------------------------------------------
        else
        {
            //--------------------------------------------
            // ロビーの再設定が完了するまで待機
            //--------------------------------------------
            if( m_PhotonManager.changeLobby(PvP.StaticStatus.SelectedPvPLobbyName) == false ) return false;


            //--------------------------------------------
            // 接続出来るまで待機
            //--------------------------------------------
            if ( m_PhotonManager.IsConnected() == false )
            {
                // Shown at most once and never during a deliberate exit; the method then returns
                // true instead of waiting further.
                if ( m_AnnouncedDisconnected == false && m_IsLegalSceneChange == false ) AnnounceDisconnected();

                return true;
            }



            //--------------------------------------------
            // 反映まで時間がかかるので、指定対戦相手情報検索が入ってから、探す。
            //  ※ここでは対戦相手情報の同期は取れない。
            //--------------------------------------------
            if ( m_PhotonManager.IsJoinedRoom() == false )
            {
                // The outcome of JoinRoom is read from LastOperationResponseReturnCode, where 0
                // means no error.
                m_PhotonManager.JoinRoom(PvP.StaticStatus.SelectedPvPRoomName);

                if ( m_PhotonManager.LastOperationResponseReturnCode != 0 )
                {
                    // Return code 32758 shows the invalid-room message; any other nonzero code is
                    // shown with its number.
                    if (m_PhotonManager.LastOperationResponseReturnCode == 32758)
                        AnnounceInvalidRoom();
                    else
                        AnnouncePhotonError(m_PhotonManager.LastOperationResponseReturnCode);

                    // The code is reset so the same error is not reported again on a later poll.
                    m_PhotonManager.LastOperationResponseReturnCode = 0;

                    return true;
                }
            }
        }



        //--------------------------------------------
        // Hostは対戦部屋を新規作成する。
        //--------------------------------------------
        if( StaticGameVarbs.IsMultiPlayerHost )
        {
            // A new GUID string gives the room a fresh name, kept in m_MadeRoomName.
            Guid guid = Guid.NewGuid();
            m_MadeRoomName = guid.ToString();
            bool isSuccess = m_PhotonManager.CreateRoom(m_MadeRoomName);

            if( isSuccess == false )
            {
                // On failure the message is shown at most once; OnStart checks the same flag
                // before announcing its own timeout.
                if (m_AnnouncedFailedMakeRoom==false) AnnounceFailedMakeRoom();
                return true;
            }
        }



        //--------------------------------------------
        // Guestは封鎖されてればLobby画面に戻す。
        //--------------------------------------------
        else
        {
            // The guest waits until the joined room's properties have arrived before checking its
            // lock state.
            if ( m_PhotonManager.ExistsRoomProperties() == false ) return false;


            if( m_PhotonManager.IsLocked() )
            {
                // A locked room is left and reported as invalid; if LeaveRoom returns false,
                // returning false retries on the next poll.
                if(m_PhotonManager.LeaveRoom())
                {
                    AnnounceInvalidRoom();
                    return true;
                }
                return false;
            }
        }


        return true;
    }


    protected override bool OnStart ()
    {
        // HostはルームJOINを待つ。
        if ( m_PhotonManager.IsConnected() && StaticGameVarbs.IsMultiPlayerHost &&  m_PhotonManager.IsJoinedRoom()==false )
        {
            // The host gets kJoinedRoomWaitTime (5 s) to join the room it created. After that the
            // timer restarts at 0 and the failure message is shown once, but OnStart still returns
            // false, so the message box button is the way out.
            if( kJoinedRoomWaitTime <= m_WaitJoinedRoomTimer )
            {
                m_WaitJoinedRoomTimer = 0f;

                if (m_AnnouncedFailedMakeRoom == false)
                    AnnounceFailedMakeRoom();
            }
            else
            {
                m_WaitJoinedRoomTimer += Time.deltaTime;
            }

            return false;
        }


        return true;
    }




    protected override void OnUpdate()
    {
        // Being disconnected counts as a disconnect. So does having fewer than MaxPlayerNum
        // players in Auto matching.
        if (  ! m_PhotonManager.IsConnected()
            || (  PvP.StaticStatus.SelectMatchingType == PvP.StaticStatus.MatchingType.Auto
                  && m_PhotonManager.GetPlayerNum() < m_PhotonManager.MaxPlayerNum )
        )
        {
            if ( m_AnnouncedDisconnected == false && m_IsLegalSceneChange == false ) AnnounceDisconnected();
            return;
        }

        if( m_KickBattleStart == false )
        {
            // Every kSyncJoinUserTime (1 s) the host asks for joined-user info. The frame that
            // crosses the threshold resets the timer instead of adding its delta, so with 0.25 s
            // frames the call comes on the fifth frame.
            if ( kSyncJoinUserTime <= m_SyncJoinUserTimer )
            {
                m_SyncJoinUserTimer = 0f;

                if (StaticGameVarbs.IsMultiPlayerHost)
                {
                    m_PhotonManager.SyncJoinUser();
                }
            }
            else
            {
                m_SyncJoinUserTimer += Time.deltaTime;
            }
        }
    }
    protected override bool OnStop()
    {
        return true;
    }
    protected override bool OnTerminate()
    {
        // Releases the scene's character resources and clears the screen when the scene ends.
        CharaResourceData.SceneReleaseAllCharaResource();
        Toolbox.Get<GarbezaScreenManager>().ClearScreen();
        return true;
    }










    public void ServerErrorSceneChange()
    {
        // Marking the exit as deliberate first stops OnUpdate from showing the disconnect message
        // after ProcDisconnect.
        m_IsLegalSceneChange = true;
        ProcDisconnect();

        SceneBackHome();
    }

    public void PopDoneButton()
    {
        m_IsLegalSceneChange = true;
        ProcDisconnect();
        SceneChange("ScenePvPSelectMatching");
    }

    public void PopHomeButton()
    {
        // Only marks the exit and disconnects; no scene change is made here.
        m_IsLegalSceneChange = true;
        ProcDisconnect();
    }




    /// <summary>
    /// The first entry whose UserID differs from the player's own becomes the opponent and stays
    /// until a list arrives with no other user. For example, [self, A] shows A, a later [self, B]
    /// keeps A, and [self] alone clears it.
    /// </summary>
    public void SyncJoinUserInfo(List<MultiSendData> list)
    {
        // Lists that arrive before the screen exists are ignored.
        if (m_screen == null) return;



        bool isCloseOpponent = true;

        for (int i=0; i<list.Count; i++)
        {
            if (list[i].UserID != StaticGameVarbs.PlayerUserStatus.UserID)
            {
                if (m_opponentData == null)
                {
                    m_opponentData = list[i];
                    m_screen.SetOpponentData(m_opponentData);
                }
                isCloseOpponent = false;
            }
        }


        if (isCloseOpponent && m_opponentData != null)
        {
            // 以前相手がいたが、いなくなった場合
            m_screen.ResetOpponentData();
            m_opponentData = null;
        }
    }



    /// <summary>
    /// Disconnects and shows an error whose button runs PopDoneButton, which returns to
    /// ScenePvPSelectMatching.
    /// </summary>
    public void ForceLeaveRoom()
    {
        Console.Log("Call ForceLeaveRoom()");
        ProcDisconnect();

        string errorMessage = SystemText.GetText("txt_error_03");

        Action[] btnActions = { () => PopDoneButton() };
        string[] btnMessage = { SystemText.GetText("txt_sys_0001") };

        Toolbox.Get<MessageBoxManager>().SetActive(
            errorMessage
            , SystemText.GetText("txt_common_multi_007")
            , 22
            , btnMessage
            , btnActions
            , true
        );
    }



    /// <summary>
    /// Host only. The IDs from GetCompletedJoinPhotonIdList are joined with commas, so [3, 7] gives
    /// "3,7" and an empty list leaves an empty string. SendUsersData then needs at least two IDs:
    /// the first for the host, the second for the opponent.
    /// </summary>
    public void CallBattleStartEvent()
    {
        //-------------------------------------------------------------
        // Hostが参加者の選抜を行い、BattleStartのRPCを放つ
        //      意思表示を二転三転させると、訳分からなくなるので
        //      選抜はここで終わり。
        //-------------------------------------------------------------
        if( StaticGameVarbs.IsMultiPlayerHost == false ) return;


        var givenIdList = m_PhotonManager.GetCompletedJoinPhotonIdList();

        string strIdList=string.Empty;
        for( int i=0; i<givenIdList.Count; i++ ) strIdList += givenIdList[i] + ",";
        if ( string.IsNullOrEmpty(strIdList) == false ) strIdList = strIdList.Substring(0, strIdList.Length - 1);

        m_JoinUserPhotonId = strIdList;

        //--------------------------------------------
        // Static代入
        //--------------------------------------------
        PvP.StaticStatus.OpponentSendData = new MultiSendData(m_opponentData);
        SendUsersData(givenIdList);


        // The sync poll is stopped and the room hidden before the begin-battle parameters are
        // sent.
        m_KickBattleStart = true;
        m_PhotonManager.SetRoomVisible(false);  //  部屋から出るまでにIDを取得しておかないとと、新規プレイヤーにIDを取られる。
        PhotonManager.Instance.SendBeginBattleParameter(PhotonManager.Instance.GetID(), Toolbox.Get<ServerConnectManager>().BeginMultiBattleParameter());
    }




    /// <summary>
    /// Guestは相手情報の取得に時間が掛かるので、シーン内でStartイベントを貰動する。
    /// </summary>
    public void GuestBattleStartEvent(List<int> senderIdList)
    {
        if (StaticGameVarbs.IsMultiPlayerHost == true) return;          // Guestのみ実行


        // A missing opponent is only logged; the method still copies m_opponentData and carries
        // on.
        if ( m_opponentData == null ) Console.LogError("Call GuestBattleStartEvent : HostDataEmpty");

        Console.LogWarning("GuestBattleStartEvent");


        //--------------------------------------------
        // 対戦相手情報を引き継ぐ
        //--------------------------------------------
        PvP.StaticStatus.OpponentSendData = new MultiSendData(m_opponentData);

        // For a guest, SendUsersData takes the first ID as the opponent (the host) and the second
        // as the player.
        SendUsersData(senderIdList);


        //--------------------------------------------
        // カウントダウン演出後、 Ready状態でシーンコールする
        //--------------------------------------------
        StartCoroutine( StartWait(kStartWaitSecGuest) );
    }


    /// <summary>
    /// Does nothing on failure. On success the host locks the room through StartBattleProc. The
    /// guest plays the countdown right away and enters the battle only if every player is still
    /// connected.
    /// </summary>
    public void ResponsedBeginBattle(bool isSuccess)
    {
        if (isSuccess)
        {
            if( StaticGameVarbs.IsMultiPlayerHost ) StartCoroutine( StartBattleProc() );
            else
            {
                m_screen.PlayCountDownSsa(
                    () => {
                        //  他プレイヤーがバグって抜けてしまった場合
                        if( IsAllPlayerConnected ) SceneChange();
                        else AnnounceDisconnected();
                    }
                );
            }
        }
    }






    /// <summary>
    /// The flag is set before disconnecting so later polls do not stack a second message.
    /// </summary>
    public void AnnounceDisconnected()
    {
        m_AnnouncedDisconnected = true;
        ProcDisconnect();

        string errorMessage = SystemText.GetText("txt_error_02");

        Action[] btnActions = { delegate { SceneChange("ScenePvPSelectMatching"); } };
        string[] btnMessage = { SystemText.GetText("txt_sys_0001") };

        Toolbox.Get<MessageBoxManager>().SetActive(
            errorMessage
            , SystemText.GetText("txt_common_multi_003")
            , 22
            , btnMessage
            , btnActions
            , true
        );
    }






    /// <summary>
    /// Only the host waits. Each call adds Time.deltaTime until the lobby is joined; at 5 s the
    /// timer restarts at 0, the failure message is shown once, and false is returned throughout.
    /// Once past the wait, the timer becomes -1, which skips the check later even if IsJoinedLobby
    /// turns false. A guest gets true at once.
    /// </summary>
    bool WaitingLobbyProc()
    {
        //--------------------------------------------
        // Hostのみ
        // ロビーへの加入待ち　・・・タイムアップで失敗させる
        //--------------------------------------------
        if ( StaticGameVarbs.IsMultiPlayerHost && m_PhotonManager.IsJoinedLobby() == false && m_WaitJoinLobbyTimer > -1f )
        {
            if( kJoinLobbyWaitTime <= m_WaitJoinLobbyTimer )
            {
                m_WaitJoinLobbyTimer = 0f;

                if(m_AnnouncedFailedMakeRoom==false) AnnounceFailedMakeRoom();
            }
            else
            {
                m_WaitJoinLobbyTimer += Time.deltaTime;
                Console.Log("Waiting JoinLobby...");
            }


            return false;
        }

        m_WaitJoinLobbyTimer = -1f;
        Console.Log("Joined Lobby.");
        //--------------------------------------------


        return true;
    }




    /// <summary>
    /// Fades out, then sets the named scene; with no argument it opens SceneMultiBattle.
    /// </summary>
    void SceneChange(string sceneName="SceneMultiBattle")
    {
        ScreenMaskFade.DefaultRun( FadeType.LeftWave, ()=>{ this.SceneManager.SetScene(sceneName); } );
    }





    /// <summary>
    /// Photonの接続終了処理
    /// </summary>
    private void ProcDisconnect()
    {
        m_PhotonManager.ProcDisconnect();
    }








    /// <summary>
    /// Sets no flag of its own; the PopDoneButton on its button disconnects and returns to
    /// ScenePvPSelectMatching.
    /// </summary>
    void AnnounceInvalidRoom()
    {
        string errorMessage     = SystemText.GetText("txt_error_01");
        Action[] btnActions     = { PopDoneButton };
        string[] btnMessage     = { SystemText.GetText("txt_sys_0001") };

        Toolbox.Get<MessageBoxManager>().SetActive(
            errorMessage
            , SystemText.GetText("txt_common_multi_004")
            , 22
            , btnMessage
            , btnActions
            , true
        );
    }

    /// <summary>
    /// Marks the exit as deliberate so the disconnect message is not shown on top, and hands the
    /// error to the manager's GeneralErrorProc.
    /// </summary>
    void AnnounceFailedMakeRoom()
    {
        m_AnnouncedFailedMakeRoom = true;
        m_IsLegalSceneChange = true;
        m_PhotonManager.GeneralErrorProc();

        string errorMessage     = SystemText.GetText("txt_error_02");

        Action[] btnActions     = { delegate { SceneChange("ScenePvPSelectMatching"); } };
        string[] btnMessage     = { SystemText.GetText("txt_sys_0001") };

        Toolbox.Get<MessageBoxManager>().SetActive(
            errorMessage
            , SystemText.GetText("txt_common_multi_005")
            , 22
            , btnMessage
            , btnActions
            , true
        );
    }

    /// <summary>
    /// The error code is inserted into the localized message text; unlike AnnounceFailedMakeRoom,
    /// no flag is set.
    /// </summary>
    void AnnouncePhotonError(int errorCode)
    {
        m_PhotonManager.GeneralErrorProc();

        string errorMessage     = SystemText.GetText("txt_error_02");

        Action[] btnActions     = { delegate { SceneChange("ScenePvPSelectMatching"); } };
        string[] btnMessage     = { SystemText.GetText("txt_sys_0001") };

        string message = string.Format( SystemText.GetText("txt_common_multi_006"), errorCode.ToString() );

        Toolbox.Get<MessageBoxManager>().SetActive(
            errorMessage
            , message
            , 22
            , btnMessage
            , btnActions
            , true
        );
    }







    /// <summary>
    /// ユーザーデータの集計　エラーの場合はロビー画面へ遷移
    /// </summary>
    void SendUsersData(List<int> senderIdList)
    {
        // The ID list is ordered host first: the host takes index 0 for itself and index 1 for the
        // opponent, and the guest does the reverse.
        if (StaticGameVarbs.IsMultiPlayerHost)
        {
            StaticGameVarbs.MyMultiSendData.PhotonId = senderIdList[0];
            PvP.StaticStatus.OpponentSendData.PhotonId = senderIdList[1];
        }
        else
        {
            PvP.StaticStatus.OpponentSendData.PhotonId = senderIdList[0];
            StaticGameVarbs.MyMultiSendData.PhotonId = senderIdList[1];
        }


        // The list is rebuilt from scratch, with one dictionary per ID in list order.
        StaticGameVarbs.MultiPlayUserList = new List<Dictionary<string, object>>();

        for ( int i=0; i<senderIdList.Count; i++ )
        {
            var photonId = senderIdList[i];

            //--------------------------------------------
            // キャラクターリストのパーサー
            //--------------------------------------------
            var playerData = m_PhotonManager.GetPlayerData(photonId);   // sendid <--> userid

            // helperId is taken from the last character's ParentUserId, so Characters must not be
            // empty.
            var ulist                   = new Dictionary<string, object>();
            ulist["mapId"]              = playerData.MapMasterID;
            ulist["userId"]             = playerData.UserID;

            //-------------------------------
            // userdictに新加入してきたhelperのparentIDを上書き
            ulist["helperId"]           = playerData.Characters[ playerData.Characters.Count-1 ].ParentUserId;


            // 1Pは先頭、２Pの先頭は５番目　上限４体
            var charaIds                = new List<int>();
            // Only positive character IDs are kept, so [12, 0, 5, -1] gives [12, 5].
            for (int j = 0; j < playerData.Characters.Count; j++)
            {
                if (playerData.Characters[j].Id<=0) continue;

                charaIds.Add(playerData.Characters[j].Id);
            }
            ulist["charaList"]          = charaIds;
            ulist["photonId"]           = photonId;

            StaticGameVarbs.MultiPlayUserList.Add(ulist);

            Console.LogWarning(string.Format("[{0}]. UserId={1}, PhotonId={2} helperId={3}", i, ulist["userId"], ulist["photonId"], ulist["helperId"]));
        }
    }






    /// <summary>
    /// Hostのみ
    /// </summary>
    IEnumerator StartBattleProc()
    {
        //--------------------------------------------
        // 全人数揃ってからロックする
        //--------------------------------------------
        yield return StartCoroutine(LockRoomCoroutine());



        //--------------------------------------------
        // 攻撃パターン抽出（１～６）
        //      ForceBattle以降はMultiPlayUserlistを使用
        //--------------------------------------------
        StaticGameVarbs.AttackPatternNo = UnityEngine.Random.Range(1,7);
        // Pattern numbers run from 1 to 6, because Random.Range with int arguments excludes the
        // upper bound; the pattern and the ID string go to the other players.
        m_PhotonManager.SendPushBattleStartEventToOthers(StaticGameVarbs.AttackPatternNo, m_JoinUserPhotonId);


        //--------------------------------------------
        // 一応もう一回作る。
        //--------------------------------------------
        List<int> idList = new List<int>();
        var strIdList  = m_JoinUserPhotonId.Split(',');
        for( int i=0; i<strIdList.Length; i++ )
        {
            idList.Add( int.Parse(strIdList[i]) );
        }


        // Waits kStartWaitSecHost (0.5 s) before the host countdown.
        StartCoroutine( StartWait(kStartWaitSecHost) );
    }


    /// <summary>
    /// Requests the lock and hides the room, then checks every 0.25 s with no time limit, so it
    /// ends only when IsLocked reports true.
    /// </summary>
    IEnumerator LockRoomCoroutine()
    {
        m_PhotonManager.LockRoom();
        m_PhotonManager.SetRoomVisible(false);

        while(m_PhotonManager.IsLocked()== false )
        {
            yield return new WaitForSeconds(0.25f);
        }
    }


    /// <summary>
    /// Only the host plays the countdown here. For a guest it just waits, because the guest's
    /// countdown starts in ResponsedBeginBattle. After the countdown, the battle opens only if all
    /// players are still connected.
    /// </summary>
    IEnumerator StartWait(float sec)
    {
        yield return new WaitForSeconds(sec);

        if ( StaticGameVarbs.IsMultiPlayerHost )
        {
            m_screen.PlayCountDownSsa(
                () => {
                    //  Guestが抜けていた場合
                    if( IsAllPlayerConnected ) SceneChange();
                    else AnnounceDisconnected();
                }
            );
        }
    }
}
