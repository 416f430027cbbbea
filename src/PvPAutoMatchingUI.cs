/*
 * Runs the automatic PvP matchmaking panel as a per-frame state machine that drives PhotonManager
 * while the panel is open. Open resets the timeout, starts the wait UI and, once the open
 * animation finishes, enables timeout counting and sets the Connect state. Update then runs the
 * current state's action once per frame: connect, enter the AutoPvP lobby, request a rank-filtered
 * auto-join or create a room, wait until MaxPlayerNum users have completed joining, then fade to
 * the opponent confirm scene. Errors and lost connections lead through Disconnect back to Idle. A
 * timeout shows a one-button message box that closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PvP;


public class PvPAutoMatchingUI : MonoBehaviour
{
    /// <summary>
    /// Each value has exactly one action registered in m_StateTable, and Update runs the action of
    /// the current value once per frame.
    /// </summary>
    private enum State
    {
        Idle,
        Connect,
        Connecting,
        JoinLobby,
        Lobby,
        CreateRoom,
        JoinRoom,
        StayRoom,
        Matched,
        Exit,
        Disconnect,
    }

    private const float MarkInterval = 0.2f;
    /// <summary>
    /// These offsets are added to the player's own rank id to form the inclusive rank window of the
    /// lobby filter built in the Lobby state.
    /// </summary>
    private const int m_relativeLessRank  = -2;
    private const int m_relativeGreaterRank   = 3;

    private CommonOpenClose m_openClose = null;
    private PvPMatchingWaitUI m_MatchingWaitUI = null;
    /// <summary>
    /// Seconds counted toward TimeOutTime while IsTimeOutUpdate is set. Open resets it to zero, and
    /// the Disconnect state sets it to TimeOutTime.
    /// </summary>
    private float m_timeOutCount = 0.0f;

    public InputShieldUI Shield { get; private set; }

    public Action TimeOutCallback { get; set; }
    public float TimeOutTime { get; set; }
    
    /// <summary>
    /// Only Open's finish callback sets this. Close, the timeout itself, and the Matched and Exit
    /// states clear it.
    /// </summary>
    public bool IsTimeOutUpdate { get; set; }

    private State m_State = State.Idle;
    /// <summary>
    /// Start fills this once, and Update looks up the action for m_State here.
    /// </summary>
    private Dictionary<State, Action> m_StateTable = new Dictionary<State, Action>();

    private GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }
    private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    private PhotonManager m_PhotonManager = null;

    /// <summary>
    /// While waiting in StayRoom, the host resends join information each time syncJoinUserTimer
    /// reaches this many seconds.
    /// </summary>
    private const float syncJoinUserTime = 1.0f;
    private float syncJoinUserTimer = 0.0f;

    /// <summary>
    /// Null until Awake has found the wait UI.
    /// </summary>
    public GarbezaUIButton StopBtn
    {
        get
        {
            if(m_MatchingWaitUI == null) return null;
            return m_MatchingWaitUI.StopBtn;
        }
    }

    /// <summary>
    /// Resolves child objects by name: the CommonOpenClose on WaitingAll, the InputShieldUI on
    /// Shield, and a PvPMatchingWaitUI attached to ContentsAll under the open/close object. If a
    /// found child lacks its component, Awake returns early and the later references stay unset.
    /// </summary>
    private void Awake()
    {
        GameObject waitingAll = null;

        if (Utility.FindChildNullCheck(gameObject.transform, "WaitingAll", out waitingAll))
        {
            if (!Utility.ComponentNullCheck(waitingAll, out m_openClose)) return;
        }

        GameObject shieldUI = null;

        if (Utility.FindChildNullCheck(gameObject.transform, "Shield", out shieldUI))
        {
            InputShieldUI inputShieldUI;

            if (!Utility.ComponentNullCheck(shieldUI, out inputShieldUI)) return;

            Shield = inputShieldUI;
        }

        GameObject contentsAll = null;

        if (Utility.FindChildNullCheck(m_openClose.gameObject.transform, "ContentsAll", out contentsAll))
        {
            m_MatchingWaitUI = Utility.SetComponent<PvPMatchingWaitUI>(contentsAll);
        }

        IsTimeOutUpdate = false;
        m_PhotonManager = PhotonManager.Instance;
    }

    /// <summary>
    /// Builds the per-state actions. The normal path is Connect, Connecting, JoinLobby, Lobby,
    /// JoinRoom or CreateRoom, StayRoom, Matched, Exit. A lost connection or an error code leads to
    /// Disconnect, which returns to Idle.
    /// </summary>
    private void Start()
    {
        m_StateTable.Add(State.Idle, () =>
                                        {
                                            // Idle runs every frame while the panel is open, so
                                            // the host flag stays cleared.
                                            StaticGameVarbs.IsMultiPlayerHost = false;
                                        });

        m_StateTable.Add(State.Connect, () =>
                                        {
                                            m_PhotonManager = PhotonManager.Instance;
                                            m_PhotonManager.Init(StaticGameVarbs.NowPlayType);
                                            // Clears any earlier error code so that JoinRoom and
                                            // StayRoom react only to responses from this session.
                                            m_PhotonManager.LastOperationResponseReturnCode = 0;

                                            // These handlers are static fields, so assigning them
                                            // replaces whatever handlers were set before.
                                            PhotonManager.OnJoinEvent = m_PhotonManager.JoinEventInJoinRoom;
                                            PhotonManager.OnLeaveEvent = m_PhotonManager.LeaveEventInJoinRoom;

                                            // When already connected, no new connect is issued and
                                            // the state advances to Connecting as well.
                                            if (!m_PhotonManager.IsConnected())
                                            {
                                                m_PhotonManager.Connect();
                                            }
                                            SetState(State.Connecting);
                                        });

        m_StateTable.Add(State.Connecting, () =>
                                            {
                                                // Polled each frame until the client is ready for a
                                                // lobby; only then is the AutoPvP lobby requested.
                                                if (m_PhotonManager.IsReadyLobby())
                                                {
                                                    m_PhotonManager.EnterLobby("AutoPvP", true);
                                                    SetState(State.JoinLobby);
                                                }
                                            });

        m_StateTable.Add(State.JoinLobby, () =>
                                        {
                                            IsConnect();    //接続確認

                                            // The machine stays in JoinLobby until the lobby join
                                            // completes.
                                            if (m_PhotonManager.IsJoinedLobby())
                                            {
                                                SetState(State.Lobby);
                                            }
                                        
                                        });

        m_StateTable.Add(State.Lobby, () =>
                                    {
                                        IsConnect();    //接続確認
                                        // If this client is already in a room, the join request
                                        // below is not sent again.
                                        if (m_PhotonManager.IsJoinedRoom()) return;

                                        // Example: a rank id of 5 gives minL 3 and maxL 8, and so
                                        // the filter "C0>=3 AND C0<=8".
                                        int averageTankLevel = StaticGameVarbs.PlayerUserStatus.MyBpRank.RankId;
                                        int minL = averageTankLevel + m_relativeLessRank;
                                        int maxL = averageTankLevel + m_relativeGreaterRank;

                                        string filter = "C0>=" + minL.ToString() + " AND C0<=" + maxL.ToString();
                                        Console.Log("*LobbyFilter = '" + filter + "'");

                                        // Sent once. JoinRoom then watches
                                        // LastOperationResponseReturnCode and the Photon id for
                                        // the outcome.
                                        m_PhotonManager.AutoJoinRoom("AutoPvP", filter);

                                        SetState(State.JoinRoom);
                                    });

        m_StateTable.Add(State.JoinRoom, () =>
                                        {
                                            IsConnect();    //接続確認

                                            // Zero means no error has been reported yet; any
                                            // nonzero value is consumed and reset below.
                                            int ret = m_PhotonManager.LastOperationResponseReturnCode;

                                            if (ret != 0) //エラーフラグが立っていたら
                                            {
                                                // Return code 32760 makes this client create its own
                                                // room with a randomly chosen map; every other
                                                // nonzero code ends the attempt.
                                                if (ret == 32760)
                                                {
                                                    StaticGameVarbs.MyMultiSendData.MapMasterID = getRandomMapId();
                                                    SetState(State.CreateRoom);
                                                }
                                                else
                                                {
                                                    Console.Log("*Lobby State: joinRoom error.");
                                                    //切断
                                                    SetState(State.Disconnect);
                                                }

                                                // Reset so that the same code is not handled again
                                                // on the next frame.
                                                m_PhotonManager.LastOperationResponseReturnCode = 0;
                                            }
                                            else
                                            {
                                                //入れていたら
                                                if (m_PhotonManager.getMyPhotonId() != 0)
                                                {
                                                    //ステートを先に進める
                                                    SetState(State.StayRoom);
                                                }
                                            }
                                        });

        m_StateTable.Add(State.CreateRoom, () =>
                                        {
                                            IsConnect();    //接続確認

                                            // The user id is passed to room creation. Success
                                            // makes this client the host; failure disconnects.
                                            if (m_PhotonManager.AutoCreateRoom(StaticGameVarbs.PlayerUserStatus.UserID))
                                            {
                                                StaticGameVarbs.IsMultiPlayerHost = true;
                                                SetState(State.StayRoom);
                                            }
                                            else
                                            {
                                                Console.Log("*Lobby State: autoCreate error.");
                                                //切断
                                                SetState(State.Disconnect);
                                            }
                                        });

        m_StateTable.Add(State.StayRoom, () =>
                                        {
                                            IsConnect();    //接続確認

                                            // Any error code reported while waiting in the room
                                            // sends the machine to Disconnect.
                                            if (m_PhotonManager.LastOperationResponseReturnCode != 0)
                                            {
                                                Console.Log("*Lobby State: stateRoom error.");
                                                //切断
                                                SetState(State.Disconnect);
                                            }

                                            //ホストだったら
                                            if(StaticGameVarbs.IsMultiPlayerHost)
                                            {
                                                // The timer grows after the check, so a sync goes
                                                // out on the first frame where the accumulated time
                                                // is at least 1.0 seconds, and counting then
                                                // restarts from 0.
                                                if(syncJoinUserTimer >= syncJoinUserTime)
                                                {
                                                    //情報の送信
                                                    m_PhotonManager.SyncJoinUser();
                                                    syncJoinUserTimer = 0.0f;
                                                }

                                                syncJoinUserTimer += Time.deltaTime;
                                            }

                                            // Matching is complete when the number of completed
                                            // joins equals MaxPlayerNum; one last sync is sent
                                            // before moving on.
                                            if(m_PhotonManager.GetCompletedJoinUserCount() == m_PhotonManager.MaxPlayerNum)
                                            {
                                                //情報の送信
                                                m_PhotonManager.SyncJoinUser();

                                                SetState(State.Matched);
                                            }
                                        });

        m_StateTable.Add(State.Matched, () =>
                                        {
                                            IsConnect();    //接続確認

                                            // Stops timeout counting so the timeout dialog cannot
                                            // appear during the scene change.
                                            IsTimeOutUpdate = false;
                                            // The next scene is pushed from the fade's completion
                                            // callback, not immediately.
                                            ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
                                                                         {
                                                                             Toolbox.Get<SceneManager>().PushScene("ScenePvPOpponentConfirm", null);
                                                                         }, true);

                                            // Moving straight to Exit makes the fade start only
                                            // once. Exit then does nothing but keep timeout
                                            // counting off.
                                            SetState(State.Exit);
                                        });

        m_StateTable.Add(State.Exit, () =>
                                        {
                                            IsTimeOutUpdate = false;
                                        });

        m_StateTable.Add(State.Disconnect, () =>
                                            {
                                                // Setting the count to TimeOutTime means the next
                                                // UpdateTimeOutCount call reaches the timeout at
                                                // once if counting is still enabled, which shows the
                                                // timeout dialog.
                                                m_PhotonManager.Disconnect();
                                                m_timeOutCount = TimeOutTime;
                                                SetState(State.Idle);
                                            });
    }

    /// <summary>
    /// Nothing runs while the open/close object is not open. The timeout counter advances before
    /// the state action, so a state set by an action first runs on the next frame.
    /// </summary>
    private void Update()
    {
        // 開いてなかったら
        if(!m_openClose.IsOpen)
        {
            return;
        }

        // Logs and skips the frame when the current state has no registered action.
        if (!m_StateTable.ContainsKey(m_State) || m_StateTable[m_State] == null)
        {
            Console.LogError(GetType().FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + m_State + " action not found");
            return;
        }

        UpdateTimeOutCount();
        m_StateTable[m_State]();
    }

    private void SetState(State state)
    {
        m_State = state;
    }

    /// <summary>
    /// Counts only while counting is enabled and the panel is not closed. Reaching TimeOutTime
    /// disables the stop button, calls TimeOutCallback and shows a one-button message box.
    /// </summary>
    private void UpdateTimeOutCount()
    {
        if (!IsTimeOutUpdate) return;
        if (m_openClose.IsClose) return;

        m_timeOutCount += Time.deltaTime;

        // IsTimeOutUpdate is cleared on entry, so this block and its message box run once per open.
        if(m_timeOutCount >= TimeOutTime)
        {
            IsTimeOutUpdate = false;
            m_MatchingWaitUI.StopBtn.SetEnable(false);

            if (TimeOutCallback != null)
                TimeOutCallback();

            Action[] action = new Action[1];

            string[] btnTextArray = { SystemText.GetText("txt_sys_0001") };

            // The button blocks screen input and closes this panel. The close callback restores
            // input and increments the PvPAutoMatchingTimeOut count.
            action[0] = delegate
                        {
                            // 画面操作 OFF
                            ScreenManager.SetEventReceiver(false);

                            Close(() =>
                            {
                                // 画面操作 ON
                                ScreenManager.SetEventReceiver(true);

                                // 家計簿用マッチングミス回数終了。
                                PvCountSetter.SetIncrement(PvCountTypes.PvPAutoMatchingTimeOut);
                            });
                        };

            string message = SystemText.GetText("pvp_matching_0003");

            Toolbox.Get<MessageBoxManager>().SetActive(message, SystemText.GetText("pvp_matching_0001"), 22, btnTextArray, action, true, null, MessageBoxManager.MsBtnActionType.Always);
        }
    }

    /// <summary>
    /// Resets the timeout count, starts the wait UI, and enables the shield and the stop button
    /// before opening. Timeout counting and the Connect state begin only in the open callback,
    /// after finishCallback has run.
    /// </summary>
    public void Open(Action finishCallback = null)
    {
        m_timeOutCount = 0.0f;

        m_MatchingWaitUI.Play();
        Shield.SetEnable(true, true);
        m_MatchingWaitUI.StopBtn.SetEnable(true);

        m_openClose.Open(() =>
                {
                    if (finishCallback != null)
                        finishCallback();

                    IsTimeOutUpdate = true;

                    SetState(State.Connect);
                });
    }

    /// <summary>
    /// Stops timeout counting at once. The shield is released only after the close animation calls
    /// back, and the matching state is not changed here.
    /// </summary>
    public void Close(Action finishCallback = null)
    {
        IsTimeOutUpdate = false;

        m_openClose.Close(() =>
                {
                    if (finishCallback != null)
                        finishCallback();

                    Shield.SetEnable(false, false);
                });
    }

    /// <summary>
    /// Callers ignore the result and rely on the switch to Disconnect; the rest of the calling
    /// action still runs in the same frame.
    /// </summary>
    private bool IsConnect()
    {
        if (m_PhotonManager.IsConnected()) return true;

        SetState(State.Disconnect);

        return false;
    }

    /// <summary>
    /// Only requests the Disconnect state. The actual Photon disconnect happens in a later Update
    /// while the panel is open.
    /// </summary>
    public void Disonnect()
    {
        if (m_PhotonManager.IsConnected())
        {
            SetState(State.Disconnect);
        }
    }

    /// <summary>
    /// ランダムにMapIDを取得
    /// </summary>
    private int getRandomMapId()
    {
        // Collects the key of every map whose Age is not AgeType.Another and picks one with
        // UnityEngine.Random.Range(0, count), whose integer upper bound is exclusive. With no map
        // data or no such map, the result stays -1.
        int randomMap = -1;

        var allMap = MapListMaster.GetMapDataAll();

        if (allMap != null)
        {
            List<int> pvpMapList = new List<int>();

            foreach (var mapData in allMap)
            {
                if (mapData.Value.Age == AgeType.Another)
                {
                    if (randomMap != -1) // ACE or 後編
                    {
                        randomMap = mapData.Key;
                    }
                }
                else
                {
                    pvpMapList.Add(mapData.Key);
                }
            }

            int pvpMapCount = pvpMapList.Count;

            if (pvpMapCount > 0)
            {
                randomMap = pvpMapList[UnityEngine.Random.Range(0, pvpMapList.Count)];
            }
        }

        Console.Log("*getRandomMapId = " + randomMap);

        return randomMap;
    }
}
