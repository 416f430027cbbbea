/*
 * Drives one heart machine in battle: it tracks its build state, produces hearts once a second
 * after completion, animates HP loss, shakes when hit and tears itself down when HP reaches zero.
 * Most of its state (parameter, build timer, interval checker, shake time, index) lives on the
 * paired MultiBattleHeartMachineController and is reached through wrapper properties, so that
 * object must be assigned before Start or any update. DoUpdate runs UI easing, build progress and
 * shaking in that order each frame. In multiplay the master client decides completion and
 * destruction and sends events, while MultiBuildComplete and MultiDestroy run the same local
 * processing without sending anything.
 */
using UnityEngine;

public class HeartMachineController : BaseController
{
	/// <summary>
	/// Build lifecycle; HeartObjController reads the same values to choose how the floating heart
	/// model moves.
	/// </summary>
	public enum State
	{
		None,
		Building,
		BuildPause,	//動かしていたら作成が中断されるとき
		Completed,
		Destroyed,	//破壊された
	}

	private const string DestructionHeartMachine = "eff_1103_0";	// ハートマシン破壊
	private const string AbsorptionFacilityPlayer = "eff_1002_0_l";	// ハート供給中(プレイヤー側)
	private const string AbsorptionFacilityEnemy = "eff_1003_0_l";	// ハート供給中(エネミー側)

	/// <summary>
	/// Resting position captured in Start and InitVarbs; each shake is centred on it and the object
	/// snaps back to it when the shake ends.
	/// </summary>
	Vector3  	defPosition;

	//震えの範囲
	float		lowRangeX;
	float		highRangeX;
	float		lowRangeY;
	float		highRangeY;

	/// <summary>
	/// Handle returned by the effect manager for the looping absorption effect; -1 means none is
	/// running, which StartEffectAbsorption uses to avoid starting a second copy and
	/// StopEffectAbsorption uses to skip stopping.
	/// </summary>
	int			effectAbsorptionIndex = -1;

	HeartObjController m_heartObjController;

	HeartMachineSubManager _hmSubManager;

	public MultiBattleHeartMachineController multiBattleHeartMachineController
	{
		get
		{
			// The cast assumes the base controller slot holds a MultiBattleHeartMachineController;
			// every state property below goes through it.
			return (MultiBattleHeartMachineController)multiBattleBaseController;
		}
		set
		{
			multiBattleBaseController = value;
		}
	}
	HeartMachineParameter myParameter
	{
		get { return multiBattleHeartMachineController.myParameter; }
		set { multiBattleHeartMachineController.myParameter = value; }
	}
	/// <summary>
	/// Seconds accumulated while Building and again after completion, where ProcBuildComplete
	/// resets it to zero so it counts production time.
	/// </summary>
	float buildingTimer
	{
		get { return multiBattleHeartMachineController.m_BuildingTimer; }
		set { multiBattleHeartMachineController.m_BuildingTimer = value; }
	}
	/// <summary>
	/// Whole-second mark of the last heart production, compared against the truncated
	/// buildingTimer.
	/// </summary>
	float	intervalChecker
	{
		get { return multiBattleHeartMachineController.m_IntervalChecker; }
		set { multiBattleHeartMachineController.m_IntervalChecker = value; }
	}
	//震え
	float	lifeTime
	{
		// Remaining shake time in seconds; above zero means UpdateShake is moving the object.
		get { return multiBattleHeartMachineController.lifeTime; }
		set { multiBattleHeartMachineController.lifeTime = value; }
	}

	//=================================================================
	//＊共通クラスの仮想関数往復回避するため、オーバーライドしません
	//=================================================================
	protected override void Attack(){}
	protected override void StartAttackProc(){	}
	protected override void ShowDamageEffect(int current, int total){}
	protected override void ShowAttackEffect(string e){}
	
	//=======================================================
	//＊独自処理
	//=======================================================
	public HeartObjController heartObjController
	{
		// Its isHidden value drives this machine's visibility, and ProcBuildComplete reads it, so
		// it must be assigned before the build completes.
		set { m_heartObjController = value; }
	}

