/*
 * Builds the behaviour rules for one AI-controlled character in a multiplayer battle. Each Add
 * call registers a rule made of a target selector, an operation and a start condition, all
 * delegates bound to methods of the same MultiBattleCharacterController, plus a false flag. The
 * two-argument constructor maps an AIType to one of the public Init methods. Each Init method
 * calls Clear() first, registers its rules in a fixed order, then records an Attack, Defense or
 * None category in m_type. In the combat setups the Attack* rules come before the MoveTo* rules,
 * and the setups differ mainly in which target kind heads each group.
 */
using System;
using UnityEngine;

// プレイヤー敵の戦闘思考クラス
public class ThinkingEnemyCharacter : ThinkingBase<MultiBattleBaseController>
{
	// 初期化選択用
	public enum Type
	{
		/// <summary>
		/// Used only by InitBuilder. It is also what m_type holds after the one-argument
		/// constructor, or after the switch meets an AIType it has no case for, since it is the
		/// enum's zero value.
		/// </summary>
		None,						// なし
		/// <summary>
		/// Set by InitHeartAttacker, InitCharacterAttacker and InitCastleAttacker. All three end
		/// with a group of MoveTo* rules aimed at player targets.
		/// </summary>
		Attack,						// 攻撃型
		/// <summary>
		/// Set by InitCastleDefender, InitHeartDefender, InitCharacterDefender and InitPatrol.
		/// InitNoAction also sets it even though it registers no rules, so Defense alone does not
		/// mean the character acts.
		/// </summary>
		Defense,					// 防衛型
	}

	// 種類
	private Type m_type;

	/// <summary>
	/// Every delegate passed to Add is bound to this controller's methods, so all selectors,
	/// operations and idle checks act on this one character. It is assigned only in the
	/// constructors and exposed read-only through subject.
	/// </summary>
	MultiBattleCharacterController		m_enemy;	// 思考対象

	/// <summary>
	/// コンストラクタ
	/// 新規生成
	/// </summary>
	public ThinkingEnemyCharacter( MultiBattleCharacterController a_enemy )
	{
		// あとで初期化
		m_enemy = a_enemy;
	}

	/// <summary>
	/// コンストラクタ
	/// 新規生成
	/// </summary>
	public ThinkingEnemyCharacter( MultiBattleCharacterController a_enemy, BaseParameter.AIType a_aiType )
	{
		// 設定値
		m_enemy = a_enemy;

		// AIタイプで初期化分け
		switch( a_aiType )
		{
		// Castle first: the castle attack heads the attack group and the castle move heads the
		// move group, ahead of characters and heart machines.
		case BaseParameter.AIType.CastleAttacker:
			InitCastleAttacker();
			break;
		// Fights nearby targets first. When nothing is in reach it moves toward whatever
		// SelectTargetForCastleDefence returns, and otherwise selects itself and walks back to its
		// start grid.
		case BaseParameter.AIType.CastleDefender:
			InitCastleDefender();
			break;
		// Character-first order. This is the only setup with a WaitForSummon rule, placed between
		// the attack group and the move group.
		case BaseParameter.AIType.CharacterAttacker:
			InitCharacterAttacker();
			break;
		// Both defender variants share one setup, so any change to InitCharacterDefender affects
		// CharacterDefender_L as well.
		case BaseParameter.AIType.CharacterDefender:
		case BaseParameter.AIType.CharacterDefender_L:
			InitCharacterDefender();
			break;
		// Heart machines come first in both groups. The attack step uses
		// SelectNearestPlayerHeartMachine, while the move step uses
		// SelectTargetPlayerHeartMachine.
		case BaseParameter.AIType.HeartAttacker:
			InitHeartAttacker();
			break;
		// After the three attack rules it moves toward a defence target, then repairs via
		// BuildTargetHeart, then returns to the heart. Both of the last two rules select their
		// target with SelectHeartForDefence.
		case BaseParameter.AIType.HeartDefender:
			InitHeartDefender();
			break;
		// Its chase rule is the only rule in this class gated by IsIdleOrMoving rather than
		// IsIdle. The two patrol rules that follow both select the character itself, so they need
		// no outside target.
		case BaseParameter.AIType.Patrol:
			InitPatrol();
			break;
		// Building its own reserved heart is registered before any attack rule, and moving to that
		// heart comes last. m_type ends as None rather than Attack or Defense.
		case BaseParameter.AIType.HeartMachineBuilder:
			InitBuilder();
			break;
		// Only clears the rules and adds none. It differs from an AIType with no case here only in
		// leaving m_type as Defense instead of None.
		case BaseParameter.AIType.NoAction:
			InitNoAction();
			break;
		}
	}

	/// <summary>
	/// type に対するアクセサ
	/// </summary>
	public Type type{ get{return m_type;} }

	/// <summary>
	/// subject に対するアクセサ
	/// </summary>
	public MultiBattleCharacterController subject{ get{return m_enemy;} }

