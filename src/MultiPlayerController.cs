/*
 * Drives one party character in a networked battle. Local taps become Photon events, and the
 * Multi* methods replay events from other clients on this copy of the character. DoUpdate runs a
 * per-frame status machine: most decisions, such as auto-targeting, escaping blocked grids,
 * chasing and range checks, run only on the client for which IsMyChara is true, and each of those
 * decisions is broadcast. LateUpdate turns queued touches into moves once a route exists. Status,
 * pGoal, myParameter and the isSearchingRoot throttle are shared by all of these paths. Start must
 * run first: it registers the handlers, parks the character in WaitStartMultiBattle and fetches
 * photonManager, and StartMultiBattle later releases it to Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Most members used here, such as myNo, currentStatus, pGoal, touchQueue, the grid helpers and the
/// managers, are inherited from PlayerController.
/// </summary>
public class MultiPlayerController : PlayerController
{
	/// <summary>
	/// Assigned only in Start, so every tap handler, ownership check and Send method needs Start to
	/// have run; before that this field is null.
	/// </summary>
	private PhotonManager photonManager;
	
	//スキルを開くために行ったドラッグの継続時間（秒）
	private const float DragedForSkillTime = 0.5f;
	//メンバー用スキルを開いた時にスキル演出を無視するか
	private bool skipSkillDirection = false;
	//ドラッグフラグを解除するまでのタイマーカウンター
	private float m_isDragedForSkillCounter = 0f;
	
	/// <summary>
	/// Gates MultiLog only; the DumpUnitHp calls placed next to MultiLog calls still run when this
	/// is false.
	/// </summary>
	private bool isEnableMultiLog = false;
	
	/// <summary>
	/// Holds no setup; wiring happens in Start, which Unity calls before the first Update.
	/// </summary>
	public MultiPlayerController()
	{
	}
	
	/// <summary>
	/// Forwards to multiBattleCharacterController, so that controller and this class read and write
	/// one shared flag. LongTap clears it when an opening starts, the OpenPandoraBox case sets it
	/// after sending its event, and ChangeStateCommonProc cancels the opening only while it is
	/// still false.
	/// </summary>
	private bool sendFinishOpenEvent
	{
		get { return this.multiBattleCharacterController.sendFinishOpenEvent; }
		set { this.multiBattleCharacterController.sendFinishOpenEvent = value; }
	}
	
	/// <summary>
	/// The order matters: handlers must be registered before input arrives, and the
	/// WaitStartMultiBattle status keeps DoUpdate doing nothing until StartMultiBattle moves the
	/// character to Idle.
	/// </summary>
	private void Start()
	{
		Init();
		
		RegistTapEventHandler();
		RegistAttackEventHandler();
		
		// Skill and current-player events are subscribed here; the skill handlers build target
		// lists and send damage to the other clients.
		this.ProcChangeCurrentPlayer += this.DoProcChangeCurrentPlayer;
		this.OpenSkillEvent += DoOpenSkillEvent;
		this.SkillDamageEvent01 += DoSkillDamageEvent01;
		this.SkillDamageEvent02 += DoSkillDamageEnvet02;
		this.SkillDamageEvent03 += DoSkillDamageEvent03;
		this.DoSkill009CameraWork += DoSkill009CameraWorkProc;
		
		// DoUpdate has an empty case for this status, so the character neither searches nor moves
		// until StartMultiBattle.
		ChangeStatus( BaseStatus.WaitStartMultiBattle );
		
		// Damage beans delivered through multiBattleCharacterController are routed to the private
		// ApplyDamage below, which ignores characters this client does not own.
		this.multiBattleCharacterController.ApplyDamage = this.ApplyDamage;
		// PhotonManager.Instance is cached here; it is only reached after the handlers above were
		// registered, so no handler may fire before Start returns.
		this.photonManager = PhotonManager.Instance;
	}
	
	///////////////////////////////////////////////////////////
	// private method
	///////////////////////////////////////////////////////////
	private void RegistTapEventHandler()
	{
		// Each target kind (map, heart machine, stray heart, enemy, castle) gets three handlers;
		// the base class decides which of the 01, 02 or 03 variants fires for a given tap.
		this.TapMapEvent01 += DoTapMapEvent01;
		this.TapMapEvent02 += DoTapMapEvent02;
		this.TapMapEvent03 += DoTapMapEvent03;
		
		this.TapHeartMachineEvent01 += DoTapHeartMachineEvent01;
		this.TapHeartMachineEvent02 += DoTapHeartMachineEvent02;
		this.TapHeartMachineEvent03 += DoTapHeartMachineEvent03;
		
		this.TapStrayHeartEvent01 += DoTapStrayHeartEvent01;
		this.TapStrayHeartEvent02 += DoTapStrayHeartEvent02;
		this.TapStrayHeartEvent03 += DoTapStrayHeartEvent03;
		
		this.TapEnemyEvent01 += DoTapEnemyEvent01;
		this.TapEnemyEvent02 += DoTapEnemyEvent02;
		this.TapEnemyEvent03 += DoTapEnemyEvent03;
		
		this.TapEnemyCastleEvent01 += DoTapEnemyCastleEvent01;
		this.TapEnemyCastleEvent02 += DoTapEnemyCastleEvent02;
		this.TapEnemyCastleEvent03 += DoTapEnemyCastleEvent03;
		
		//PvPモード
		if(StaticGameVarbs.BattleMode == BattleMode.PvP)
		{
			// Assignment rather than +=, so in PvP this replaces whatever delegate
			// TapForMultiBattle held; outside PvP the field is left as it was.
			this.TapForMultiBattle = DoTapForMultiBattle;
		}
	}
	
	/// <summary>
	/// Each handler checks ownership itself and forwards the computed damage to the master client.
	/// </summary>
	private void RegistAttackEventHandler()
	{
		this.AttackEventToEnemy += DoAttackEventToEnemy;
		this.AttackEventToCastle += DoAttackEventToCastle;
		this.AttackEventToHeartMachine += DoAttackEventToHeartMachine;
	}
	
	///////////////////////////////////////////////////////////
	// public method
	///////////////////////////////////////////////////////////
	public override void DoubleTap()
	{
		// In PvP a character counts as this client's only under the strict ownership check; in
		// other modes the looser IsMyCharacter is used. A tap on a character owned elsewhere
		// returns before any state changes.
		if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
			if ( !photonManager.IsMyCharacterStrict( this.myNo ) ) return;
		}else{
			if ( !photonManager.IsMyCharacter( this.myNo ) ) return;
		}
		
		// The newest touch is the last one in Input.touches, so at least one touch must be active
		// when this is called, or the index becomes -1.
		Touch touch = Input.touches[ Input.touchCount - 1 ];
		this.touchPosition = touch.position;
		this.touchType = TouchType.Double;
		// touchType and isTouched are set before TapProc reads them, and DoUpdate clears both at
		// the end of every frame, so they last one frame.
		this.isTouched = true;

		TapProc();
	}
	
	/// <summary>
	/// Same ownership filter and touch capture as DoubleTap, but marks the touch as Single; the
	/// position is read from Input.touches.
	/// </summary>
	public override void SingleTap( Vector2 pos )
	{
		if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
			if ( !photonManager.IsMyCharacterStrict( this.myNo ) ) return;
		}else{
			if ( !photonManager.IsMyCharacter( this.myNo ) ) return;
		}
		
		Touch touch = Input.touches[ Input.touchCount - 1 ];
		this.touchPosition = touch.position;
		this.touchType = TouchType.Single;
		this.isTouched = true;

		TapProc();
	}
	
	/// <summary>
	/// A long tap tries to open a pandora box next to the character. It needs a pandora grid on the
	/// map and is ignored while already opening or while in any moving status.
	/// </summary>
	public override void LongTap()
	{
		if( StaticGameVarbs.BattleMode == BattleMode.PvP ){
			if ( !photonManager.IsMyCharacterStrict( this.myNo ) ) return;
		}else{
			if ( !photonManager.IsMyCharacter( this.myNo ) ) return;
		}
		if ( this.gridMap.PandoraGrid == null ) return;
		
		if ( this.currentStatus != BaseStatus.OpenPandoraBox && !BaseStatus.IsMoving( this.currentStatus ) )
		{
			// OpenPandoraBox only finds the box and sends the open request; it returns true once
			// the request is sent, not once the opening has begun.
			if( OpenPandoraBox( this.transform.position, this.gridConverter.ConvertGridPosition( this.transform.position ), BaseController.GameSide.Player ) )
			{
				// This flag lets ChangeStateCommonProc notice when the character later leaves
				// OpenPandoraBox and cancel the opening.
				this.commonFlagStartOpening = true;
				// Clearing sendFinishOpenEvent here lets the OpenPandoraBox update send
				// exactly one cancel or finish event for this opening.
				this.sendFinishOpenEvent = false;
				this.ProcStartOpenPandora();
				BattleConsole.Log("パンドラの箱を開封しました。", true);
			}
		}
	}
	
	/// <summary>
	/// True only when this client owns the character (strict check in PvP) and PlayerManager
	/// reports it as the current player. DoUpdate reads this every frame in the moving statuses to
	/// decide who reports positions to the chaser, and it looks the scene up through Toolbox on
	/// each read.
	/// </summary>
	public bool IsMyOperationChara
	{
		get
		{
			// The loose check is computed first and replaced by the strict one in PvP.
			bool isMyChara = photonManager.IsMyCharacter( this.myNo );
			if(StaticGameVarbs.BattleMode == BattleMode.PvP){
				isMyChara = photonManager.IsMyCharacterStrict( this.myNo );
			}
			
			if ( isMyChara
				&& Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetCurrentPlayerNo() == this.myNo )
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Always the loose IsMyCharacter check, even in PvP, unlike IsMyOperationChara and IsMine;
	/// DoUpdate uses it to decide which client runs the decision branches.
	/// </summary>
	public bool IsMyChara()
	{
		return photonManager.IsMyCharacter( this.myNo );
	}
	
	///////////////////////////////////////////////////////////
	// protected method
	///////////////////////////////////////////////////////////
	protected void DoTapMapEvent01( Vector3 position, Point tapPoint, Point myGrid, TouchType type )
	{
		// The tap effect is shown before the status check, so a single tap during an attack still
		// shows feedback even though it does not move the character.
		StartEffectTap( false, this.gridConverter.ConvertPosition( tapPoint ) );

		// A single tap while attacking the enemy side is swallowed; a double tap or any other type
		// still moves the character.
		if ( !BaseStatus.IsAttackingEnemySide ( this.currentStatus ) 
			 || type != TouchType.Single )
		{
			// A null goal means the base logic found no destination, and nothing is sent.
			Point? goal = DoTapMapEventBase01( position, tapPoint, myGrid, type );
			
			if ( goal != null )
			{
				SendTapForMoveEvent( type, (Point)goal, position );
			}
		}
	}
	
	/// <summary>
	/// Same filter as DoTapMapEvent01 but uses the 02 base routine to compute the goal.
	/// </summary>
	protected void DoTapMapEvent02( Vector3 position, Point tapPoint, Point myGrid, TouchType type )
	{
		StartEffectTap( false, this.gridConverter.ConvertPosition( tapPoint ) );
		
		if ( !BaseStatus.IsAttackingEnemySide ( this.currentStatus ) 
			 || type != TouchType.Single )
		{
			Point? goal = DoTapMapEventBase02( position, tapPoint, myGrid, type );
			
			if ( goal != null )
			{
				SendTapForMoveEvent( type, (Point)goal, position );
			}
		}
	}
	
	/// <summary>
	/// Unlike 01 and 02, the 03 base routine returns nothing. The goal sent is whatever it left in
	/// pGoal, and it is sent without a null check.
	/// </summary>
	protected void DoTapMapEvent03( Vector3 position, Point tapPoint, Vector3 input, TouchType type )
	{
		StartEffectTap( true, this.gridConverter.ConvertPosition( tapPoint ) );
		
		if ( !BaseStatus.IsAttackingEnemySide ( this.currentStatus ) 
			 || type != TouchType.Single )
		{
			DoTapMapEventBase03( position, tapPoint, input, type );
			SendTapForMoveEvent( type, this.pGoal, position );
		}
	}
	
	/// <summary>
	/// Heart machine taps are forwarded without local computation; the master client or the
	/// broadcast decides the status change.
	/// </summary>
	protected void DoTapHeartMachineEvent01( Vector3 position, int heartNo )
	{
		SendSwapStatusToAttackEnemyHeartMachineEvent( heartNo, position );
	}
	
	protected void DoTapHeartMachineEvent02( Vector3 position, Point myGrid, int heartNo )
	{
		SendTapHeartMachineEvent02Event( heartNo, position );
	}
	
	/// <summary>
	/// The goal is computed locally and sent as a Double tap move, the forced move that does not
	/// stop for enemies on the way.
	/// </summary>
	protected void DoTapHeartMachineEvent03( Vector3 position, Point tapPoint, Point myGrid, int range, WeaponParameter.RangeType rangeType )
	{
		Point? goal = DoTapHeartMachineEventBase03( position, tapPoint, myGrid, range, rangeType );
		
		if ( goal != null )
		{
			SendTapForMoveEvent( TouchType.Double, (Point)goal, position );
		}
	}
	
	/// <summary>
	/// The cost check and the master or broadcast routing happen in SendStrayHeartTap01Event.
	/// </summary>
	protected void DoTapStrayHeartEvent01( Vector3 position, Point tapPoint, Point myGrid, TouchType type )
	{
		SendStrayHeartTap01Event( type, tapPoint, position, myGrid );
	}
	
	/// <summary>
	/// A resolved goal is sent as a Double tap move, like the heart machine and castle 03 variants.
	/// </summary>
	protected void DoTapStrayHeartEvent02( Vector3 position, Point tapPoint, Point myGrid )
	{
		Point? goal = DoTapStrayHeartEventBase02( position, tapPoint, myGrid );
		
		if ( goal != null )
		{
			SendTapForMoveEvent( TouchType.Double, (Point)goal, position );
		}
	}
	
	/// <summary>
	/// Any build in progress is paused on the master before the new build request goes out; both
	/// messages go to the master client in this order.
	/// </summary>
	protected void DoTapStrayHeartEvent03( Vector3 position, Point tapPoint, Point myGrid )
	{
		this.SendPauseBuildHeartEvent();
		SendBuildStrayHeartEvent( TouchType.Single, tapPoint, position, myGrid );
	}
	
	/// <summary>
	/// Enemy tap 01 asks for a switch to attacking that enemy; routing depends on whether this
	/// client is the master.
	/// </summary>
	protected void DoTapEnemyEvent01( Vector3 position, int enemyNo )
	{
		SendSwapStatusToAttackEnemy( enemyNo, position );
	}
	
	protected void DoTapEnemyEvent02( Vector3 position, int enemyNo )
	{
		SendEnemyTap02Event( enemyNo, position );
	}
	
	/// <summary>
	/// When the base routine finds a grid from which the enemy can be reached, a trail event
	/// carrying that grid and the enemy number is sent.
	/// </summary>
	protected void DoTapEnemyEvent03( Vector3 position, Point myGrid, int enemyNo, int range )
	{
		Point? goal = DoTapEnemyEventBase03( position, myGrid, enemyNo, range );
		
		
		if ( goal != null )
		{
			SendTrailEnemyEvent( enemyNo, (Point)goal, position );
		}
	}
	
	/// <summary>
	/// Castle taps mirror the enemy taps: 01 swaps status, 02 runs the castle tap, 03 moves toward
	/// a grid near the castle.
	/// </summary>
	protected void DoTapEnemyCastleEvent01( Vector3 position )
	{
		SendSwapStatusToAttackEnemyCastleEvent( position );
	}
	
	protected void DoTapEnemyCastleEvent02( Vector3 position )
	{
		SendEnemyCastleTap02Event( position );
	}
	
	protected void DoTapEnemyCastleEvent03( Vector3 position, Point tapPoint, Point myGrid )
	{
		Point? goal = DoTapEnemyCastleEventBase03( position, tapPoint, myGrid );
		
		
		if ( goal != null )
		{
			SendTapForMoveEvent( TouchType.Double, (Point)goal, position );
		}
	}
	
	/// <summary>
	/// Only x and z of the position travel over the network, as in the other Send methods in this
	/// class; the height is not sent.
	/// </summary>
	private void DoTapForMultiBattle( Vector3 position, TouchType touchType, bool isInSight )
	{
		photonManager.SendTapForMultiBattle( myNo, touchType, isInSight, position.x, position.z );
	}
	
	///////////////////////////////////////////////////////////
	// update method
	///////////////////////////////////////////////////////////
	protected override void DoUpdate( float deltaTime )
	{
		// Per-frame update. It refreshes the damage and action icons, runs the leave-status
		// cleanup in ChangeStateCommonProc, handles the current status, advances the route-search
		// throttle, clears the one-frame touch flags, ends the weapon trail and updates the skill
		// drag timer, in that order.
		ScreenBattle.ActionIconEnum actionIconState = this.GetCurrentActionIconState();

		this.screenBattle.ChangeBattleDamageIconStatus( this.myNo, actionIconState );

		if ( this.IsCurrentPlayer() )
		{
			// Only the current player drives the shared action icon sprite; the per-character
			// damage icon above is updated for every character.
			this.screenBattle.ChangeCurrentActionIconSprite( actionIconState );
		}

		// Runs before the switch so cleanup for a status that was just left, such as pausing a
		// build or cancelling a box opening, happens before the new status acts.
		this.ChangeStateCommonProc();

		switch( this.currentStatus )
		{
		case BaseStatus.WaitStartMultiBattle:
			break;

		case BaseStatus.Idle:
			// Copies of characters owned by other clients never start reserved actions or search
			// for targets; those decisions arrive as events.
			if ( !IsMyChara() ) break;
				
			Point current = gridConverter.ConvertGridPosition(this.transform.position);
			
			// Reserved builds are checked before reserved heart-machine attacks, and either one
			// ends this frame's Idle handling, so at most one reserved action starts per frame.
			if(this.StartReservedHeartMachineBuild( this.transform.position,current))
			{
				// A reserved build consumed this frame ends Idle handling, so the enemy search
				// waits for a later frame.
				break;
			}
			
			if(this.StartReservedHeartMachineAttack( this.transform.position, current))
			{
				break;
			}
				
			//攻撃目標のサーチ
			if ( this.searchEnemyTimer >= this.searchEnemyTimeSpan )
			{
				// RunAction may switch status itself, so its result is stored and the timer
				// restarts only after a search. With deltaTime 0.25 and searchEnemyTimeSpan 0.5,
				// the timer reads 0, 0.25 and 0.5 on three Idle frames, and the search runs on the
				// third.
				this.currentAction = this.RunAction();
				
				this.searchEnemyTimer = 0.0f;
			}
			else
			{
				// The timer advances only in Idle frames that reach this point; frames that start
				// a reserved action do not add to it.
				this.searchEnemyTimer += deltaTime;
			}
			
			break;
			
		// Waits for LateUpdate to start the trail once a route exists.
		case BaseStatus.WaitStartTrail:
			break;

		case BaseStatus.Move:
			// Turns toward arrivalPosition and then steps toward it at run speed; arrivalPosition
			// is the current route waypoint set by UpdateArraivalPosition.
			RotateWithSlerp( this.arrivalPosition, this.rotateSpeed );
			Move( this.arrivalPosition, this.GetRunSpeed(), deltaTime );
			
			// The grid is recomputed after moving, and IsChangeGrid tells whether this frame
			// crossed into a new grid; only a grid change triggers auto-targeting below.
			Point grid1 = UpdateGridPosition( this.transform.position );
			bool isChangeGrid1 = IsChangeGrid( grid1 );
				
			if( IsMyOperationChara )
			{
				// Only the current operated character sends its position to the chaser, so other
				// owned characters do not move the camera target.
				SendPositionToChaser( this.transform.position );
			}
				
			// ゴール地点で移動中の敵がいたら、移動する
			if ( IsMyChara() && IsSomeoneOnGridFromPlayerSide( grid1, this.pGoal ) ) {
				// If a player-side unit blocks the route to pGoal, the owning client picks an
				// escape grid based on the previous grid, starts the retreat locally and sends the
				// same goal to the other clients.
				Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
				
				MoveIntterpution( escapePosition, this.transform.position, grid1, BaseController.GameSide.Player );
				SendGoBackWardEvent( escapePosition, this.transform.position );
				
				// Breaking here skips arrival processing, so the character does not advance to the
				// next waypoint in the frame it starts retreating.
				break;
			}
				
			// Auto-targeting while moving happens only on a grid change and only in
			// Move. ForceMove, the double-tap move, never stops for enemies on
			// the way.
			if ( IsMyChara() && isChangeGrid1 && this.isEnableAttackFromGridCenter )
			{
				// When SetAttackTarget starts an attack it owns the rest of the frame, and the
				// waypoint step is skipped.
				if( SetAttackTarget( this.transform.position, grid1 ) ) break;
			}
				
			// 到着したら次の目標地点へ
			this.ProcCharacterArrivedRoutePoint();
			
			// Arrival at a waypoint is handled in ProcCharacterArrivedRoutePoint for both Move and
			// ForceMove.
			break;
			
		// Same movement, chaser update and blocker escape as Move, but without the auto-targeting
		// step.
		case BaseStatus.ForceMove:
			
			RotateWithSlerp( this.arrivalPosition, this.rotateSpeed );
			Move( this.arrivalPosition, this.GetRunSpeed(), deltaTime );
			
			Point grid2 = UpdateGridPosition( this.transform.position );
			bool isChangeGrid2 = IsChangeGrid( grid2 );
				
			if( IsMyOperationChara )
			{
				SendPositionToChaser( this.transform.position );
			}
				
			// ゴール地点で移動中の敵がいたら、移動する
			if ( IsMyChara() && IsSomeoneOnGridFromPlayerSide( grid2, this.pGoal ) ) {
				Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
				
				MoveIntterpution( escapePosition, this.transform.position, grid2, BaseController.GameSide.Player );
				SendGoBackWardEvent( escapePosition, this.transform.position );
				
				break;
			}
				
			// 到着したら次の目標地点へ
			this.ProcCharacterArrivedRoutePoint();
			
			break;
			
		// Retreat moves at twice the rotation speed toward goBackwardPosition, which
		// MoveIntterpution sets.
		case BaseStatus.GoBackward:
			
			RotateWithSlerp( this.goBackwardPosition, this.rotateSpeed * 2 );
			Move( this.goBackwardPosition, this.GetRunSpeed(), deltaTime );
				
			if( IsMyOperationChara )
			{
				SendPositionToChaser( this.transform.position );
			}
				
			// Arrival uses Unity's Vector3 equality, which accepts only a very small difference,
			// so the character must land on goBackwardPosition before this branch runs.
			if ( this.transform.position == this.goBackwardPosition )
			{
				// The blocker is checked again at the retreat target because another unit may have
				// moved onto the goal in the meantime.
				Point grid3 = gridConverter.ConvertGridPosition(this.transform.position);
				
				// ゴール地点で移動中の敵がいたら、移動する
				if ( IsMyChara() && IsSomeoneOnGridFromPlayerSide( grid3, this.pGoal ) ) {
					Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
					
					MoveIntterpution( escapePosition, this.transform.position, grid3, BaseController.GameSide.Player );
					SendGoBackWardEvent( escapePosition, this.transform.position );
					
					break;
				}
					
				// With no blocker the retreat ends in Idle, and the Idle search can pick a new
				// target on a later frame.
				ChangeStatus( BaseStatus.Idle );
				this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
			}
			break;
			
		// All six centering statuses share one behaviour: walk to the centre of the current grid,
		// then become Idle.
		case BaseStatus.MoveToCenterForAttackEnemy:
		case BaseStatus.MoveToCenterForAttackCastle:
		case BaseStatus.MoveToCenterForStay:
		case BaseStatus.MoveToCenterForAttackEnemyHeartMachine:
		case BaseStatus.MoveToCenterForBuildHeartMachine:
		case BaseStatus.MoveToCenterForStayEvent:

			// centerGridPosition is set by whoever entered the status, for example
			// MultiChangeStateToMoveToCenterForStay or MultiTrailEnemy.
			RotateWithSlerp( this.centerGridPosition, this.rotateSpeed * 2 );
			Move( this.centerGridPosition, this.GetRunSpeed(), deltaTime );
				
			if( IsMyOperationChara )
			{
				SendPositionToChaser( this.transform.position );
			}
				
			if ( this.transform.position == this.centerGridPosition )
			{
				Point grid4 = gridConverter.ConvertGridPosition(this.transform.position);
				
				// ゴール地点で移動中の敵がいたら、移動する
				if ( IsMyChara() && IsSomeoneOnGridFromPlayerSide( grid4, this.pGoal ) ) {
					Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
					
					MoveIntterpution( escapePosition, this.transform.position, grid4, BaseController.GameSide.Player );
					SendGoBackWardEvent( escapePosition, this.transform.position );
					
					break;
				}
					
				ChangeStatus( BaseStatus.Idle );
				this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
				// Units are ordered with the same grid as start and goal, which gathers them on
				// the character's grid.
				this.OrderPlayerUnitToMove( grid4, grid4, TouchType.Single );
			}
			break;

		// Entered after a target is chosen. If the target enemy is missing or dead the target and
		// its marker are cleared and the character returns to Idle.
		case BaseStatus.WaitAttackEnemy:
			Point current5 = gridConverter.ConvertGridPosition(this.transform.position);
			EnemyController ec = enemyManager.GetEnemyController( this.myParameter.GetTargetEnemyNo() );
			
			if ( ec == null || ec.isDead() )
			{
				this.myParameter.ClearTargetEnemyNo();
				ChangeStatus( BaseStatus.Idle );
				this.ClearTargetEffect();
				break;
			}
			
			// The owning client checks blockers and range; other clients move straight to
			// AttackEnemy, without checking range or blockers.
			if ( this.IsMyChara() )
			{
				// ゴール地点で移動中の敵がいたら、移動する
				if ( IsSomeoneOnGridFromPlayerSide( current5, this.pGoal, true ) ) {				
					Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
				
					MoveIntterpution( escapePosition, this.transform.position, current5, BaseController.GameSide.Player );
					SendGoBackWardEvent( escapePosition, this.transform.position );
					
					break;
				}
				
				// In range: the enemy position is stored in arrivalPosition and the attack starts.
				// Out of range: the character and attacking units go idle, the other clients are
				// told to stay, and the target marker is cleared.
				if ( this.IsTargetEnemyInAttackRange( this.transform.position, current5, (int)GetAttackRange(), GetRangeType(), myParameter.GetTargetEnemyNo() ) )
				{
					GameObject eneGO = enemyManager.GetEnemy( myParameter.GetTargetEnemyNo() );
					this.arrivalPosition = eneGO.transform.position;
					
					// The attack is started only when the body is not already playing it, so
					// re-entering this status mid-swing does not restart the animation or
					// StartAttackProc.
					if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
					{
						this.animationPlayer.CrossFade( AnimationType.Attack, 0.3f );
						this.StartAttackProc();
					}
			
					// AttackEnemy keeps facing the enemy and comes back here after each swing for
					// a fresh range check.
					ChangeStatus( BaseStatus.AttackEnemy );
				}
				else
				{
					ChangeStatus( BaseStatus.Idle );
					this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
					OrderAttackingEnemyUnitToIdle();
					SendStayToOthersEvent();
					this.ClearTargetEffect();
				}
			}
			else
			{
				// Non-owner path: the attack is shown right away without a range check.
				GameObject eneGO = enemyManager.GetEnemy( myParameter.GetTargetEnemyNo() );
				this.arrivalPosition = eneGO.transform.position;
				
				if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
			    {
				    this.animationPlayer.CrossFade( AnimationType.Attack, 0.3f );
				    this.StartAttackProc();
			    }
		
				ChangeStatus( BaseStatus.AttackEnemy );
			}
			break;
			
		// No range check here; unless a blocker forces a retreat, the attack starts in the same
		// frame.
		case BaseStatus.WaitAttackEnemyCastle:
			Point current1 = gridConverter.ConvertGridPosition(this.transform.position);
			
			// ゴール地点で移動中の敵がいたら、移動する
			if ( IsMyChara() && IsSomeoneOnGridFromPlayerSide( current1, this.pGoal, true ) ) {				
				Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
				
				MoveIntterpution( escapePosition, this.transform.position, current1, BaseController.GameSide.Player );
				SendGoBackWardEvent( escapePosition, this.transform.position );
				
				break;
			}
				
			if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
			{
				this.animationPlayer.CrossFade( AnimationType.Attack, 0.3f );
				this.StartAttackProc();
			}
			
			// Range is checked again in AttackEnemyCastle after each swing.
			ChangeStatus( BaseStatus.AttackEnemyCastle );
			break;
			
		// Same flow as the castle case, aimed at the heart machine stored by
		// MultiRunAttackHeartMachine or StartReservedHeartMachineAttack.
		case BaseStatus.WaitAttackEnemyHeartMachine:
			Point current2 = gridConverter.ConvertGridPosition(this.transform.position);
			
			// ゴール地点で移動中の敵がいたら、移動する
			if ( IsMyChara() && IsSomeoneOnGridFromPlayerSide( current2, this.pGoal, true ) ) {				
				Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
				
				MoveIntterpution( escapePosition, this.transform.position, current2, BaseController.GameSide.Player );
				SendGoBackWardEvent( escapePosition, this.transform.position );
				
				break;
			}
				
			if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
			{
				this.animationPlayer.CrossFade( AnimationType.Attack, 0.3f );
				this.StartAttackProc();
			}
			
			ChangeStatus( BaseStatus.AttackEnemyHeartMachine );
			break;
			

		// Unlike Move, the grid is updated from the position before this frame's step; the step
		// toward the waypoint follows, with triple rotation speed so the chase turns quickly.
		case BaseStatus.Trail:
			Point grid5 = this.UpdateGridPosition( this.transform.position );
			bool isChangeGrid5 = IsChangeGrid( grid5 );
			
			this.RotateWithSlerp( this.arrivalPosition, this.rotateSpeed * 3 );
			this.Move( this.arrivalPosition, this.GetRunSpeed(), deltaTime );
				
			if( IsMyOperationChara )
			{
				SendPositionToChaser( this.transform.position );
			}
				
			// ゴール地点で移動中の敵がいたら、移動する
			if ( IsMyChara() && isChangeGrid5 && IsSomeoneOnGridFromPlayerSide( grid5, this.pGoal ) ) {				
				Point escapePosition = GetTargetGridForEscape( this.transform.position, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player );
				
				MoveIntterpution( escapePosition, this.transform.position, grid5, BaseController.GameSide.Player );
				SendGoBackWardEvent( escapePosition, this.transform.position );
				
				break;
			}
				
			// 道なり先行移動の結果、ゴールについたらゴールのパネルの中央に移動する
			if ( this.transform.position == this.arrivalPosition )
			{
				// With a route left and no search running, the next waypoint is taken. Otherwise
				// the owner switches to TrailSearch to decide between attacking and re-chasing,
				// while other clients just go Idle.
				if ( this.ExistsRoot && !isSearchingRoot ) {
					UpdateArraivalPosition();
				}
				else
				{	
					if ( IsMyChara() )
					{
						this.ChangeStatus( BaseStatus.TrailSearch );
					}
					else
					{
						this.ChangeStatus( BaseStatus.Idle );
					}
					this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
				}
			}

			if ( this.IsMyChara() )
			{
				// Re-targets every searchTargetFrame frames: with searchTargetFrame 10 and the
				// counter reset to 1, frames 1 to 9 only count and the tenth recomputes the trail
				// grid.
				if ( this.searchTargetFrameCounter % this.searchTargetFrame == 0 )
				{
					Point? trailGrid = GetTrailTargetPoint( this.transform.position, grid5, myParameter.GetTargetEnemyNo(), GetRangeType(), (int)GetAttackRange(), BaseController.GameSide.Player );

					// A new route is requested only when no search is running and the best grid
					// has changed, so a standing target does not restart the route each time; the
					// new grid is then sent to the other clients.
					if ( trailGrid != null && !isSearchingRoot && myParameter.GetTrailTargetPoint() != (Point)trailGrid )
					{
						myParameter.SetTrailTargetPoint( (Point)trailGrid );
						UpdateStartAndGoalPosition( grid5, (Point)trailGrid );
						StartSearchPlayerRoute( grid5, (Point)trailGrid, TouchType.Single );
						
						SendUpdateTrailTargetEvent( (Point)trailGrid, this.transform.position );
					}
					searchTargetFrameCounter = 1;
				}
				else
				{
					searchTargetFrameCounter++;
				}
			}
			break;
			
		case BaseStatus.TrailSearch:
			// TrailSearch decides for the owner only; other clients wait for the resulting events.
			if ( IsMyChara() )
			{
				// Counts up to trailSearchFrame and resets to 1. With trailSearchFrame 5 the
				// decision runs on every fifth TrailSearch frame.
				if ( this.trailSearchCount >= this.trailSearchFrame )
				{
					Point myGrid = gridConverter.ConvertGridPosition( this.transform.position);
					this.trailSearchCount = 1;
					
					EnemyController eneController = enemyManager.GetEnemyController( myParameter.GetTargetEnemyNo() ); 
					
					// A dead or missing target ends the chase and clears the marker.
					if ( eneController == null || eneController.isDead() )
					{
						myParameter.ClearTargetEnemyNo();
						ChangeStatus( BaseStatus.Idle );
						this.ClearTargetEffect();
						break;
					}
					
					// 攻撃可能な位置にいたら、相手のほうを向き攻撃モーションで待機
					if ( IsTargetEnemyInAttackRange( this.transform.position, myGrid, (int)GetAttackRange(), GetRangeType(),  myParameter.GetTargetEnemyNo() ) )
					{
						// In range: the character waits in WaitAttackEnemy, where the attack
						// starts on the next frame, and the other clients are told which enemy it
						// attacks.
						ChangeStatus( BaseStatus.WaitAttackEnemy );
						
						this.animationPlayer.CrossFade(AnimationType.Idle, 0.17f);
						SendAttackEnemyEvent( myParameter.GetTargetEnemyNo(), this.transform.position );
					}
					else
					{
						// A new chase starts only when no route search is running. If trailGrid is
						// null, the status is still left at WaitStartTrail.
						if ( !isSearchingRoot ) {
							ChangeStatus( BaseStatus.WaitStartTrail );
							
							// The trail grid is a grid from which the target can be hit with the
							// current range type and attack range.
							Point? trailGrid = GetTrailTargetPoint( this.transform.position, myGrid, myParameter.GetTargetEnemyNo(), GetRangeType(), (int)GetAttackRange(), BaseController.GameSide.Player );
							
							if ( trailGrid != null )
							{
								myParameter.SetTrailTargetPoint( (Point)trailGrid );
								UpdateStartAndGoalPosition( myGrid, (Point)trailGrid );
								StartSearchPlayerRoute( myGrid, (Point)trailGrid, TouchType.Single );
								
								// The other clients get the same trail goal and start their own
								// route search from it.
								SendWaitStartTrailEvent( (Point)trailGrid, this.transform.position );
							}
						}
					}
				}
				else
				{
					// Counting happens only for the owner, because the whole case is inside the
					// ownership check.
					trailSearchCount++;
				}
			}
			break;
			
		// Keeps facing the target while the swing plays. When the swing ends, the range is checked
		// again: the owner continues through WaitAttackEnemy or stops, and other clients always
		// continue.
		case BaseStatus.AttackEnemy:
			EnemyController ec2 = enemyManager.GetEnemyController( myParameter.GetTargetEnemyNo() );
			
			if ( ec2 == null || ec2.isDead() )
			{
				// A target that died during the swing leads to WaitFinishAttackEnemy, which lets
				// the swing finish before the character returns to Idle.
				myParameter.ClearTargetEnemyNo();
				ChangeStatus( BaseStatus.WaitFinishAttackEnemy );
				this.ClearTargetEffect();
				break;
			}
			
			GameObject go = enemyManager.GetEnemy( myParameter.GetTargetEnemyNo() );
			RotateWithSlerp( go.transform.position, this.rotateSpeed );
				
			// Checked with IsPlaying rather than IsBodyPlaying, so the range check waits for the
			// whole attack animation.
			if ( !this.animationPlayer.IsPlaying( AnimationType.Attack ) )
			{
				Point current6 = gridConverter.ConvertGridPosition(this.transform.position);
				
				// Runs before GetAttackRange is read for the range check below.
				ResetAdditionalRange();
				
				if ( IsMyChara() )
				{
					if ( !IsTargetEnemyInAttackRange( this.transform.position, current6, (int)GetAttackRange(), GetRangeType(), myParameter.GetTargetEnemyNo() ) )
					{
						this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
						ChangeStatus( BaseStatus.Idle );
						// Out of range: units go idle as well, and the other clients are told to
						// stay at the current position.
						OrderUnitToIdle();
						SendStayToOthersEvent();
						this.ClearTargetEffect();
					}
					else
					{
						ChangeStatus( BaseStatus.WaitAttackEnemy );
						// In range: the next swing starts through WaitAttackEnemy and idle units
						// join the attack.
						OrderIdleUnitToAttackEnemy( myParameter.GetTargetEnemyNo() );
					}
				}
				else
				{
					ChangeStatus( BaseStatus.WaitAttackEnemy );
					OrderIdleUnitToAttackEnemy( myParameter.GetTargetEnemyNo() );
				}
			}
			break;
			
		case BaseStatus.AttackEnemyCastle:
			
			// A destroyed enemy castle also leads to WaitFinishAttackEnemy, the same wait status
			// used for enemies.
			if ( !IsCastleAlive( BattleSide.Enemys ) )
			{
				ChangeStatus( BaseStatus.WaitFinishAttackEnemy );
				this.ClearTargetEffect();
				break;
			}
			
			// The castle position comes from castleManager each frame.
			this.RotateWithSlerp( this.castleManager.GetCastlePosition(BattleSide.Enemys), this.rotateSpeed );
			
			if ( !this.animationPlayer.IsPlaying( AnimationType.Attack ) )
			{
				Point current7 = this.gridConverter.ConvertGridPosition(this.transform.position);
				
				this.ResetAdditionalRange();
				
				if ( this.IsMyChara() )
				{
					// Only the owner checks range; other clients repeat the attack until an event
					// changes their status.
					if ( !this.IsEnemyCastleInAttackRange( this.transform.position, current7, (int)this.GetAttackRange() ) )
					{
						this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
						ChangeStatus( BaseStatus.Idle );
						OrderUnitToIdle();
						SendStayToOthersEvent();
						this.ClearTargetEffect();
					}
					else
					{
						ChangeStatus( BaseStatus.WaitAttackEnemyCastle );
						OrderIdleUnitToAttackCastle( BattleSide.Enemys );
					}
				}
				else
				{
					ChangeStatus( BaseStatus.WaitAttackEnemyCastle );
					OrderIdleUnitToAttackCastle( BattleSide.Enemys );
				}
			}
			break;
			
		case BaseStatus.AttackEnemyHeartMachine:
			// A destroyed heart machine ends the attack, also through WaitFinishAttackEnemy.
			if(!this.IsEnemyHeartMachineAlive(this.myParameter.GetTargetHeartNo()))
			{
				ChangeStatus( BaseStatus.WaitFinishAttackEnemy );
				this.ClearTargetEffect();
				break;
			}
			
			// Faces the heart machine looked up by the stored target number each frame.
			this.RotateWithSlerp( this.enemysHeartMachineManager.GetHeartMachine(this.myParameter.GetTargetHeartNo()).transform.position, this.rotateSpeed );
			
			if ( !this.animationPlayer.IsPlaying( AnimationType.Attack ) )
			{
				Point current8 = this.gridConverter.ConvertGridPosition(this.transform.position);
				
				this.ResetAdditionalRange();
				
				if ( this.IsMyChara() )
				{
					// The range check uses the heart machine target number, and its result picks
					// the same two outcomes as the enemy and castle cases.
					if ( !this.IsTargetEnemyHeartMachineInAttackRange( this.transform.position, current8, (int)this.GetAttackRange(), this.GetRangeType(), this.myParameter.GetTargetHeartNo()) )
					{
						this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
						ChangeStatus( BaseStatus.Idle );
						OrderUnitToIdle();
						SendStayToOthersEvent();
						this.ClearTargetEffect();
					}
					else
					{
						ChangeStatus( BaseStatus.WaitAttackEnemyHeartMachine );
						OrderIdleUnitToAttackHeartMachine( this.myParameter.GetTargetHeartNo() );
					}
				}
				else
				{
					ChangeStatus( BaseStatus.WaitAttackEnemyHeartMachine );
					OrderIdleUnitToAttackHeartMachine( this.myParameter.GetTargetHeartNo() );
				}
			}
			break;
			

		case BaseStatus.WaitFinishAttackEnemy:
			// Waits until the swing body animation ends before leaving the attack.
			if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
			{
				//攻撃対象が中央から移動してしまっていたら、戻る
				if ( enemyManager.IsDeadEnemy( myParameter.GetLastAttackEnemyNo() ) )
				{
					// If the last attacked enemy died, the character walks back to pGoal when it
					// stands elsewhere and sends the same move to the other clients; it then
					// becomes Idle in either case.
					Point current9 = gridConverter.ConvertGridPosition(this.transform.position);
					if ( current9 != this.pGoal )
					{
						this.StartSearchPlayerRoute( current9, this.pGoal, TouchType.Single );
						this.SendTapForMoveEvent( TouchType.Single, this.pGoal, this.transform.position );
					}
				}
				
				ChangeStatus( BaseStatus.Idle );
				this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
			}
			break;
			
		case BaseStatus.WaitFinishAttackEnemyCastle:
			// After the last swing, a surviving enemy castle returns the character to Idle;
			// otherwise the game enters its end wait.
			if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
			{
				if(IsCastleAlive( BattleSide.Enemys ))
				{
						ChangeStatus( BaseStatus.Idle );
						this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
				}
				else
				{
					// 相手に拠点がなかったら勝ち
					 ChangeStateToWaitGameEnd();
					this.ClearTargetEffect();
				}
			}
			break;
			
		case BaseStatus.WaitFinishAttackEnemyHeartMachine:
			if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Attack ) )
			{
				// The target marker is cleared only when the heart machine is gone; the character
				// returns to Idle in both cases.
				if ( !this.IsEnemyHeartMachineAlive(this.myParameter.GetTargetHeartNo()) )
				{
					this.ClearTargetEffect();
				}
				
				ChangeStatus( BaseStatus.Idle );
				this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
			}
			break;
			
		case BaseStatus.WaitDead:
			
			// Death runs in two stages: first the Die animation finishes, then deadWaitCount
			// counts frames up to deadWaitFrame. With deadWaitFrame 30 and the count reset to 1 by
			// ProcDead, ProcDead runs on the thirtieth frame after the animation.
			if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Die ) )
			{
				if ( this.deadWaitCount >= this.deadWaitFrame )
				{
					this.ProcDead();
				}
				else
				{
					this.deadWaitCount++;
				}
			}
			break;

		case BaseStatus.Building:
			
			//フォーカスを合わせる
			RotateWithSlerp(myParameter.GetBuildingHeartPosition(), rotateSpeed);
			
			//設置が終っているかチェック
			HeartMachineParameter param = playerHeartMachineManager.GetHeartMachineParameter( myParameter.GetBuildingHeartNo() );
			
			// A missing parameter is treated like a finished build, so the character never stays
			// in Building for a heart machine that no longer exists.
			if( param == null || param.BuildState == HeartMachineController.State.Completed )
			{
				ChangeStatus(BaseStatus.Idle);
				animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
				
				SwitchShowWeapon( true, BaseController.GameSide.Player );
				// Set before the next frame's ChangeStateCommonProc, which otherwise would send a
				// pause for a build that has already completed.
				isCompletedBuildHeartMachine = true;
				
				// The build effect is stopped by the index stored when the build started.
				effectManager.StopEffect(BuildEffect, myParameter.GetBuildingEffectIndex());
				this.ClearTargetEffect();
			}
			break;

		case BaseStatus.OpenSkill:
			// Waits for the looping skill animation to report its end before restoring the
			// character.
			if ( this.animationPlayer.IsLoopAnimationEnd( AnimationType.Skill ) )
			{
				bool isBackToCenterOfGrid = false;
				// Movement resumes only for the current operated character that was moving when
				// the skill opened, and only while LastWinSide is still Unknown, so no move starts
				// after the battle is decided.
				if ( IsMyOperationChara && this.myParameter.GetContinueMoveAfterSkill() && StaticGameVarbs.LastWinSide == BattleSide.Unknown )
				{
					this.myParameter.SetContinueMoveAfterSkill( false );
					Point currentGrid = this.gridConverter.ConvertGridPosition( this.transform.position );

					// The map's Y coordinate is used as the world z coordinate, which is why ty
					// goes into the third component below.
					float tx = this.gridMap.GetGridCenterPositionX( currentGrid.x );
					float ty = this.gridMap.GetGridCenterPositionY( currentGrid.y );

					// Off the goal grid, the route to pGoal restarts and is sent to the other
					// clients with the skill variant of the move event.
					if ( currentGrid != this.pGoal )
					{
						this.StartSearchPlayerRoute( currentGrid, this.pGoal, TouchType.Single );
						SendMoveAfterOpenSkillEvent( TouchType.Single, this.pGoal, this.transform.position );
					}
					else if ( currentGrid == this.pGoal )
					{
						// On the goal grid but off its centre, centering is requested after the
						// skill cleanup; the current height is kept so only x and z are compared.
						if ( this.transform.position != new Vector3( tx, this.transform.position.y, ty ) )
						{
							isBackToCenterOfGrid = true;
						}
					}
				}

				// Cleanup comes before the status change so the camera, blackout and weapon are
				// restored before the character moves or idles.
				this.FinishSkillProc();
				
				if ( IsMyOperationChara && isBackToCenterOfGrid )
				{
					// This helper may choose a neighbouring grid instead if the current grid is
					// occupied.
					RunChangeStateToMoveToCenterForStayEvent( this.transform.position );
				}
				else
				{
					ChangeStatus( BaseStatus.Idle );
				}
			}
			break;
			
		case BaseStatus.OpenPandoraBox:
			// Only the owner watches for the end of the opening. When the box reports finished, a
			// cancel event is sent once, guarded by sendFinishOpenEvent, and the opening effect is
			// removed.
			if ( this.IsMyChara() && this.pandoraBoxManager.IsFinishedOpen( this.myParameter.GetOpeningBoxId() ) )
			{
				if( !this.sendFinishOpenEvent )
				{
					ChangeStatus( BaseStatus.Idle );
					this.SendCancelOpenPandoraBoxEvent( this.myParameter.GetOpeningBoxId(), this.transform.position );
					this.CancelOpenPandoraBoxEffect();
					// Setting the flag stops ChangeStateCommonProc from sending a second cancel
					// when it sees the status leave OpenPandoraBox.
					this.sendFinishOpenEvent = true;
				}
			}
			else if ( this.pandoraBoxManager.IsExists( this.myParameter.GetOpeningBoxId() ) )
			{
				// While the box exists, every client turns the character toward it.
				Vector3 boxPosition = this.pandoraBoxManager.GetPandoraBoxPosition( this.myParameter.GetOpeningBoxId() );
				this.RotateWithSlerp( boxPosition, this.rotateSpeed );
			}
			break;
			
		// This case uses Status rather than BaseStatus. Once neither lose animation is playing,
		// Lose2 is started, so Lose1 plays to its end and Lose2 then repeats.
		case Status.LOSE_READY:
			if ( !this.animationPlayer.IsPlaying( AnimationType.Lose1 ) && !this.animationPlayer.IsPlaying( AnimationType.Lose2 ) )
			{
			    this.animationPlayer.CrossFade( AnimationType.Lose2, 0.3f );
			}
			break;
			
		case BaseStatus.WaitGameEnd:
			break;
		}


		// Throttles route searches: isSearchingRoot stays set until the counter hits a multiple of
		// searchWaitFrame. With searchWaitFrame 3 and the counter at 1, it counts 1, 2 and clears
		// on the third frame, and Trail, TrailSearch and LateUpdate hold back new moves until
		// then.
		if ( this.isSearchingRoot )
		{
			if ( this.searchRootFrameCount % this.searchWaitFrame == 0 )
			{
				this.searchRootFrameCount = 1;
				this.isSearchingRoot = false;
			}
			else
			{
				this.searchRootFrameCount++;
			}
		}
		
		// Touch state lasts one frame; taps arriving later are handled on the next frame.
		this.touchType = TouchType.None;
		this.isTouched = false;

		// The weapon trail ends with a 0.5 fade whenever the attack animation is not playing.
		if( !this.animationPlayer.IsPlaying( AnimationType.Attack ) )
		{
		if ( m_weaponTrail != null && m_weaponTrail.IsActive() )
			{
				EndTrail( 0.5f );
			}

		}

		//スキルをドラッグして開いた時のカウント更新
		this.UpdateDragedForSkillCounter();
	}
	
	/// <summary>
	/// Starts moves requested by touches. Unity calls LateUpdate after every Update, so statuses
	/// set in DoUpdate this frame are already visible. Nothing is started while a route search is
	/// still being throttled.
	/// </summary>
	private void LateUpdate()
	{
		if ( !isSearchingRoot )
		{
			// 移動できない状態の敵のグリッド補正
			Point currentPoint = gridConverter.ConvertGridPosition(this.transform.position);
				
			// At most one queued touch is taken per frame; further touches wait in touchQueue.
			TouchType touchType = TouchType.None;
			if ( this.touchQueue.Count > 0 )
			{
				touchType = (TouchType)this.touchQueue.Dequeue();
				// A queued Single is handled as Double here, so a dequeued tap starts the forced
				// move variant in the statuses below.
				if ( touchType == TouchType.Single )
				{
					touchType = TouchType.Double;
				}
			}

			switch( this.currentStatus )
			{
			case BaseStatus.Idle:
			case BaseStatus.GoBackward:
			case BaseStatus.Building:
			case BaseStatus.OpenPandoraBox:
			case BaseStatus.WaitForceMove:
				// Every move needs ExistsRoot, so a touch dequeued before its route exists is
				// dropped rather than kept.
				if ( touchType == TouchType.Double && this.ExistsRoot )
				{
					// Units are ordered first, then the status is changed and the first waypoint
					// is loaded into arrivalPosition, which the Move and ForceMove cases steer
					// toward.
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					ChangeStatus( BaseStatus.ForceMove );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run,rotateTime );
				}
				else if ( touchType == TouchType.Single && this.ExistsRoot )
				{
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					ChangeStatus( BaseStatus.Move );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, rotateTime );
				}
				break;
				
			case BaseStatus.WaitStartTrail:
				// Any touch type starts the trail once its route is ready.
				if ( (int)touchType != 0 && this.ExistsRoot )
				{
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					ChangeStatus( BaseStatus.Trail );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, 0.3f );
				}
				break;
				
			case BaseStatus.Move:
				// A Double during a normal move upgrades it to a forced move toward the new pGoal.
				if ( touchType == TouchType.Double && this.ExistsRoot )
				{
					OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					this.ChangeStatus( BaseStatus.ForceMove );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, rotateTime );
				}
				else if ( touchType == TouchType.Single && this.ExistsRoot )
				{
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, rotateTime );
				}
				break;
				
			case BaseStatus.ForceMove:
				// Any touch re-routes a forced move; a Single also drops it back to a normal Move.
				if ( (int)touchType != 0 && this.ExistsRoot )
				{
					if ( touchType == TouchType.Single )
					{
						this.ChangeStatus( BaseStatus.Move );
					}
					
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, rotateTime );
				}
				break;
				
			// Only a Double breaks off an attack. The attack span counters restart at 1 so a later
			// attack starts its timing from scratch.
			case BaseStatus.WaitAttackEnemy:
			case BaseStatus.AttackEnemy:
			case BaseStatus.WaitFinishAttackEnemy:
			case BaseStatus.WaitAttackEnemyCastle:
			case BaseStatus.AttackEnemyCastle:
			case BaseStatus.WaitFinishAttackEnemyCastle:
			case BaseStatus.WaitFinishAttackEnemyHeartMachine:
			case BaseStatus.WaitAttackEnemyHeartMachine:
			case BaseStatus.AttackEnemyHeartMachine:
			case BaseStatus.MoveToAttackEnemy:
				if ( touchType == TouchType.Double && this.ExistsRoot )
				{
					this.attackEnemySpanFrameCount = 1;
					this.attackCastleSpanFrameCount = 1;
					this.attackHeartMachineSpanFrameCount = 1;
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					this.ChangeStatus( BaseStatus.ForceMove );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, rotateTime );
				}
				break;
				
			case BaseStatus.Trail:
			case BaseStatus.TrailSearch:
				// During a trail, a Single changes to Move and a Double to ForceMove; other touch
				// types keep the Trail status but still take the new route.
				if ( (int)touchType != 0 && this.ExistsRoot )
				{
					if ( touchType == TouchType.Single )
					{
						this.ChangeStatus( BaseStatus.Move );
					}
					else if ( touchType == TouchType.Double )
					{
						this.ChangeStatus( BaseStatus.ForceMove );
					}
					
					this.OrderPlayerUnitToMove( currentPoint, this.pGoal, touchType );
					this.UpdateArraivalPosition();
					this.animationPlayer.CrossFade( AnimationType.Run, 0.3f );
				}
				break;
			}
		}
		else
		{
			// While a search is throttled, the trail keeps its run animation playing so the
			// character does not freeze while waiting for the route.
			switch( this.currentStatus )
			{
			case BaseStatus.WaitStartTrail:
				break;
				
			case BaseStatus.Trail:
				if ( !this.animationPlayer.IsBodyPlaying( AnimationType.Run ) ) {
					this.animationPlayer.CrossFade( AnimationType.Run, 0.17f );
				}
		
				break;
			}
		}
	}

	/// <summary>
	/// Cleanup for leaving a status. The else-if chain runs at most one branch per frame, in this
	/// priority: unfinished build, pandora opening, skill, attack sound.
	/// </summary>
	protected void ChangeStateCommonProc()
	{
		// Leaving Building before the build completes sends a pause so the master stops
		// the build.
		if ( IsMyChara() && currentStatus != BaseStatus.Building && this.commonFlagStartBuilding  && !this.isCompletedBuildHeartMachine ) {
			// The flag is cleared first so the pause is sent only once for one interrupted build.
			this.commonFlagStartBuilding = false;
			
			this.SendPauseBuildHeartEvent();
			SwitchShowWeapon( true, BaseController.GameSide.Player );
		}
		else if ( IsMyChara() && this.tempCurrentStatus == BaseStatus.OpenPandoraBox && this.currentStatus != BaseStatus.OpenPandoraBox && this.commonFlagStartOpening )
		{
			// When the finish or cancel event has already been sent, the opening is left alone and
			// commonFlagStartOpening stays set.
			if ( !sendFinishOpenEvent ){
				this.commonFlagStartOpening = false;
			
				// A box id above -1 means an opening is recorded; the cancel is applied locally,
				// sent to the other clients, and the effect and weapon are restored.
				if ( this.myParameter.GetOpeningBoxId() > -1 ){
					this.pandoraBoxManager.CancelOpen( this.myParameter.GetOpeningBoxId() );
					SendCancelOpenPandoraBoxEvent( this.myParameter.GetOpeningBoxId(), this.transform.position );
					this.CancelOpenPandoraBoxEffect();
					SwitchShowWeapon( true, BaseController.GameSide.Player );
				}
			}
		}
		else if ( BaseStatus.IsOpeningSkill( this.tempCurrentStatus ) && this.currentStatus != BaseStatus.Idle )
		{
			// Leaving a skill for Idle is excluded because the OpenSkill case and
			// MultiMoveAfterOpenSkill call FinishSkillProc before setting Idle.
			this.FinishSkillProc();
		}
		else if ( BaseStatus.IsAttackingEnemySide( this.tempCurrentStatus ) && !BaseStatus.IsAttackingEnemySide( this.currentStatus ) )
	    {
		    // The swing sound and attack effect are stopped only if a swing sound was started, and
		    // the flag is cleared so this runs once.
		    if ( this.commonFlagStartPlaySwingSe )
		    {
			    this.commonFlagStartPlaySwingSe = false;
			    this.StopSound();
			    this.HideAttackEffectSelf();
			}
		}
	}
	
	/// <summary>
	/// Nothing is sent when this client is alone in the room; the local move has already happened.
	/// </summary>
	public void SendTapForMoveEvent( TouchType type, Point goal, Vector3 position )
	{
		if ( !photonManager.IsOnlyMe() )
		{
			photonManager.SendTapForMoveEvent( myNo, type, goal.x, goal.y, position.x, position.z );
		}
	}
	
	public void SendMoveAfterOpenSkillEvent( TouchType type, Point goal, Vector3 position )
	{
		if ( !photonManager.IsOnlyMe() )
		{
			// Carries BattleSide.Player so the receiver knows which side the moving character is
			// on.
			photonManager.SendMoveAfterOpenSkillEvent( myNo, type, goal.x, goal.y, position.x, position.z, BattleSide.Player );
		}
	}
	
	private void SendTrailEnemyEvent( int enemyNo, Point goal, Vector3 position )
	{
		if ( !photonManager.IsOnlyMe() )
		{
			// Carries the enemy number with the chase goal so other clients can set the same
			// target.
			photonManager.SendTrailEnemyEvent( myNo, enemyNo, goal.x, goal.y, position.x, position.z );
		}
	}

	private void SendWaitStartTrailEvent( Point goal, Vector3 position )
	{
		if ( !photonManager.IsOnlyMe() )
		{
			// Sent by TrailSearch, the counterattack path and RunAttackEnemy after a local route
			// search starts.
			photonManager.SendWaitStartTrailEvent( myNo, goal.x, goal.y, position.x, position.z, 0 );
		}
	}
	
	private void SendGoBackWardEvent( Point goal, Vector3 position )
	{
		if ( !photonManager.IsOnlyMe() )
		{
			// Carries the escape grid chosen by GetTargetGridForEscape.
			photonManager.SendGoBackWardEvent( myNo, goal.x, goal.y, position.x, position.z );
		}
	}
	
	/// <summary>
	/// Summons always go through the master client.
	/// </summary>
	private void SendSummonEvent()
	{
		SendSummonEventToMaster();
	}
	
	private void SendSummonEventToMaster()
	{
		photonManager.SendSummonEventToMaster( myNo );
	}
	
	private void SendSummonEventToAll()
	{
		photonManager.SendSummonEventToAll( myNo );
	}
	
	private void SendStrayHeartTap01Event( TouchType type, Point tapPoint, Vector3 position, Point grid )
	{
		// Only a cost shortage blocks the tap: it shows an alert for this character and sends
		// nothing. Any other result is passed on, the master broadcasting to all and other clients
		// asking the master.
		if ( CanBuildHeart( grid, tapPoint ) == HeartBuildResult.CostShortage)
		{
			sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.HeartIsNotEnough, myNo );
			return;
		}
		
		if ( photonManager.IsMeMasterClient() )
		{
			photonManager.SendStrayHeartTap01EventToAll( myNo, type, tapPoint.x, tapPoint.y, position.x, position.z, BattleSide.Player );
		}
		else
		{
			photonManager.SendStrayHeartTap01EventToMaster( myNo, type, tapPoint.x, tapPoint.y, position.x, position.z, BattleSide.Player );
		}
	}
	
	private void SendBuildStrayHeartEvent( TouchType type, Point tapPoint, Vector3 position, Point grid )
	{
		// Same cost gate as the stray heart tap, but the build request always goes to the master.
		if ( CanBuildHeart( grid, tapPoint ) == HeartBuildResult.CostShortage )
		{
			sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.HeartIsNotEnough, myNo );
			return;
		}
		
		SendBuildStrayHeartEventToMaster( type, tapPoint, position );
	}
	
	private void SendBuildStrayHeartEventToMaster( TouchType type, Point tapPoint, Vector3 position )
	{
		photonManager.SendBuildStrayHeartEventToMaster( myNo, type, tapPoint.x, tapPoint.y, position.x, position.z );
	}
	
	/// <summary>
	/// Pauses always go to the master client.
	/// </summary>
	private void SendPauseBuildHeartEvent()
	{
		SendPauseBuildHeartEventToMaster();
	}
	
	private void SendPauseBuildHeartEventToMaster()
	{
		photonManager.SendPauseBuildHeartEventToMaster( myNo, 0 );
	}
	
	private void SendPauseBuildHeartEventToAll()
	{
		
	}

	/// <summary>
	/// Goes to the other clients; this client has already switched status in MultiRunAttackCastle.
	/// </summary>
	private void SendAttackEnemyCastleEvent( Vector3 position )
	{
		photonManager.SendAttackEnemyCastleEventToOthers( myNo, position.x, position.z );
	}
	
	private void SendAttackEnemyCastleEventToMaster( Vector3 position )
	{
		photonManager.SendAttackEnemyCastleEventToMaster( myNo, position.x, position.z );
	}
	
	private void SendAttackEnemyCastleEventToAll( Vector3 position )
	{
		photonManager.SendAttackEnemyCastleEventToAll( myNo, position.x, position.z );
	}
	
	
	/// <summary>
	/// The master client applies the swap everywhere with one broadcast; other clients ask the
	/// master.
	/// </summary>
	private void SendSwapStatusToAttackEnemyCastleEvent( Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			SendSwapStatusToAttackEnemyCastleEventToAll( position );
		}
		else
		{
			SendSwapStatusToAttackEnemyCastleEventToMaster( position );
		}
	}
	
	private void SendSwapStatusToAttackEnemyCastleEventToMaster( Vector3 position )
	{
		photonManager.SendSwapStatusToAttackEnemyCastleToMaster( position.x, position.z );
	}
	
	private void SendSwapStatusToAttackEnemyCastleEventToAll( Vector3 position )
	{
		photonManager.SendSwapStatusToAttackEnemyCastleToAll( myNo, position.x, position.z );
	}
	
	/// <summary>
	/// Same master or non-master routing as the castle swap, carrying the heart machine number.
	/// </summary>
	private void SendSwapStatusToAttackEnemyHeartMachineEvent( int heartNo, Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			SendSwapStatusToAttackEnemyHeartMachineToAll( heartNo, position );
		}
		else
		{
			SendSwapStatusToAttackEnemyHeartMachineToMaster( heartNo, position );
		}
	}
	
	private void SendSwapStatusToAttackEnemyHeartMachineToMaster( int heartNo, Vector3 position )
	{
		photonManager.SendSwapStatusToAttackEnemyHeartMachineToMaster( myNo, heartNo, position.x, position.z );
	}
	
	private void SendSwapStatusToAttackEnemyHeartMachineToAll( int heartNo, Vector3 position )
	{
		photonManager.SendSwapStatusToAttackEnemyHeartMachineToAll( myNo, heartNo, position.x, position.z );
	}
	
	/// <summary>
	/// Goes to the other clients, because RunAttackHeartMachine has already switched this client.
	/// </summary>
	private void SendAttackEnemyHeartMachineEvent( int heartNo, Vector3 position )
	{
		SendAttackEnemyHeartMachineEventToOthers( heartNo, position );
	}
	
	private void SendAttackEnemyHeartMachineEventToOthers( int heartNo, Vector3 position )
	{
		photonManager.SendAttackEnemyHeartMachineEventToOthers( myNo, heartNo, position.x, position.z );
	}
	
	private void SendAttackEnemyHeartMachineEventToMaster( int heartNo, Vector3 position )
	{
		photonManager.SendAttackEnemyHeartMachineEevntToMaster( myNo, heartNo, position.x, position.z );
	}
	
	private void SendAttackEnemyHeartMachineEventToAll( int heartNo, Vector3 position )
	{
		photonManager.SendAttackEnemyHeartMachineEventToAll( myNo, heartNo, position.x, position.z );
	}
	
	/// <summary>
	/// The second enemy tap follows the same routing and tags the tap with BattleSide.Player.
	/// </summary>
	private void SendEnemyTap02Event( int enemyNo, Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			photonManager.SendEnemyTap02EventToAll( myNo, enemyNo, position.x, position.z, BattleSide.Player );
		}
		else
		{
			photonManager.SendEnemyTap02EventToMaster( myNo, enemyNo, position.x, position.z, BattleSide.Player );
		}
	}
	
	
	/// <summary>
	/// Castle tap 02 routing matches the enemy tap 02 routing.
	/// </summary>
	private void SendEnemyCastleTap02Event( Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			photonManager.SendEnemyCastleTap02EventToAll( myNo, position.x, position.z, BattleSide.Player );
		}
		else
		{
			photonManager.SendEnemyCastleTap02EventToMaster( myNo, position.x, position.z, BattleSide.Player );
		}
	}
	
	/// <summary>
	/// Heart machine tap 02 routing matches the enemy tap 02 routing.
	/// </summary>
	private void SendTapHeartMachineEvent02Event( int heartNo, Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			photonManager.SendTapHeartMachineEvent02EventToAll( myNo, position.x, position.z, heartNo, BattleSide.Player );
		}
		else
		{
			photonManager.SendTapHeartMachineEvent02EventToMaster( myNo, position.x, position.z, heartNo, BattleSide.Player );
		}
	}
	
	/// <summary>
	/// Sent to the other clients after this client has entered the attack itself.
	/// </summary>
	private void SendAttackEnemyEvent( int enemyNo, Vector3 position )
	{
		photonManager.SendAttackEnemyEventToOthers( myNo, enemyNo, position.x, position.z );
	}
	
	private void SendAttackEnemyEventToMaster( int enemyNo, Vector3 position )
	{
		photonManager.SendAttackEnemyEventToMaster( myNo, enemyNo, position.x, position.z );
	}
	
	private void SendAttackEnemyEventToAll( int enemyNo, Vector3 position )
	{
		photonManager.SendAttackEnemyEventToAll( myNo, enemyNo, position.x, position.z );
	}
	
	
	/// <summary>
	/// Enemy swap routing matches the castle and heart machine swap routing.
	/// </summary>
	private void SendSwapStatusToAttackEnemy( int enemyNo, Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			SendSwapStatusToAttackEnemyToAll( enemyNo, position );
		}
		else
		{
			SendSwapStatusToAttackEnemyToMaster( enemyNo, position );
		}
	}
	
	private void SendSwapStatusToAttackEnemyToMaster( int enemyNo, Vector3 position )
	{
		photonManager.SendSwapStatusToAttackEnemyEventToMaster( myNo, enemyNo, position.x, position.z );
	}
	
	private void SendSwapStatusToAttackEnemyToAll( int enemyNo, Vector3 position )
	{
		photonManager.SendSwapStatusToAttackEnemyEventToAll( myNo, enemyNo, position.x, position.z );
	}
	
	/// <summary>
	/// Counterattack routing matches the swap routing: broadcast from the master, otherwise a
	/// request to the master.
	/// </summary>
	private void SendCounterAttackEnemyEvent( int enemyNo, Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			SendCounterAttackEnemyEventToAll( enemyNo, position );
		}
		else
		{
			SendCounterAttackEnemyEventToMaster( enemyNo, position );
		}
	}
	
	private void SendCounterAttackEnemyEventToMaster( int enemyNo, Vector3 position )
	{
		photonManager.SendCounterAttackEnemyEventToMaster( myNo, enemyNo, position.x, position.z );
	}
	
	private void SendCounterAttackEnemyEventToAll( int enemyNo, Vector3 position )
	{
		photonManager.SendCounterAttackEnemyEventToAll( myNo, enemyNo, position.x, position.z );
	}
	
	/// <summary>
	/// Castle damage is sent to the master client.
	/// </summary>
	private void SendDamageEnemyCastleEvent( int damage )
	{
		SendDamageEnemyCastleEventToMaster( damage );
	}
	
	private void SendDamageEnemyCastleEventToMaster( int damage )
	{
		photonManager.SendDamageEnemyCastleEventToMaster( myNo, damage );
	}
	
	private void SendDamageEnemyCastleEventToAll( int damage )
	{
	}
	
	/// <summary>
	/// Heart machine damage is sent to the master client with the target number.
	/// </summary>
	private void SendDamageEnemyHeartMachineEvent( int heartNo, int damage )
	{
		this.SendDamageEnemyHeartMachineEventToMaster( heartNo, damage );
	}
	
	private void SendDamageEnemyHeartMachineEventToMaster( int heartNo, int damage )
	{
		photonManager.SendDamageEnemyHeartMachineEventToMaster( myNo, heartNo, damage );
	}
	
	private void SendDamageEnemyHeartMachineEventToAll( int heartNo, int damage )
	{
	}
	
	/// <summary>
	/// Enemy damage beans go to the master client.
	/// </summary>
	private void SendDamageEnemyEvent( int enemyNo, BaseController.DamageInfoBean damageBean )
	{
		SendDamageEnemyEventToMaster( enemyNo, damageBean );
	}
	
	private void SendDamageEnemyEventToMaster( int enemyNo, BaseController.DamageInfoBean damageBean )
	{
		photonManager.SendDamageEnemyEventToMaster( myNo, enemyNo, damageBean );
	}
	
	private void SendDamageEnemyEventToOther( int enemyNo, BaseController.DamageInfoBean damageBean )
	{
		photonManager.SendDamageEnemyEventToOthers( myNo, enemyNo, damageBean );
	}
	
	
	/// <summary>
	/// enemyNos is a comma-separated list built by the skill damage handlers; the master
	/// broadcasts, others send to the master.
	/// </summary>
	private void SendDirectDamageEnemyEvent( string enemyNos, int damage )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			photonManager.SendDirectDamageEnemyEventToAll( myNo, enemyNos, damage, string.Empty, string.Empty );
		}
		else
		{
			photonManager.SendDirectDamageEnemyEventToMaster( myNo, enemyNos, damage, string.Empty, string.Empty );
		}
	}
	
	/// <summary>
	/// Revive routing: the master broadcasts the respawn grid to everyone, others ask the master.
	/// </summary>
	private void SendPlayerReviveEvent( Point respawn )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			SendPlayerReviveEventToAll( respawn );
		}
		else
		{
			SendPlayerReviveEventToMaster( respawn );
		}
	}
	
	private void SendPlayerReviveEventToMaster( Point respawn )
	{
		photonManager.SendPlayerReviveEventToMaster( myNo, respawn.x, respawn.y );
	}
	
	private void SendPlayerReviveEventToAll( Point respawn )
	{
		// The broadcast also carries this client's Photon id.
		photonManager.SendPlayerReviveEventToAll( photonManager.GetID(), myNo, respawn.x, respawn.y );
	}
	
	private void SendGotDamageEvent( int fromNo, WeaponParameter.AttackType attackType, int attack, int attackNum, float attackBonusRate, float attackSkillRate, float defenseSkillRate )
	{
		photonManager.SendGetDamageEvent( fromNo, attackType, attack, attackNum, attackBonusRate, attackSkillRate, defenseSkillRate );
	}
	
	/// <summary>
	/// Sends the character damage together with the per-unit damage dictionary.
	/// </summary>
	private void SendGotDamageModEvent( int fromNo, int totalCharaDamage, Dictionary<int, int> unitDamageDict )
	{
		photonManager.SendGetDamageModEvent( myNo, fromNo, totalCharaDamage, unitDamageDict );
	}
	
	private void SendUpdateTrailTargetEvent( Point goal, Vector3 position )
	{
		// The trail update carries the current target enemy number.
		photonManager.SendUpdateTrailTargetEvent( myNo, goal.x, goal.y, position.x, position.z, myParameter.GetTargetEnemyNo() );
	}
	
	private void SendDeadEvent()
	{
		photonManager.SendDeadEvent( myNo );
	}
	
	/// <summary>
	/// In PvP the summon is sent without the loose ownership check; in other modes only the owning
	/// client sends it. When CanSummon fails, a heart shortage alert takes precedence over the size
	/// alert, and if neither check fails no alert is shown.
	/// </summary>
	protected override void SummonUnit()
	{
		if( StaticGameVarbs.BattleMode == BattleMode.PvP )
		{
			if ( this.CanSummon() )
			{
				SendSummonEvent();
			}
			else if ( !this.IsEnoughCost() )
			{
				this.sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.HeartIsNotEnough, this.myNo );
			}
			else if ( !this.IsEnoughSize() )
			{
				this.sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.CanNotSummonAnyMore, this.myNo );
			}
		}
		else
		{
			if ( IsMyChara() )
			{
				if ( this.CanSummon() )
				{
					SendSummonEvent();
				}
				else if ( !this.IsEnoughCost() )
				{
					this.sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.HeartIsNotEnough, this.myNo );
				}
				else if ( !this.IsEnoughSize() )
				{
					this.sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.CanNotSummonAnyMore, this.myNo );
				}
			}
		}
			
	}
	
	/// <summary>
	/// Runs a stray-heart build reserved earlier. It passes the touchType field, which holds this
	/// frame's tap type or None, because DoUpdate clears it each frame.
	/// </summary>
	protected bool StartReservedHeartMachineBuild(Vector3 position, Point current)
	{
		if(myParameter.GetForceMoveToStrayHeartGoal() != null)
		{
			// The reserved build runs only if the character stopped on the reserved grid. The
			// reservation is cleared either way and the Idle frame is used up.
			if( current == myParameter.GetForceMoveToStrayHeartGoal() )
			{
				SendBuildStrayHeartEvent( touchType, (Point)myParameter.GetForceMoveToStrayHeartGrid(), position, current);
			}
			
			myParameter.ClearForceMoveToStrayHeartGoal();
			myParameter.ClearForceMoveToStrayHeartGrid();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// -1 means no reserved heart machine attack. The reservation is copied into the target first,
	/// so the send at the end still has the number after the reservation is cleared.
	/// </summary>
	protected bool StartReservedHeartMachineAttack(Vector3 position, Point current)
	{
		if( myParameter.GetReservedAttackHeartMachineNo() > -1)
		{
			myParameter.SetTargetHeartNo( myParameter.GetReservedAttackHeartMachineNo() );
			ChangeStatus( BaseStatus.WaitAttackEnemyHeartMachine );
			OrderUnitToAttackEnemyHeartMachine( myParameter.GetReservedAttackHeartMachineNo() );
			myParameter.SetReservedAttackHeartMachineNo(-1);
			// Sent to the other clients only, because this client has already switched status and
			// ordered its units.
			SendAttackEnemyHeartMachineEventToOthers( myParameter.GetTargetHeartNo(), position);
			
			return true;
		}
		
		return false;
	}
	
	///////////////////////////////////////////////////////////
	// イベントコールバック
	///////////////////////////////////////////////////////////
	protected void DoAttackEventToEnemy()
	{
		// Only the owner sends hits; a null bean from the character controller means there is
		// nothing to send.
		if ( IsMyChara() )
		{
			BaseController.DamageInfoBean bean = multiBattleCharacterController.GetDamageBean();

			if ( bean != null )
			{
				SendDamageEnemyEvent( myParameter.GetTargetEnemyNo(), bean );
			}
		}
	}
	
	protected void DoAttackEventToCastle()
	{
		// Castle damage is computed locally from attack, castle defense, the level bonus for the
		// two grids, skill power and PandoraAttackRate, with the remaining factors fixed at 1, and
		// only the owner sends it.
		CastleParameter castleParam = castleManager.GetCastleParameter(BattleSide.Enemys);
		
		if ( castleParam != null && IsMyChara())
		{
			float levelBonus = GetLevelAttackBonus(myParameter.GetGridPosition(), castleParam.GetGridPosition(), GetRangeType());
			int attack = DamageCalculator.CalculateBaseDamage( GetAttack(), castleParam.Defense, levelBonus, skillPowerRate, 1f,1f,1f,1f,1f,1f, PandoraAttackRate, 1.0f);
			
			SendDamageEnemyCastleEvent( attack );
		}
	}
	
	protected void DoAttackEventToHeartMachine()
	{
		// Both controller and parameter must exist; the damage is computed like castle damage,
		// using the heart machine defense.
		HeartMachineController heartMachineController = this.enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartNo());
		HeartMachineParameter param = this.enemysHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartNo());

		if (heartMachineController != null && param != null && IsMyChara())
		{
			float levelBonus = GetLevelAttackBonus(myParameter.GetGridPosition(), param.GetGridPosition(), GetRangeType());
			int attack = DamageCalculator.CalculateBaseDamage( GetAttack(), param.GetDefense(), levelBonus, skillPowerRate, 1f,1f,1f,1f,1f,1f, PandoraAttackRate, 1.0f);
			
			SendDamageEnemyHeartMachineEvent( myParameter.GetTargetHeartNo(), attack );
		}
	}
	
	// 特殊防御込みで計算したものが渡ってくる
	private void ApplyDamage( BaseController.DamageInfoBean damageBean )
	{
		// The damage arriving here already includes special defense; only the owner applies it.
		if ( !IsMyChara()) return;
		
		// Unit damage is applied and checked before the character's own HP.
		this.indivUnitManager.multiBattleIndividualUnitManager.ApplyDamage( damageBean.UnitDamage );
		this.indivUnitManager.multiBattleIndividualUnitManager.HpCheck();
				
		// Example: HP 120 and CharacterDamage 50 leave 70; CharacterDamage 120 or more counts as
		// death.
		int remainingPlayerHp = this.myParameter.GetCurrentHp() - damageBean.CharacterDamage;
		bool isDead = ( remainingPlayerHp <= 0 );
					
		if( !isDead )
		{
			this.myParameter.SetCurrentHp( remainingPlayerHp );
			this.ProcDamageUI( false );
		}
		
		else
		{
			// HP is stored as 0, never negative, and targets, units, reserves and the selection
			// effect are cleared before PlayerManager marks the death.
			this.myParameter.SetCurrentHp( 0 );
			this.myParameter.ClearTargetEnemyNo();
			this.myParameter.ClearDamagedEnemyNo();
			this.ClearTargetEffect();
			ChangeStatus( BaseStatus.WaitDead );
			this.animationPlayer.CrossFade( AnimationType.Die, 0.3f );
			
			this.ProcDamageUI( 0, 0 );
			
			this.StopEffectSelection();
			this.indivUnitManager.CancelAllReserve();
			this.indivUnitManager.RemoveAllUnit();
			
			this.playerManager.Die( this.myNo );
		}
				
		// 攻撃を受けた時の反撃を可能にする場合
		if ( this.isEnableCounter && this.currentStatus == BaseStatus.Idle )
		{
			Point current = gridConverter.ConvertGridPosition(this.transform.position);
			
			// 攻撃可能な敵がいたら攻撃して
			if( IsTargetEnemyInAttackRange( this.transform.position, current, (int)GetAttackRange(), GetRangeType(), damageBean.FromNo ) )
			{
				// An attacker in range is attacked at once and the other clients are told;
				// otherwise the character chases it.
				ChangeStatus( BaseStatus.WaitAttackEnemy );
				this.myParameter.SetDamagedEnemyNo( damageBean.FromNo );
				this.myParameter.SetTargetEnemyNo( damageBean.FromNo );	
				
				this.SendAttackEnemyEvent( damageBean.FromNo, this.transform.position );
			}
			// いなかったら追跡して攻撃いけるところまで移動して攻撃して
			else
			{
				// The status becomes WaitStartTrail even when no trail grid is found.
				ChangeStatus( BaseStatus.WaitStartTrail );
				this.myParameter.SetDamagedEnemyNo( damageBean.FromNo );
				this.myParameter.SetTargetEnemyNo( damageBean.FromNo );
				
				Point? trailGrid = GetTrailTargetPoint( this.transform.position, gridConverter.ConvertGridPosition(transform.position), damageBean.FromNo, GetRangeType(), (int)GetAttackRange(), BaseController.GameSide.Player );

				if ( trailGrid != null )
				{
					UpdateStartAndGoalPosition( current, (Point)trailGrid );
					StartSearchPlayerRoute( current, (Point)trailGrid, TouchType.Single );
					SendWaitStartTrailEvent( (Point)trailGrid, this.transform.position );
				}
			}
		}
						
		// The red rim appears only when the character itself took damage, not for unit-only
		// damage.
		if ( damageBean.CharacterDamage > 0 && this.isEnableDamageRimColor )
		{
			this.StartDamageRimColor( BaseController.GameSide.Player );
		}
		
		MultiLog ("===== MultiPlayerController DamageProc start =====");
		MultiLog(" # myNo:" + myNo + " currentHp:" + myParameter.GetCurrentHp() + " unitNum:" + indivUnitManager.unitNum);
		indivUnitManager.DumpUnitHp();
		
		// A death is reported with the dead event when other clients are present; otherwise
		// (alive, or dead while alone) the damage and unit-dead events are sent.
		if ( isDead && !photonManager.IsOnlyMe() )
		{
			
			this.SendDeadEvent();
			MultiLog(" !SendDeadEvent.");
		}
		else
		{	
			SendGotDamageModEvent( damageBean.FromNo, damageBean.CharacterDamage, damageBean.UnitDamage);
			this.indivUnitManager.SendUnitDeadEvent();
			MultiLog(" !SendDamageEvent.");
		}
		MultiLog ("===== MultiPlayerController DamageProc end   =====");

		//HPメーターを鳴らす
		this.playerManager.UpdateHpSoundParamater();
	}
	
	//自分の直接ダメージのみ
	protected override bool DirectDamageProc( int fromNo, int damage )
	{
		//自分のキャラかどうか
		bool isMyChara = IsMyChara();
		
		//PvPの場合は常に反映させる
		if(StaticGameVarbs.BattleMode == BattleMode.PvP) isMyChara = true;
		
		// In PvP isMyChara is forced true, so every client applies the damage, and the skill and
		// invincibility guards apply only outside PvP.
		if ( isMyChara )
		{
			#region PvPモードの制限は入ってない
			if( StaticGameVarbs.BattleMode != BattleMode.PvP)
			{
				//スキル使用中?
				if ( BaseStatus.IsOpeningSkill( this.currentStatus ) )
				{
					return false;
				}
				//ボム無敵中?
				if ( this.isInvincible )
				{
					return false;
				}
			}
			#endregion
			
			bool isDead = false;
			// HP must stay above 0 to survive: HP 30 and damage 30 leave 0 and call Die.
			int remainingPlayerHp = this.myParameter.GetCurrentHp() - damage;
			
			if ( remainingPlayerHp > 0 )
			{
				this.myParameter.SetCurrentHp( remainingPlayerHp );
				this.ProcDamageUI( false );
			}
			else
			{
				//死亡
				Die();
				isDead = true;
			}
			
			//赤いリムライトを入れる
			if ( damage > 0 && this.isEnableDamageRimColor )
			{
				this.StartDamageRimColor( BaseController.GameSide.Player );
			}
			
			//死んだら死亡通知
			if ( isDead && !photonManager.IsOnlyMe() )
			{
				this.SendDeadEvent();
			}
			
			//HPメータを更新する
			this.playerManager.UpdateHpSoundParamater();
			
			// Returns true only when this call killed the character.
			return isDead;
		}

		// Copies owned by another client in non-PvP modes ignore direct damage.
		return false;
	}
	
	/// <summary>
	/// Applies character damage reported by another client. HP is clamped at 0 and no status change
	/// happens here; death arrives through MultiDead.
	/// </summary>
	public void MultiCharaDamage( int damage )
	{
		int remainingPlayerHp = this.myParameter.GetCurrentHp() - damage;
					
		if( remainingPlayerHp > 0 )
		{
			this.myParameter.SetCurrentHp( remainingPlayerHp );
			this.ProcDamageUI( false );
		}
		else
		{
			this.myParameter.SetCurrentHp( 0 );
			this.ProcDamageUI( false );
		}
		
		// The log shows the unclamped value: HP 40 and damage 55 store 0 but log -15.
		MultiLog ("===== MultiPlayrController MultiCahraDamage start =====");
		MultiLog ("myNo:" + myNo + " damage:" + damage + " currentHp:" + remainingPlayerHp);
		MultiLog ("===== MultiPlayrController MultiCahraDamage end   =====");

		//赤いリムライトを入れる
		this.StartDamageRimColor( BaseController.GameSide.Player );
		
		//HPメータを更新する
		this.playerManager.UpdateHpSoundParamater();
	}
	
	/// <summary>
	/// Per-unit damage from another client is handed to the unit manager unchanged.
	/// </summary>
	public void MultiUnitDamage( Dictionary<int, int> unitDamageDict){
		
		indivUnitManager.MultiProcessDamage( unitDamageDict );
		
		MultiLog ("===== MultiPlayrController MultiUnitDamage start =====");
		indivUnitManager.DumpUnitHp();
		MultiLog ("===== MultiPlayrController MultiUnitDamage end   =====");
	}
	
	/// <summary>
	/// Pause received over the network: the build stops and the weapon becomes visible again.
	/// </summary>
	public void MultiPauseBuildHeartMachine()
	{
		PauseBuildHeartMachine();
		SwitchShowWeapon( true, BaseController.GameSide.Player );
	}
	
	/// <summary>
	/// The old target is dropped before the networked move so the character does not resume
	/// attacking.
	/// </summary>
	public void MultiMove( TouchType type, Point goal )
	{
		this.ClearTargetEnemyInfo();
		
		this.multiBattleCharacterController.MultiMove(type, goal);
	}
	
	/// <summary>
	/// A skill still open is ended first, Idle then FinishSkillProc, so the move does not run under
	/// skill camera effects.
	/// </summary>
	public void MultiMoveAfterOpenSkill( TouchType type, Point goal )
	{
		if ( BaseStatus.IsOpeningSkill( this.currentStatus ) ){
			ChangeStatus( BaseStatus.Idle );
			this.FinishSkillProc();
		}
		this.ClearTargetEnemyInfo();
		
		this.multiBattleCharacterController.MultiMove( type, goal );
	}
	
	/// <summary>
	/// The grid actually used by OrderMoveToTargetGrid is sent, which may differ from the requested
	/// target.
	/// </summary>
	public void SendOrderMoveToTargetGridEvent( Vector3 position, Point current, Point target, TouchType touchType )
	{
		Point useGrid = OrderMoveToTargetGrid( position, current, target, touchType );
		
		SendTapForMoveEvent( touchType, useGrid, position );
	}
	
	/// <summary>
	/// Tells the other clients to stop this character at its current position.
	/// </summary>
	public void SendStayToOthersEvent()
	{
		photonManager.SendStayToOthers( myNo, this.transform.position.x, this.transform.position.z );
	}
	
	/// <summary>
	/// Remote stop: character and units go idle and the target marker is cleared.
	/// </summary>
	public void MultiChangeStateToIdle()
	{
		ChangeStatus( BaseStatus.Idle );
		animationPlayer.CrossFade(AnimationType.Idle ,0.3f);
		OrderUnitToIdle();
		
		this.ClearTargetEffect();
	}
	
	/// <summary>
	/// Replays a retreat chosen by the owning client, starting from this copy's current grid.
	/// </summary>
	public void MultiGoBackWord( Point goal )
	{
		Point grid = gridConverter.ConvertGridPosition(this.transform.position);
			
		MoveIntterpution( goal, this.transform.position, grid, BaseController.GameSide.Player );
	}
	
	/// <summary>
	/// A skill still open is ended and Run is cross-faded first; the centre target uses height 0.
	/// </summary>
	public void MultiChangeStateToMoveToCenterForStay()
	{
		if ( BaseStatus.IsOpeningSkill( this.currentStatus ) )
		{
			this.FinishSkillProc();
			this.animationPlayer.CrossFade( AnimationType.Run, 0.3f );
		}
			
		ChangeStatus( BaseStatus.MoveToCenterForStayEvent );
		
		Point current = gridConverter.ConvertGridPosition( this.transform.position );
		centerGridPosition = new Vector3( gridMap.GetGridCenterPositionX( current.x ), 0, gridMap.GetGridCenterPositionY( current.y ) );
	}
	
	/// <summary>
	/// On an occupied grid the character moves with a Double tap to a neighbouring free grid, or
	/// stays Idle if none is found. On a free grid it walks to the grid centre and tells everyone.
	/// </summary>
	public void RunChangeStateToMoveToCenterForStayEvent( Vector3 position )
	{
		Point current = gridConverter.ConvertGridPosition( position );
		
		if ( !IsEmptyGrid( current, true, BaseController.GameSide.Player ) ) // 移動先移動
		{
			Point? goal = GetNeighborhoodGrid( position, current, this.baseParam.GetPrevGridPosition(), BaseController.GameSide.Player, 1 );
			
			if ( goal != null )
			{
				MoveTo( this.transform.position, (Point)goal, TouchType.Double );
				SendTapForMoveEvent( TouchType.Double, (Point)goal, position );
			}
			else
			{
				ChangeStatus( BaseStatus.Idle );
			}
		}
		else
		{
			ChangeStatus( BaseStatus.MoveToCenterForStayEvent );
		
			Point grid = gridConverter.ConvertGridPosition( position );
			centerGridPosition = new Vector3( gridMap.GetGridCenterPositionX( grid.x ), 0, gridMap.GetGridCenterPositionY( grid.y ) );

			SendChangeStateToMoveToCenterForStayToAll( position );
		}
	}
	
	private void SendChangeStateToMoveToCenterForStayToAll( Vector3 position )
	{
		photonManager.SendChangeStateToMoveToCenterForStayToAll( myNo, position.x, position.z );
	}
	
	/// <summary>
	/// Replays a trail target change from the owner, using SearchPlayerNsRouteSync.
	/// </summary>
	public void MultiUpdateTrailTarget( Point targetGrid )
	{
		Point current = gridConverter.ConvertGridPosition( this.transform.position );

		myParameter.SetTrailTargetPoint( targetGrid );
		UpdateStartAndGoalPosition( current, targetGrid );
		
		SearchPlayerNsRouteSync( current, targetGrid, TouchType.Single );
	}
	
	/// <summary>
	/// Like MultiUpdateTrailTarget, but also enters WaitStartTrail so LateUpdate can start the
	/// chase.
	/// </summary>
	public void MultiWaitStartTrail( Point targetGrid )
	{
		Point current = gridConverter.ConvertGridPosition( this.transform.position );
		
		ChangeStatus( BaseStatus.WaitStartTrail );
		myParameter.SetTrailTargetPoint( targetGrid );
		UpdateStartAndGoalPosition( current, targetGrid );
		
		SearchPlayerNsRouteSync( current, targetGrid, TouchType.Single );
	}
	
	/// <summary>
	/// Unit reservation for a summon confirmed elsewhere.
	/// </summary>
	public void MultiSummonUnit()
	{
		this.indivUnitManager.MultiReserve();
	}
	
	/// <summary>
	/// Releases the character from WaitStartMultiBattle.
	/// </summary>
	public void StartMultiBattle()
	{
		ChangeStatus( BaseStatus.Idle );
	}
	
	/// <summary>
	/// Records the attacker as the damaged enemy so RunAttackEnemy can chase it later.
	/// </summary>
	public void MultiCounterAttackEnemy( int enemyNo )
	{
		ChangeStatus( BaseStatus.CounterAttack );
		myParameter.SetDamagedEnemyNo( enemyNo );
	}
	
	/// <summary>
	/// Remote death: the same cleanup as the death path in ApplyDamage, plus stopping buffs and
	/// sound.
	/// </summary>
	public void MultiDead()
	{
		myParameter.SetCurrentHp( 0 );
		myParameter.ClearTargetEnemyNo();
		myParameter.ClearDamagedEnemyNo();
		this.DeactivateBuffEffect();
		this.ClearTargetEffect();

		this.StopSound();

		ChangeStatus( BaseStatus.WaitDead );
		this.animationPlayer.CrossFade( AnimationType.Die, 0.3f );

		this.ProcDamageUI( 0, 0 );

		this.StopEffectSelection();
		this.indivUnitManager.CancelAllReserve();
		this.indivUnitManager.RemoveAllUnit();
		
		this.playerManager.Die( this.myNo );
		
		//PvPの時にタッチできないというのを教えてやらねば
		if(StaticGameVarbs.BattleMode == BattleMode.PvP && photonManager.IsMyCharacterStrict(myNo))
		{
			// In PvP only the strict owner is told that the character is down.
			sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CharacterDown, myNo);
		}
		
		//HPメータを更新する
		this.playerManager.UpdateHpSoundParamater();
	}
	
	/// <summary>
	/// Remote chase order, using this copy's position and current attack range.
	/// </summary>
	public void MultiTrailEnemy( Point goal, int enemyNo )
	{
		Point current = gridConverter.ConvertGridPosition(this.transform.position);

		MultiTrailEnemy( goal, this.transform.position, current, (int)GetAttackRange(), enemyNo );
	}
	
	/// <summary>
	/// Already on the goal grid: the character centres itself to attack. Otherwise it waits for a
	/// route from pStart to pGoal, which UpdateStartAndGoalPosition has just set.
	/// </summary>
	private void MultiTrailEnemy( Point goal, Vector3 position, Point current, int range, int eneNo )
	{	
		myParameter.SetDamagedEnemyNo( eneNo );
		myParameter.SetTargetEnemyNo( eneNo );
		myParameter.SetTrailTargetPoint( goal );
			
		if ( current == goal )
		{
			ChangeStatus( BaseStatus.MoveToCenterForAttackEnemy );
			
			centerGridPosition = new Vector3( this.gridMap.GetGridCenterPositionX( current.x ), 0, this.gridMap.GetGridCenterPositionY( current.y ) );
		}
		else
		{
			ChangeStatus( BaseStatus.WaitStartTrail );
			
			UpdateStartAndGoalPosition( current, goal );
			
			SearchPlayerNsRouteSync( pStart, pGoal, TouchType.Single );
		}
	}
	
	
	/// <summary>
	/// Clears the previous target before switching to the castle attack.
	/// </summary>
	public void MultiRunAttackCastle()
	{
		myParameter.ClearTargetNo();
		ChangeStatus(BaseStatus.WaitAttackEnemyCastle);
		OrderUnitToAttackCastle( BattleSide.Enemys );
	}
	
	/// <summary>
	/// Stores the heart machine target so the attack cases can read it.
	/// </summary>
	public void MultiRunAttackHeartMachine( int heartNo )
	{
		myParameter.SetTargetHeartNo( heartNo );
		ChangeStatus( BaseStatus.WaitAttackEnemyHeartMachine );
		OrderUnitToAttackEnemyHeartMachine( heartNo );
	}
	
	/// <summary>
	/// This and the next wrappers replay a remote tap through the base routines at this copy's
	/// position.
	/// </summary>
	public void MultiSwapStatusToAttackEnemyHeartMachine( int heartNo )
	{
		DoTapHeartMachineEventBase01( this.transform.position, heartNo );
	}
	
	public void MultiSwapStatusToAttackEnemy( int enemyNo )
	{
		DoTapEnemyEventBase01( this.transform.position, enemyNo );
	}
	
	public void MultiSwapStatusToAttackEnemyCastle()
	{
		DoTapEnemyCastleEventBase01( this.transform.position );
	}
	
	public void MultiRunAttackEnemy( int enemyNo )
	{
		DoTapEnemyEventBase02( this.transform.position, enemyNo );
	}
	
	public void MultiTapEnemyCastle()
	{
		DoTapEnemyCastleEventBase02( this.transform.position );
	}
	
	public void MultiTapHeartMachine( int heartNo )
	{
		Point myGrid = gridConverter.ConvertGridPosition(this.transform.position);
		DoTapHeartMachineEventBase02( this.transform.position, myGrid, heartNo );
	}
	
	public void MultiTapStrayHeart( Point tapPoint, Point myGrid, TouchType type )
	{
		DoTapStrayHeartEventBase01( this.transform.position, tapPoint, myGrid, type );
	}
	
	/// <summary>
	/// Delegates the switch to attacking an enemy to the character controller.
	/// </summary>
	public void MultiChangeStateToAttackEnemy( int enemyNo )
	{
			this.multiBattleCharacterController.ChangeStateToAttackEnemy( this.transform.position, enemyNo );
	}
	
	private void ProcDead()
	{
		// The effect and sound names are identifiers passed unchanged to the managers.
		this.effectManager.StartEffect( "eff_0901_0", this.transform.position, true );
		this.PlaySe( "Play_se_0703" );

		// The count is reset so the next death waits the full deadWaitFrame again.
		this.deadWaitCount = 1;
		ChangeStatus( BaseStatus.Dead );
		// The GameObject is deactivated until ProcMultiRevive reactivates it.
		this.gameObject.SetActive( false );
		this.SetSightVisible( false );
		
		this.ProcDeadUI( true );
		
		// 1Pの死亡時に掃射すると、表示がバグったので、生きてる別キャラを表示してから掃射する。
		
		if ( this.sceneBattle.enableBattleCameraFocus && this.IsCurrentPlayer() )
		{
			for ( int i = 1; i <= GameConst.MAX_PARTY_NUM; i++ )
			{
				PlayerController playerController = this.playerManager.GetPlayerController( i );
				
				if ( playerController == null ) continue;
				
				if ( !playerController.IsMine() ) continue;

				this.playerManager.SetCurrentPlayer( i, true, false );
				break;
			}
		}
	}
	
	/// <summary>
	/// A character still in WaitDead finishes its death before reviving.
	/// </summary>
	public void MultiRevive( Point respawn )
	{
		// 1Pの死亡時に掃射すると、表示がバグったので、生きてる別キャラを表示してから掃射する。
		if( GetStatus() == BaseStatus.WaitDead )
		{
			// StartCoroutine runs the iterator up to its first yield at once, so ProcDead
			// completes before ProcMultiRevive below.
			StartCoroutine(ProcDeadCoroutine());
			
			ProcMultiRevive( respawn );
		}
		else
		{
			//Coroutineを使用しないため
			ProcMultiRevive( respawn );
		}
	}
	private IEnumerator ProcDeadCoroutine()
	{
		ProcDead();
		// Nothing follows the yield; the coroutine only wraps ProcDead.
		yield return 0;
	}
	
	/// <summary>
	/// Restores full HP, moves the character to the respawn grid and resets pGoal there, shows it
	/// in Idle, then updates UI, selection and camera focus.
	/// </summary>
	private void ProcMultiRevive( Point respawn )
	{
		this.playerManager.Revive( this.myNo );

		this.myParameter.SetCurrentHp( this.myParameter.GetMaxHp() );
		this.myParameter.SetPrevGridPosition( this.myParameter.GetGridPosition() );
		this.myParameter.SetGridPosition( respawn );
		this.myParameter.SetDamagedEnemyNo( -1 );
		this.myParameter.ClearForceMoveToEnemyNo();
		
		// Grid, transform and pGoal are all set to the respawn grid so no earlier goal or position
		// is kept.
		this.multiBattleBaseController.SetCharacterGrid( respawn );
		this.transform.position = this.gridConverter.ConvertPosition( this.myParameter.GetGridPosition() );
		this.pGoal = this.gridConverter.ConvertGridPosition( this.transform.position );

		if( IsMyOperationChara )
		{
			this.SendPositionToChaser( this.transform.position );
		}

		ChangeStatus( BaseStatus.Idle );
		this.animationPlayer.Play( AnimationType.Idle );

		// Guests use the mirrored rotation, negating the y and z angles.
		this.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, 90.0f, 50.0f ) );
		
		if ( StaticGameVarbs.IsMultiPvPGest )
		{
			this.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, -90.0f, -50.0f ) );
		}

		this.gameObject.SetActive( true );
		this.SetSightVisible( true );
		
		this.ProcDeadUI( false );
		this.ProcDamageUI( this.myParameter.GetCurrentHp(), 100f );

		// The operated character gets the selection effect; its UI slot index is myNo - 1.
		if ( IsMyOperationChara )
		{
			this.StartEffectSelection();
			this.screenBattle.SetSelectUiActive( this.myNo - 1, true );
		
			if ( this.sceneBattle.enableBattleCameraFocus )
			{
				this.playerManager.FocusCurrentPlayer();
			}
		}
		else
		{
			// Other owned characters, and in PvP any character, take focus unless the current
			// player is showing a skill.
			if ( IsMyChara() || StaticGameVarbs.BattleMode == BattleMode.PvP){
				// 現在のプレイヤーがメンバー用スキル演出中の時はカメラをフォーカスしない
				int currentPlayerNo = this.playerManager.GetCurrentPlayerNo();
				PlayerController currentPlayerController = this.playerManager.GetPlayerController( currentPlayerNo );
				if ( currentPlayerController == null || !BaseStatus.IsOpeningSkill( currentPlayerController.GetStatus() ) )
				{
					this.playerManager.SetCurrentPlayer( this.myNo, this.sceneBattle.enableBattleCameraFocus, false );
				}				
			}
		}
		
		//HPメータを更新する
		this.playerManager.UpdateHpSoundParamater();
		
		// For Mission.
		this.battleMissionManager.IncrementReviveCount();
	}
	
	public void LocalRevive()
	{
		// Picks the respawn grid locally and runs the same revive path.
		Point respawn = GetRespawnGrid();

		MultiRevive( respawn );
	}
	
	/// <summary>
	/// Finds the openable box near grid, resolves its index (-1 means none), records it as the
	/// opening box and asks for the opening with the expected grade.
	/// </summary>
	public bool OpenPandoraBox( Vector3 position, Point grid, BaseController.GameSide side )
	{
		Point? pandoraBoxPosition = GetPlayerOpenablePandoraBoxGrid(grid);
		
		if ( pandoraBoxPosition != null )
		{
			// A local PandoraBoxManager is fetched from the scene; it hides the inherited field of
			// the same name inside this method.
			PandoraBoxManager pandoraBoxManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PandoraBoxManager>();
			int boxId = pandoraBoxManager.GetPandoraBoxIndex( (Point)pandoraBoxPosition );
			
			if ( boxId > -1 )
			{
				int grade = pandoraBoxManager.GetPandoraBoxExpectedGrade( boxId );

				baseParam.SetOpeningBoxId( boxId );
				SendOpenPandoraBoxEvent( boxId, grade, this.transform.position );
				
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Starts an opening everywhere. The master runs the real opening in the box manager, other
	/// clients start the local opening and FakeOpen, and both record the box, start the effect and
	/// enter OpenPandoraBox.
	/// </summary>
	public void MultiOpenPandoraBox( int fromNo, int index, int grade )
	{
		PandoraBoxManager pandoraBoxManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PandoraBoxManager>();
		
		// パンドラの箱管理マスタなど
		if( photonManager.IsMeMasterClient() ) {
			pandoraBoxManager.Open( myNo, index, grade);
		}
		else {
			this.ProcStartOpenPandora();
			// 箱を開いていることをローカルにだけ適用する
			this.pandoraBoxManager.FakeOpen( myNo, index, grade);
		}
		baseParam.SetOpeningBoxId( index );
		
		int effectId = this.effectManager.StartEffect( BuildEffect, this.transform, false );
		// The effect index is kept for CancelOpenPandoraBoxEffect.
		this.baseParam.SetOpeningEffectIndex( effectId );
		
		ChangeStatus( BaseStatus.OpenPandoraBox );
	}
	
	/// <summary>
	/// Leaves OpenPandoraBox only if the character is in it, cancels the box only if it still
	/// exists, and always clears the effect and shows the weapon.
	/// </summary>
	public void MultiCancelOpenPandoraBox( int index )
	{
		if ( this.currentStatus == BaseStatus.OpenPandoraBox )
		{
			ChangeStatus( BaseStatus.Idle );
		}
		
		if ( this.pandoraBoxManager.IsExists( index ) )
		{
			this.pandoraBoxManager.CancelOpen( index );
		}
		
		this.CancelOpenPandoraBoxEffect();
		this.SwitchShowWeapon( true, BaseController.GameSide.Player );
	}
	
	/// <summary>
	/// Cancel used after death; the status is not touched.
	/// </summary>
	public void MultiCancelOpenPandoraBoxAfterDie( int index )
	{
		if ( this.pandoraBoxManager.IsExists( index ) )
		{
			this.pandoraBoxManager.CancelOpen( index );
		}
		
		this.CancelOpenPandoraBoxEffect();
		this.SwitchShowWeapon( true, BaseController.GameSide.Player );
	}
	
	/// <summary>
	/// In PvP the request always goes to the master, even from the master itself; otherwise the
	/// master broadcasts with the grade and others ask the master.
	/// </summary>
	private void SendOpenPandoraBoxEvent( int index, int grade, Vector3 position )
	{
		if( StaticGameVarbs.BattleMode == BattleMode.PvP )
		{
			this.SendOpenPandoraBoxEventToMaster( index, position );
		}
		else if ( photonManager.IsMeMasterClient() )
		{
			this.SendOpenPandoraBoxEventToAll( index, grade, position );
		}
		else
		{
			this.SendOpenPandoraBoxEventToMaster( index, position );
		}
	}
	
	private void SendOpenPandoraBoxEventToMaster( int index, Vector3 position )
	{
		photonManager.SendOpenPandoraBoxEventToMaster( myNo, index, position.x, position.z );
	}
	
	private void SendOpenPandoraBoxEventToAll( int index, int grade, Vector3 position )
	{
		photonManager.SendOpenPandoraBoxEventToAll( myNo, index, grade, position.x, position.z );
	}
	
	/// <summary>
	/// The master sends the cancel directly to every other player; other clients ask the master to
	/// pass it on.
	/// </summary>
	private void SendCancelOpenPandoraBoxEvent( int index, Vector3 position )
	{
		if ( photonManager.IsMeMasterClient() )
		{
			this.SendCancelOpenPandoraBoxEventToTarget( index, position );
		}
		else
		{
			this.SendCancelOpenPandoraBoxEventToMasterForOther( index, position );
		}
	}
	
	private void SendCancelOpenPandoraBoxEventToTarget( int index, Vector3 position )
	{
		// Every player id except this client's own Photon id.
		int[] targetIds = photonManager.GetPlayerIdExceptArg( photonManager.GetID() );
		photonManager.SendCancelOpenPandoraBoxToTarget( targetIds, myNo, index, position.x, position.z );
	}
	
	private void SendCancelOpenPandoraBoxEventToMasterForOther( int index, Vector3 position )
	{
		photonManager.SendCancelOpenPandoraBoxToMasterForOther( myNo, index, position.x, position.z );
	}

	/// <summary>
	/// Chooses an automatic action in a fixed order that depends on TopPriorityActionType. With no
	/// priority, enemy, heart machine and castle are tried in that order; a priority moves its kind
	/// to the front. The first success ends the search.
	/// </summary>
	protected override MultiBattleCharacterController.ActionType RunAction()
	{
		if ( !IsMyChara() ) return MultiBattleCharacterController.ActionType.None;
			
		MultiBattleCharacterController.ActionType ret = MultiBattleCharacterController.ActionType.None;

		bool flag = false;
		
		Vector3 position = this.transform.position;
		Point current = gridConverter.ConvertGridPosition(position);
		WeaponParameter.RangeType rt = baseWeapon.GetRangeType();
		int range = (int)GetAttackRange();
		
		switch ( myParameter.GetTopPriorityActionType() )
		{
		case MultiBattleCharacterController.ActionType.None:
			flag = RunAttackEnemy( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackEnemy;
				break;
			}
			
			flag = RunAttackHeartMachine( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackHeartMachine;
				break;
			}
			
			flag = RunAttackCastle( position, current, range );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackCastle;
				break;
			}
			break;
			
		case MultiBattleCharacterController.ActionType.AttackCastle:
			flag = RunAttackCastle( position, current, range );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackCastle;
				break;
			}
			
			// RunAttackEnemy can start a chase and still return false, so the later checks in a
			// case may run after a chase has begun.
			flag = RunAttackEnemy( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackEnemy;
				break;
			}
			
			flag = RunAttackHeartMachine( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackHeartMachine;
				break;
			}
			break;
			
		case MultiBattleCharacterController.ActionType.AttackEnemy:
			
			// The forced enemy becomes the damaged enemy, so if none is in range RunAttackEnemy
			// chases it.
			myParameter.SetDamagedEnemyNo( myParameter.GetForceMoveToEnemyNo() );
			
			flag = RunAttackEnemy( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackEnemy;
				break;
			}
			
			flag = RunAttackHeartMachine( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackHeartMachine;
				break;
			}
			
			flag = RunAttackCastle( position, current, range );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackCastle;
				break;
			}
			break;
			
		case MultiBattleCharacterController.ActionType.AttackHeartMachine:
			// The forced heart machine number is passed so only that machine is considered.
			flag = RunAttackHeartMachine( position, current, range, rt, (int)myParameter.GetForceMoveToEnemyHeartNo() );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackHeartMachine;
				break;
			}
			
			flag = RunAttackEnemy( position, current, range, rt );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackEnemy;
				break;
			}
			
			flag = RunAttackCastle( position, current, range );
			
			if ( flag )
			{
				ret = MultiBattleCharacterController.ActionType.AttackCastle;
				break;
			}
			break;
		}
		
		// The priority and forced targets are cleared only after a success; after a failure they
		// stay for the next search.
		if ( flag )
		{
			myParameter.SetTopPriorityActionType( MultiBattleCharacterController.ActionType.None );
			myParameter.ClearForceMoveToEnemyHeartNo();
			myParameter.ClearForceMoveToEnemyNo();
		}
		
		return ret;
	}
	
	/// <summary>
	/// Attacks only a living enemy castle in range, switching locally and then telling the other
	/// clients.
	/// </summary>
	protected bool RunAttackCastle( Vector3 position, Point current, int range )
	{
		if( IsCastleAlive( BattleSide.Enemys ) && IsEnemyCastleInAttackRange( position, current, range) )
		{
			MultiRunAttackCastle();
			SendAttackEnemyCastleEvent( position );
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// A targetHeartNo above 0 names a forced machine: if it is known but out of grid range the
	/// force is dropped and false is returned. Otherwise the nearest machine in range is used. A
	/// machine is attacked only if its id is at least 0 and it is still alive.
	/// </summary>
	protected bool RunAttackHeartMachine( Vector3 position, Point current, int range, WeaponParameter.RangeType rangeType, int targetHeartNo = -1 )
	{
		int resultHeartMachineId = -1;

		if ( targetHeartNo > 0 )
		{
			resultHeartMachineId = targetHeartNo;
			
			if ( enemysHeartMachineManager.GetHeartMachinesGridPositions().ContainsKey( targetHeartNo ) && !IsTargetEnemyHeartMachineInGridRange( current, range, rangeType, targetHeartNo ) )
			{
				myParameter.ClearForceMoveToEnemyHeartNo();
				
				return false;
			}
		}
		else
		{
			resultHeartMachineId = GetNearestEnemyHeartMachineId( position, current, range, rangeType );
		}

		if( resultHeartMachineId >= 0 && IsEnemyHeartMachineAlive( resultHeartMachineId ) )
		{	
			MultiRunAttackHeartMachine( resultHeartMachineId );
			SendAttackEnemyHeartMachineEvent( resultHeartMachineId, position );
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// GetNearestEnemyId above 0 means an enemy in range is attacked at once. Below 0 the character
	/// chases the last attacker if it is still alive; 0 does neither. The method returns false even
	/// when a chase starts.
	/// </summary>
	protected bool RunAttackEnemy( Vector3 position, Point current, int range, WeaponParameter.RangeType rangeType )
	{
		int enemyNo = GetNearestEnemyId( position, current, range, rangeType );

		if ( enemyNo > 0 )
		{
			MultiChangeStateToAttackEnemy( enemyNo );
			
			this.SendAttackEnemyEvent( enemyNo, position );
			
			return true;
		}
		
		//途中に他の敵が割り込んできてたら
		if ( enemyNo < 0 )
		{
			//別の敵に興味
			if ( this.enemyManager.IsDeadEnemy( this.myParameter.GetDamagedEnemyNo() ) )
			{
				// A dead attacker is forgotten so the character does not chase it.
				this.myParameter.ClearDamagedEnemyNo();
			}

			if ( this.myParameter.GetDamagedEnemyNo() > 0 )
			{
				// The status becomes WaitStartTrail even when no trail grid is found.
				ChangeStatus( BaseStatus.WaitStartTrail );
				
				Point? trailGrid = GetTrailTargetPoint( position, current, myParameter.GetDamagedEnemyNo(), GetRangeType(), range, BaseController.GameSide.Player );
				
				if ( trailGrid != null )
				{
					myParameter.SetTargetEnemyNo( myParameter.GetDamagedEnemyNo() );
					myParameter.SetTrailTargetPoint( (Point)trailGrid );
					UpdateStartAndGoalPosition( current, (Point)trailGrid );
					SearchPlayerRoute( pStart, pGoal, TouchType.Single );
					SendWaitStartTrailEvent( pGoal, position );
				}
			}
			
		}
		
		return false;
	}

	/// <summary>
	/// Only for a dead, inactive character strictly owned by this client. The revive costs
	/// REVIVE_HEART_NUM hearts; if UseHeart fails, only the shortage alert is shown.
	/// </summary>
	protected override void ReviveProc()
	{		
		if ( this.playerManager.IsDeadPlayer(this.myNo) && !this.playerManager.IsActivePlayer( this.myNo ) && this.photonManager.IsMyCharacterStrict(this.myNo) )
		{
			if ( this.playerHeartManager.UseHeart( GameConst.REVIVE_HEART_NUM ) )
			{
				Point respawn = GetRespawnGrid();

				// The revive request is routed by whether this client is the master.
				SendPlayerReviveEvent( respawn );
				
				//For Mission.
				this.battleMissionManager.IncrementReviveCount();
			}
			else
			{
				//復活に必要なハートが不足している
				this.sceneBattle.messageManager.AddAlertMessage( BattleMessageManager.AlertType.HeartIsNotEnough, this.myNo );
			}
		}
	}
	
	/// <summary>
	/// Loose ownership check for any character number.
	/// </summary>
	public bool IsMyChara( int no )
	{
		return photonManager.IsMyCharacter( no );
	}

	//スキルを開く
	public void MultiOpenSkill (List<int> targetNoList, SkillTarget skillTarget)
	{
		// Applies a skill opening on every client. The status changes first, then the common skill
		// step. Blackout and camera work run only for the strict owner in PvP; in all other cases
		// skipSkillDirection is set so FinishSkillProc leaves the camera alone.
		ChangeStatus(BaseStatus.OpenSkill);
		
		this.DoCommonSkillProc( BaseController.GameSide.Player );

		//PvPモードで他のプレイヤーのスキル使用の場合は処理を中断
		if(StaticGameVarbs.BattleMode == BattleMode.PvP)
		{
			if(photonManager.IsMyCharacterStrict(myNo))
			{
				//複数スキル使おうとした時の挙動を抑制する
				skipSkillDirection = false;
				
				//スキルブラックアウト判定
				this.DoSkillBlackout();

				//スキルのカメラワーク判定
				this.DoSkillCameraWork();
			}
			else
			{
				//友軍からのスキル使用（演出：無し）
				skipSkillDirection = true;
			}
		}
		else
		{
			//マルチCo-Opの場合に動作
			//複数スキル使おうとした時の挙動を抑制する
			skipSkillDirection = true;
		}

		// Targets are stored so the later skill damage events can use them.
		this.myParameter.SetSkillTargetNoList (targetNoList);
		this.myParameter.SetSkillTargetType (skillTarget);
		this.animationPlayer.CrossFade(AnimationType.Skill, rotateTime);
	}

	/// <summary>
	/// Skill openings are broadcast to all clients.
	/// </summary>
	private void SendOpenSkillEvent (string targetNoString, SkillTarget skillTarget, Vector3 position)
	{
		SendOpenSkillEventToAll (targetNoString, skillTarget, position);
	}
	
	private void SendOpenSkillEventToAll (string targetNoString, SkillTarget skillTarget, Vector3 position)
	{
		photonManager.SendOpenSkillEventToAll (myNo, targetNoString, skillTarget, position.x, position.z);
	}

	//ドラッグフラグの時間経過による削除処理
	private void UpdateDragedForSkillCounter()
	{
		//メンバー用スキルの場合？
		if(StaticGameVarbs.BattleMode != BattleMode.PvP){return;}
		
		//ドラッグ中でない
		if(!IsDragedForSkill){return;}
		
		//タイマー加算
		m_isDragedForSkillCounter += timeManager.Dt();
		
		//まだ時間が足りない
		if(m_isDragedForSkillCounter < DragedForSkillTime){return;}

		//ドラッグフラグを解除
		IsDragedForSkill = false;
		
		//ピンチイベントの有効化
		cameraManager.SetActivePinchEvent(true);
		
		//値を初期化
		m_isDragedForSkillCounter = 0f;
	}

	/// <summary>
	/// In PvP only the request is sent, with an empty target list and no local status change, and
	/// MultiOpenSkill applies it. Elsewhere the owner checks CanOpenSkill, runs the whole opening
	/// locally and then sends the target list.
	/// </summary>
	protected void DoOpenSkillEvent ()
	{
		//PvPモードの場合
		if(StaticGameVarbs.BattleMode == BattleMode.PvP)
		{
			//スキル使用開始をドラッグ中にする
			//カメラの変位をドラッグ判定中ししながらスキルを開いてしまうので、
			//スキルを確定する時間内はラグを許容してキャンセルできるようにする
			IsDragedForSkill = true;
			
			//スキルドラッグによるカメラ操作を不許可にする
			cameraManager.SetActivePinchEvent(false);
			
			//スキルを発動するイベントを送信
			SendOpenSkillEvent(string.Empty, myParameter.GetSkillTarget (), this.transform.position);
		}
		else
		{
			//スキルが開けるか判定
			if (!CanOpenSkill ()) return;
			
			//スキルを使用したフラグを立てる
			usedSkill = true;
			
			//スキル使用開始をドラッグ中にする
			//カメラの変位をドラッグ判定中ししながらスキルを開いてしまうので、
			//スキルを確定する時間内はラグを許容してキャンセルできるようにする
			IsDragedForSkill = true;
			
			//スキルドラッグによるカメラ操作を不許可にする
			cameraManager.SetActivePinchEvent(false);
	
			// Blocks camera pinch while the skill is confirmed; in PvP,
			// UpdateDragedForSkillCounter allows it again after 0.5 seconds, and FinishSkillProc
			// allows it when direction is not skipped.
			ChangeStatus( BaseStatus.OpenSkill );
	
			this.DoCommonSkillProc( BaseController.GameSide.Player );
	
			// アニメーション関連
			this.DoSkillBlackout();
			this.DoSkillCameraWork();
	
			// アニメーション中に現在いる場所に移動を続ける場合のパラメータ更新
			if ( BaseStatus.IsMoving( this.tempCurrentStatus ) )
			{
				// Read by the OpenSkill case in DoUpdate, which resumes the route to pGoal after
				// the skill animation.
				this.myParameter.SetContinueMoveAfterSkill( true );
			}
	
			// ターゲット決定処理
			SetSkillTarget();
	
			// 演出開始
			this.animationPlayer.CrossFade( AnimationType.Skill, rotateTime );
	
			// ターゲット送信
			string targetNoString = string.Empty;

			// Targets 3, 5 and 9 give "3,5,9," and the trim below gives "3,5,9"; an empty list
			// stays empty.
			foreach ( int no in myParameter.GetSkillTargetNoList() )
			{
				targetNoString = targetNoString + no.ToString() + ",";
			}
	
			if ( !string.IsNullOrEmpty( targetNoString ) )
			{
				// 最後の　「,」を削る
				targetNoString = targetNoString.Substring( 0, targetNoString.Length - 1 );
			}
	
			// The trimmed target list is broadcast to all clients.
			this.SendOpenSkillEvent( targetNoString, this.myParameter.GetSkillTarget(), this.transform.position );
		}
	}

	protected void DoSkillDamageEvent01( int enemyNo )
	{
	}

	/// <summary>
	/// Every listed enemy is added to the damage list, but effects are shown only for living
	/// enemies in sight. The sound plays once for a non-empty list, and the skill power is sent as
	/// direct damage.
	/// </summary>
	protected void DoSkillDamageEnvet02 (CharacterSkill charaSkill, List<int> targetList)
	{
		string targetNoString = string.Empty;

		for ( int i = 0; i < targetList.Count; i++ )
		{
			int targetEnemyNo = targetList[ i ];
			EnemyController enemyController = this.enemyManager.GetEnemyController( targetEnemyNo );
			
			// 死んでた場合はエフェクト表示とダメージ表示は無し
			if ( enemyController != null && !enemyController.isDead() && enemyController.IsInPlayerSight() )
			{
				this.ShowSkillAttackEffect( charaSkill.GetSkillId(), enemyManager.GetEnemy( targetEnemyNo ).transform.position );
			}

			// Example: targets 4 and 11 build "4,11,", trimmed to "4,11".
			targetNoString = targetNoString + targetEnemyNo.ToString() + ",";
		}

		if ( targetList.Count > 0 )
		{
			string seString =  SoundNames.Instance.GetSkillSEEventName( charaSkill.GetDamageSeId() );
			this.PlaySe( seString );
		}

		if ( !string.IsNullOrEmpty( targetNoString ) )
		{
			// 最後の　「,」を削る
			targetNoString = targetNoString.Substring( 0, targetNoString.Length - 1 );
		}

		// The damage is mySkill.GetPower() for every target.
		this.SendDirectDamageEnemyEvent( targetNoString, this.mySkill.GetPower() );
	}

	/// <summary>
	/// Hits every enemy known to the enemy manager, with the same effect, sound and list rules as
	/// DoSkillDamageEnvet02 but using PlayCrispSe.
	/// </summary>
	protected void DoSkillDamageEvent03( CharacterSkill charaSkill )
	{
		// The keys are copied into an array first, so the loop does not iterate the live
		// dictionary.
		int[] enemyNos = new int[this.enemyManager.GetEnemyControllerDictionary().Keys.Count];
		this.enemyManager.GetEnemyControllerDictionary().Keys.CopyTo( enemyNos, 0 );

		string targetNoString = string.Empty;

		// 攻撃対象が常に変動してる可能性があるから、RangeTypeは使わず、Enemy:Castleのみで判断
		for ( int i = 0; i < enemyNos.Length; i++ )
		{
			int eneNo = enemyNos[ i ];
			EnemyController enemyController = this.enemyManager.GetEnemyController( eneNo );
			
			// 死んでた場合はエフェクト表示とダメージ表示は無し
			if ( enemyController != null && !enemyController.isDead() && enemyController.IsInPlayerSight()  )
			{
				this.ShowSkillAttackEffect( charaSkill.GetSkillId(), enemyManager.GetEnemy( eneNo ).transform.position );
			}

			targetNoString = targetNoString + eneNo.ToString() + ",";
		}

		if ( enemyNos.Length > 0 )
		{
			string seString =  SoundNames.Instance.GetSkillSEEventName( charaSkill.GetDamageSeId() );
			this.PlayCrispSe( seString );
		}

		if ( !string.IsNullOrEmpty( targetNoString ) )
		{
			// 最後の　「,」を削る
			targetNoString = targetNoString.Substring( 0, targetNoString.Length - 1 );
		}

		this.SendDirectDamageEnemyEvent( targetNoString, this.mySkill.GetPower() );
	}

	/// <summary>
	/// Switches control to this character. Because &amp;&amp; binds tighter than ||, the switch
	/// happens when there is no current controller, or when this character is alive and the current
	/// one is not showing a skill.
	/// </summary>
	public void DoChangeCurrentPlayerProc( Vector3 position, bool playSe )
	{
		bool isMyChara = photonManager.IsMyCharacter( myNo );
		if( StaticGameVarbs.BattleMode == BattleMode.PvP )
		{
			isMyChara = photonManager.IsMyCharacterStrict( myNo );
		}

		if( isMyChara )
		{
			// 現在操作中のプレイヤーがメンバー用スキルを開いていない事を確認してから、現在操作対象を切り替える処理
			PlayerController playerController = this.playerManager.GetPlayerController( this.playerManager.GetCurrentPlayerNo() );

			if ( playerController == null || !this.isDead() && !BaseStatus.IsOpeningSkill( playerController.GetStatus() ) )
			{
				this.playerManager.SetCurrentPlayer( this.myNo, this.sceneBattle.enableBattleCameraFocus, playSe );
			}
		}
	}

	/// <summary>
	/// Same ownership test and precedence as DoChangeCurrentPlayerProc, but switches to charaNo and
	/// always plays the sound.
	/// </summary>
	public void DoProcChangeCurrentPlayer( int charaNo, bool enableCameraFocus )
	{
		bool isMyChara = photonManager.IsMyCharacter( myNo );
		if( StaticGameVarbs.BattleMode == BattleMode.PvP )
		{
			isMyChara = photonManager.IsMyCharacterStrict( myNo );
		}

		if( isMyChara )
		{
			// 現在操作中のプレイヤーがメンバー用スキルを開いていない事を確認してから、現在操作対象を切り替える処理
			PlayerController playerController = this.playerManager.GetPlayerController( this.playerManager.GetCurrentPlayerNo() );

			if ( playerController == null || !this.isDead() && !BaseStatus.IsOpeningSkill( playerController.GetStatus() ) )
			{
				this.playerManager.SetCurrentPlayer( charaNo, enableCameraFocus, true );
			}
		}
	}

	/// <summary>
	/// Gives a_num hearts (5 by default) to the player owning this character. Player ids are
	/// indexed from zero, hence myNo - 1. Sending to oneself is refused with false.
	/// </summary>
	public bool SendHeart( int a_num = 5 )
	{
		var my_id     = photonManager.GetID();
		var target_id = photonManager.GetPlayerPhotonId( myNo - 1 );

		if ( my_id == target_id )
		{
			return false;
		}

		PhotonManager.Instance.SendSendHeartToMaster( target_id, my_id, a_num );
		return true;
	}

	public void SendHeartProc( GarbezaUIButton btn )
	{
		//とりあえず５個送る形で
		SendHeart();
	}
	
	/// <summary>
	/// A successful build or resume also places the target marker on the tapped grid.
	/// </summary>
	public override bool BuildOrResumeHeartMachineProc(Vector3 position, Point grid, Point tapPoint, BaseController.GameSide side, bool freeBuild = false)
	{
		if(BuildHeartMachine(position, grid, tapPoint, side, freeBuild))
		{
			TargetEffectBuildingHeart(tapPoint);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skill power runs only outside PvP and only for the current operated character.
	/// </summary>
	protected override void SkillPowerProc()
	{
		if( StaticGameVarbs.BattleMode != BattleMode.PvP && IsMyOperationChara)
		{
			base.SkillPowerProc();
		}
	}

	/// <summary>
	/// Zooms out only for the operated character, so other clients' skill 009 does not move this
	/// camera.
	/// </summary>
	protected void DoSkill009CameraWorkProc()
	{
		if ( IsMyOperationChara )
		{
			cameraManager.SetCameraViewSize( CameraManager.skillZoomOut );
		}
	}
	
	private void MultiLog(string message)
	{
		// Warnings go to BattleConsole only when isEnableMultiLog is true.
		if(isEnableMultiLog) BattleConsole.LogWarning(message, true);
	}
	/// <summary>
	/// Ownership rule used by the base class: strict in PvP, loose otherwise, matching
	/// IsMyOperationChara.
	/// </summary>
	public override bool IsMine()
	{
		if(StaticGameVarbs.BattleMode == BattleMode.PvP)
		{
			return PhotonManager.Instance.IsMyCharacterStrict(myNo);
		}
		
		return PhotonManager.Instance.IsMyCharacter(myNo);
	}
	//スキル演出終了の処理をまとめたメソッド
	private void FinishSkillProc()
	{
		//ブラックアウトをリセットする
		if(!skipSkillDirection)
		{
			// Blackout and zoom are reset only for the skill kinds that apply them, and only when
			// direction was not skipped.
			if ( IsBlackoutSkill(mySkill.GetSkillId()) )
			{
				Toolbox.Get<SceneManager>().CurrentScene.Get<BattleMapColor>().OnEnd();
			}
			//ズーム演出をリセットする
			//判定する時の条件のためメソッドから変更
			if(IsCameraZoomInSkill(mySkill.GetSkillId()) ||
				IsCameraZoomOutSkill( mySkill.GetSkillId()) )
			{
				cameraManager.SetCameraViewReverse();
			}

			//スキル演出終了のついでにカメラドラッグを許可しておく
			//マルチプレイだと他の人も設定しているのではっきり設定
			cameraManager.SetActivePinchEvent(true);
		}

		//スキルを開いた時にドラッグしていたら
		playerManager.SetAllPlayerDragedFlag(false);

		//メンバー用スキルの挙動抑制用フラグを操作
		skipSkillDirection = false;
		
		// The weapon and Idle pose are restored in every case, whether or not direction was
		// skipped.
		SwitchShowWeapon( true, BaseController.GameSide.Player );
		this.animationPlayer.CrossFade( AnimationType.Idle, 0.3f );
	}
	
	/// <summary>
	/// Forwards to the base implementation unchanged.
	/// </summary>
	protected override void ChangeStatus( int newStatus )
	{
		base.ChangeStatus (newStatus);
	}
}