	void Start()
	{
		InitManager();

		defPosition = this.transform.position;
		buildingTimer = 0.0f;
		intervalChecker = 0.0f;

		lifeTime=0f;

		// Cached for PlusHeart and MultiPlusHeart, which play the heart increase animation on it.
		screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;

		// Hands BuildCompleted to the paired controller as its completion callback; InitVarbs
		// repeats this registration.
		multiBattleHeartMachineController.BuildCompleted = BuildCompleted;
	}

	/// <summary>
	/// Resets the same values as Start without running InitManager or looking up the screen again.
	/// </summary>
	public void InitVarbs()
	{
		defPosition = this.transform.position;
		buildingTimer = 0.0f;
		intervalChecker = 0.0f;

		lifeTime = 0.0f;

		multiBattleHeartMachineController.BuildCompleted = BuildCompleted;
	}

	protected override void DoUpdate(float deltaTime)
	{
		// Nothing runs until the paired controller holds a parameter.
		if(myParameter == null)
			return;

		UpdateUiStatus(deltaTime);
		UpdateBuildStatus(deltaTime);
		UpdateShake(deltaTime);
	}

	// UIの更新
	void UpdateUiStatus(float deltaTime)
	{
		// A targetDiffCurrentHp of -1 means no HP change to animate; Damage sets it to the new HP.
		if(myParameter.targetDiffCurrentHp != -1){
			if(myParameter.diffCurrentHp > myParameter.targetDiffCurrentHp){
				// Falling displayed HP is eased toward the target using 4 × deltaTime and
				// truncated to int, then clamped so it never drops below zero or below the real
				// current HP.
				myParameter.diffCurrentHp = (int) Utility.Lerp(myParameter.diffCurrentHp, myParameter.targetDiffCurrentHp, 4 * deltaTime);

				if(myParameter.diffCurrentHp < 0)
					myParameter.diffCurrentHp = 0;

				if(myParameter.diffCurrentHp < myParameter.GetCurrentHp())
					myParameter.diffCurrentHp = myParameter.GetCurrentHp();
			}	
			// 逆に増えてる時は特に待たせず一気に処理していく
			else if(myParameter.diffCurrentHp < myParameter.targetDiffCurrentHp){
				// A rising value jumps straight to the target, capped at the real current HP.
				myParameter.diffCurrentHp = myParameter.targetDiffCurrentHp;

				if(myParameter.diffCurrentHp > myParameter.targetDiffCurrentHp)
					myParameter.diffCurrentHp = myParameter.targetDiffCurrentHp;

				if(myParameter.diffCurrentHp > myParameter.GetCurrentHp())
					myParameter.diffCurrentHp = myParameter.GetCurrentHp();
			}
		}
	}

	void UpdateBuildStatus(float deltaTime)
	{
		// Visibility is copied from the heart object only in sight mode; when a completed machine
		// becomes visible its scale is restored and the absorption effect started, since
		// StartEffectAbsorption does nothing while hidden.
		if(sceneBattle != null && sceneBattle.isSight){
			if(m_heartObjController != null && m_heartObjController.isHidden != this.isHidden){
				this.isHidden = m_heartObjController.isHidden;
	
				if(myParameter.BuildState == State.Completed && !this.isHidden){
					transform.localScale = Vector3.one;
					StartEffectAbsorption();
				}
			}
		}

		if(myParameter.BuildState == State.Building){
			// Build progress itself is handled by the paired controller through BuildingAction.
			buildingTimer += deltaTime;
			BuildingAction();
		}

		if(myParameter.BuildState == State.BuildPause){
			;
		}

		if(myParameter.BuildState == State.Completed){
			buildingTimer += deltaTime;

			//---------------------------------------------------
			//＊プレイ中なら1秒おきにハート発生
			//---------------------------------------------------
			if((int)buildingTimer - intervalChecker >= 1){
				// Example: buildingTimer 2.4 and intervalChecker 1 give 2 − 1 = 1, so a heart is
				// produced and the checker becomes 2; the next production waits until the timer
				// passes 3.0.
				intervalChecker = (int)buildingTimer;

				BaseSceneBattle battleScene = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;

				// In multiplay hearts are produced only in co-op and only while the game state is
				// Battle; single play needs only the Battle state.
				if(StaticGameVarbs.IsMultiPlay){
					if( StaticGameVarbs.NowPlayType == PlayType.MultiCoop &&
						battleScene.GetGameState() == GameStatus.Battle)
						MultiPlusHeart();
				}else{
					if(battleScene.GetGameState() == GameStatus.Battle)
						PlusHeart();
				}
			}
		}
	}

