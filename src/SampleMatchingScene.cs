/*
 * Connects through PhotonManager and draws an immediate-mode GUI whose buttons and labels depend
 * on the current peer state. Once connected to the master server, a button per entry in lobbysName
 * joins a typed lobby of that name and stores it in lobbyName. Once in a lobby, a further button
 * creates a four-player room tagged with that lobby name. While joined, labels show the actor id,
 * lobby, room and player count, and the clock, state and server timings are drawn on every pass.
 * OnStart depends on the manager set in OnInitialize, and OnGUI draws nothing until it is set.
 */
using UnityEngine;
using System;



/// <summary>
/// マッチング(ルーム参加)シーン.
/// </summary>
public class SampleMatchingScene : SceneBase, SceneRoom
{
	/// <summary>
	/// PhotonManager.
	/// </summary>
	private PhotonManager photonManager;
		
	/// <summary>
	/// ロビー名.
	/// </summary>
	private string lobbyName;
	
	/// <summary>
	/// ルーム名.
	/// </summary>
	private string roomName;

	/// <summary>
	/// GUI style.
	/// </summary>
	private GUIStyle style;
    
    /// <summary>
    /// GUI style state.
    /// </summary>
    private GUIStyleState styleState;

    /// <summary>
    /// Each entry is both a button label and the lobby name joined when that button is pressed.
    /// </summary>
    private string[] lobbysName = {"Password", "Lobby0", "Lobby1"};
    
    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void OnCreate()
    {
		// Yellow 15-point style, applied only to the State label.
		styleState = new GUIStyleState();
		styleState.textColor = Color.yellow;
		style = new GUIStyle();
		style.fontSize = 15;
		style.normal = styleState;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <returns><c>true</c>, if initialize was oned, <c>false</c> otherwise.</returns>
		protected override bool OnInitialize ()
		{
			photonManager = PhotonManager.Instance;
			// With automatic lobby joining off, the peer stays at ConnectedToMaster after
			// connecting, where the lobby buttons let the player choose a lobby.
			PhotonNetwork.autoJoinLobby = false;
			return true;
		}
		
		/// <summary>
		/// 接続開始処理
		/// </summary>
		/// <returns><c>true</c>, if start was oned, <c>false</c> otherwise.</returns>
		protected override bool OnStart ()
		{
			// Uses the manager obtained in OnInitialize, so initialization has to run first.
			photonManager.Connect ();
			return true;
		}

	/// <summary>
	/// シーンをnextシーンに変更.
	/// </summary>
	public void ChangeSceneToBattleWithFade()
	{
		// 画面のリセット.
		Toolbox.Get<GarbezaScreenManager>().ClearScreen();
		
		// The screen is cleared before the fade starts.
		ScreenMaskFade.Run(
			FadeType.LeftWave,
			Color.black,
			0.0f,
			0.1f,
			1.2f,
			1.0f,
			false
			, new System.Action(() => { 
				// The scene switch runs in the fade's completion callback, so it happens only
				// after the fade ends.
				Toolbox.Get<SceneManager>().SetScene(new SceneManager.SceneParameter("NextScene"));
				}));
		}
		
	/// <summary>
	/// 継続処理.
	/// </summary>
		protected override void OnUpdate()
		{
		}
		
		/// <summary>
		/// 終了処理.
		/// </summary>
		/// <returns><c>true</c>, if terminate was oned, <c>false</c> otherwise.</returns>
		protected override bool OnTerminate()
		{
			return true;
		}
		// --------------------------------------------------------
		// OnGUI() 
		// --------------------------------------------------------
		/// <summary>
		/// Raises the GU event.
		/// </summary>
		void OnGUI()
		{
			// マネージャが生成されていない場合処理停止
			if (photonManager == null)
			{
				return;	
			}
			
			switch (photonManager.GetState())
			{
				case PeerState.Uninitialized:
					break;
					
				case PeerState.PeerCreated:
					break;
					
				case PeerState.Queued:
					break;
					
				case PeerState.Authenticated:
					break;
					
				case PeerState.JoinedLobby:
				
					if (GUI.Button(new Rect(736, 16, 128, 128), "Create\nRoom"))
					{
						// Listing "lbyNm" in customRoomPropertiesForLobby makes the stored lobby
						// name visible in lobby room listings as well as inside the room.
						var roomOps = new RoomOptions() { isVisible = true, isOpen = true, maxPlayers = 4, customRoomProperties = new ExitGames.Client.Photon.Hashtable() { {"lbyNm", lobbyName} }, customRoomPropertiesForLobby = new string[]{ "lbyNm" } };
							photonManager.MyName = "nemo";
							// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds;
							// for example, 638000000000000000 ticks gives the room name
							// "r63800000000000". The room is created in TypedLobby.Default.
							PhotonNetwork.CreateRoom("r" + (DateTime.Now.Ticks / 10000).ToString () , roomOps, TypedLobby.Default);
					}
					
					for (int i = 0; i < lobbysName.Length; ++ i)
					{
						// Lays out 128-pixel buttons with 16-pixel gaps, seven to a row; for
						// example, i = 8 gives x = 16 + 1 * 144 = 160 and y = 192 + 1 * 144 = 336.
						if (GUI.Button(new Rect(16 + ((i % 7) * (128 + 16)), 192 + (i / 7) * (128 + 16), 128, 128), lobbysName[i]))
						{
							lobbyName = lobbysName[i];
							var lobby = new TypedLobby(lobbyName, LobbyType.Default);
							PhotonNetwork.JoinLobby(lobby);
						}
					}
					break;
					
				case PeerState.DisconnectingFromMasterserver:
					break;
					
				case PeerState.ConnectingToGameserver:
					break;
					
				case PeerState.ConnectedToGameserver:
					break;
					
				case PeerState.Joining:
					break;

				case PeerState.Joined:
					// Reads the player and room directly from PhotonNetwork rather than through
					// the manager.
					GUI.Label(new Rect(16, 160, 192, 24), "actorId = " + PhotonNetwork.player.ID.ToString());
					GUI.Label(new Rect(16, 176, 192, 24), "lobby name = " + PhotonNetwork.lobby.Name.ToString());
					GUI.Label(new Rect(16, 192, 192, 24), "room name = " + PhotonNetwork.room.name.ToString());
					GUI.Label(new Rect(16, 208, 192, 24), "player count = " + PhotonNetwork.room.playerCount.ToString());
					break;
					
				case PeerState.Leaving:
					break;
					
				case PeerState.DisconnectingFromGameserver:
					break;
					
				case PeerState.ConnectingToMasterserver:
					break;
					
				case PeerState.QueuedComingFromGameserver:
					break;
					
				case PeerState.Disconnecting:
					break;
					
				case PeerState.Disconnected:
					break;
					
				case PeerState.ConnectedToMaster:

					for (int i = 0; i < lobbysName.Length; ++ i)
					{
						if (GUI.Button(new Rect(16 + ((i % 7) * (128 + 16)), 192 + (i / 7) * (128 + 16), 128, 128), lobbysName[i]))
						{
							lobbyName = lobbysName[i];
							var lobby = new TypedLobby(lobbyName, LobbyType.Default);
							PhotonNetwork.JoinLobby(lobby);
						}
					}
					break;

				case PeerState.ConnectingToNameServer:
					break;
					
				case PeerState.ConnectedToNameServer:
					break;
					
				case PeerState.DisconnectingFromNameServer:
					break;
					
				case PeerState.Authenticating:
					break;
			}

			// Drawn after the switch on every pass, whatever the state.
			GUI.Label(new Rect(16, 16, 192, 24), "Time:" + DateTime.Now.Ticks.ToString());
			GUI.Label(new Rect(16, 32, 192, 24), "State:" + photonManager.GetStateString(), style);
			GUI.Label(new Rect(16, 48, 192, 24), "Server-Time:" + photonManager.GetServerTime().ToString());
			GUI.Label(new Rect(16, 64, 192, 24), "Sequence-Time:" + photonManager.GetSequenceTime().ToString());
		}
    }