	/// <summary>
	/// ハート破壊
	/// </summary>
	public void InitHeartAttacker()
	{
		// 初期化
		Clear();

		// 敵ハート破壊を解決 ※攻撃
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );

		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );


		// 敵ハート破壊を解決 ※移動
		Add( new SelectObject(m_enemy.SelectTargetPlayerHeartMachine),
			 new Operation(m_enemy.MoveToTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectTargetPlayerCharacter),
			 new Operation(m_enemy.MoveToTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );

		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.MoveToTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 種類
		m_type = Type.Attack;
	}

	/// <summary>
	/// キャラクター撃破
	/// </summary>
	public void InitCharacterAttacker()
	{
		// 初期化
		Clear();

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵ハート破壊を解決 ※攻撃
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 味方合流
		Add( new SelectObject(m_enemy.SelectWaitForSummon),
			 new Operation(m_enemy.WaitForSummon),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );


		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectTargetPlayerCharacter),
			 new Operation(m_enemy.MoveToTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.MoveToTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 敵ハート破壊を解決 ※移動
		Add( new SelectObject(m_enemy.SelectTargetPlayerHeartMachine),
			 new Operation(m_enemy.MoveToTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );


		// 種類
		m_type = Type.Attack;
	}

	/// <summary>
	/// 城攻防(攻撃)
	/// </summary>
	public void InitCastleAttacker()
	{
		// 初期化
		Clear();

		// 敵城破壊を解決 ※攻撃
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );


		// 敵城破壊を解決 ※移動
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.MoveToTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );


		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectTargetPlayerCharacter),
			 new Operation(m_enemy.MoveToTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );

		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectTargetPlayerHeartMachine),
			 new Operation(m_enemy.MoveToTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 種類
		m_type = Type.Attack;
	}

	/// <summary>
	/// 城攻防(防衛)
	/// </summary>
	public void InitCastleDefender()
	{
		// 初期化
		Clear();

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );


		// 防衛位置解決 ※攻撃
		Add( new SelectObject(m_enemy.SelectTargetForCastleDefence),
			new Operation(m_enemy.MoveToTargetPlayerCharacter),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 城の下に戻るを解決
		Add( new SelectObject(m_enemy.SelectMyself),
			new Operation(m_enemy.MoveToTargetStartGrid),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 種類
		m_type = Type.Defense;
	}

	/// <summary>
	/// ハート防衛
	/// </summary>
	public void InitHeartDefender()
	{
		// 初期化
		Clear();

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );


		// 防衛位置解決 ※攻撃
		Add( new SelectObject(m_enemy.SelectTargetForHeartDefence),
			new Operation(m_enemy.MoveToTargetPlayerCharacter),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// ハートを修理します
		Add( new SelectObject(m_enemy.SelectHeartForDefence),
			new Operation(m_enemy.BuildTargetHeart),
			new InitiationCondition(m_enemy.IsIdle),
			false );
		
		// ハートに戻るを解決
		Add( new SelectObject(m_enemy.SelectHeartForDefence),
			new Operation(m_enemy.MoveToTargetHeart),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 種類
		m_type = Type.Defense;
	}

	/// <summary>
	/// キャラクター防衛
	/// </summary>
	public void InitCharacterDefender()
	{
		// 初期化
		Clear();

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );


		// 防衛位置解決 ※攻撃
		Add( new SelectObject(m_enemy.SelectTargetForDefence),
			new Operation(m_enemy.MoveToTargetPlayerCharacter),
			new InitiationCondition(m_enemy.IsIdle),
			false );
		
		// 防衛対象へ移動
		Add( new SelectObject(m_enemy.SelectCharacterForDefence),
			new Operation(m_enemy.MoveToTargetCharacterForDefence),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 種類
		m_type = Type.Defense;
	}

	/// <summary>
	/// 巡回（ランダム）
	/// </summary>
	public void InitPatrol()
	{
		// 初期化
		Clear();

		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵城破壊を解決
		Add( new SelectObject(m_enemy.SelectPlayerCastle),
			new Operation(m_enemy.AttackTargetPlayerCastle),
			new InitiationCondition(m_enemy.IsIdle),
			false );


		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.MoveToTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdleOrMoving),
			 false );

		// 巡回位置解決
		Add( new SelectObject(m_enemy.SelectMyself),
			new Operation(m_enemy.MoveToTargetPatrolPoint),
			new InitiationCondition(m_enemy.IsIdle),
			false );
		
		// 巡回先更新を解決
		Add( new SelectObject(m_enemy.SelectMyself),
			new Operation(m_enemy.UpdatePatrolTarget),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 種類
		m_type = Type.Defense;
	}

	/// <summary>
	/// 建築
	/// </summary>
	public void InitBuilder()
	{
		// 初期化
		Clear();
		
		// 自分が予約しているハートを建てる
		Add( new SelectObject(m_enemy.SelectBuildReservedHeart),
			new Operation(m_enemy.BuildTargetHeart),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 敵ハート破壊を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerHeartMachine),
			 new Operation(m_enemy.AttackTargetPlayerHeartMachine),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 敵キャラクター撃破を解決
		Add( new SelectObject(m_enemy.SelectNearestPlayerCharacter),
			 new Operation(m_enemy.AttackTargetPlayerCharacter),
			 new InitiationCondition(m_enemy.IsIdle),
			 false );
		
		// 自分が予約しているハートに移動
		Add( new SelectObject(m_enemy.SelectBuildReservedHeart),
			new Operation( m_enemy.MoveToTargetHeart ),
			new InitiationCondition(m_enemy.IsIdle),
			false );

		// 種類
		m_type = Type.None;
	}

	/// <summary>
	/// なにもしない
	/// </summary>
	public void InitNoAction()
	{
		// 初期化
		Clear();

		// 種類
		m_type = Type.Defense;
	}

}