	void UpdateShake(float deltaTime)
	{
		if(lifeTime > 0){
			// Each frame of an active shake places the object at a random point inside the box set
			// by DamagedShake, keeping its z.
			lifeTime -= deltaTime;

			//震え
			float x_val = UnityEngine.Random.Range(lowRangeX,highRangeX);
			float y_val = UnityEngine.Random.Range(lowRangeY,highRangeY);
			transform.localPosition = new Vector3 (x_val, y_val, transform.localPosition.z);

			//===============================================================
			//＊最初の処理に戻る
			//===============================================================
			if(lifeTime <= 0){
				// Destruction is deferred to the end of the shake, so the longer shake from a
				// lethal hit plays in full first.
				transform.localPosition = defPosition;
				lifeTime = 0;

				if( myParameter.GetCurrentHp() <= 0 ){
					// In multiplay only the master sends the destroy event and tears down here;
					// other clients do nothing at this point.
					if(StaticGameVarbs.IsMultiPlay)
						SendHeartMachineDestroy();
					else
						ProcHeartMachineDestroy();
				}
			}
		}
	}

	// ハートマシンの破壊（マスターのみ呼び出し）
	void SendHeartMachineDestroy()
	{
		if(PhotonManager.Instance.IsMeMasterClient())
		{
			// Others receive the sender id, this machine's index and its side before the master
			// processes the destruction locally.
			PhotonManager.Instance.SendHeartMachineDestroyEventToOthers(PhotonManager.Instance.GetID(), index, (int)myParameter.side);
			ProcHeartMachineDestroy();
		}
	}

	// マルチプレイ用
	public void MultiDestroy()
	{
		// Runs the same teardown as the master, without sending an event.
		ProcHeartMachineDestroy();
	}

