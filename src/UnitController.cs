/*
 * Drives one battle unit on the grid. A per-frame state machine moves the unit along a route and
 * turns it toward a player, enemy, castle or heart machine target. It then loops the attack
 * animation and retires the unit once it dies. Most orders and stored values are forwarded to the
 * MultiBattleUnitController held in the base class, while this class supplies the animation, sound
 * and effect callbacks those orders use. Init or Initialize must run first, because they fetch the
 * managers, grid converter and grid map that DoUpdate and the route searches read. Route searches
 * start as async coroutines, with the touch type queued alongside in a synchronized queue and new
 * searches throttled through isSearchingRoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CielaSpike;
using nsRouteSearch;

/// <summary>
/// ユニットとして動作する際の基本機能のクラス
/// </summary>
public abstract class UnitController : BaseController {
	/// <summary>
	/// 攻撃準備中・攻撃中の状態 (UnitStatus's numbers, compared with GetStatus())
	/// </summary>
	public enum State {
		/// <summary>
		/// Both members reuse UnitStatus numbers: the first phase and the waiting phase of an
		/// attack on an enemy unit, so a cast of either member equals currentStatus in exactly
		/// those two states.
		/// </summary>
		Preparing = UnitStatus.ATTACK_ENEMY_START,
		Attacking = UnitStatus.ATTACK_ENEMY_START_WAIT,
	}

	/// <summary>
	/// 攻撃エフェクトのロケーター
	/// </summary>
	private Transform m_attackEffectLocator;

	/// <summary>
	/// 親コントローラー
	/// </summary>
	private BaseController parentController;

	/// <summary>
	/// マルチバトル用ユニットコントローラー
	/// </summary>
	public MultiBattleUnitController multiBattleUnitController {
		get {
			// Casts the shared base-class field, so a read throws InvalidCastException if that
			// field holds a controller of another type; every forwarding member below goes through
			// this cast.
			return (MultiBattleUnitController)multiBattleBaseController;
		}
		set {
			multiBattleBaseController = value;
		}
	}

	/// <summary>
	/// ユニットパラメーター
	/// </summary>
	protected UnitParameter myParameter {
		get {
			// Stored on the multi-battle controller rather than here, so this property and
			// GetUnitParameter reach the same object.
			return multiBattleUnitController.myParameter;
		}
		set {
			multiBattleUnitController.myParameter = value;
		}
	}

	/// <summary>
	/// 操作を受けたことがあるか
	/// </summary>
	protected bool isTouched {
		get {
			// Set by SerchTo; DoUpdate clears it again once no route search is pending, except for
			// a single touch during ATTACK_ENEMY_START.
			return multiBattleUnitController.isTouched;
		}
		set {
			multiBattleUnitController.isTouched = value;
		}
	}

	/// <summary>
	/// 操作系統
	/// </summary>
	protected TouchType touchType {
		get {
			// Written by SerchTo together with isTouched; DoUpdate reads it to decide whether the
			// touch flag survives an enemy attack start.
			return multiBattleUnitController.touchType;
		}
		set {
			multiBattleUnitController.touchType = value;
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected void Init() {
		// Managers are resolved first, since every later step reads stageManager, unitManager and
		// the side managers.
		InitManager();

		InitPandoraRate();

		directionCube = MakeDirectionCube();

		// The converter and map must be set before pGoal and arrivalPosition are derived below;
		// the goal starts on the unit's own cell, so the unit has nowhere to move yet.
		gridConverter = stageManager.GetGridConverter();
		gridMap = stageManager.GetGridMap();
		rooter = new Rooter();
		nodeList = new List<Node>();
		currentStatus = UnitStatus.IDLE;
		lastTouchPosition = transform.position;
		prevPlayerPosition = transform.position;
		pGoal = gridConverter.ConvertGridPosition(lastTouchPosition);
		arrivalPosition = gridConverter.ConvertPosition(pGoal.x, pGoal.y);
		tempGridPosition = gridConverter.ConvertGridPosition(transform.position);
		// Kept synchronized because each search enqueues a touch type here and then starts a
		// StartCoroutineAsync search, which can run off the main thread.
		touchQueue = Queue.Synchronized(new Queue());

		screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;

		// Every child carrying ChangeMaterialColor is set up with this unit's GameObject; if
		// several do, the field keeps the last one found.
		foreach (Transform child in transform) {
			if (child.GetComponent<ChangeMaterialColor>() != null) {
				changeMaterialColor = child.GetComponent<ChangeMaterialColor>();
				changeMaterialColor.Setup(gameObject);
			}
		}

		myParameter.SetGridPosition(gridConverter.ConvertGridPosition(transform.position));
		animationPlayer.Play(AnimationType.Idle);

		// Hands the die cross-fade to the multi-battle controller as a callback; DoUpdate later
		// waits for that animation to stop before calling ProcDead.
		multiBattleUnitController.dieAnimation = () => {
			animationPlayer.CrossFade(AnimationType.Die);
		};

		// parentController feeds GetUnitRunSpeed, so it has to be resolved from the matching
		// side's manager before the unit moves.
		if(unitManager.battleSide == BattleSide.Player) {
			parentController = playerManager.GetPlayerController(unitManager.parentId);
		} else {
			parentController = enemyManager.GetEnemyController(unitManager.parentId);
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	/// <param name="deltaTime">デルタタイム</param>
	protected override void DoUpdate(float deltaTime) {

		// Sight checks run only in battles with line of sight; SetVisible is called only when the
		// hidden flag flips, not on every frame.
		if (sceneBattle != null && sceneBattle.isSight) {
			var wasHidden = isHidden;

			// Guards the case where DoUpdate runs while gridConverter is still unassigned.
			if(gridConverter == null) {
				gridConverter = stageManager.GetGridConverter();
			}

			isHidden = !sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));

			if (isHidden != wasHidden) {
				SetVisible(!isHidden);
			}
		}

		//ユニットへの操作があり、サーチ中でないときはリセット
		if (isTouched && !isSearchingRoot) {
			//攻撃中であっても、強パンドラ移動操作は可能にする

			if (currentStatus == UnitStatus.ATTACK_ENEMY_START && touchType == TouchType.Single) {
				// Here isTouched stays true and is re-checked each frame until the status leaves
				// ATTACK_ENEMY_START; in every other case the flag is cleared once no route search
				// is pending.
				BattleConsole.Log("攻撃中のため移動操作は無効", true);
			} else {
				isTouched = false;
			}
		}

		// Each case handles one status per frame. Attacks cycle START → TURN → START_WAIT and back
		// to START through RandomAttackPlay until the target is gone. They then pass through a
		// finishing status that returns to IDLE once the attack body animation ends.
		switch (currentStatus) {
		//ユニット待機状態
		case UnitStatus.IDLE:
			break;
		//ルート追従中（移動中）
		case UnitStatus.MOVING:
		case UnitStatus.MOVING_SWORD:
			// Faces and steps toward the current waypoint; ProcUnitArrivedRoutePoint then advances
			// to the next waypoint or settles the reserved target.
			RotateWithSlerp(arrivalPosition, rotateSpeed);
			Move(arrivalPosition, GetUnitRunSpeed(), deltaTime);
			ProcUnitArrivedRoutePoint();
			break;

		//対敵ユニットの状態切り替え
		//対敵ユニット攻撃可能範囲まで移動した状態（ACトリガーを送る）
		case UnitStatus.ATTACK_ENEMY_START:
			EnemyController enemyController = enemyManager.GetEnemyController (myParameter.GetTargetEnemyId ());
			// A missing or dead target clears both the target id and the reservation and goes to
			// ATTACK_ENEMY, which only waits for the attack animation before going idle.
			if (enemyController == null || enemyController.isDead () == true) {
				myParameter.ClearTargetEnemyId ();
				myParameter.ClearReservationTarget ();
				ChangeStatus (UnitStatus.ATTACK_ENEMY);
				break;
			}

			// Stops an attack clip still running from the previous cycle so the turn starts from
			// idle.
			if (animationPlayer.IsPlaying (AnimationType.Attack) == true) {
				animationPlayer.CrossFade (AnimationType.Idle);
			}
			ChangeStatus (UnitStatus.ATTACK_ENEMY_TURN);
			break;
		//対プレイヤーユニットの状態切り替え
		//対プレイヤーユニット攻撃可能範囲まで移動した状態（ACトリガーを送る）
		case UnitStatus.ATTACK_PLAYER_START:
			PlayerController playerController = playerManager.GetPlayerController(myParameter.GetTargetPlayerId());
			if (playerController == null || playerController.isDead() == true) {
				myParameter.ClearTargetPlayerId();
				myParameter.ClearReservationTarget();
				ChangeStatus(UnitStatus.ATTACK_PLAYER);
				break;
			}

			if (animationPlayer.IsPlaying(AnimationType.Attack) == true) {
				animationPlayer.CrossFade(AnimationType.Idle);
			}
			ChangeStatus(UnitStatus.ATTACK_PLAYER_TURN);
			break;

		//対ユニットの方向転換中
		//移動してきて敵ユニットを対象にした場合(ロテーション)
		case UnitStatus.ATTACK_ENEMY_TURN:
			// The unit turns for rotateTime seconds summed from deltaTime. Example: with
			// rotateTime 0.25 and deltaTime 0.1, the timer reads 0, 0.1 and 0.2 on three turning
			// frames. On the fourth frame 0.3 ≥ 0.25, so the timer resets, the attack clip
			// cross-fades in and the attack sound plays.
			if (rotateTimer >= rotateTime) {
				rotateTimer = 0;
				ChangeStatus(UnitStatus.ATTACK_ENEMY_START_WAIT);
				animationPlayer.CrossFade(AnimationType.Attack, 0.3f, GetRandomAttackAnimSpeedRate());
				StartAttackProc();
			} else {
				// The target is looked up only while turning; a null target ends the attack
				// through ATTACK_ENEMY, the same way a dead one does.
				var enemy = enemyManager.GetEnemy(myParameter.GetTargetEnemyId());
				if (enemy == null) {
					myParameter.ClearTargetEnemyId();
					myParameter.ClearReservationTarget();
					ChangeStatus(UnitStatus.ATTACK_ENEMY);
					break;
				}

				RotateWithSlerp(enemy.transform.position, rotateSpeed);
				rotateTimer += deltaTime;
			}
			break;
		//移動してきてプレイヤーユニットを対象にした場合(ロテーション)
		case UnitStatus.ATTACK_PLAYER_TURN:
			// Same timing and fallback as the enemy turn above, against the targeted player unit.
			if (rotateTimer >= rotateTime) {
				rotateTimer = 0;
				ChangeStatus(UnitStatus.ATTACK_PLAYER_START_WAIT);
				animationPlayer.CrossFade(AnimationType.Attack, 0.3f, GetRandomAttackAnimSpeedRate ());
				StartAttackProc();
			} else {
				var target = playerManager.GetPlayer(myParameter.GetTargetPlayerId());
				if (target == null) {
					myParameter.ClearTargetPlayerId();
					myParameter.ClearReservationTarget();
					ChangeStatus(UnitStatus.ATTACK_PLAYER);
					break;
				}

				RotateWithSlerp(target.transform.position, rotateSpeed);
				rotateTimer += deltaTime;
			}
			break;

		//対敵ユニットへの攻撃状態（モーション）
		case UnitStatus.ATTACK_ENEMY_START_WAIT:
			// Checked on every frame of the attack motion, so a target dying mid-swing sends the
			// unit to ATTACK_ENEMY at once.
			enemyController = enemyManager.GetEnemyController(myParameter.GetTargetEnemyId());
			if (enemyController == null || enemyController.isDead() == true) {
				myParameter.ClearTargetEnemyId();
				myParameter.ClearReservationTarget();
				ChangeStatus (UnitStatus.ATTACK_ENEMY);
				break;
			}

			// When the attack clip ends, RandomAttackPlay cross-fades to idle and returns to
			// ATTACK_ENEMY_START, which re-checks the target and turns again before the next
			// swing.
			if (animationPlayer.IsPlaying(AnimationType.Attack) == false) {
				RandomAttackPlay(UnitStatus.ATTACK_ENEMY_START);
			}

			break;
		//対プレイヤーユニットへの攻撃状態（モーション）
		case UnitStatus.ATTACK_PLAYER_START_WAIT:
			playerController = playerManager.GetPlayerController(myParameter.GetTargetPlayerId());
			if (playerController == null || playerController.isDead() == true) {
				myParameter.ClearTargetPlayerId();
				myParameter.ClearReservationTarget();
				ChangeStatus(UnitStatus.ATTACK_PLAYER);
				break;
			}

			if (animationPlayer.IsPlaying(AnimationType.Attack) == false) {
				RandomAttackPlay(UnitStatus.ATTACK_PLAYER_START);
			}

			break;

		//対ユニットの攻撃終了時
		case UnitStatus.ATTACK_ENEMY:
		case UnitStatus.ATTACK_PLAYER:
			// Uses IsBodyPlaying rather than IsPlaying; the unit holds the finishing status until
			// it returns false, then goes idle.
			if (animationPlayer.IsBodyPlaying (AnimationType.Attack) == false)
			{
				ChangeStatus (UnitStatus.IDLE);
				animationPlayer.CrossFade (AnimationType.Idle);
			}
			break;



		//対城の状態切り替え
		//対城攻撃可能範囲まで移動した場合
		case UnitStatus.ATTACK_CASTLE_ENEMY_START:
		case UnitStatus.ATTACK_CASTLE_PLAYER_START:
			if (animationPlayer.IsPlaying(AnimationType.Attack) == true) {
				animationPlayer.CrossFade(AnimationType.Idle);
			}
			// The ternary keeps the side: an enemy-castle start leads to the enemy-castle turn,
			// anything else to the player-castle turn.
			ChangeStatus(currentStatus == UnitStatus.ATTACK_CASTLE_ENEMY_START ? UnitStatus.ATTACK_CASTLE_ENEMY_TURN : UnitStatus.ATTACK_CASTLE_PLAYER_TURN);
			break;

		//対城ユニットの方向転換中
		//移動してきて城を対象にした場合(ロテーション)
		case UnitStatus.ATTACK_CASTLE_ENEMY_TURN:
		case UnitStatus.ATTACK_CASTLE_PLAYER_TURN:
			if (rotateTimer >= rotateTime) {
				rotateTimer = 0;
				ChangeStatus(currentStatus == UnitStatus.ATTACK_CASTLE_ENEMY_TURN ? UnitStatus.ATTACK_CASTLE_ENEMY : UnitStatus.ATTACK_CASTLE_PLAYER);
				animationPlayer.CrossFade(AnimationType.Attack, 0.3f, GetRandomAttackAnimSpeedRate());
				StartAttackProc();
			} else {
				var castle = castleManager.GetCastle(myParameter.GetTargetCastleSide());
				// A null castle while turning clears the reservation and goes to MOVE_END for the
				// enemy castle or ATTACK_PLAYER_END for the player castle; both later return to
				// IDLE.
				if (castle == null) { // 城を攻撃無効にしたら
					myParameter.ClearReservationTarget();
					ChangeStatus(currentStatus == UnitStatus.ATTACK_CASTLE_ENEMY_TURN ? UnitStatus.MOVE_END : UnitStatus.ATTACK_PLAYER_END);
					break;
				}

				RotateWithSlerp(castle.transform.position, rotateSpeed);
				rotateTimer += deltaTime;
			}
			break;

		//対城ユニットへの攻撃状態（モーション）
		case UnitStatus.ATTACK_CASTLE_ENEMY:
		case UnitStatus.ATTACK_CASTLE_PLAYER:
			// IsCastleAlive is checked on each frame of the attack loop; only the reservation is
			// cleared, not the stored castle side.
			if (IsCastleAlive(myParameter.GetTargetCastleSide()) == false) {
				myParameter.ClearReservationTarget();
				ChangeStatus(currentStatus == UnitStatus.ATTACK_CASTLE_ENEMY ? UnitStatus.MOVE_END : UnitStatus.ATTACK_PLAYER_END);
				break;
			}

			if (animationPlayer.IsPlaying(AnimationType.Attack) == false) {
				RandomAttackPlay(currentStatus == UnitStatus.ATTACK_CASTLE_ENEMY ? UnitStatus.ATTACK_CASTLE_ENEMY_START : UnitStatus.ATTACK_CASTLE_PLAYER_START);
			}
			break;

		//対城ユニットの攻撃終了時
		case UnitStatus.MOVE_END:
		case UnitStatus.ATTACK_PLAYER_END:
			if (animationPlayer.IsBodyPlaying (AnimationType.Attack) == false) {
				ChangeStatus (UnitStatus.IDLE);
				animationPlayer.CrossFade (AnimationType.Idle);
			}
			break;



		//対ハートマシンの状態切り替え
		//対敵ハートマシン攻撃可能範囲まで移動した場合
		//対自軍ハートマシン攻撃可能範囲まで移動した場合
		case UnitStatus.ATTACK_HEART_MACHINE_ENEMY_START:
		case UnitStatus.ATTACK_HEART_MACHINE_PLAYER_START:
			if (animationPlayer.IsPlaying(AnimationType.Attack) == true) {
				animationPlayer.CrossFade(AnimationType.Idle);
			}

			ChangeStatus(currentStatus == UnitStatus.ATTACK_HEART_MACHINE_ENEMY_START ? UnitStatus.ATTACK_HEART_MACHINE_ENEMY_TURN : UnitStatus.ATTACK_HEART_MACHINE_PLAYER_TURN);
			break;

		//対ハートマシンユニットの方向転換中
		//移動してきて敵ハートマシンを対象にした場合(ロテーション)
		//移動してきて自軍ハートマシンを対象にした場合(ロテーション)
		case UnitStatus.ATTACK_HEART_MACHINE_ENEMY_TURN:
		case UnitStatus.ATTACK_HEART_MACHINE_PLAYER_TURN:
			// Computed once so the rotation, lookup and fallback below all use the same side.
			var isEnemyTarget = currentStatus == UnitStatus.ATTACK_HEART_MACHINE_ENEMY_TURN;
			
			if (rotateTimer >= rotateTime) {
				rotateTimer = 0;
				ChangeStatus(isEnemyTarget ? UnitStatus.ATTACK_HEART_MACHINE_ENEMY : UnitStatus.ATTACK_HEART_MACHINE_PLAYER);
				animationPlayer.CrossFade(AnimationType.Attack, 0.3f, GetRandomAttackAnimSpeedRate());
				StartAttackProc();
			} else {
				var targetHeartMachine = isEnemyTarget ? enemysHeartMachineManager.GetHeartMachine(myParameter.GetTargetHeartMachineId()) : playerHeartMachineManager.GetHeartMachine(myParameter.GetTargetHeartMachineId());
				// A vanished heart machine sends the unit into the attacking status, whose own
				// null check then moves it to an end status on the next frame.
				if (targetHeartMachine == null) { // 対象が破棄された
					myParameter.ClearTargetHeartMachineId();
					myParameter.ClearReservationTarget();
					ChangeStatus(isEnemyTarget ? UnitStatus.ATTACK_HEART_MACHINE_ENEMY : UnitStatus.ATTACK_HEART_MACHINE_PLAYER);
					break;
				}

				RotateWithSlerp(targetHeartMachine.transform.position, rotateSpeed);
				rotateTimer += deltaTime;
			}
			break;

		//対ハートマシンユニットへの攻撃状態（モーション）
		//対敵ハートマシンユニットへの攻撃状態（モーション）
		//対自軍ハートマシンユニットへの攻撃状態（モーション）
		case UnitStatus.ATTACK_HEART_MACHINE_ENEMY:
		case UnitStatus.ATTACK_HEART_MACHINE_PLAYER:
			isEnemyTarget = currentStatus == UnitStatus.ATTACK_HEART_MACHINE_ENEMY;
			
			var heartMachine = isEnemyTarget ? enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId()) : playerHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
			if (heartMachine == null || heartMachine.isDead() == true) {
				myParameter.ClearTargetHeartMachineId();
				myParameter.ClearReservationTarget();
				// The enemy side ends in MOVE_HEART_MACHINE_END_SWORD and the own side in
				// MOVE_HEART_MACHINE_END; both return to IDLE once the attack body animation
				// stops.
				ChangeStatus(isEnemyTarget ? UnitStatus.MOVE_HEART_MACHINE_END_SWORD : UnitStatus.MOVE_HEART_MACHINE_END);
				break;
			}

			if (animationPlayer.IsPlaying(AnimationType.Attack) == false) {
				RandomAttackPlay(isEnemyTarget ? UnitStatus.ATTACK_HEART_MACHINE_ENEMY_START : UnitStatus.ATTACK_HEART_MACHINE_PLAYER_START);
			}

			break;

		//対ハートマシンユニットの攻撃終了時
		//対敵ハートマシンユニットの攻撃終了時
		//対味方ハートマシンユニットの攻撃終了時
		case UnitStatus.MOVE_HEART_MACHINE_END_SWORD:
		case UnitStatus.MOVE_HEART_MACHINE_END:
			if (animationPlayer.IsBodyPlaying (AnimationType.Attack) == false) {
				ChangeStatus (UnitStatus.IDLE);
				animationPlayer.CrossFade (AnimationType.Idle);
			}
			break;
		case UnitStatus.DEAD:
		case UnitStatus.DEAD_SWORD:
			// ProcDead switches to VANISH, which has no case here, so it runs once, after the die
			// animation finishes.
			if (animationPlayer.IsBodyPlaying(AnimationType.Die) == false) {
				ProcDead();
			}
			break;
		}

		if (isSearchingRoot) {
			// Example: with the count at 1 and searchWaitFrame 5, four updates raise the count
			// from 2 to 5. On the fifth, 5 % 5 == 0 resets the count to 1 and clears the flag.
			// Until then, DoUpdate leaves isTouched untouched.
			if (searchRootFrameCount % searchWaitFrame == 0) {
				searchRootFrameCount = 1;
				isSearchingRoot = false;
			} else {
				++searchRootFrameCount;
			}
		}
	}

	/// <summary>
	/// ユニット死亡時の処理
	/// </summary>
	public void ProcDead() {
		ShowDeadEffect("Play_se_0709", unitManager.gameObjectName + "/");
		// Switching to VANISH ends the DEAD branch in DoUpdate before the unit's number is
		// reported to the unit manager.
		ChangeStatus(UnitStatus.VANISH);
		unitManager.DieUnit(myNo);

		//視界内で表示中の場合は非表示にする
		if (sceneBattle != null && sceneBattle.isSight && !isHidden) {
			isHidden = true;
			SetVisible(false);
		}

		// Only units on the enemy side add to the mission kill count.
		if(unitManager.battleSide == BattleSide.Enemys) {
			battleMissionManager.IncrementKillEnemyUnitCount();
		}
	}

	/// <summary>
	/// 移動先に到着時に到着した相手に応じて状態を変更する
	/// </summary>
	protected void ArrivedAtDestination() {
		//次の行動のための状態遷移
		switch (myParameter.GetReservationTarget()) {
		//プレイヤー
		case UnitParameter.Target.Player:
			// The reservation recorded when the order was given picks which attack start follows
			// arrival; each start helper is forwarded to the multi-battle controller.
			ChangeStateToAttackPlayerStart();
			break;
		//エネミー
		case UnitParameter.Target.Enemy:
			ChangeStateToAttackEnemyStart();
			break;
		//城
		case UnitParameter.Target.Castle:
			ChangeStateToAttackCastleStart();
			break;
		//エネミーハートマシン
		case UnitParameter.Target.EnemyHeartMachine:
			ChangeStateToAttackEnemyHeartMachineStart();
			break;
		//自軍ハートマシン
		case UnitParameter.Target.PlayerHeartMachine:
			ChangeStateToAttackPlayerHeartMachineStart();
			break;
		//目的没 or 行く場所無
		default:
			// Any other reservation, including none, puts the unit straight into IDLE with a
			// slightly randomized idle speed.
			ChangeStatus (UnitStatus.IDLE);
			animationPlayer.CrossFade (AnimationType.Idle, 0.3f, GetRandomIdleAnimSpeedRate ());
			break;
		}
	}

	protected bool BaseUnitOrderProc() {
		// Gate for incoming orders; when it returns false, SerchTo and PlayGiveUpAnimation drop
		// the request.
		return multiBattleUnitController.BaseUnitOrderProc();
	}

	/// <summary>
	/// 指定プレイヤーを攻撃する状態にする
	/// </summary>
	/// <param name="targetId">対象プレイヤーのインデックス番号</param>
	public void ChangeStateToAttackPlayer(int targetId) {
		multiBattleUnitController.ChangeStateToAttackPlayer(targetId);
	}

	/// <summary>
	/// プレイヤーユニットへの攻撃開始処理
	/// </summary>
	private void ChangeStateToAttackPlayerStart() {
		multiBattleUnitController.ChangeStateToAttackPlayerStart();
	}

	/// <summary>
	/// エネミーユニットを攻撃する状態にする
	/// </summary>
	/// <param name="targetEnemyId">対象エネミーのインデックス番号</param>
	public void ChangeStateToAttackEnemy(int targetEnemyId) {
		multiBattleUnitController.ChangeStateToAttackEnemy(targetEnemyId);
	}

	/// <summary>
	/// エネミーユニットへの攻撃開始処理
	/// </summary>
	private void ChangeStateToAttackEnemyStart() {
		multiBattleUnitController.ChangeStateToAttackEnemyStart();
	}

	/// <summary>
	/// 城を攻撃する状態にする
	/// </summary>
	public void ChangeStateToAttackCastle(BattleSide targetSide) {
		multiBattleUnitController.ChangeStateToAttackCastle(targetSide);
	}

	/// <summary>
	/// 城ユニットへの攻撃開始処理
	/// </summary>
	private void ChangeStateToAttackCastleStart() {
		multiBattleUnitController.ChangeStateToAttackCastleStart();
	}

	/// <summary>
	/// 敵ハートマシンを攻撃する状態にする
	/// </summary>
	/// <param name="targetId">対象敵ハートマシンのインデックス番号</param>
	public void ChangeStateToAttackEnemyHeartMachine(int targetId) {
		multiBattleUnitController.ChangeStateToAttackEnemyHeartMachine(targetId);
	}

	/// <summary>
	/// 敵ハートマシンユニットへの攻撃開始処理
	/// </summary>
	private void ChangeStateToAttackEnemyHeartMachineStart() {
		multiBattleUnitController.ChangeStateToAttackEnemyHeartMachineStart();
	}

	/// <summary>
	/// 自軍ハートマシンを攻撃する状態にする
	/// </summary>
	/// <param name="targetId">対象自軍ハートマシンのインデックス番号</param>
	public void ChangeStateToAttackPlayerHeartMachine(int targetId) {
		multiBattleUnitController.ChangeStateToAttackPlayerHeartMachine(targetId);
	}

	/// <summary>
	/// 自軍ハートマシンユニットへの攻撃開始処理
	/// </summary>
	private void ChangeStateToAttackPlayerHeartMachineStart() {
		multiBattleUnitController.ChangeStateToAttackPlayerHeartMachineStart();
	}

	/// <summary>
	/// 待機状態に遷移させる
	/// </summary>
	public void ChangeStateToIdleProc() {
		// The idle cross-fade is passed as a callback, so the multi-battle controller decides when
		// it plays.
		multiBattleUnitController.ChangeStateToIdleProc(() => {
			animationPlayer.CrossFade(AnimationType.Idle, 0.3f, GetRandomIdleAnimSpeedRate());
		});
	}

	/// <summary>
	/// 死亡状態に遷移させる
	/// </summary>
	public bool ChangeStateToDead() {
		return multiBattleUnitController.ChangeStateToDead();
	}

	/// <summary>
	/// 諦めアニメーションを再生させる
	/// </summary>
	public void PlayGiveUpAnimation() {
		if(!BaseUnitOrderProc()) {
			return;
		}

		// GIVE_UP_ATTACK has no case in DoUpdate, so the unit holds this status with an idle
		// animation until another order changes it.
		ChangeStatus (UnitStatus.GIVE_UP_ATTACK);
		animationPlayer.CrossFade(AnimationType.Idle, 0.3f, GetRandomIdleAnimSpeedRate());
	}

	/// <summary>
	/// 指定位置に移動する (Smart版 SerchToを利用)
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="goal">移動先のグリッド座標</param>
	public void SearchTo(Vector3 position, Point goal) {
		// Same as SerchTo with a single touch.
		SerchTo(position, goal, TouchType.Single);
	}

	/// <summary>
	/// 指定位置に移動する
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="goal">移動先のグリッド座標</param>
	/// <param name="touchType">タッチ座標</param>
	public void SerchTo(Vector3 position, Point goal, TouchType touchType) {
		if(!BaseUnitOrderProc()) {
			return;
		}

		// Marks the unit as ordered before the start and goal are updated.
		isTouched = true;
		this.touchType = touchType;

		UpdateStartAndGoalPosition(position, goal);
	}

	/// <summary>
	/// 親が特殊スキル発動中か判定する
	/// </summary>
	/// <returns>特殊スキル発動中ならtrue、それ以外ならfalse</returns>
	protected bool IsParentOpenSkill() {
		return multiBattleUnitController.IsParentOpenSkill();
	}

	/// <summary>
	/// 指定位置に移動する（詳細な設定が必要な場合に使用する）
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="goal">移動先のグリッド座標</param>
	public void MoveTo(Vector3 position, Point grid, Point goal, TouchType touchType) {
		// Run and idle cross-fades, blended over rotateTime with randomized speed, are handed over
		// as callbacks for the multi-battle controller to call around the move.
		multiBattleUnitController.MoveTo(position, grid, goal, touchType,
			() => {
				animationPlayer.CrossFade(AnimationType.Run, rotateTime, GetRandomRumAnimSpeedRate ());
			},
			() => {
				animationPlayer.CrossFade(AnimationType.Idle, rotateTime, GetRandomIdleAnimSpeedRate ());
			});
	}

	/// <summary>
	/// 指定位置に移動する
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="grid">移動先のグリッド座標</param>
	public void MoveTo(Vector3 position, Point grid, List<Point> pointList, TouchType touchType) {
		// Same callbacks as the goal-point overload, for a route given as grid points.
		multiBattleUnitController.MoveTo(position, grid, pointList, touchType,
			() => {
				animationPlayer.CrossFade(AnimationType.Run, rotateTime, GetRandomRumAnimSpeedRate ());
			},
			() => {
				animationPlayer.CrossFade(AnimationType.Idle, rotateTime, GetRandomIdleAnimSpeedRate ());
			});
	}

	/// <summary>
	/// 指定位置に移動する
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="grid">移動先のグリッド座標</param>
	public void MoveTo(Vector3 position, Point grid, List<int> indexList, TouchType touchType) {
		// Same callbacks again, for a route given as cell indexes.
		multiBattleUnitController.MoveTo(position, grid, indexList, touchType,
			() => {
				animationPlayer.CrossFade(AnimationType.Run, rotateTime, GetRandomRumAnimSpeedRate ());
			},
			() => {
				animationPlayer.CrossFade(AnimationType.Idle, rotateTime, GetRandomIdleAnimSpeedRate ());
			});
	}

	/// <summary>
	/// 移動開始処理
	/// </summary>
	/// <param name="grid">グリッド位置</param>
	/// <param name="type">タッチタイプ</param>
	private void StartMoveProc(Point grid, TouchType type) {
		// Same run and idle callbacks as the MoveTo overloads.
		multiBattleUnitController.StartMoveProc(grid, type,
			() => {
				animationPlayer.CrossFade(AnimationType.Run, rotateTime, GetRandomRumAnimSpeedRate ());
			},
			() => {
				animationPlayer.CrossFade(AnimationType.Idle, rotateTime, GetRandomIdleAnimSpeedRate ());
			});
	}

	/// <summary>
	/// 指定位置に移動する
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="grid">移動先のグリッド座標</param>
	public void MoveTo(Vector3 position, Point grid, List<Point> pointList) {
		// Defaults the touch type to single.
		MoveTo(position, grid, pointList, TouchType.Single);
	}

	/// <summary>
	/// 指定位置に移動する
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="grid">移動先のグリッド座標</param>
	public void MoveTo(Vector3 position, Point grid, List<int> indexList) {
		MoveTo(position, grid, indexList, TouchType.Single);
	}

	/// <summary>
	/// 指定位置に移動する
	/// </summary>
	/// <param name="position">移動先のワールド座標</param>
	/// <param name="grid">移動先のグリッド座標</param>
	public void MoveTo(Vector3 position, Point grid, Point goal) {
		MoveTo(position, grid, goal, TouchType.Single);
	}

	/// <summary>
	/// プレイヤーまでのルートを探索する
	/// </summary>
	/// <param name="start">探索開始位置</param>
	/// <param name="goal">探索終了位置</param>
	/// <param name="touchType">タッチ操作</param>
	protected void SearchPlayerRoute(Point start, Point goal, TouchType touchType)
	{
		// isEnableNsRoute picks the direction-map search over the Rooter search; each variant
		// first checks that the goal cell is usable.
		if (isEnableNsRoute)
		{
			SearchPlayerNsRouteAsync(start, goal, touchType);
		}
		else
		{
			SearchPlayerRootAsync(start, goal, touchType);
		}
	}

	/// <summary>
	/// プレイヤーユニットまでのルートを探す
	/// </summary>
	/// <param name="currentGrid">探索開始位置</param>
	/// <param name="goal">探索終了位置</param>
	/// <param name="touchType">タッチ操作</param>
	protected void StartSearchPlayerRoute(Point currentGrid, Point goal, TouchType touchType) {
		if (isEnableNsRoute) {
			// Both branches pass a single touch and leave the nearest-enemy goal adjustment
			// enabled.
			StartSearchPlayerNsRouteAsync(currentGrid, goal, TouchType.Single, false);
		} else {
			StartSearchPlayerRootAsync(currentGrid, goal, TouchType.Single, false);	
		}
	}

	/// <summary>
	/// プレイヤーユニットまでのルートを探索する
	/// </summary>
	/// <param name="start">探索開始位置</param>
	/// <param name="goal">探索終了位置</param>
	/// <param name="type">操作系統</param>
	protected void SearchPlayerNsRouteAsync(Point start, Point goal, TouchType type) {
		// A goal cell whose direction is None counts as unreachable, and no search, queue entry or
		// flag change is made for it.
		var direction = 
			gridMap.GetSimpleMap().GetDirection(gridMap.GetSimpleMap().GetIndex(goal.x, goal.y));

		if (direction != nsRouteSearch.Direction.None) {
			StartSearchPlayerNsRouteAsync(start, goal, type);
		}
	}

	/// <summary>
	/// プレイヤーユニットまでのルートを探索する
	/// </summary>
	/// <param name="start">探索開始位置</param>
	/// <param name="goal">探索終了位置</param>
	/// <param name="type">操作系統</param>
	protected void SearchPlayerRootAsync(Point start, Point goal, TouchType type) {
		// Starts only when the goal cell exists and reports CanReach; otherwise the order is
		// dropped without touching the queue or flags.
		if (gridMap.Get(goal.x, goal.y) != null && gridMap.Get(goal.x, goal.y).CanReach()) {
			StartSearchPlayerRootAsync(start, goal, type);
		}
	}

	/// <summary>
	/// 移動目標に近い敵のグリッド座標の取得し、移動先、経由地、探索対象を切り替えて経路探索に入る (Dijkstra版)
	/// </summary>
	/// <param name="start">スタート位置</param>
	/// <param name="goal">ゴール位置</param>
	/// <param name="type">タッチタイプ</param>
	protected void StartSearchPlayerNsRouteAsync(Point start, Point goal, TouchType type, bool ignoreEnemy = false) {
		if (!ignoreEnemy) {
			// The nearest enemy grid for this start and goal replaces the pGoal field, while the
			// coroutine below still receives the goal argument.
			var enemy = GetNearestEnemyGrid(start.x, start.y, goal.x, goal.y);
			if (enemy != null) {
				pGoal = (Point)enemy;
			}
		}

		// Each search enqueues exactly one touch type, so the queue stays in step with the
		// searches started.
		touchQueue.Enqueue(type);

		// The enemy grid list is gathered here, before the asynchronous search starts, and passed
		// in as an argument.
		var enemyPointList = GetEnemyPointList();
		this.StartCoroutineAsync(SearchNsRouteAsync(start, goal, enemyPointList));

		// Set once the coroutine is launched; DoUpdate's frame counter clears it after
		// searchWaitFrame updates.
		isSearchingRoot = true;
	}

	/// <summary>
	/// 移動目標に近い敵のグリッド座標の取得し、移動先、経由地、探索対象を切り替えて経路探索に入る (Rooter版)
	/// </summary>
	/// <param name="start">スタート位置</param>
	/// <param name="goal">ゴール位置</param>
	/// <param name="type">タッチタイプ</param>
	protected void StartSearchPlayerRootAsync(Point start, Point goal, TouchType type, bool ignoreEnemy = false) {
		// Same steps as the direction-map variant, running SearchRoot instead of
		// SearchNsRouteAsync.
		if (!ignoreEnemy) {
			var enemy = GetNearestEnemyGrid(start.x, start.y, goal.x, goal.y);
			if (enemy != null) {
				pGoal = (Point)enemy;
			}
		}

		touchQueue.Enqueue(type);

		var enemyPointList = GetEnemyPointList();
		this.StartCoroutineAsync(SearchRoot(start, goal, enemyPointList));

		isSearchingRoot = true;
	}

	/// <summary>
	/// ユニットパラメーターを設定する
	/// </summary>
	/// <param name="param">ユニットパラメーター</param>
	public void SetUnitParameter(UnitParameter param) {
		multiBattleUnitController.SetUnitParameter(param);
	}

	/// <summary>
	/// ユニットパラメーターを取得する
	/// </summary>
	/// <returns>ユニットパラメーター</returns>
	public UnitParameter GetUnitParameter() {
		return multiBattleUnitController.GetUnitParameter();
	}

	/// <summary>
	/// 攻撃ヒット時のエフェクトを自身にかける
	/// </summary>
	private void AttackEffectSelf()
	{
		// Skipped until SetAttackEffectLocator has supplied a transform; the unit data's self
		// effect then starts on that locator.
		if( null != m_attackEffectLocator )
		{
			effectManager.StartEffectChild(unitManager.unitData.SelfEffectId, m_attackEffectLocator);
		}
	}
	#region Unitから移行
	public IndividualUnitManager unitManager { get; set; }

	/// <summary>
	/// Unit番号取得
	/// </summary>
	public int index {
		get {
			return myNo;
		}
		set {
			myNo = value;
		}
	}

	public void Initialize(int a_index) {
		// Resolves managers as Init does, then places the unit on a grid cell for its group.
		InitManager();

		// The unit manager's transform gives the spawn position and, further down, the final
		// rotation.
		var position = unitManager.transform.position;

		int groupIndex = unitManager.GetUnitGroupIndex(index);
		// This index is replaced after MakeUnitPosition, which recomputes the group's cells.
		int posIndex = unitManager.GetNowGrid(groupIndex);

		transform.position = position;

		gridConverter = stageManager.GetGridConverter();
		gridMap = stageManager.GetGridMap();

		// Max HP is scaled by AbilityHpRate and rounded up, then current HP is filled to it;
		// example: 33 × 1.1 = 36.3 becomes 37.
		int updateMaxHp = Mathf.CeilToInt(myParameter.GetMaxHp() * AbilityHpRate);
		myParameter.SetMaxHp(updateMaxHp);
		myParameter.SetCurrentHp(myParameter.GetMaxHp());

		var arrived = false;
		List<int> posList;
		// The list combines this side's units under the same parent with every unit on the other
		// side, and is passed to MakeUnitPosition with the direction number.
		if(unitManager.battleSide == BattleSide.Player) {
			posList = playerUnitManager.GetPositions(unitManager.parentId);
			posList.AddRange(enemyUnitManager.GetPositions());
			var parentPlayerController = playerManager.GetPlayerController(unitManager.parentId);
			// arrived holds whether the parent is in a moving status; it picks the origin for
			// MakeUnitPosition (parent grid index or spawn cell) and which point becomes pStart.
			arrived = BaseStatus.IsMoving(parentPlayerController.GetStatus());
		} else {
			posList = enemyUnitManager.GetPositions(unitManager.parentId);
			posList.AddRange(playerUnitManager.GetPositions());
			var parentEnemyController = enemyManager.GetEnemyController(unitManager.parentId);
			arrived = BaseStatus.IsMoving(parentEnemyController.GetStatus());
		}

		Point startPoint = gridConverter.ConvertGridPosition(position);
		Point endPoint = new Point(0, 0);

		// The search table and the simple map are alternate grid sources; both give the x and y of
		// the cell index assigned to the group.
		if (GameConst.IS_ENABLE_SEARCH_TABLE) {
			var shortSearch = gridMap.GetShortSearch();

			if (arrived) {
				unitManager.MakeUnitPosition(unitManager.parentGridIndex, GetDirectionNo(), shortSearch, posList);
			} else {
				unitManager.MakeUnitPosition(startPoint, GetDirectionNo(), shortSearch, posList);
			}

			posIndex = unitManager.GetNowGrid(groupIndex);
			endPoint.Set(shortSearch.GetX(posIndex), shortSearch.GetY(posIndex));
		} else {
			var simpleMap = gridMap.GetSimpleMap();

			if (arrived) {
				unitManager.MakeUnitPosition(unitManager.parentGridIndex, GetDirectionNo(), simpleMap, posList);
			} else {
				unitManager.MakeUnitPosition(startPoint, GetDirectionNo(), simpleMap, posList);
			}

			posIndex = unitManager.GetNowGrid(groupIndex);
			endPoint.Set(simpleMap.GetX(posIndex), simpleMap.GetY(posIndex));
		}

		// With a moving parent the unit keeps the spawn cell as pStart and the assigned cell as
		// pGoal; otherwise it appears directly on the assigned cell. pGoal is recomputed from the
		// final position a few lines below.
		if (arrived) {
			pStart = startPoint;
			pGoal = endPoint;
		} else {
			pStart = endPoint;
		}

		//開始地点を設定する
		transform.position = gridConverter.ConvertPosition(pStart);

		// Resets the same movement fields as Init, so the unit starts idle with its goal on its
		// own cell.
		currentStatus = UnitStatus.IDLE;
		lastTouchPosition = transform.position;
		prevPlayerPosition = transform.position;
		pGoal = gridConverter.ConvertGridPosition(lastTouchPosition);
		arrivalPosition = gridConverter.ConvertPosition(pGoal.x, pGoal.y);
		tempGridPosition = gridConverter.ConvertGridPosition(transform.position);
		touchQueue = Queue.Synchronized(new Queue());
		transform.Rotate(rotateVector);
		animationPlayer.Play(AnimationType.Idle);

		transform.rotation = unitManager.transform.rotation;

		// Unlike DoUpdate, visibility is set unconditionally here, since there is no earlier
		// hidden state to compare against.
		if (sceneBattle != null && sceneBattle.isSight) {
			if(gridConverter==null) {
				gridConverter = stageManager.GetGridConverter();
			}

			isHidden = !sceneBattle.IsInSight(gridConverter.GetGridPosition(transform.position));
			SetVisible(!isHidden);
		}

		//パーティクルを再生する
		if (!isHidden) {
			// The spawn particles, effect and sound play only when the unit is visible.
			PlayParticles();
			effectManager.StartEffect("eff_0002_0", transform);
			PlaySe("Play_se_0705");
		}
	}

	protected override void StartAttackProc () {
		// The attack sound event comes from the unit data's sound id; DoUpdate calls this each
		// time a turn ends and an attack clip starts.
		var seName = SoundNames.Instance.GetUnitAttackSEEventName(unitManager.unitData.AtkSoundId);
		PlaySe(seName);
	}

	/// <summary>
	/// 攻撃エフェクトを表示する
	/// </summary>
	/// <param name="current">現在値</param>
	/// <param name="total">最大値</param>
	protected override void ShowDamageEffect(int current, int total) {
		//ヒットエフェクトを表示する
		EnemyController enemy = null;
		PlayerController player = null;
		// The target is chosen from currentStatus, which includes the START statuses as well as
		// the attacking ones; a dead or missing unit target gets no effect.
		switch (currentStatus) {
		//対敵ユニット
		case UnitStatus.ATTACK_ENEMY_START:
		case UnitStatus.ATTACK_ENEMY_START_WAIT:
			enemy = enemyManager.GetEnemyController(myParameter.GetTargetEnemyId());
			if(enemy != null && !enemy.isDead()) {
				enemy.DamageEffectRandom(unitManager.unitData.AtkEffectId);
			}
			break;
		//対プレイヤーユニット
		case UnitStatus.ATTACK_PLAYER_START:
		case UnitStatus.ATTACK_PLAYER_START_WAIT:
			player = playerManager.GetPlayerController(myParameter.GetTargetPlayerId());
			if (player != null && !player.isDead()) {
				player.DamageEffectRandom(unitManager.unitData.AtkEffectId);
			}
			break;
		//対城
		case UnitStatus.ATTACK_CASTLE_ENEMY_START:
		case UnitStatus.ATTACK_CASTLE_ENEMY:
		case UnitStatus.ATTACK_CASTLE_PLAYER_START:
		case UnitStatus.ATTACK_CASTLE_PLAYER:
			// The castle effect and sound only require the castle controller to exist; its alive
			// state is not checked here.
			var castle = castleManager.GetCastleController(myParameter.GetTargetCastleSide());
			if (castle != null) {
				AttackCastleEffect(myParameter.GetTargetCastleSide(), unitManager.unitData.AtkEffectId);
				castle.PlaySe("Play_se_0717");
			}
			break;
		//対ハートマシン
		case UnitStatus.ATTACK_HEART_MACHINE_ENEMY_START:
		case UnitStatus.ATTACK_HEART_MACHINE_ENEMY:
			var enemyHeartMachine = enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
			if (enemyHeartMachine != null) {
				// A heart machine hit plays two effects at its position: a fixed hit effect and
				// the unit's own attack effect.
				effectManager.StartEffect("eff_1101_0", enemyHeartMachine.transform.position, true);
				effectManager.StartEffect(unitManager.unitData.AtkEffectId, enemyHeartMachine.transform.position, true);
				enemyHeartMachine.PlaySe("Play_se_0720");
			}
			break;
		case UnitStatus.ATTACK_HEART_MACHINE_PLAYER_START:
		case UnitStatus.ATTACK_HEART_MACHINE_PLAYER:
			var playerHeartMachine = playerHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
			if (playerHeartMachine != null) {
				effectManager.StartEffect("eff_1101_0", playerHeartMachine.transform.position, true);
				effectManager.StartEffect(unitManager.unitData.AtkEffectId, playerHeartMachine.transform.position, true);
				playerHeartMachine.PlaySe("Play_se_0720");
			}
			break;
		}
	}

	protected override void ShowAttackEffect(string e)	{
		// The string argument is not used; the effect id comes from the unit data through
		// AttackEffectSelf.
		AttackEffectSelf();
	}

	/// <summary>
	/// ルートが内部データと整合性がとれているか確認し、整合性があるものを返す
	/// </summary>
	/// <param name="a_startPoint">
	/// 開始座標
	/// </param>
	/// <param name="a_route">
	/// ルート
	/// </param>
	/// <param name="a_endPoint">
	/// 終了座標
	/// </param>
	/// <returns>
	/// 返却ルート
	/// </returns>
	public List<Point> MakeComplianceRoute(Point a_startPoint, List<Point> a_route, Point a_endPoint) {
		return multiBattleUnitController.MakeComplianceRoute(a_startPoint, a_route, a_endPoint);
	}

	protected int GetAttackRandomSpanFrame () {
		return multiBattleUnitController.GetAttackRandomSpanFrame ();
	}

	private void DebugShowChangedStatus() {
		// Logs only when the status differs from tempCurrentStatus; both names come from
		// EnemyStatus.GetStatusName.
		if (tempCurrentStatus != currentStatus) {
			BattleConsole.Log("Unit:" + myNo + " SwitchStatus from:" + EnemyStatus.GetStatusName(tempCurrentStatus) + " to:" + EnemyStatus.GetStatusName(currentStatus), true);
		}
	}
	#endregion

	#region Characterから移行
	public void SetAttackEffectLocator( Transform a_transform )
	{
		m_attackEffectLocator = a_transform;
	}
	#endregion

	#region 何らかのコントローラから移行
	/// <summary>
	/// 目的地に到達したかをチェックしそのチェック結果に応じて処理を行う
	/// </summary>
	protected void ProcUnitArrivedRoutePoint()
	{
		// Unity's Vector3 equality allows only a tiny tolerance, so arrival registers only once
		// Move has brought the unit onto arrivalPosition.
		if( this.transform.position == arrivalPosition )
		{
			// With route points left, the next waypoint is taken; after the last one,
			// ArrivedAtDestination picks the next status.
			if( ExistsRoot )
			{
				UpdateArraivalPosition();
			}
			else
			{
				ArrivedAtDestination();
			}
		}
	}

	/// <summary>
	/// 待機モーションに戻し、引数のステータスへと遷移する
	/// </summary>
	/// <param name="unitStatus">遷移するステータス</param>
	private void RandomAttackPlay(int unitStatus) {
		// Returning to a START status makes DoUpdate re-check the target and turn again before the
		// next swing.
		animationPlayer.CrossFade(AnimationType.Idle);
		ChangeStatus(unitStatus);
	}

	/// <summary>
	/// ランダムな待機時間経過後、引数のステータスへと遷移するコルーチン
	/// </summary>
	/// <returns>コルーチン値</returns>
	/// <param name="unitStatus">待機後に遷移するステータス</param>
	private IEnumerator WaitRandomAttackPlayCoroutine(int unitStatus) {
		// The status change is delayed by a random 0 to 0.033 seconds.
		float random = UnityEngine.Random.Range(0.0f, 0.033f);
		yield return new WaitForSeconds(random);
		
		ChangeStatus(unitStatus);
	}

	/// <summary>
	/// 攻撃モーションの再生速度比率を取得する
	/// </summary>
	/// <returns>攻撃モーションの再生速度比率</returns>
	private float GetRandomAttackAnimSpeedRate () {
		// The attack key unit always plays at exactly AttackSpeedRate; others get a uniform rate
		// within ±0.25, so a rate of 1.0 yields 0.75 to 1.25.
		if (unitManager.IsAttackKeyUnit (myNo) == true) {
			return unitManager.unitData.AttackSpeedRate;
		}

		var lowAttackSpeedRate = unitManager.unitData.AttackSpeedRate - 0.25f;
		var highAttackSpeedRate = unitManager.unitData.AttackSpeedRate + 0.25f;

		return UnityEngine.Random.Range (lowAttackSpeedRate, highAttackSpeedRate);
	}

	/// <summary>
	/// 待機モーションの再生速度比率を取得する
	/// </summary>
	/// <returns>待機モーションの再生速度比率</returns>
	private float GetRandomIdleAnimSpeedRate () {
		// Idle playback varies by ±2.5% around normal speed.
		var lowIdleSpeedRate = 0.975f;
		var highIdleSpeedRate = 1.025f;

		return UnityEngine.Random.Range (lowIdleSpeedRate, highIdleSpeedRate);
	}

	/// <summary>
	/// 走るモーションの再生速度比率を取得する
	/// </summary>
	/// <returns>走るモーションの再生速度比率</returns>
	private float GetRandomRumAnimSpeedRate () {
		// Run playback varies by ±5%, from 0.95 to 1.05.
		var lowRunSpeedRate = 0.95f;
		var highRunSpeedRate = 1.05f;

		return UnityEngine.Random.Range (lowRunSpeedRate, highRunSpeedRate);
	}

	protected float GetUnitRunSpeed () {
		// Product of the base run speed, the skill and ability rates and the parent's skill rate;
		// example: 4 × 1.5 × 1.0 × 1.0 = 6, which DoUpdate passes to Move with deltaTime.
		return unitManager.unitData.RunSpeed * multiBattleUnitController.skillRunSpeedRate * multiBattleUnitController.AbilityRunSpeedRate * parentController.GetSkillRunSpeedRate ();
	}
	#endregion

	#region パーティクル制御

	/// <summary>
	/// 各ユニットのMeshにもともと付与されているパーティクルを管理する
	/// </summary>
	private class BuiltInParticles : List<ParticleSystem>
	{
		public void Stop()
		{
			foreach( ParticleSystem particle in this )
			{
				// Stop also clears live particles and deactivates each object, so nothing lingers
				// on screen while the unit is hidden.
				particle.Stop();
				particle.Clear();
				particle.gameObject.SetActive( false );
			}
		}

		public void Play()
		{
			foreach( ParticleSystem particle in this )
			{
				// The object is activated first, since a particle system on an inactive GameObject
				// does not play.
				particle.gameObject.SetActive( true );
				particle.Play();
			}
		}
	}

	/// <summary>
	/// Unitに組み込まれているパーティクル
	/// </summary>
	private BuiltInParticles	m_particles;

	/// <summary>
	/// 配下のMeshから持ってくるパーティクル情報を管理する
	/// </summary>
	/// <param name="a_modelObject">モデル</param>
	public void InitializeParticles( GameObject a_modelObject )
	{
		m_particles = new BuiltInParticles();
		// GetComponentsInChildren without arguments skips inactive objects, so only particles
		// active at this moment are collected.
		foreach( ParticleSystem particle in a_modelObject.GetComponentsInChildren<ParticleSystem>() )
		{
			m_particles.Add( particle );
		}

		// Everything starts stopped; Initialize plays them only if the unit spawns visible.
		m_particles.Stop();
	}

	/// <summary>
	/// パーティクルを止め追加機能を無効化する
	/// </summary>
	public void StopParticles()
	{
		// Requires InitializeParticles to have run, since m_particles is null before that.
		m_particles.Stop();
	}

	/// <summary>
	/// パーティクルを再生させ追加機能を有効化する
	/// </summary>
	public void PlayParticles()
	{
		m_particles.Play();
	}

	#endregion
}
