/*
 * Defines the integer state numbers shared by the character status classes, a table that turns a
 * state number into a readable name, and static checks that sort a state into groups. The groups
 * are: may open a skill, takes events, takes moves, attacks which side, is moving, is in a Trail
 * state. Callers hold a state as a plain int and pass it to these checks. No instance state is
 * kept, so every check depends only on its arguments. Subclasses add numbers in the gaps and look
 * names up here before their own table.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseStatus
{
	/// <summary>
	/// Maps each state number to the name the subclasses' GetStatusName returns. They search this
	/// table before their own, so a key here hides a subclass key with the same number. The
	/// initializer calls Add for each pair, so a duplicate number would throw when the type is
	/// first used. Several names differ from their constant: AttackEnemyCastle (16) is shown as
	/// "AttackCastle".
	/// </summary>
	protected static readonly Dictionary<int, string> BaseStatusName = new Dictionary<int, string>()
	{
		 { Idle, "Idle" } // 待機状態(キャラクターの状態石)
		,{ Move, "Move" } // 移動状態(キャラクターの状態石)
		,{ ForceMove, "ForceMove" } // 強制移動状態(キャラクターの状態石)
		,{ AttackEnemy, "AttackEnemy" } // 攻撃状態(キャラクターの状態石)
		,{ Damage, "Damage" } // ダメージ状態(キャラクターの状態石)
		,{ Dead, "Dead" } // 死亡状態(キャラクターの状態石)
		,{ Trail, "Trail" } // 凱旋状態(キャラクターの状態石)
		,{ WaitAttackEnemy, "WaitAttackEnemy" } // 攻撃開始待機状態(キャラクターの状態石)
		,{ WaitDead, "WaitDead" } // 死亡表現待機状態(キャラクターの状態石)
		,{ WaitFinishAttackEnemy, "WaitFinishAttackEnemy" } // 攻撃終了待機状態(キャラクターの状態石)
		,{ GoBackward, "GoBackward" } // 逆移動中状態(キャラクターの状態石)
		,{ MoveToCenterForAttackEnemy, "MoveToCenterForAttackEnemy" } // 攻撃のためのセンター地点移動中(キャラクターの状態石)
		,{ AttackEnemyCastle, "AttackCastle" } // 城に対する攻撃状態(キャラクターの状態石)
		,{ WaitAttackEnemyCastle, "WaitAttackCastle" } // 城に対する攻撃開始待機状態(キャラクターの状態石)
		,{ WaitFinishAttackEnemyCastle, "WaitFinishAttackEnemyCastle" } // 城に対する攻撃終了待機状態(キャラクターの状態石)
		,{ WaitGameEnd, "WaitGameEnd" } // バトル終了待機状態(キャラクターの状態石)
		,{ TrailSearch, "TrailSearch" } // 凱旋の目標探索状態(キャラクターの状態石)
		,{ AttackEnemyHeartMachine, "AttackHeartMachine" } // 心臓に対する攻撃状態(キャラクターの状態石)
		,{ WaitAttackEnemyHeartMachine, "WaitAttackHeartMachine" } // 心臓に対する攻撃開始待機状態(キャラクターの状態石)
		,{ WaitFinishAttackEnemyHeartMachine, "WaitFinishAttackHeartMachine" } // 心臓に対する攻撃終了待機状態(キャラクターの状態石)
		,{ Building, "Building" } // 建築状態(キャラクターの状態石)
		,{ AttackPlayer, "AttackPlayer" } // 味方ユニットに対する攻撃状態(キャラクターの状態石)
		,{ WaitAttackPlayer, "WaitAttackPlayer" } // 味方ユニットに対する攻撃開始待機状態(キャラクターの状態石)
		,{ WaitFinishAttackPlayer, "WaitFinishAttackPlayer" } // 味方ユニットに対する攻撃終了待機状態(キャラクターの状態石)
		,{ MoveToCenterForAttackCastle, "MoveToCenterForAttackCastle" } // 城攻撃のためのセンター地点移動中(キャラクターの状態石) 
		,{ AttackPlayerHeartMachine, "AttackPlayerHeartMachine" } // 味方の心臓に対する攻撃状態(キャラクターの状態石)
		,{ WaitAttackPlayerHeartMachine, "WaitAttackPlayerHeartMachine" } // 味方の心臓に対する攻撃開始待機状態(キャラクターの状態石)
		,{ WaitFinishAttackPlayerHeartMachine, "WaitFinishAttackPlayerHeartMachine" } // 味方の心臓に対する攻撃終了待機状態(キャラクターの状態石)
		,{ WaitDestructHeartMachine, "WaitDestructHeartMachine" } // 心臓フィニッシュ待機状態(キャラクターの状態石)
		,{ CounterAttack, "CounterAttack" } // カウンター攻撃状態
		,{ WaitStartTrail, "WaitStartTrail" } // 凱旋開始待機状態(キャラクターの状態石)
		,{ WaitForceMove, "WaitForceMove" } // 強制移動開始待機状態
		,{ MoveToCenterForBuildHeartMachine, "MoveToCenterForBuildHeartMachine" } // 心臓建築のためのセンター地点移動中(キャラクターの状態石)
		,{ MoveToCenterForAttackEnemyHeartMachine, "MoveToCenterForAttackEnemyHeartMachine" } // 心臓攻撃のためのセンター地点移動中(キャラクターの状態石)
		,{ AttackPlayerCastle, "AttackPlayerCastle" } // 味方の城に対する攻撃状態(キャラクターの状態石)
		,{ WaitAttackPlayerCastle, "WaitAttackPlayerCastle" } // 味方の城に対する攻撃開始待機状態(キャラクターの状態石)
		,{ WaitFinishAttackPlayerCastle, "WaitFinishAttackPlayerCastle" } // 味方の城に対する攻撃終了待機状態(キャラクターの状態石)
		,{ WaitStartMultiBattle, "WaitStartMultiBattle" } // マルチバトル開始時の待機状態(キャラクターの状態石)

		,{ EnemyUnitDead, "EnemyUnitDead" } // 敵の死亡表現待機状態
		,{ PlayerUnitDead, "PlayerUnitDead" } // 味方の死亡表現待機状態
		,{ UnitDeadWait, "UnitDeadWait" } // ユニット死亡などでとりあえず動きを止める
		,{ OpenSkill, "OpenSkill" } // スキル発動状態(キャラクターの状態石)
		,{ OpenPandoraBox, "OpenPandoraBox" } // パンドラズボックス状態
		,{ SkillWait, "SkillWait" } // スキル発動後指定の時間まで待機してから再度動き出す。(キャラクターの状態石)
		,{ MoveToCenterForStay, "MoveToCenterForStay" } // センター地点移動中全員がセンター地点に移動後に待機状態(キャラクターの状態石)
		,{ RotateToAttackEnemy, "RotateToAttackEnemy" } // 敵攻撃のために敵の方向に回転中
		,{ RotateToAttackEnemyHeartMachine, "RotateToAttackEnemyHeartMachine" } // 敵攻撃のために心臓の方向に回転中
		,{ RotateToAttackEnemyCastle, "RotateToAttackEnemyCastle" } // 敵攻撃のために城の方向に回転中
		,{ RotateToAttackPlayer, "RotateToAttackPlayer" } // 味方攻撃のために味方の方向に回転中
		,{ RotateToAttackPlayerHeartMachine, "RotateToAttackPlayerHeartMachine" } // 味方攻撃のために心臓の方向に回転中
		,{ RotateToAttackPlayerCastle, "RotateToAttackPlayerCastle" }  // 味方攻撃のために城の方向に回転中

		,{ WaitStartSingleBattle, "WaitStartSingleBattle" } // シングルバトル開始待機状態(キャラクターの状態石)
		,{ MoveToCenterForStayEvent, "MoveToCenterForStayEvent" } // 待機イベントによるセンター地点移動中
		,{ MoveToAttackEnemy, "MoveToAttackEnemy" } // 敵攻撃のための移動中
		,{ MoveToCenterForChangedSide, "MoveToCenterForChangedSide" } // 陣営変更時のセンター地点移動中
	};

	/// <summary>
	/// Status values are compared as plain ints and are not contiguous. The gaps are used by
	/// subclasses (EnemyStatus uses 28, 29, 31, 45 and 64; Status uses 100 to 102), so a new value
	/// must not reuse any number taken here or in a subclass.
	/// </summary>
	public const int Idle						= 1;		// 待機状態(キャラクターの状態石)
	public const int Move						= 2;		// 移動状態(キャラクターの状態石)
	public const int ForceMove					= 3;		// 強制移動状態(キャラクターの状態石)
	public const int AttackEnemy					= 4;		// 攻撃状態(キャラクターの状態石)
	public const int Damage						= 5;		// ダメージ状態(キャラクターの状態石)
	public const int Dead						= 6;		// 死亡状態(キャラクターの状態石)
	public const int Trail						= 7;		// 凱旋状態(キャラクターの状態石)
	public const int WaitAttackEnemy				= 10;		// 攻撃開始待機状態(キャラクターの状態石)
	public const int WaitDead					= 12;		// 死亡表現待機状態(キャラクターの状態石)
	public const int WaitFinishAttackEnemy		= 13;		// 攻撃終了待機状態(キャラクターの状態石)
	public const int GoBackward 					= 14;		// 逆移動中状態(キャラクターの状態石)
	public const int MoveToCenterForAttackEnemy	= 15;		// 攻撃のためのセンター地点移動中(キャラクターの状態石)
	public const int AttackEnemyCastle			= 16;		// 城に対する攻撃状態(キャラクターの状態石)
	public const int WaitAttackEnemyCastle		= 17;		// 城に対する攻撃開始待機状態(キャラクターの状態石)
	public const int WaitFinishAttackEnemyCastle	= 18;		// 城に対する攻撃終了待機状態(キャラクターの状態石)
	public const int WaitGameEnd					= 19;		// バトル終了待機状態(キャラクターの状態石)
	public const int TrailSearch					= 20;		// 凱旋の目標探索状態(キャラクターの状態石)
	public const int AttackEnemyHeartMachine		= 21;		// 心臓に対する攻撃状態(キャラクターの状態石)
	public const int WaitAttackEnemyHeartMachine	= 22;		// 心臓に対する攻撃開始待機状態(キャラクターの状態石)
	public const int WaitFinishAttackEnemyHeartMachine = 23;	// 心臓に対する攻撃終了待機状態(キャラクターの状態石)
	public const int Building					= 24;		// 建築状態(キャラクターの状態石)
	public const int AttackPlayer				= 25;		// 味方ユニットに対する攻撃状態(キャラクターの状態石)
	public const int WaitAttackPlayer			= 26;		// 味方ユニットに対する攻撃開始待機状態(キャラクターの状態石)
	public const int WaitFinishAttackPlayer		= 27;		// 味方ユニットに対する攻撃終了待機状態(キャラクターの状態石)

	public const int MoveToCenterForAttackCastle	= 30;		// 城攻撃のためのセンター地点移動中(キャラクターの状態石)

	public const int AttackPlayerHeartMachine	= 32;		// 味方の心臓に対する攻撃状態(キャラクターの状態石)
	public const int WaitAttackPlayerHeartMachine = 33;		// 味方の心臓に対する攻撃開始待機状態(キャラクターの状態石)
	public const int WaitFinishAttackPlayerHeartMachine = 34;// 味方の心臓に対する攻撃終了待機状態(キャラクターの状態石)
	public const int WaitDestructHeartMachine	= 35;		// 心臓フィニッシュ待機状態(キャラクターの状態石)
	public const int CounterAttack				= 36;		// カウンター攻撃状態
	public const int WaitStartTrail				= 37;		// 凱旋開始待機状態(キャラクターの状態石)
	public const int WaitForceMove				= 38;		// 強制移動開始待機状態

	public const int MoveToCenterForBuildHeartMachine = 39;	// 心臓建築のためのセンター地点移動中(キャラクターの状態石)
	public const int MoveToCenterForAttackEnemyHeartMachine = 40;	// 心臓攻撃のためのセンター地点移動中(キャラクターの状態石)
	public const int AttackPlayerCastle			= 41;		// 味方の城に対する攻撃状態(キャラクターの状態石)
	public const int WaitAttackPlayerCastle		= 42;		// 味方の城に対する攻撃開始待機状態(キャラクターの状態石)
	public const int WaitFinishAttackPlayerCastle = 43;		// 味方の城に対する攻撃終了待機状態(キャラクターの状態石)
	public const int WaitStartMultiBattle		= 44;		// マルチバトル開始時の待機状態(キャラクターの状態石)

	public const int GiveUp						= 46;		// 降参状態
	public const int EnemyUnitDead				= 47;		// 敵の死亡表現待機状態
	public const int PlayerUnitDead				= 48;		// 味方の死亡表現待機状態
	public const int UnitDeadWait				= 49;		// ユニット死亡などでとりあえず動きを止める

	/// <summary>
	/// Declaration order has no meaning, only the number is compared, so SkillWait (52) sitting
	/// above OpenSkill (50) changes nothing.
	/// </summary>
	public const int SkillWait					= 52;		// スキル発動後指定の時間まで待機してから再度動き出す。(キャラクターの状態石)

	public const int OpenSkill					= 50;		// スキル発動状態(キャラクターの状態石)
	public const int OpenPandoraBox				= 51;		// パンドラズボックス状態
	public const int MoveToCenterForStay			= 53;		// センター地点移動中全員がセンター地点に移動後に待機状態(キャラクターの状態石)
	public const int RotateToAttackEnemy			= 54;		// 敵攻撃のために敵の方向に回転中
	public const int RotateToAttackEnemyHeartMachine = 55;	// 敵攻撃のために心臓の方向に回転中
	public const int RotateToAttackEnemyCastle	= 56;		// 敵攻撃のために城の方向に回転中
	public const int RotateToAttackPlayer		= 57;		// 味方攻撃のために味方の方向に回転中
	public const int RotateToAttackPlayerHeartMachine = 58;	// 味方攻撃のために心臓の方向に回転中
	public const int RotateToAttackPlayerCastle	= 59;		// 味方攻撃のために城の方向に回転中

	public const int WaitStartSingleBattle		= 60;		// シングルバトル開始待機状態(キャラクターの状態石)
	public const int MoveToCenterForStayEvent	= 61;		// 待機イベントによるセンター地点移動中
	public const int MoveToAttackEnemy			= 62;		// 敵攻撃のための移動中
	public const int MoveToCenterForChangedSide	= 63;		// 陣営変更時のセンター地点移動中

	/// <summary>
	/// Unit (soldier) states, in UnitStatus's numbers, in which an attack animation event hits.
	/// Each target has the swing state and the end state in which the swing still plays.
	/// </summary>
	public static class Status
	{
		/// <summary>
		/// Each value is taken from UnitStatus, not from the BaseStatus constants above, so a name
		/// here and a similar BaseStatus name can carry different numbers. The entries come in
		/// pairs per target: character (Ch), castle (Cs) and heart machine (Hm), for My and Enemy.
		/// </summary>
		public const int MyChAttackChTopSlim		= UnitStatus.ATTACK_ENEMY_START_WAIT;
		public const int MyChAttackChBottomSlim		= UnitStatus.ATTACK_ENEMY;
		public const int EnemyChAttackChTopSlim		= UnitStatus.ATTACK_PLAYER_START_WAIT;
		public const int EnemyChAttackChBottomSlim	= UnitStatus.ATTACK_PLAYER;
		public const int MyChAttackCsTopSlim		= UnitStatus.ATTACK_CASTLE_ENEMY;
		public const int MyChAttackCsBottomSlim		= UnitStatus.MOVE_END;
		public const int EnemyChAttackCsTopSlim		= UnitStatus.ATTACK_CASTLE_PLAYER;
		public const int EnemyChAttackCsBottomSlim	= UnitStatus.ATTACK_PLAYER_END;
		public const int MyChAttackHmTopSlim		= UnitStatus.ATTACK_HEART_MACHINE_ENEMY;
		public const int MyChAttackHmBottomSlim		= UnitStatus.MOVE_HEART_MACHINE_END_SWORD;
		public const int EnemyChAttackHmTopSlim		= UnitStatus.ATTACK_HEART_MACHINE_PLAYER;
		public const int EnemyChAttackHmBottomSlim	= UnitStatus.MOVE_HEART_MACHINE_END;
	}

	/// <summary>
	/// The same unit states under the names the single-battle units use; each _MULTI name is the
	/// end state of its target.
	/// </summary>
	public static class PlayerAttackStatus
	{
		/// <summary>
		/// Each name is a pure alias of a Status constant, so changing a value in Status changes it
		/// here as well.
		/// </summary>
		public const int ENEMY_ATTACK					= Status.MyChAttackChTopSlim;
		public const int ENEMY_ATTACK_MULTI				= Status.MyChAttackChBottomSlim;
		public const int AUTO_ATTACK					= Status.EnemyChAttackChTopSlim;
		public const int AUTO_ATTACK_MULTI				= Status.EnemyChAttackChBottomSlim;
		public const int PLAYER_CASTLE_ATTACK			= Status.MyChAttackCsTopSlim;
		public const int PLAYER_CASTLE_ATTACK_MULTI		= Status.MyChAttackCsBottomSlim;
		public const int ENEMY_CASTLE_ATTACK			= Status.EnemyChAttackCsTopSlim;
		public const int ENEMY_CASTLE_ATTACK_MULTI		= Status.EnemyChAttackCsBottomSlim;
		public const int PLAYER_HEART_MACHINE_ATTACK	= Status.MyChAttackHmTopSlim;
		public const int PLAYER_HEART_MACHINE_ATTACK_MULTI = Status.MyChAttackHmBottomSlim;
		public const int ENEMY_HEART_MACHINE_ATTACK		= Status.EnemyChAttackHmTopSlim;
		public const int ENEMY_HEART_MACHINE_ATTACK_MULTI = Status.EnemyChAttackHmBottomSlim;
	}

	// 対象のキャラクターの状態で技を発動できるかどうか
	public static bool CanOpenSkill(int status)
	{
		// Works as a deny list of 14 states. Any other number returns true, including subclass
		// states such as Summon (28) and unknown numbers. Move (2) gives true. OpenSkill (50) and
		// SkillWait (52) give false, so a skill cannot start while another is in progress, and
		// Damage (5) and CounterAttack (36) block it too.
		if (	status != Damage
			&&	status != Dead
			&&	status != WaitDead
			&&	status != GoBackward
			&&	status != MoveToCenterForAttackCastle
			&&	status != MoveToCenterForAttackEnemy
			&&	status != MoveToCenterForAttackEnemyHeartMachine
			&&	status != MoveToCenterForBuildHeartMachine
			&&	status != WaitGameEnd
			&&	status != CounterAttack
			&&	status != GiveUp
			&&	status != OpenSkill
			&&	status != SkillWait
			&&	status != MoveToCenterForStay
			)
		{
			return true;
		}

		return false;
	}

	// 技発動中
	public static bool IsOpeningSkill(int status)
	{
		// True only for the two skill states, both of which CanOpenSkill rejects, so
		// IsOpeningSkill(x) true implies CanOpenSkill(x) false.
		return (status == SkillWait || status == OpenSkill);
	}

	// 対象のキャラクターの状態で各種イベントを受け付けるかどうか
	public static bool CanAcceptEventProc(int status)
	{
		// Deny list of 9 states. Unlike CanOpenSkill, it lets Damage, CounterAttack, GiveUp,
		// OpenSkill and SkillWait through. Among the MoveToCenter states, MoveToCenterForStayEvent
		// and MoveToCenterForChangedSide are not listed, so they still accept events.
		if (	status != Dead 
		    &&	status != WaitDead
		    &&	status != GoBackward
			&&  status != WaitGameEnd
			&&	status != MoveToCenterForAttackEnemy
			&&	status != MoveToCenterForAttackCastle
			&&	status != MoveToCenterForBuildHeartMachine
			&&	status != MoveToCenterForAttackEnemyHeartMachine
			&&	status != MoveToCenterForStay
			)
		{
			return true;
		}
		
		return false;
	}

	// 対象のキャラクターの状態で移動を受け付けるかどうか
	public static bool CanAcceptMoveProc(int status)
	{
		// Only Dead, WaitDead and WaitGameEnd refuse a move. GoBackward and the MoveToCenter
		// states, which CanAcceptEventProc refuses, still accept one.
		if (	status != Dead 
		    &&	status != WaitDead
			&&	status != WaitGameEnd
			)
		{
			return true;
		}
		
		return false;
	}

	// 指定した陣営に攻撃をしている最中か
	public static bool IsAttackingCharacterSide(int status, BattleSide targetBattleSide)
	{
		bool isAttacking = false;
		// The two sides are handled differently. For Player, any of the 24 attack states counts:
		// the three player-side groups are checked, then the three enemy-side groups, so
		// AttackEnemy (4) gives true. For Enemys only the 12 enemy-side states count, so
		// AttackPlayer (25) gives false. Any other BattleSide value returns false.
		switch(targetBattleSide)
		{
		case BattleSide.Player:
			isAttacking = IsAttackingPlayerSide(status);
			if(isAttacking == false)
			{
				isAttacking = IsAttackingEnemy(status);
				if(isAttacking == false)
				{
					isAttacking = IsAttackingEnemyCastle(status);
					if(isAttacking == false)
					{
						isAttacking = IsAttackingEnemyHeartMachine(status);
					}
				}
			}
			break;
		case BattleSide.Enemys:
			isAttacking = IsAttackingEnemySide(status);
			break;
		}
		
		return isAttacking;
	}

	// 敵陣営に攻撃を仕掛けている最中かどうか
	public static bool IsAttackingEnemySide(int status)
	{
		// True for any of the 12 states in the three enemy-target groups below (character, castle,
		// heart machine), including their Rotate and Wait phases.
		return ( IsAttackingEnemy(status) || 
				 IsAttackingEnemyCastle(status) ||
				 IsAttackingEnemyHeartMachine(status));
	}

	// 自陣営に攻撃を仕掛けている最中かどうか
	public static bool IsAttackingPlayerSide(int status)
	{
		// Player-target counterpart of IsAttackingEnemySide, also 12 states.
		return ( IsAttackingPlayer(status) || 
				 IsAttackingPlayerCastle(status) ||
				 IsAttackingPlayerHeartMachine(status));
	}

	// 指定したキャラクターに対して攻撃中か
	public static bool IsAttackingCharacter(int status, BattleSide targetSide)
	{
		// Only Player selects the player check. Every other BattleSide value, Enemys included,
		// falls through to the enemy check. The castle and heart machine versions below branch the
		// same way.
		if(targetSide == BattleSide.Player)
		{
			return IsAttackingPlayer(status);
		}

		return IsAttackingEnemy(status);
	}

	// 対象のキャラクター(キャラ対象)を攻撃中の状態かどうか
	public static bool IsAttackingEnemy(int status)
	{
		// Covers the whole attack cycle on a character: turning (RotateToAttackEnemy), start wait,
		// attack and end wait. Approach states such as MoveToAttackEnemy (62) and
		// MoveToCenterForAttackEnemy (15) are not included.
		return (status == AttackEnemy 		||  
				status == WaitAttackEnemy 	||  
				status == WaitFinishAttackEnemy ||
				status == RotateToAttackEnemy
				);
	}

	// 対象のキャラクターを攻撃中の状態かどうか
	public static bool IsAttackingPlayer(int status)
	{
		// Same four-phase set as IsAttackingEnemy, for player-side character targets.
		return (status == AttackPlayer 		||  
				status == WaitAttackPlayer 	||  
				status == WaitFinishAttackPlayer ||
				status == RotateToAttackPlayer
				);
	}

	// 指定したキャラクターの城に対して攻撃中か
	public static bool IsAttackingCharacterCastle(int status, BattleSide targetSide)
	{
		if(targetSide == BattleSide.Player)
		{
			return IsAttackingPlayerCastle(status);
		}
		
		return IsAttackingEnemyCastle(status);
	}

	// 対象のキャラクターの城を攻撃中の状態かどうか
	public static bool IsAttackingEnemyCastle(int status)
	{
		// Four phases of an attack on a castle: rotate, start wait, attack, end wait.
		return (status == AttackEnemyCastle 		||  
				status == WaitAttackEnemyCastle 	||  
				status == WaitFinishAttackEnemyCastle ||
				status == RotateToAttackEnemyCastle
				);
	}

	// 対象のキャラクターの城を攻撃中の状態かどうか
	public static bool IsAttackingPlayerCastle(int status)
	{
		// Player-side castle counterpart of the four-phase set above.
		return (status == AttackPlayerCastle || 
				status == WaitAttackPlayerCastle ||
				status == WaitFinishAttackPlayerCastle ||
				status == RotateToAttackPlayerCastle
				);
	}

	// 進軍中の状態かどうか
	public static bool IsMoving(int status)
	{
		// Nine states count as moving. WaitForceMove, TrailSearch, MoveToAttackEnemy,
		// MoveToCenterForStayEvent and MoveToCenterForChangedSide are not in the list, so this
		// returns false for them.
		return (status == ForceMove || 
				status == Move || 
				status == GoBackward || 
				status == Trail ||
				status == MoveToCenterForAttackEnemy ||
				status == MoveToCenterForAttackCastle || 
				status == MoveToCenterForBuildHeartMachine || 
				status == MoveToCenterForAttackEnemyHeartMachine ||
				status == MoveToCenterForStay
				);
	}

	// 心臓攻撃中かどうか
	public static bool IsAttackingCharacterHeartMachine(int status, BattleSide targetSide)
	{
		if(targetSide == BattleSide.Player)
		{
			return IsAttackingPlayerHeartMachine(status);
		}
		
		return IsAttackingEnemyHeartMachine(status);
	}

	// 心臓を攻撃中の状態かどうか
	public static bool IsAttackingEnemyHeartMachine(int status)
	{
		// Four phases of an attack on the enemy-target heart machine.
		return (status == AttackEnemyHeartMachine || 
				status == WaitAttackEnemyHeartMachine ||
				status == WaitFinishAttackEnemyHeartMachine ||
				status == RotateToAttackEnemyHeartMachine
				);
	}

	// 味方の心臓を攻撃中の状態かどうか
	public static bool IsAttackingPlayerHeartMachine(int status)
	{
		// Player-side heart machine counterpart of the set above.
		return (status == AttackPlayerHeartMachine || 
				status == WaitAttackPlayerHeartMachine ||
				status == WaitFinishAttackPlayerHeartMachine ||
				status == RotateToAttackPlayerHeartMachine
				);
	}


	// 凱旋中の状態かどうか
	public static bool IsTrailing(int status)
	{
		// Trail counts both as trailing and as moving (IsMoving); WaitStartTrail and TrailSearch
		// count as trailing only.
		return (status == Trail || status == WaitStartTrail || status == TrailSearch);
	}

}