	// ハートマシン破壊の処理（マルチプレイではマスターとそれ以外で立場が違う）
	protected void ProcHeartMachineDestroy()
	{
		// Zeroes displayed HP, clears the grid gimmick and unregisters from the sub-manager by
		// index before effects and checkmate checks.
		myParameter.diffCurrentHp = 0;
		//Gimmickの色を通常に戻す
		Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().ClearHeartMachine(myParameter.GetGridPosition());
		//自分をハートマシン管理クラスから削除する
		hmSubManager.RemoveHeartMachine(myParameter.index); 

		PlaySe("Play_se_0721");	// CRI

		effectManager.StartEffect(DestructionHeartMachine, transform.position, true);
		// StopEffectAbsorption returns early if no absorption effect is running.
		StopEffectConstruction();
		StopEffectAbsorption();

		if(StaticGameVarbs.IsMultiPlay){
			// Only the master checks checkmate: the player side loses when checkmated and
			// PhotonManager reports too few hearts to revive; an enemy checkmate records the
			// battle play time as clear time and sends it with the win event.
			if(PhotonManager.Instance.IsMeMasterClient())
			{
				//自軍側
				if(myParameter.side == BattleSide.Player)
				{
					if(Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().IsPlayerSideCheckmate() && !PhotonManager.Instance.HaveEnoughHeartToRevive(true))
						PhotonManager.Instance.SendCheckmateLoseEventToAll();
				}
				//敵軍側
				else if(myParameter.side == BattleSide.Enemys)
				{
					if(Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().IsEnemySideCheckmate()){
						float clearTime = StaticGameVarbs.BattlePlayTime;
						StaticGameVarbs.SetClearTime(clearTime);
						PhotonManager.Instance.SendCheckmateWinEventToAll(clearTime);
					}
				}
			}
		}
		else{
			//PlayerHPが０になった時点でBF1101の処理が入ります
			if(myParameter.side == BattleSide.Player)
				Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().PlayerCheckmate();
			//EnemyHPが０になった時点で処理を行う
			else if(myParameter.side == BattleSide.Enemys)
				Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().EnemysCheckmate();
		}

		// The alert is added on every client; player-side destruction passes 0 and enemy-side
		// passes the last attacker id recorded by Damage.
		if(myParameter.side == BattleSide.Player)
			sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartFacilityHasBeenDestroyed, 0);
		else
			sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartFacilityDestroyed, myParameter.AttackerId);
	}
		
	// 作ります
	void BuildingAction()
	{
		multiBattleHeartMachineController.BuildingAction();
	}

	// ハート生産アクション（震え）
	void DamagedShake(bool finish)
	{
		//震え幅
		float width = 0.03f;
		//震え時間
		float ShakeTime = 0.5f;

		// A normal hit shakes ±0.03 for 0.5 s, a lethal hit ±0.05 for 1 s; e.g. defPosition.x 2.0
		// and a normal hit give an x range of 1.97 to 2.03.
		if(finish){
			width = 0.05f;
			ShakeTime = 1.0f;
		}

		lowRangeY = defPosition.y - width;
		highRangeY = defPosition.y + width;
		lowRangeX = defPosition.x - width;
		highRangeX = defPosition.x + width;

		// Resetting lifeTime means a new hit cuts a running shake short and starts a fresh one.
		lifeTime=ShakeTime;
	}

	// ハート増加
	void PlusHeart()
	{
		if(myParameter == null)
			return;

		// Example: RecoverNum 3 at a rate of 1.2 gives 3.6, rounded to 4 hearts.
		float rate =PandoraHeartIncreaseRate;

		float recoverNum = myParameter.RecoverNum*rate;
		int intRecoverNum =Mathf.RoundToInt(recoverNum);

		switch(myParameter.side){
			case BattleSide.Player:
				// Hearts are only added and counted while the player side is below maximum; the
				// max-heart mission check runs afterwards so a production that fills the pool is
				// recorded in the same tick.
				if(!Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().IsMaxHeart()){
					Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().PlusHeart(intRecoverNum);

					battleMissionManager.AddGainHeartCount(intRecoverNum);

					//　スクリーンの演出切り替え（HP増分表示）
					screenBattle.PlayShortIncreaseHeartAnim();
				}

				if(!battleMissionManager.HadMaxHeart && Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().IsMaxHeart()){
					battleMissionManager.AchievedMaxHeart();
				}

				break;

			case BattleSide.Enemys:
				// Enemy hearts are added without a cap check here.
				Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().PlusHeart(intRecoverNum);
				break;
		}
	}

	// ハート増加（マルチプレイ。本体とコンパニオンで立場が異なるとき）
	void MultiPlusHeart()
	{
		if(myParameter == null)
			return;

		switch(myParameter.side){
			case BattleSide.Player:
				if(!Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().IsMaxHeart()){
					// Base amount is RecoverNum times PhotonManager's ratio, then scaled by the
					// Pandora rate.
					int rHeart = myParameter.RecoverNum * PhotonManager.Instance.GetPlusHeartNumRatio();

					// Pandoraノーマルスキルに基づいてハート加算を行う
					float recoverNum = rHeart * PandoraHeartIncreaseRate;
					int intRecoverNum = Utility.RoundToInt(recoverNum);
					// ここでマルチプレイ専用の処理として４で割る
					if(StaticGameVarbs.NowPlayType == PlayType.MultiCoop){
						float sendHeartCount = recoverNum / 4.0f;
						intRecoverNum = Utility.RoundToInt(sendHeartCount);
					}

					// On a non-master client the amount is requested from the master rather than
					// added locally.
					SendGainPlayerHeartEvent(intRecoverNum);
					// ミッションの「ハート獲得」更新
					battleMissionManager.AddGainHeartCount(intRecoverNum);

					//　スクリーンの演出切り替え（HP増分表示）
					screenBattle.PlayShortIncreaseHeartAnim();
				}
				//ミッションの「ハート上限に達した」の更新
				if(!battleMissionManager.HadMaxHeart && Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().IsMaxHeart()){
					battleMissionManager.AchievedMaxHeart();
				}
				break;

			case BattleSide.Enemys:
				//敵のときはマスターのみがハートの処理を行えば良い
				if(PhotonManager.Instance.IsMeMasterClient()){
					// Pandoraノーマルスキルに基づいてハート加算を行う
					float recoverNum = myParameter.RecoverNum * PandoraHeartIncreaseRate;
					int intRecoverNum = Mathf.RoundToInt(recoverNum);

					Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyHeartManager>().PlusHeart(intRecoverNum);
				}
				break;
		}
	}

	// プレイヤー側でハートの増加があったことを通知
	void SendGainPlayerHeartEvent(int heartNum)
	{
		//自分がマスターのときはそのままイベント
		//マスター以外のときはマスターに要求して結果を受け取る
		if(PhotonManager.Instance.IsMeMasterClient())
		{
			// The master broadcasts to the others and then adds locally; a non-master only asks
			// the master and adds nothing here.
			PhotonManager.Instance.SendGainPlayerHeartEventToOthers(PhotonManager.Instance.GetID(), heartNum);
			Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().PlusHeart(heartNum);
		}
		else
			PhotonManager.Instance.SendGainPlayerHeartEventToMaster(PhotonManager.Instance.GetID(), heartNum);
	}

	void BuildCompleted()
	{
		// In multiplay a non-master does nothing here; MultiBuildComplete is its entry for
		// completion.
		if(StaticGameVarbs.IsMultiPlay) {
			if(PhotonManager.Instance.IsMeMasterClient()) {
				ProcBuildComplete();
				// 連絡
				PhotonManager.Instance.SendHeartMachineBuildCompleteEventToOthers(PhotonManager.Instance.GetID(), index, (int)myParameter.side);
			}
		}
		else {
			ProcBuildComplete();
		}
	}

	// マルチプレイ用
	public void MultiBuildComplete()
	{
		ProcBuildComplete();
	}

	// 建築完了の処理
	protected void ProcBuildComplete()
	{
		// Timers reset so that after completion buildingTimer counts heart production from zero.
		buildingTimer = 0;
		intervalChecker = 0;
		myParameter.BuildState = State.Completed;

		Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().SetHeartBuildState(myParameter.GetGridPosition(), myParameter.BuildState);

		StopEffectConstruction();
		StartEffectAbsorption();
		// Scale, completion effect and sound only play when the heart object is visible; otherwise
		// the visibility sync in UpdateBuildStatus restores the scale later.
		if(!m_heartObjController.isHidden){
			transform.localScale = Vector3.one;
			effectManager.StartEffect("eff_0001_0", transform, false);
			PlaySe("Play_se_0723");	// CRI
		}

		//建設者に終わったことを通知する
		BaseController heartMachineBuilder = null;
		if(myParameter.side == BattleSide.Player)
			heartMachineBuilder = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(myParameter.builderId);
		else
			heartMachineBuilder = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(myParameter.builderId);

		// The builder is looked up by builderId on the matching side and told to stop creating; if
		// none is found an error is logged and processing continues.
		if(heartMachineBuilder != null)
			heartMachineBuilder.ProcStopCreateHeart((BaseController.GameSide)myParameter.side);
		else
			Debug.LogError(string.Format("プレイヤー側完了処理でBaseControllerが取得できませんでした。builderId={0}", myParameter.builderId));

		//　建設完了のコメント設定
		if(myParameter.side == BattleSide.Player)
			if (myParameter.builderId != 0) // 0の場合は、マスコットが作ったこと
				sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartFacilityWasCompleted, myParameter.builderId);
	}

	public void BuildStart(int a_builderId)
	{
		// The construction effect starts only from None, so BuildStart during Building does not
		// restart it; the state change belongs to the paired controller.
		if(myParameter.BuildState == State.None)
			StartEffectConstruction();

		multiBattleHeartMachineController.BuildStart(a_builderId);
	}

	public void BuildPause()
	{
		// The effect is stopped only when currently Building.
		if(myParameter.BuildState == State.Building)
			StopEffectConstruction();

		multiBattleHeartMachineController.BuildPause();
	}

	// マスコット以外が動かなくなった後に再度生成アニメーションを開始させる用
	public void BuildResume(int a_builderId)
	{
		// The effect resumes only from BuildPause.
		if(myParameter.BuildState == State.BuildPause)
			StartEffectConstruction();

		multiBattleHeartMachineController.BuildResume(a_builderId);
	}

	// 現在の状態をパラメータに設定
	public void SetHeartMachineParameter(HeartMachineParameter param)
	{
		// Once a parameter is assigned, an already completed machine needs its looping absorption
		// effect started.
		multiBattleHeartMachineController.SetHeartMachineParameter(param);

		// 設置が完了していたら常時エフェクト演出を行う必要がある
		if(myParameter != null){
			if(myParameter.BuildState == State.Completed)
				StartEffectAbsorption();
		}
	}

	// ステータスを返す
	public HeartMachineParameter GetHeartMachineParameter()
	{
		return multiBattleHeartMachineController.GetHeartMachineParameter();
	}

	public HeartMachineSubManager hmSubManager
	{
		get { return _hmSubManager; }
		// Needs a parameter already present, since the sub-manager's multi-battle counterpart is
		// handed to it as well.
		set
		{
			_hmSubManager = value;
			myParameter.hmSubManager = value.GetMultiBattleHeartMachineSubManager();
		}
	}

	public int index
	{
		get { return multiBattleHeartMachineController.index; }
		set { multiBattleHeartMachineController.index = value; }
	}

	public float getBuildProgress()
	{
		return multiBattleHeartMachineController.getBuildProgress();
	}

	// ダメージ
	public void Damage(int damage, int fromNo)
	{
		// The attacker is recorded before the HP check, so a hit on a destroyed machine still
		// updates AttackerId.
		myParameter.AttackerId = fromNo;	// 原因を記憶

		int tmpHp = myParameter.GetCurrentHp();
		if(tmpHp <= 0)
			return;

		// Example: HP 10 and damage 15 clamp to 0, set both real and target HP to 0 and start the
		// lethal shake; UpdateShake destroys the machine when that shake ends.
		tmpHp -= damage;
		if(tmpHp <= 0)
			tmpHp = 0;

		myParameter.SetCurrentHp(tmpHp);

		myParameter.targetDiffCurrentHp = tmpHp;
		DamagedShake(tmpHp <= 0 ? true : false);
	}

	//=======================================================
	//＊独自処理２
	//=======================================================
	// 建設開始のエフェクトを開始
	void StartEffectConstruction()
	{
		Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().StartEffectConstruction(myParameter.GetGridPosition());
	}

	// 建設開始のエフェクトを停止
	void StopEffectConstruction()
	{
		Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().StopEffectConstruction(myParameter.GetGridPosition());
	}

	// 建設完了後のハート生成時（常時）のエフェクトを開始
	public void StartEffectAbsorption()
	{
		// Skipped while hidden or when already running, so calls from several places never stack
		// effects.
		if(isHidden)
			return;

		if(effectAbsorptionIndex != -1)
			return;

		switch(myParameter.side){
			case BattleSide.Player:
				effectAbsorptionIndex = effectManager.StartEffect(AbsorptionFacilityPlayer, transform, false);
				break;
			case BattleSide.Enemys:
				effectAbsorptionIndex = effectManager.StartEffect(AbsorptionFacilityEnemy, transform, false);
				break;
		}
	}

	// 建設完了後のハート生成時（常時）のエフェクトを停止
	public void StopEffectAbsorption()
	{
		if(effectAbsorptionIndex == -1)
			return;

		// The effect name is chosen by side to match the one used to start it; the handle is
		// cleared afterwards.
		switch(myParameter.side){
			case BattleSide.Player:
				effectManager.StopEffect(AbsorptionFacilityPlayer, effectAbsorptionIndex);
				break;
			case BattleSide.Enemys:
				effectManager.StopEffect(AbsorptionFacilityEnemy, effectAbsorptionIndex);
				break;
		}

		effectAbsorptionIndex = -1;
	}
}
