/*
 * Runs a networked battle scene for co-op and PvP play through a Photon manager, from connection
 * setup through a per-frame state machine to leaving the room. OnCreate wires the manager and the
 * lose-select callbacks, OnInitialize registers a suspend handler, and OnStart waits for a live
 * connection before setting ids and hearts. OnUpdate then runs the connection-failure checks, any
 * continuation setup and a one-time finish-init step before switching on gameStatus. The master
 * client starts the match once all players are ready, runs enemy thinking and gathers the guests'
 * lose and continue states. One-shot bool flags, chiefly m_IsAnnouncedDisconnected, keep network
 * events and dialogs from firing again on later frames.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PvP;

public class SceneMultiBattle : BaseSceneBattle
{
	GarbezaSystemText SystemText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	/// <summary>
	/// Seconds between heart-count broadcasts during Battle; syncHeartTimer accumulates the battle
	/// Dt until it reaches this.
	/// </summary>
	const float syncHeartSec = 1.0f;
	float syncHeartTimer = 0.0f;

	/// <summary>
	/// ゲームスタートイベント送信タイマー
	/// </summary>
	float gameStartTimer = 0.0f;
	/// <summary>
	/// In Stay, the timer counts up to this value, resets to 0 and only then lets the master check
	/// readiness, so it polls about every 0.5 seconds.
	/// </summary>
	float gameStartTime = 0.5f;
	/// <summary>
	/// Set once the master has broadcast game start, so the event is sent a single time.
	/// </summary>
	private bool sendGameStartEvent = false;
	
	/// <summary>
	/// 負けたプレイヤーのイベント送信用フラグ
	/// </summary>
	private bool isShowLoseSelect = false;
	/// <summary>
	/// One-shot guards for the guest lose event and the master restart event; InitSendFlag clears
	/// them for another round.
	/// </summary>
	private bool isSendLoseGameEvent = false;
	private bool isSendGameRestart = false;

	/// <summary>
	/// Once set, OnStart keeps returning false, IsCoopConnectFailed keeps returning true in co-op,
	/// and later disconnect dialogs are not opened again.
	/// </summary>
	private bool m_IsAnnouncedDisconnected = false;
	
	/// <summary>
	/// Keeps the suspend action registered at most once, even if OnInitialize is called again.
	/// </summary>
	private bool isSetSuspendAction = false;

	protected override void OnCreate ()
	{
		base.m_PhotonManager = PhotonManager.Instance;
		base.m_PhotonManager.Init (StaticGameVarbs.NowPlayType);

		// The loading-time leave handler stays in place until the one-time finish-init step in
		// OnUpdate swaps in LeaveEventInBattle.
		PhotonManager.OnLeaveEvent = base.m_PhotonManager.LeaveEventInBattleLoad;

		base.m_PhotonManager.SetUserName ();

		// Points the base class's lose-select give-up and continue hooks at this class's handlers.
		base.LoseSelectGiveUp = LoseSelectGiveUpEvent;
		base.LoseSelectContinue = LoseSelectContinueEvent;

		OnCreateBaseProc();
	}

	protected override bool OnInitialize ()
	{
		if (!isSetSuspendAction) {
			isSetSuspendAction = true;
			// On suspend, a live connection is dropped; in PvP the disconnect-leave is also
			// recorded in StaticStatus.
			SuspendResumeProc.AddAction (()=>{
				if(PhotonManager.Instance.IsConnected())
				{
					PhotonManager.Instance.Disconnect();
					if(StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
					{
						StaticStatus.DisconnectLeaveEvent ();
					}
				}
			});
		}
		return OnInitializeBaseProc ();
	}

	protected override bool OnStart ()
	{
		// Returning false leaves the start unfinished. The checks run in order: PvP failure, lost
		// connection (announced once as HostDisconnected), an earlier announcement, then the
		// one-frame wait.
		if (IsPvPConnectFailed ()) {
			return false;
		}
		if (!m_PhotonManager.IsConnected()) {
			if (!m_IsAnnouncedDisconnected) {
				m_IsAnnouncedDisconnected = true;
				gameStatus = GameStatus.HostDisconnected;
				AnnounceDisconnected();
			}
			return false;
		}
		if (m_IsAnnouncedDisconnected) {
			return false;
		}
		if (!IsWaitOneFrame) {
			return false;
		}

		if (StaticGameVarbs.IsMultiPlay) {
			MakePlayerPhotonId ();
			// Only guests copy drop ids into the enemy parameters.
			if (!StaticGameVarbs.IsMultiPlayerHost) {
				SetItemBoxId ();
			}
		}

		gameStatus = GameStatus.Stay;
		m_NowScreen.SetAllInputRectActive (false);

		MakeBattleDamageIcon ();

		int StartHeartNum = StaticGameVarbs.BattleInObjects.Player.Heart.DefCarry;

		if(StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
		{
			// Integer division, so a DefCarry of 10 gives 2 hearts in co-op; PvP skips setting
			// start hearts entirely.
			StartHeartNum = StartHeartNum / 4;
		}

		if(StaticGameVarbs.NowPlayType != PlayType.MultiPvp)
		{
			SetStartHeartNum( StartHeartNum );
		}



		return true;
	}

	protected override void OnUpdate()
	{
		// Either failure check ends the whole frame, so the state machine below does not run while
		// a connection problem is being handled.
		if(IsPvPConnectFailed())
		{
			return;
		}

		if(IsCoopConnectFailed())
		{
			return;
		}

		// Disconnect notices are suppressed once the player side has won and is finishing, or the
		// state is a win or End state.
		if( (StaticGameVarbs.LastWinSide == BattleSide.Player && GetGameState() == GameStatus.FinishBattle ) || (GetGameState() == GameStatus.BattleWin || GetGameState() == GameStatus.End || GetGameState() == GameStatus.BattleWinAfter))
		{
			
		}
		else
		{
			ShowDisconnectedUsers();
		}

		// Starts the continuation coroutine once, from Stay, for a continued battle. A fresh
		// battle sets m_IsFinishInitForContinue just below, while a continued one holds the rest
		// of the update until that flag turns true.
		if (gameStatus == GameStatus.Stay &&
		    StaticGameVarbs.BattleContinue != null &&
		    StaticGameVarbs.BattleContinue.IsContinued && 
		    !m_IsStartInitForContinue) {
			m_IsStartInitForContinue = true;
			StartCoroutine (InitProcForContinue ());
		}

		if (StaticGameVarbs.BattleContinue == null ||
		    !StaticGameVarbs.BattleContinue.IsContinued) {
			m_IsFinishInitForContinue = true;
		}

		if (!m_IsFinishInitForContinue) {
			return;
		}

		// One-time step after init: notify the other clients, switch the leave handler, record
		// unit costs and shrink the icons of other players' slots.
		if (!m_FinishInit) {
			m_FinishInit = true;
			gameStatus = GameStatus.Stay;

			SendFinishInitializeEvent ();
			
			PhotonManager.OnLeaveEvent = base.m_PhotonManager.LeaveEventInBattle;

			SetUnitCost();

			//選ばれてないプレイヤーのアイコンを縮小する
			ShrinkOtherPlayerIcon();
		}

		switch (gameStatus) {
		case GameStatus.Stay:
			if( gameStartTimer >= gameStartTime ){
				gameStartTimer = 0;
				if( m_PhotonManager.IsMeMasterClient() && m_PhotonManager.IsAllPlayerReady() && !sendGameStartEvent ){
					sendGameStartEvent = true;
					m_PhotonManager.SendGameStartEventToAll();
				}
			}else{
				gameStartTimer += Time.deltaTime;
			}
			break;
		case GameStatus.Battle:
			// Battle timing uses the TimeManager Dt, whereas the Stay timer uses Time.deltaTime.
			float dt = Toolbox.Get<TimeManager> ().Dt ();
			StaticGameVarbs.BattlePlayTime += dt;

			// Only the master client runs enemy thinking; other clients receive its results over
			// the network.
			if( m_PhotonManager.IsMeMasterClient() ){
				Get<EnemyManager>().ThinkingUpdate ();
			}
			
			if (syncHeartTimer >= syncHeartSec) {
				syncHeartTimer = 0;
				m_PhotonManager.SendSyncHeartNumEventToOthers(Get<PlayerHeartManager>().GetCurrentHeart());
			} else {
				syncHeartTimer += dt;
			}

			// Feeds the closest enemy distance to the sound RTPC at intervals of
			// m_EnemyDistanceTime.
			if (m_EnemyDistanceTimer >= m_EnemyDistanceTime) {
				m_EnemyDistanceTimer = 0.0f;
				Toolbox.Get<SoundManager>().SetRTPCParameter (SoundInfo.RtpcParameterType.EnemyDistance, 
															  Get<EnemyManager>().GetEnemyClosestDistance());
			} else {
				m_EnemyDistanceTimer += dt;
			}
			break;

		case GameStatus.BattleWin:
			BattleWinAction ();
			break;

		case GameStatus.BattleWinAfter:
			BattleWinAfterAction ();
			break;

		case GameStatus.WaitPvPRematch:
			break;

		// PvP does nothing here. A co-op master adds itself to the lose list, and a guest tells
		// the master once and opens the wait UI. Every path moves to WaitContinue, so this case
		// lasts one frame.
		case GameStatus.BattleLose:
			if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
				
			}else if( m_PhotonManager.IsMeMasterClient() ){
				m_PhotonManager.AddMasterClientIdToLoseGuestList();
			}else{
				if (!isSendLoseGameEvent) {
					isSendLoseGameEvent = true;
					m_PhotonManager.SendGuestLoseEventToMaster (m_PhotonManager.GetID ());
					LoadIndicator.WaitContinueUI.Open (null);
				}
			}
			gameStatus = GameStatus.WaitContinue;
			break;

		case GameStatus.WaitContinue:
			// PvP shows the lose select once result data has arrived; in co-op only the master
			// shows it, after every guest has lost.
			if( StaticGameVarbs.BattleMode == BattleMode.PvP && !isShowLoseSelect ){
				if( StaticStatus.ResultData != null ){
					isShowLoseSelect = true;
					ShowLoseSelect ();
				}
			}else if ( m_PhotonManager.IsMeMasterClient () && m_PhotonManager.IsAllGuestLoseGame () && !isShowLoseSelect ) {
				isShowLoseSelect = true;
				ShowLoseSelect ();
			}
			break;

		case GameStatus.WaitGuestCompleteContinue:
			// Reached through LoseSelectContinueEvent; the restart goes out once every guest has
			// finished continuing.
			if (m_PhotonManager.IsAllGuestCompleteContinue () && !isSendGameRestart) {
				isSendGameRestart = true;
				m_PhotonManager.SendGameRestartToAll (m_PhotonManager.GetID ());
			}
			break;

		case GameStatus.GiveUp:
			// Multi ends the battle and PvP routes to BattleLose, which then moves on to
			// WaitContinue. Any other mode leaves the state unchanged.
			if( !isPlayedGiveUpAnimation ){
				if( StaticGameVarbs.BattleMode == BattleMode.Multi ){
					isPlayedGiveUpAnimation = true;
					gameStatus = GameStatus.End;
				}else if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
					isPlayedGiveUpAnimation = true;
					gameStatus = GameStatus.BattleLose;
				}
			}
			break;

		case GameStatus.End:
			break;
		}
	}

	protected override void FixedUpdate()
	{
		if (m_PhotonManager == null){
			return;
		}
		if (GetGameState() != GameStatus.Battle) {
			return;
		}
	}
	
	protected override bool OnTerminate()
	{
		base.OnTerminate ();

		Console.Log( "SceneMultiBattleScene OnTerminate.", true );

		// A continued battle keeps the connection and only clears the continuation variables.
		// Otherwise the room is left, Disconnect runs only if LeaveRoom returned true, and the
		// screen is cleared.
		if (StaticGameVarbs.BattleContinue != null &&
		    StaticGameVarbs.BattleContinue.IsContinued) {
			m_PhotonManager.ClearVarbsForContinue ();
			return true;
		}

		if (m_PhotonManager.LeaveRoom ()) {
			m_PhotonManager.Disconnect ();
		}
		
		//画面をクリア
		Toolbox.Get<GarbezaScreenManager> ().ClearScreen ();

		return true;
	}

	override public void SceneBackHome()
	{
		SceneManager.SetScene ("SceneHome");
	}

	/// <summary>
	/// Polls each frame until the battle screen reports initialized. In co-op it labels other
	/// players' slots with their names, skipping the local player and players with no slots or an
	/// empty name. It then sets up the map colour and plays the start camera.
	/// </summary>
	System.Collections.IEnumerator WaitInitBattleScreen()
	{
		ScreenBattle screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;

		while (!screen.IsFinishedInitialize) {
			yield return 0;
		}

		if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop) {
			PhotonPlayer[] players = m_PhotonManager.GetPlayerList ();
			for (int i=0; i<players.Length; i++) {
				int photonID = players [i].ID;
				if (photonID == m_PhotonManager.GetID ()) {
					continue;
				}
				var slotList = m_PhotonManager.GetPlayerSlotIndexList (photonID);
				var userName = m_PhotonManager.GetUserName (photonID);
				if (slotList != null && slotList.Count > 0 && !string.IsNullOrEmpty (userName)) {
					for (int j=0; j<slotList.Count; j++) {
						screen.SetPlayerName (slotList [j], userName);
					}
				}
			}
		}
		
		//バトルマップのカラーを更新できるまで
		GameObject stage = Get<StageManager> ().GetStage ();
		MapFadeInfo fadeInfo = new MapFadeInfo ();
		Get<BattleMapColor> ().OnInitialize (stage, fadeInfo);
		
		screen.PlayStartCamera();
	}

	System.Collections.IEnumerator WaitFinishBGMCoroutine()
	{
		// A continued battle waits one frame, while a fresh one waits 0.75 seconds.
		if( StaticGameVarbs.BattleContinue != null && StaticGameVarbs.BattleContinue.IsContinued ){
			yield return 0;
		}else{
			yield return new WaitForSeconds(0.75f);
		}

		if( StaticGameVarbs.NowPlayType != 0 ){
			LoadIndicator.MultiConnectUI.Close(()=>{
				ScreenMaskFade.FadeResume ();
			});
		}

		// Completes the chain StartGame → WaitFinishBGMCoroutine → WaitInitBattleScreen.
		StartCoroutine (WaitInitBattleScreen ());
	}
	
	/// <summary>
	/// Every controller in the dictionary must be a MultiPlayerController, since the cast throws
	/// otherwise. Guests also start the enemy manager's multi battle.
	/// </summary>
	public void StartGame()
	{
		var dict = Toolbox.Get<SceneManager> ().CurrentScene.Get<PlayerManager>().GetPlayerControllerDictionary ();
		foreach (KeyValuePair<int, PlayerController> pair in dict) {
			var controller = (MultiPlayerController)pair.Value;
			controller.StartMultiBattle ();
		}

		if (!StaticGameVarbs.IsMultiPlayerHost) {
			Toolbox.Get<SceneManager> ().CurrentScene.Get<EnemyManager>().StartMultiBattle();
		}
		
		StartCoroutine (WaitFinishBGMCoroutine());
	}

	/// <summary>
	/// Clearing BattleContinue makes a later OnTerminate leave the room. The BattleWin case does
	/// not change state, so this runs on every Update frame while the state is BattleWin.
	/// </summary>
	public void BattleWinAction()
	{
		StaticGameVarbs.BattleContinue = null;
		m_NowScreen.ShowWinResultParts ();
	}

	public void BattleWinAfterAction()
	{
		// Fade first, then stop the sound effect, then stop the quest BGM, whose callback sets the
		// win judgement. Moving straight to End makes this case run only once.
		ScreenMaskFade.Run (FadeType.ResultWin, Color.white, 0f, 1.5f, 1f, 1f, true, () => {
					Sound.StopSE("jin_007",null,()=>{
						Sound.StopBgm(StaticGameVarbs.BattleInObjects.Quest.BgmId, null, SetBattleJudgeWin);
					});
		});
		gameStatus = GameStatus.End;
	}

	/// <summary>
	/// Resets the three one-shot send flags so another lose/continue round can send its events
	/// again.
	/// </summary>
	public void InitSendFlag()
	{
		isSendLoseGameEvent = false;
		isShowLoseSelect = false;
		isSendGameRestart = false;
	}

	/// <summary>
	/// Leaves and disconnects, then shows an error box whose single button runs GoBackHomeAction;
	/// the close callback re-enables screen events.
	/// </summary>
	public void ForceLeaveRoom()
	{
		if( m_PhotonManager.LeaveRoom() ){
			m_PhotonManager.Disconnect();
		}
		string message = SystemText.GetText("txt_error_03");
		System.Action ok = GoBackHomeAction;
		
		string[] str_btn = {SystemText.GetText("txt_sys_0001")};
		System.Action[] action_btn = {ok};
		
		string info = SystemText.GetText("txt_common_multi_001");
		
		Toolbox.Get<MessageBoxManager>().SetActive(message,info,str_btn,action_btn,()=>{
			ScreenManager.SetEventReceiver(true);
		});
	}

	/// <summary>
	/// For each enemy entry, finds its parameter by Chara.Index and copies the entry's DropId into
	/// it.
	/// </summary>
	void SetItemBoxId()
	{
		var enemyManager = Get<EnemyManager>();
		int enemyBoxNum = StaticGameVarbs.BattleInObjects.Enemys.Characters.Count;
		for (int i = 0; i < enemyBoxNum; ++i)
		{
			int id = StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.Id;
			int dropId = StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.DropId;

			var enemyParam = enemyManager.GetCharacterParameter( StaticGameVarbs.BattleInObjects.Enemys.Characters[i].Chara.Index );
			enemyParam.SetDropId (dropId);
		}
	}

	/// <summary>
	/// Checks four slots; a local player owning slots 0 and 2 gets icons 1 and 3 shrunk.
	/// </summary>
	void ShrinkOtherPlayerIcon()
	{
		List<int> playerIndexList = m_PhotonManager.GetPlayerSlotIndexList(m_PhotonManager.GetID());
		for( int i=0; i < 4; i++ ){
			if( !playerIndexList.Contains(i) ){
				m_NowScreen.ShrinkPlayerIcon( i );
			}
		}
	}
	
	/// <summary>
	/// The master broadcasts with its own id; a guest reports only to the master.
	/// </summary>
	void SendFinishInitializeEvent(){
		if( m_PhotonManager.IsMeMasterClient() ){
			m_PhotonManager.SendFinishInitializeEventToAll(m_PhotonManager.GetID());
		}else{
			m_PhotonManager.SendFinishInitializeEventToMaster();
		}
	}
	/// <summary>
	/// Expects the current screen to be a ScreenBattle.
	/// </summary>
	void SetStartHeartNum(int num){
		m_PhotonManager.InitPlayerHeartNum(num);
		ScreenBattle screen = ScreenManager.CurrentScreen as ScreenBattle;
		screen.SetMultiHeartNum();
	}
	
	/// <summary>
	/// Maps each player controller key to its unit's summon cost; the keys come from a dictionary,
	/// so Add meets no duplicates.
	/// </summary>
	void SetUnitCost()
	{
		Dictionary<int, int> dict = new Dictionary<int, int> ();

		var playerDict = Get<PlayerManager> ().GetPlayerControllerDictionary ();

		foreach(KeyValuePair<int, PlayerController> pair in playerDict )
		{
			dict.Add(pair.Key, pair.Value.GetIndividualUnitManager().unitData.SummonCost);
		}
		
		m_PhotonManager.SetUnitCostDict(dict);
	}
	
	/// <summary>
	/// The give-up is always broadcast, but in PvP the local GiveUpProc is not run from here.
	/// </summary>
	protected void LoseSelectGiveUpEvent()
	{
		m_PhotonManager.SendGiveUpEventToOthers( m_PhotonManager.GetID() );
		if( StaticGameVarbs.NowPlayType != PlayType.MultiPvp ){
			GiveUpProc();
		}
	}
	
	/// <summary>
	/// Enters the state where the master waits for the guests, posts the continue request and
	/// blocks screen input.
	/// </summary>
	protected void LoseSelectContinueEvent()
	{
		gameStatus = GameStatus.WaitGuestCompleteContinue;
		Toolbox.Get<ServerConnectManager> ().PostRequest (ReqID.BattleContinue, string.Empty);
		ScreenManager.SetEventReceiver (false);
	}
	
	/// <summary>
	/// Sets GiveUp, which the next Update resolves by mode. PvP posts no lose request.
	/// </summary>
	public void GiveUpProc()
	{
		gameStatus = GameStatus.GiveUp;
		if( Get<BattlePauseManager>().IsPaused ){
			Get<BattlePauseManager>().PauseBattle();
		}
		if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
			
		}else{
			Toolbox.Get<ServerConnectManager> ().PostRequest (ReqID.BattleLose, string.Empty);
		}
	}
	
	public void MultiLoseSelectGiveUp()
	{
		HideWaitContinueWindow ();
		GiveUpProc ();
	}
	
	public void HideWaitContinueWindow()
	{
		LoadIndicator.WaitContinueUI.Close (null);
	}

	/// <summary>
	/// Disables exit, closes any connect or continue UI and shows an error box whose button goes
	/// home. In PvP an error code such as "E1" becomes "(E1)" inside the message. Without a code,
	/// the method returns early with no dialog if result data exists, and uses different text
	/// before Stay.
	/// </summary>
	public void AnnounceDisconnected(string errorCode = "")
	{
		SetExitButtonEnable (false);

		if( StaticGameVarbs.NowPlayType != 0 ){
			LoadIndicator.MultiConnectUI.Close (null);
			HideWaitContinueWindow ();
		}

		var screen = Toolbox.Get<GarbezaScreenManager> ().CurrentScreen as ScreenBattle;
		if( screen.IsShowContinueWindow () ){
			screen.HideContinueWindow();
		}

		string message = SystemText.GetText ("txt_error_03");
		string[] str_btn = {SystemText.GetText("txt_sys_0001")};
		System.Action[] action_btn = {GoBackHomeAction};
		string info = SystemText.GetText("txt_common_multi_003");
		System.Action ok = () => {
			ScreenManager.SetEventReceiver (true);
			LoadIndicator.MultiConnectUI.Close (()=>{
				ScreenManager.SetEventReceiver (true);
			});
		};
		if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
			if (!string.IsNullOrEmpty (errorCode)) {
				errorCode = string.Format ("({0})", errorCode);
				info = string.Format (SystemText.GetText ("txt_common_pvp_001"), errorCode);
			}else{
				if(PvP.StaticStatus.ResultData != null ){
					return;
				}
				info = string.Format (SystemText.GetText ("txt_common_pvp_006"), errorCode);
				if( gameStatus < GameStatus.Stay ){
					info = SystemText.GetText ("txt_common_pvp_005");
				}
			}
		}

		// Cleared so that OnTerminate leaves the room instead of keeping it for a continue.
		StaticGameVarbs.BattleContinue = null;
		Toolbox.Get<MessageBoxManager>().SetActive(message,info,str_btn,action_btn,ok);
	}

	/// <summary>
	/// Resets the lobby, then waits for a playing BGM to stop before going home.
	/// </summary>
	public void GoBackHomeAction()
	{
		m_PhotonManager.InitLobby ();
		
		if (Sound.IsPlayingBgm ()) {
			Sound.StopBgmEvent (()=>{
				GoBackHome ();
			});
		}
		else {
			GoBackHome ();
		}
	}

	/// <summary>
	/// If a fade is already running, cleanup and the home request happen at once; otherwise a black
	/// fade runs first and they happen in its callback.
	/// </summary>
	void GoBackHome()
	{
		if (ScreenMaskFade.IsFading ()) {
			ClearBattleObjects ();
			Toolbox.Get<ServerConnectManager>().PostRequest (ReqID.UpdateHome, string.Empty);
		} else {
			ScreenMaskFade.Run (FadeType.Normal, Color.black, 0f, 0.3f, 1f, 0.3f, true, () => {
				ClearBattleObjects ();
				Toolbox.Get<ServerConnectManager>().PostRequest (ReqID.UpdateHome, string.Empty);
			});
		}
	}

	/// <summary>
	/// Co-op only. It reports failure when the connection is lost or the master is in the
	/// disconnected list, unless the player side won, gave up or ended. Clearing the list in the
	/// master case keeps ShowDisconnectedUsers from reporting it as well.
	/// </summary>
	bool IsCoopConnectFailed()
	{
		if( StaticGameVarbs.NowPlayType == PlayType.MultiCoop ){
			if( m_IsAnnouncedDisconnected ){
				return true;
			}
			if (!m_PhotonManager.IsConnected() && 
			    (StaticGameVarbs.LastWinSide != BattleSide.Player) && 
			    gameStatus != GameStatus.GiveUp &&
			    gameStatus != GameStatus.End) {
				if (!m_IsAnnouncedDisconnected) {					
					m_IsAnnouncedDisconnected = true;
					gameStatus = GameStatus.HostDisconnected;
					AnnounceDisconnected();
				}
				return true;
			}
			if (m_PhotonManager.ContainsMasterIdInDisconnectedUserList () &&
			    (StaticGameVarbs.LastWinSide != BattleSide.Player) &&
			    gameStatus != GameStatus.GiveUp &&
			    gameStatus != GameStatus.End) {
				if (!m_IsAnnouncedDisconnected) {					
					m_IsAnnouncedDisconnected = true;
					m_PhotonManager.ClearDisconnectedUserList ();
					gameStatus = GameStatus.HostDisconnected;
					AnnounceDisconnected();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows each disconnected id, processes them and then clears the list, so each disconnect is
	/// reported once.
	/// </summary>
	void ShowDisconnectedUsers()
	{
		if (m_PhotonManager.GetDisconnectedPhotonIdList ().Count > 0) {
			for (int i=0; i < m_PhotonManager.GetDisconnectedPhotonIdList ().Count; i++) {
				int photonId = m_PhotonManager.GetDisconnectedPhotonIdList () [i];
				m_NowScreen.ShowMultiDisconnectInfo (photonId);
			}
			m_PhotonManager.ProcDisconnectedUsers ();
			m_PhotonManager.ClearDisconnectedUserList ();
		}
	}

	void FinalizeMultiBattle()
	{
		m_PhotonManager.InitLobby ();
		ClearBattleObjects ();
	}

	/// <summary>
	/// Applies only to PvP during LoadInit, and fails if the connection or any player is gone.
	/// </summary>
	bool IsPvPInitilizeConnectFailed()
	{
		if (StaticGameVarbs.NowPlayType != PlayType.MultiPvp) {
			return false;
		}
		
		if (NowLoadProcess == ABLoadProcess.LoadInit) {
			if (!m_PhotonManager.IsConnected () || !m_PhotonManager.IsAllPlayerConnected) {
				if (!m_IsAnnouncedDisconnected) {
					m_IsAnnouncedDisconnected = true;
					LoadIndicator.DownloadUI.Hide(null);
					LoadIndicator.MultiConnectUI.Close (null);
					AnnouncePvPLoadingLeave ();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// In PvP it returns true for any loading disconnect or lost connection, whatever the state, so
	/// OnUpdate stops there. Before Battle it shows the loading-leave dialog, during Battle the
	/// normal disconnect dialog, and during a rematch interval a dialog that ends without rematch.
	/// In BattleWin or BattleLose it shows the matching result UI.
	/// </summary>
	bool IsPvPConnectFailed()
	{
		if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {

			if (StaticStatus.IsLoadingDisconnect || !m_PhotonManager.IsConnected()) {
				if (gameStatus < GameStatus.Battle) {
					if (!m_IsAnnouncedDisconnected) {
						m_IsAnnouncedDisconnected = true;
						LoadIndicator.MultiConnectUI.Close (null);
						AnnouncePvPLoadingLeave ();
					}
				}
				else if (gameStatus == GameStatus.Battle) {
					if (!m_PhotonManager.IsConnected ()) {
						if (!m_IsAnnouncedDisconnected) {
							m_IsAnnouncedDisconnected = true;
							AnnounceDisconnected();
						}
					}
				}
				else if (StaticStatus.IsRematchInterval)
				{
					if (!m_IsAnnouncedDisconnected) {
						m_IsAnnouncedDisconnected = true;
						string message = SystemText.GetText ("txt_error_03");
						string[] str_btn = {SystemText.GetText("txt_sys_0001")};
						string info = SystemText.GetText ("txt_common_pvp_005");
						System.Action[] action_btn = { ()=>{
							m_NowScreen.PvPNonRematchAct((gameStatus == GameStatus.BattleWin) ? BattleJudge.Win : BattleJudge.Lose );
						}};
						Toolbox.Get<MessageBoxManager>().SetActive(message,info,str_btn,action_btn,null);
					}
				}
				else if (gameStatus == GameStatus.BattleWin) {
					BattleWinAction ();
				}
				else if (gameStatus == GameStatus.BattleLose) {
					isShowLoseSelect = true;
					ShowLoseSelect ();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The button clears battle objects and returns to the matching scene, fading first unless a
	/// fade is already running. It also stops the loading indicator and re-enables input.
	/// </summary>
	void AnnouncePvPLoadingLeave()
	{
		if (StaticGameVarbs.BattleMode != BattleMode.PvP) {
			return;
		}

		m_PhotonManager.ProcDisconnect ();
		string message = SystemText.GetText ("txt_error_03");
		string[] str_btn = {SystemText.GetText("txt_sys_0001")};
		string info = SystemText.GetText ("txt_common_pvp_005");
		System.Action[] action_btn = { ()=>{
			ClearBattleObjects ();
			if( ScreenMaskFade.IsFading() ){
				SceneManager.SetScene ("ScenePvPSelectMatching");
			}else{
				ScreenMaskFade.DefaultRun(FadeType.LeftWave,()=>{
					SceneManager.SetScene ("ScenePvPSelectMatching");
				});
			}
		} };

		if (LoadIndicator.IsRun ()) {
			LoadIndicator.SetRun (false, LoadIndicatorManager.Type.Loading);
		}
		Toolbox.Get<MessageBoxManager>().SetActive(message,info,22,str_btn,action_btn,true);

		ScreenManager.SetEventReceiver (true);
	}

	/// <summary>
	/// Confirming the dialog declares the local player the winner.
	/// </summary>
	public void AnnouncePvPDisconnectedUser(string userName)
	{
		if (StaticGameVarbs.BattleMode != BattleMode.PvP) {
			return;
		}

		string message = SystemText.GetText ("txt_error_03");
		string[] str_btn = {SystemText.GetText("txt_sys_0001")};
		string info = string.Format(SystemText.GetText ("txt_common_pvp_002"),userName);
		System.Action[] action_btn = { ()=>{
			PvPGiveupOrDisconnectedWinner (BattleSide.Player);
		} };
		Toolbox.Get<MessageBoxManager>().SetActive(message,info,22,str_btn,action_btn,true);
	}

	public void AnnouncePvPGiveupUser(string userName)
	{
		if (StaticGameVarbs.BattleMode != BattleMode.PvP) {
			return;
		}

		string message = SystemText.GetText ("txt_continue_010");
		string[] str_btn = {SystemText.GetText("txt_sys_0001")};
		string info = string.Format(SystemText.GetText ("txt_common_pvp_003"),userName);
		System.Action[] action_btn = { ()=>{
			PvPGiveupOrDisconnectedWinner (BattleSide.Player);
		} };
		Toolbox.Get<MessageBoxManager>().SetActive(message,info,22,str_btn,action_btn,true);
	}

	/// <summary>
	/// When disconnected, OnUpdate's switch does not run in PvP, so the win parts are shown
	/// directly rather than through the BattleWin state.
	/// </summary>
	public void PvPGiveupOrDisconnectedWinner(BattleSide side)
	{
		switch (side) {
		case BattleSide.Player:	// given user is Winner
			if (m_PhotonManager.IsConnected ()) {
				gameStatus = GameStatus.BattleWin;
			} else {
				m_NowScreen.ShowWinResultParts ();
			}
			break;
		case BattleSide.Enemys:	// given user is Looser
			gameStatus = GameStatus.BattleLose;
			break;
		}
	}

	/// <summary>
	/// The detail defaults to "Unknown Error." and is replaced by errorDetail when that is
	/// non-empty.
	/// </summary>
	public void AnnouncePvPServerError(string errorDetail)
	{ 
		if (StaticGameVarbs.BattleMode != BattleMode.PvP) {
			return;
		}

		SetExitButtonEnable (false);

		string message = SystemText.GetText ("txt_error_01");
		string[] str_btn = {SystemText.GetText("txt_sys_0001")};
		System.Action[] action_btn = { ()=>{
			m_PhotonManager.InitLobby ();
			if (Sound.IsPlayingBgm ()) {
				Sound.StopBgmEvent (()=>{
					GoBackHome ();
				});
			}
			else {
				GoBackHome ();
			}
		} };
		//ゲーム終了
		string info = string.Format(SystemText.GetText ("txt_common_pvp_007"), "Unknown Error.");
		if( !string.IsNullOrEmpty( errorDetail ) ){
			info = string.Format(SystemText.GetText ("txt_common_pvp_007"), errorDetail );
		}
		Toolbox.Get<MessageBoxManager>().SetActive(message,info,str_btn,action_btn,null);
	}

	/// <summary>
	/// Fetched from the current scene on first use and cached afterwards.
	/// </summary>
	MultiBattleMessageManager m_messageManager;
	override public BattleMessageManager messageManager
	{
		get { return multiBattleMessageManager; }
	}
	public MultiBattleMessageManager multiBattleMessageManager
	{
		get
		{
			if( m_messageManager == null ){
				m_messageManager = Toolbox.Get<SceneManager> ().CurrentScene.Get<MultiBattleMessageManager> ();
			}
			return m_messageManager;
		}
	}
	/// <summary>
	/// Adds the indexed strategy message for the current player number.
	/// </summary>
	public void SendStrategyMessage(int a_index)
	{
		multiBattleMessageManager . AddStrategyMessage(a_index, Get<PlayerManager> ().GetCurrentPlayerNo (), true);
	}
	public string GetStrategyMessage(int a_index)
	{
		return multiBattleMessageManager.GetStrategyMessage (a_index);
	}
}
