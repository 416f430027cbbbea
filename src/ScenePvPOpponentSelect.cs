/*
 * Lists other players' rooms for the guest to pick an opponent from. OnCreate connects Photon if
 * needed. OnInitialize is polled until the lobby for the current play type is joined and its room
 * list has arrived; the screen is then set up and filled by MakeRoomList. Picking a room stores
 * the lobby and room names in PvP.StaticStatus and pushes ScenePvPOpponentConfirm, which joins
 * that room. A refresh reloads the list through WaitListUpdate, and a lost connection shows a
 * message leading back to ScenePvPSelectMatching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenePvPOpponentSelect : SceneBase
{
    private ScreenPvPOpponentSelect m_screen;
    private PhotonManager m_PhotonManager;
    /// <summary>
    /// Set in the screen callback; OnStart returns it, so the scene starts only once the screen
    /// exists.
    /// </summary>
    private bool m_isInitializeFinishScreen = false;
    /// <summary>
    /// Opponents shown on the screen, cleared and rebuilt by each MakeRoomList call.
    /// </summary>
    private readonly List<MultiSendData> m_multiRoomList = new List<MultiSendData>();
    private bool m_AnnouncedDisconnected = false;
    /// <summary>
    /// Set before a deliberate exit so OnUpdate does not report the disconnect.
    /// </summary>
    private bool m_IsLegalSceneChange = false;
    private bool m_IsInitSuspendAction = false;


    SceneManager SceneMgr { get { return Toolbox.Get<SceneManager>(); } }
    GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
    AssetBundleManager ABManager { get { return Toolbox.Get<AssetBundleManager>(); } }
    LoadIndicatorManager LoadIndicatorMgr { get { return Toolbox.Get<LoadIndicatorManager>(); } }


    protected override void OnCreate()
    {
        m_PhotonManager = PhotonManager.Instance;

        m_PhotonManager.Init(StaticGameVarbs.NowPlayType);
        PhotonManager.OnJoinEvent = m_PhotonManager.JoinEventInJoinRoom;
        PhotonManager.OnLeaveEvent = m_PhotonManager.LeaveEventInJoinRoom;
        // An existing connection is kept as it is.
        if( !m_PhotonManager.IsConnected() ) m_PhotonManager.Connect();
    }


    protected override bool OnInitialize()
    {
        // OnInitialize is polled, so the flag registers the suspend action only once.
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



        // On each poll where the lobby is ready, the lobby named from the play type's passcode is
        // entered; the method then waits until it is joined.
        if (m_PhotonManager.IsReadyLobby())
        {
            string passphrase   = StaticGameVarbs.MultiPasscodeDict[m_PhotonManager.ManagePlayType];
            string lobbyName    = m_PhotonManager.MakeLobbyName(passphrase, 0);
            m_PhotonManager.EnterLobby(lobbyName,false);
        }

        if( m_PhotonManager.IsJoinedLobby() == false ) return false;



        // The room list is requested on every poll until IsListedLobby reports that it has
        // arrived.
        m_PhotonManager.GetLobbysRoomList();
        if( m_PhotonManager.IsListedLobby() == false ) return false;

        ScreenManager.SetScreen(
            "ScreenPvPOpponentSelect"
            , null
            , () => {
                m_isInitializeFinishScreen = true;
                m_screen = ScreenManager.CurrentScreen as ScreenPvPOpponentSelect;
                MakeRoomList();
            }
        );

        return true;
    }



    protected override bool OnStart()
    {
        return m_isInitializeFinishScreen;
    }


    protected override void OnUpdate()
    {
        // A lost connection is reported once, unless the exit was deliberate.
        if (!m_PhotonManager.IsConnected())
        {
            if ( m_AnnouncedDisconnected == false && m_IsLegalSceneChange == false )
            {
                m_AnnouncedDisconnected = true;
                AnnounceDisconnected();
            }

            return;
        }
    }
    protected override bool OnStop()
    {
        return true;
    }
    protected override bool OnTerminate()
    {
        Toolbox.Get<GarbezaScreenManager>().ClearScreen();
        return true;
    }




    //-------------------------------------------------------
    // シーンコール
    //-------------------------------------------------------
    public void SelectedAnOpponent( string roomName, string lobbyName )
    {
        // Marked deliberate first, so leaving the scene does not raise the disconnect message.
        m_IsLegalSceneChange = true;
        Console.LogWarning(string.Format("SelectedAnOpponent: lobby={0}, room={1}", lobbyName, roomName));

        // ScenePvPOpponentConfirm reads these names to change lobby and join the room.
        PvP.StaticStatus.SelectedPvPLobbyName = lobbyName;
        PvP.StaticStatus.SelectedPvPRoomName = roomName;

        ScreenMaskFade.DefaultRun( FadeType.LeftWave, ()=>{ this.SceneMgr.PushScene("ScenePvPOpponentConfirm"); } );
    }



    //-------------------------------------------------------
    public void ProcDisconnectAct()
    {
        m_IsLegalSceneChange = true;
        m_PhotonManager.ProcDisconnect();
    }
    //-------------------------------------------------------













    void AnnounceDisconnected()
    {
        m_AnnouncedDisconnected = true;

        string errorMessage = SystemText.GetText("txt_error_02");

        Action btnActions   = delegate {
            ScreenMaskFade.DefaultRun(FadeType.Normal, () => {
                this.SceneManager.SetScene("ScenePvPSelectMatching");
            });
        };

        Toolbox.Get<MessageBoxManager>().SetActive(
            errorMessage
            , SystemText.GetText("txt_common_multi_003")
            , null
            , btnActions
        );
    }


    /// <summary>
    /// Input stays blocked and a connecting indicator stays shown until WaitListUpdate finishes.
    /// </summary>
    public void RoomListUpdateDoneButton()
    {
        ScreenManager.SetEventReceiver(false);
        LoadIndicatorMgr.SetRun(true,LoadIndicatorManager.Type.Connecting);
        StartCoroutine( WaitListUpdate() );
    }




    /// <summary>
    /// Only the first 8 rooms are looked at, and filtering comes after that cap. So with 10 rooms,
    /// of which 3 of the first 8 are full or empty, 5 are shown. A room is also skipped if its host
    /// data or any of the host's four characters (numbers 1 to 4) is missing.
    /// </summary>
    void MakeRoomList()
    {

        m_multiRoomList.Clear();
        var roomList = m_PhotonManager.GetRoomList();

        for ( int i = 0, max = Mathf.Min(roomList.Length, 8); i < max; i++ )
        {
            var room = FilterRoom(roomList[i]);
            if ( room == null ) continue;

            Console.LogWarning(string.Format("MakeRoomList[{0}]: room={1}", i, room.name));

            // ホストユーザ情報取得
            //---------------------------
            var joinUser = m_PhotonManager.GetHostData(room);
            if (joinUser == null)
            {
                Console.LogError("Not HostData");
                continue;
            }


            // キャラクター情報取得 Joinランク毎に
            joinUser.Characters = new List<MultiCharacterData>();
            bool fSuccess = true;
            for ( int j = 1; j <= 4; j++ )
            {
                var chara = m_PhotonManager.GetHostCharaData( room, j );
                if (chara == null)
                {
                    Console.LogErrorFormat("[Host:{0}]  Not CharaData No = {1}", joinUser.UserName, j);
                    fSuccess = false;
                    break;
                }
                joinUser.Characters.Add(chara);
            }

            //-------------------------------
            if ( fSuccess == false ) continue;



            joinUser.RoomName   = roomList[i].name;
            joinUser.LobbyName  = m_PhotonManager.LobbyName;
            Console.LogWarning(string.Format("room[{0}]: joinUser.MapMasterID={1}", i, joinUser.MapMasterID));
            m_multiRoomList.Add(joinUser);

        }

        m_screen.ReInitializeScroll(m_multiRoomList);

    }


    // 満員か、0人の部屋は表示しない
    RoomInfo FilterRoom(RoomInfo room)
    {
        // Returns null for a room that is full or has no players.
        if ( room.playerCount == PhotonManager.Instance.MaxPlayerNum || room.playerCount == 0 ) return null;

        return room;
    }


    string MakeMapImageId(string mapId)
    {
        int varIndex        = StageMaker.GetVarDiff(mapId);
        string[] strSplit   = mapId.Split(new[] { "_" }, StringSplitOptions.None);
        mapId               = string.Format("{0}_{1}_mpm", strSplit[0], varIndex);
        return mapId;
    }

    //-----------------------------------------------------------------------
    // Coroutine *************************************************************
    //-----------------------------------------------------------------------




    IEnumerator WaitListUpdate()
    {
        //--------------------------------------------
        // リストを再取得して作る。
        //--------------------------------------------
        m_PhotonManager.InitLobby();
        // Lobby state is reset and the list requested again, then checked every 0.1 s with no time
        // limit.
        m_PhotonManager.GetLobbysRoomList();

        while (m_PhotonManager.IsListedLobby() == false)    yield return new WaitForSeconds(0.1f);
        //--------------------------------------------

        MakeRoomList();


        //--------------------------------------------
        // キャラクターをリロード
        //--------------------------------------------
        Toolbox.Get<ModelCreator>().Unload();
        while (Toolbox.Get<ModelCreator>().IsUnloading()) yield return 0;


        // Input and the indicator are restored only after the list is rebuilt and the models have
        // unloaded.
        ScreenManager.SetEventReceiver(true);
        LoadIndicatorMgr.SetRun( false , LoadIndicatorManager.Type.Connecting );
    }
}
