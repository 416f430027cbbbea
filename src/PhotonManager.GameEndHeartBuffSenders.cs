/*
 * Holds the sending half of PhotonManager for a multiplayer battle. Each method packs its
 * arguments into an event tagged with a MultiBattleEventCode and passes it to SendEvent with a
 * receiver group: All, Others or Master. Most methods first build a readable line with
 * GetPointLogString and GetVectorLogString and run it through PhotonSendLog, whose return value
 * travels with the event as debug text; the heart and strategy-message senders skip that and pass
 * "-" or an empty string. Many events come as a ToMaster variant and a ToAll or ToOthers variant,
 * and arguments are sent by position, so each handler must read them in the order listed here.
 * Only the heart request path keeps state: SendSendHeartToMaster reads PlayerHeartManager, caps
 * the amount and sets m_SendingHeart, which blocks later requests while it stays set.
 */
using System.Linq;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Photon管理クラス
/// </summary>
public partial class PhotonManager
{
#region 送信
	/// <summary>
	/// 敵が野良ハートに向けて移動する事を他プレイヤーに伝えるイベント
	/// </summary>
	public void SendMoveToStrayHeartEventToOthers( int fromNo, int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		// The log text lists the sender, the enemy, the goal grid point and the current world X/Z
		// position, in the same order as the payload passed to SendEvent below, so a log line can
		// be matched against received arguments.
		string logString = "送信元ID:" + fromNo
						 + " 敵ID:" + enemyNo
						 + " " + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		// PhotonSendLog takes the event code, the receiver group, the detail text and a message,
		// and its return value becomes the debug text SendEvent carries. It is built before
		// sending so that text goes out with the event.
		string debugString = PhotonSendLog( MultiBattleEventCode.MoveToStrayHeartToOthers
			, SendEventReceiver.Others
			, logString
			, "敵の野良ハートへの移動開始イベントを送信しました。" );
		
		// The payload order is fromNo, enemyNo, goalX, goalY, posX, posZ. The goal is an integer
		// grid point and the current position is float X and Z; the handler for this code reads
		// them by position.
		SendEvent( MultiBattleEventCode.MoveToStrayHeartToOthers
			, SendEventReceiver.Others
			, debugString
			, fromNo, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// 敵が復活する事を全プレイヤーに伝えるイベント
	/// </summary>
	public void SendEnemyReviveEventToAll( int fromNo, int enemyNo, int startX, int startY )
	{
		// Only the revive grid point is logged and sent; no world position travels with revive
		// events.
		string logString = "送信元ID:" + fromNo
						 + " 敵ID:" + enemyNo
						 + " " + GetPointLogString( "復活位置", startX, startY );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyReviveToAll
			, SendEventReceiver.All
			, logString
			, "敵の復活イベントを送信しました。" );

		// Sent to the All group under its own code, separate from the Others variant below, though
		// the four-value payload is the same.
		SendEvent( MultiBattleEventCode.EnemyReviveToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, enemyNo, startX, startY );
	}

	/// <summary>
	/// 敵が復活する事を他プレイヤー使用に伝えるイベント
	/// </summary>
	public void SendEnemyReviveEventToOthers( int fromNo, int enemyNo, int startX, int startY )
	{
		string logString = "送信元ID:" + fromNo
						 + " 敵ID:" + enemyNo
						 + " " + GetPointLogString( "復活位置", startX, startY );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyReviveToOthers
			, SendEventReceiver.Others
			, logString
			, "敵の復活イベントを送信しました。" );
		
		// Same fromNo, enemyNo, startX, startY payload as the All variant; only the code and the
		// receiver group differ.
		SendEvent( MultiBattleEventCode.EnemyReviveToOthers
				, SendEventReceiver.Others
				, debugString
				, fromNo, enemyNo, startX, startY );
	}

	/// <summary>
	/// 敵のチェックメイトによる勝利を全員に伝えるためのイベント
	/// </summary>
	public void SendCheckmateWinEventToAll( float clearTime )
	{
		// No detail text is logged here, so clearTime goes out without appearing in the log
		// string.
		string debugString = PhotonSendLog( MultiBattleEventCode.CheckmateWinToAll
			, SendEventReceiver.All
			, string.Empty
			, "敵のチェックメイトによる勝利イベントを送信しました。" );

		// Single float payload: the clear time.
		SendEvent( MultiBattleEventCode.CheckmateWinToAll
			, SendEventReceiver.All
			, debugString
			, clearTime );
	}

	/// <summary>
	/// 敵のチェックメイトにかかったことを知らせるためのイベント
	/// </summary>
	public void SendCheckmateLoseEventToAll()
	{
		string debugString = PhotonSendLog( MultiBattleEventCode.CheckmateLoseToAll
			, SendEventReceiver.All
			, string.Empty
			, "プレイヤーのチェックメイトによる敗北イベントを送信しました。" );

		// Sends a constant 0 as its only argument.
		SendEvent( MultiBattleEventCode.CheckmateLoseToAll
			, SendEventReceiver.All
			, debugString
			, 0 );
	}

	/// <summary>
	/// ゲームの終了をすべてのプレイヤーに伝えるためのイベント
	/// </summary>
	public void SendGameEndEventToAll( int side )
	{
		// side is sent but not logged.
		string debugString = PhotonSendLog( MultiBattleEventCode.GameEndToAll
			, SendEventReceiver.All
			, string.Empty
			, "ゲーム終了イベントを送信しました。" );

		SendEvent( MultiBattleEventCode.GameEndToAll
			, SendEventReceiver.All
			, debugString
			, side );
	}

	/// <summary>
	/// 敵軍もしくは味方軍の城が破壊された際に、その事実を他プレイヤーに知らせるためのイベント
	/// </summary>
	public void SendFinishCastleEventToOthers( int side, float clearTime )
	{
		// The float clearTime is joined with the default float-to-string conversion.
		string logString = "サイド:" + side + " クリアタイム:" + clearTime;

		string debugString = PhotonSendLog( MultiBattleEventCode.FinishCastleToOthers
			, SendEventReceiver.Others
			, logString
			, "城破壊イベントを送信しました。" );

		// The payload is side then clearTime, in the same order as the log text above.
		SendEvent( MultiBattleEventCode.FinishCastleToOthers
			, SendEventReceiver.Others
			, debugString
			, side, clearTime );
	}

	/// <summary>
	/// プレイヤーにハートが与えられが事を知らせるためのイベント
	/// </summary>
	public void SendGainPlayerHeartEventToAll( int heart )
	{
		// A literal dash is used instead of a PhotonSendLog result, so no send log is produced for
		// this heart event.
		string debugString = "-";

		// Uses the Others group, not All, even though the code is GainPlayerHeartToAll; the local
		// count is raised directly below.
		SendEvent( MultiBattleEventCode.GainPlayerHeartToAll
			, SendEventReceiver.Others
			, debugString
			, heart );

		// The sender adds the same amount to its own heart count after sending, because the event
		// itself went only to the Others group.
		PlusLocalPlayerHeart( heart );
	}

	/// <summary>
	/// 敵がハートを与えたことを知らせるためのイベント
	/// </summary>
	public void SendGainEnemyHeartEventToAll( int heart )
	{
		string debugString = "-";

		// Unlike the player variant, nothing local is changed after sending.
		SendEvent( MultiBattleEventCode.GainEnemyHeartToAll
			, SendEventReceiver.Others
			, debugString
			, heart );
	}

	/// <summary>
	/// ハートの数を同期させようとした際に使用するイベント
	/// </summary>
	public void SendSyncHeartNumEventToAll( int heart )
	{
		// Uses an empty string rather than "-" as debug text; neither form goes through
		// PhotonSendLog.
		string debugString = string.Empty;

		// Uses the SyncHeartNumToAll code with the Others group, so the only difference from
		// SendSyncHeartNumEventToOthers is the event code.
		SendEvent( MultiBattleEventCode.SyncHeartNumToAll
			, SendEventReceiver.Others
			, debugString
			, heart );
	}

	/// <summary>
	/// Sends currentHeart to the Others group under SyncHeartNumToOthers, with no log text.
	/// </summary>
	public void SendSyncHeartNumEventToOthers( int currentHeart )
	{
		string debugString = string.Empty;

		SendEvent( MultiBattleEventCode.SyncHeartNumToOthers
			, SendEventReceiver.Others
			, debugString
			, currentHeart );
	}

	/// <summary>
	/// Sends a message index and a sender number under the StrategyMessage code to the Others
	/// group, without a send log.
	/// </summary>
	public void SendStrategyMessageToOthers( int a_messageIndex, int a_sender )
	{
		var debugString = "-";
		SendEvent( MultiBattleEventCode.StrategyMessage
			, SendEventReceiver.Others
			, debugString
			, a_messageIndex, a_sender );
	}

	/// <summary>
	/// Uses the same StrategyMessage code and payload as the Others variant but the All group, so a
	/// handler cannot tell the two apart by code alone.
	/// </summary>
	public void SendStrategyMessageToAll( int a_messageIndex, int a_sender )
	{
		var debugString = "-";
		SendEvent( MultiBattleEventCode.StrategyMessage
			, SendEventReceiver.All
			, debugString
			, a_messageIndex, a_sender );
	}

	/// <summary>
	/// Sends a_target, a_sender and a_heart to the master client under SendHeartToMaster, after the
	/// guard and the cap below decide whether to send and how much.
	/// </summary>
	public void SendSendHeartToMaster( int a_target, int a_sender, int a_heart )
	{
		var debugString = "-";

		// Once an earlier call has set m_SendingHeart, every later call returns here without
		// sending. This method sets the flag but does not clear it.
		if( m_SendingHeart )
		{
			return;
		}

		// Reads the current heart count from the PlayerHeartManager in the current scene, reached
		// through the SceneManager held by Toolbox.
		var managerCurrentHeart = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().GetCurrentHeart();
		// The amount is capped at the count held. For example, with 3 held and 5 requested, 3 is
		// sent.
		if( managerCurrentHeart < a_heart )
		{
			a_heart = managerCurrentHeart;
			// Reached only after capping. With 0 held and 2 requested the amount becomes 0, and
			// the method returns without setting the flag or sending. A request at or below the
			// held count skips this check.
			if( a_heart == 0 )
			{
				return;
			}
		}

		// The flag is set before SendEvent, so a second call made before other code clears it is
		// dropped at the guard above.
		m_SendingHeart = true;

		// Goes to the Master group with the payload a_target, a_sender, a_heart, where a_heart may
		// have been capped.
		SendEvent( MultiBattleEventCode.SendHeartToMaster
			, SendEventReceiver.Master
			, debugString
			, a_target, a_sender, a_heart );
	}

	/// <summary>
	/// Private broadcast of target, sender and amount to All under SendHeartToAll; no guard or cap
	/// is applied here.
	/// </summary>
	void SendSendHeartToAll( int a_target, int a_sender, int a_heart )
	{
		var debugString = "-";
		SendEvent( MultiBattleEventCode.SendHeartToAll
			, SendEventReceiver.All
			, debugString
			, a_target, a_sender, a_heart );
	}

	/// <summary>
	/// Private broadcast to All under ReceiveHeartToAll, with the same three-value layout as
	/// SendSendHeartToAll.
	/// </summary>
	void SendReceiveHeartToAll( int a_target, int a_sender, int a_heart )
	{
		var debugString = "-";
		SendEvent( MultiBattleEventCode.ReceiveHeartToAll
			, SendEventReceiver.All
			, debugString
			, a_target, a_sender, a_heart );
	}

	/// <summary>
	/// Private send to the master client of target, sender and an added amount under
	/// SendBackPlusHeartToMaster, with the same positional layout as the other heart events.
	/// </summary>
	void SendBackPlusHeartEventToMaster( int a_target, int a_sender, int a_plusHeart )
	{
		var debugString = "-";
		SendEvent( MultiBattleEventCode.SendBackPlusHeartToMaster
			, SendEventReceiver.Master
			, debugString
			, a_target, a_sender, a_plusHeart );
	}

	/// <summary>
	/// スキル発動を全員に伝えるイベント
	/// </summary>
	public void SendOpenSkillEventToAll( int fromNo, string targetNos, SkillTarget skillTarget, float posX, float posZ )
	{
		// targetNos is one string holding the targets and is logged exactly as passed.
		string logString = "送信元ID:" + fromNo
						 + " 対象No:" + targetNos
						 + " ターゲット種類:" + skillTarget.ToString()
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		// Despite the ToAll code, both the log and the send below use the Others group.
		string debugString = PhotonSendLog( MultiBattleEventCode.OpenSkillToAll
			, SendEventReceiver.Others
			, logString
			, "スキル発動イベントを送信しました。" );

		// The SkillTarget value is cast to int for the payload, so receivers get the enum's
		// numeric value and must convert it back.
		SendEvent( MultiBattleEventCode.OpenSkillToAll
			, SendEventReceiver.Others
			, debugString
			, fromNo, targetNos, (int)skillTarget, posX, posZ );
	}

	/// <summary>
	/// プレイヤーのHPを回復するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendPlayerHpRecoveryToMaster( int fromNo, string target, int plusHp, float posX, float posZ, string effectName, string seId )
	{
		// The recovery log shows the target string, the amount, the effect name and the sound id,
		// followed by the current position.
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " 回復量:" + plusHp
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.PlayerHpRecoveryToMaster
			, SendEventReceiver.Master
			, logString
			, "味方へのHP回復イベントを送信しました。" );

		// Seven-value payload: fromNo, target, plusHp, posX, posZ, effectName, seId. The All
		// variant and both enemy recovery senders use the same order.
		SendEvent( MultiBattleEventCode.PlayerHpRecoveryToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, plusHp, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーのHPを回復するイベントを全員に送信する。
	/// </summary>
	public void SendPlayerHpRecoveryToAll( int fromNo, string target, int plusHp, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " 回復量:" + plusHp
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.PlayerHpRecoveryToAll
			, SendEventReceiver.All
			, logString
			, "味方へのHP回復イベントを送信しました。" );

		// Same payload order as the ToMaster variant; only the code and the group differ.
		SendEvent( MultiBattleEventCode.PlayerHpRecoveryToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, plusHp, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 敵のHPを回復するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendEnemyHpRecoveryToMaster( int fromNo, string target, int plusHp, float posX, float posZ, string effectName, string seId )
	{
		// The enemy recovery log reuses the same labels as the player recovery log.
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " 回復量:" + plusHp
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyHpRecoveryToMaster
			, SendEventReceiver.Master
			, logString
			, "敵へのHP回復イベントを送信しました。" );

		// Goes to the Master group with the same seven-value layout as the player recovery events.
		SendEvent( MultiBattleEventCode.EnemyHpRecoveryToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, plusHp, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 敵のHPを回復するイベントをすべてのプレイヤーに送信する。
	/// </summary>
	public void SendEnemyHpRecoveryToAll( int fromNo, string target, int plusHp, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " 回復量:" + plusHp
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyHpRecoveryToAll
			, SendEventReceiver.All
			, logString
			, "敵へのHP回復イベントを送信しました。" );

		// Broadcast to All; its handler reads the same positions as the ToMaster enemy recovery
		// event.
		SendEvent( MultiBattleEventCode.EnemyHpRecoveryToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, plusHp, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// ステートを待機に変更する事を伝えるためのイベント
	/// </summary>
	public void SendStayToOthers( int fromNo, float posX, float posZ )
	{
		// Only the sender and the current position are logged; no goal point is involved.
		string logString = "送信元ID:" + fromNo
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.StayToAll
			, SendEventReceiver.Others
			, logString
			, "待機状態への移行イベントを送信しました。" );
		
		// Three-value payload: fromNo, posX, posZ.
		SendEvent( MultiBattleEventCode.StayToAll
			, SendEventReceiver.Others
			, debugString
			, fromNo, posX, posZ );
	}

	/// <summary>
	/// 待機のための中央への移動を他プレイヤーに伝えるためのイベント
	/// </summary>
	public void SendChangeStateToMoveToCenterForStayToAll( int fromNo, float posX, float posZ )
	{
		string logString = "送信元ID:" + fromNo
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.MoveToCenterForStayToAll
			, SendEventReceiver.Others
			, logString
			, "待機状態への移行イベントを送信しました。" );

		// Sent to Others under MoveToCenterForStayToAll. The log message matches SendStayToOthers,
		// so only the event code in the log tells the two apart.
		SendEvent( MultiBattleEventCode.MoveToCenterForStayToAll
			, SendEventReceiver.Others
			, debugString
			, fromNo, posX, posZ );
	}

	/// <summary>
	/// 巡回攻撃において、敵がチェックポイントに向けて移動する事をマスタークライアントに伝えるイベント
	/// </summary>
	public void SendEnemyMoveToTargetPatrolPointToMaster( int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		// The Master variants of the enemy move events carry no fromNo, so the log starts at the
		// enemy number.
		string logString = "敵ID:" + enemyNo
						 + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToTargetPatrolPointToMaster
			, SendEventReceiver.Master
			, logString
			, "敵が巡回地点への移動開始イベントを送信しました。" );

		// Payload enemyNo, goalX, goalY, posX, posZ. This is one value shorter than the Others
		// variant, which adds fromNo at the front.
		SendEvent( MultiBattleEventCode.EnemyMoveToTargetPatrolPointToMaster
			, SendEventReceiver.Master
			, debugString
			, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// 巡回攻撃において、敵がチェックポイントに向けて移動する事を他プレイヤーに伝えるイベント
	/// </summary>
	public void SendEnemyMoveToTargetPatrolPointToOthers( int fromNo, int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		string logString = "送信元ID:" + fromNo
						 + " 敵ID:" + enemyNo
						 + " " + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToTargetPatrolPointToOthers
			, SendEventReceiver.Others
			, logString
			, "敵が巡回地点への移動開始イベントを送信しました。" );

		// Six-value payload with fromNo first, so a handler for this code reads the enemy number
		// at the second position.
		SendEvent( MultiBattleEventCode.EnemyMoveToTargetPatrolPointToOthers
			, SendEventReceiver.Others
			, debugString
			, fromNo, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// 防衛攻撃において、敵がキャラクターがいた場所に向けて移動する事をマスタークライアントに伝えるイベント
	/// </summary>
	public void SendEnemyMoveToTargetCharacterForDefenceToMaster( int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		string logString = "敵ID:" + enemyNo
						 + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToTargetCharacterForDefenceToMaster
			, SendEventReceiver.Master
			, logString
			, "敵が守るべきキャラクターのいた地点への移動開始イベントを送信しました。" );

		// Same five-value layout as the patrol ToMaster event; only the code distinguishes them.
		SendEvent( MultiBattleEventCode.EnemyMoveToTargetCharacterForDefenceToMaster
			, SendEventReceiver.Master
			, debugString
			, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// 防衛攻撃において、敵がキャラクターがいた場所に向けて移動する事を他プレイヤーに伝えるイベント
	/// </summary>
	public void SendEnemyMoveToTargetCharacterForDefenceToOthers( int fromNo, int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		string logString = "送信元ID:" + fromNo
						 + " 敵ID:" + enemyNo
						 + " " + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToTargetCharacterForDefenceToOthers
			, SendEventReceiver.Others
			, logString
			, "敵が守るべきキャラクターのいた地点への移動開始イベントを送信しました。" );

		// Same six-value layout as the patrol ToOthers event, with fromNo first.
		SendEvent( MultiBattleEventCode.EnemyMoveToTargetCharacterForDefenceToOthers
			, SendEventReceiver.Others
			, debugString
			, fromNo, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// 地点【復活地点】に向けて移動する事をマスタークライアントに伝えるイベント
	/// </summary>
	public void SendEnemyMoveToTargetStartGridToMaster( int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		string logString = "敵ID:" + enemyNo
						 + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToTargetStartGridToMaster
			, SendEventReceiver.Master
			, logString
			, "敵が復活地点に戻る移動開始イベントを送信しました。" );

		// Five-value Master layout again: enemyNo, goal grid point, current X and Z.
		SendEvent( MultiBattleEventCode.EnemyMoveToTargetStartGridToMaster
			, SendEventReceiver.Master
			, debugString
			, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// 地点【復活地点】に向けて移動する事を他プレイヤーに伝えるイベント
	/// </summary>
	public void SendEnemyMoveToTargetStartGridToOthers( int fromNo, int enemyNo, int goalX, int goalY, float posX, float posZ )
	{
		string logString = "送信元ID:" + fromNo
						 + " 敵ID:" + enemyNo
						 + " " + GetPointLogString( "目標", goalX, goalY )
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToTargetStartGridToOthers
			, SendEventReceiver.Others
			, logString
			, "敵が復活地点に戻る移動開始イベントを送信しました。" );

		// Six-value Others layout with fromNo first, matching the other enemy move-to-Others
		// events.
		SendEvent( MultiBattleEventCode.EnemyMoveToTargetStartGridToOthers
			, SendEventReceiver.Others
			, debugString
			, fromNo, enemyNo, goalX, goalY, posX, posZ );
	}

	/// <summary>
	/// ステートを待機に変更する事を伝えるためのイベント
	/// </summary>
	public void SendEnemyMoveToCenterForStayToAll( int fromNo, float posX, float posZ )
	{
		string logString = "送信元ID:" + fromNo
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.EnemyMoveToCenterForStayToAll
			, SendEventReceiver.Others
			, logString
			, "待機状態への移行イベントを送信しました。" );

		// Uses the same log message as the stay events and goes to the Others group under
		// EnemyMoveToCenterForStayToAll.
		SendEvent( MultiBattleEventCode.EnemyMoveToCenterForStayToAll
			, SendEventReceiver.Others
			, debugString
			, fromNo, posX, posZ );
	}

	/// <summary>
	/// プレイヤーのバフ攻撃力倍率を設定するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendBuffPlayerPowerUpToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		// Buff logs add the rate and the duration ahead of the effect name, sound id and position.
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerPowerUpToMaster
			, SendEventReceiver.Master
			, logString
			, "味方への攻撃力アップイベントを送信しました。" );

		// Eight-value payload: fromNo, target, rate, time, posX, posZ, effectName, seId. Every
		// buff, debuff-removal and buff-removal sender below uses this order.
		SendEvent( MultiBattleEventCode.BuffPlayerPowerUpToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーのバフ攻撃力倍率を設定するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendBuffPlayerPowerUpToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerPowerUpToAll
			, SendEventReceiver.Master
			, logString
			, "味方への攻撃力アップイベントを送信しました。" );

		// Sent to All with the same eight-value payload as the Master variant.
		SendEvent( MultiBattleEventCode.BuffPlayerPowerUpToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーのバフ防御力倍率を設定するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendBuffPlayerDefenseUpToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerDefenseUpToMaster
			, SendEventReceiver.Master
			, logString
			, "味方への防御力アップイベントを送信しました。" );

		// Defense buff to Master, using the shared eight-value buff layout.
		SendEvent( MultiBattleEventCode.BuffPlayerDefenseUpToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーのバフ防御力倍率を設定するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendBuffPlayerDefenseUpToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerDefenseUpToAll
			, SendEventReceiver.All
			, logString
			, "味方への防御力アップイベントを送信しました。" );

		// Defense buff to All; the payload layout matches the Master variant.
		SendEvent( MultiBattleEventCode.BuffPlayerDefenseUpToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーのバフ移動速度倍率を設定するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendBuffPlayerRunSpeedUpToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerRunSpeedUpToMaster
			, SendEventReceiver.Master
			, logString
			, "味方への移動速度アップイベントを送信しました。" );

		// Run speed buff to Master with the shared buff layout.
		SendEvent( MultiBattleEventCode.BuffPlayerRunSpeedUpToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーのバフ移動速度倍率を設定するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendBuffPlayerRunSpeedUpToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerRunSpeedUpToAll
			, SendEventReceiver.All
			, logString
			, "味方への移動速度アップイベントを送信しました。" );

		// Run speed buff to All with the same positions as the Master variant.
		SendEvent( MultiBattleEventCode.BuffPlayerRunSpeedUpToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーへの毒ダメージを全プレイヤーに送信する。
	/// </summary>
	public void SendPlayerPoisonDamageToAll( int fromNo, string target, int power, float time, float posX, float posZ, string effectName, string seId )
	{
		// The poison log records an integer damage power in place of a rate.
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " 毒ダメージ:" + power
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.PoisonPlayerToAll
			, SendEventReceiver.All
			, logString
			, "味方へ毒イベントを送信しました。" );

		// Same positions as the buff payloads, except the third value is the int power instead of
		// a float rate.
		SendEvent( MultiBattleEventCode.PoisonPlayerToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, power, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定したプレイヤーのデバフ効果を消去するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendRemovePlayerDebuffToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		// Debuff removal still carries a rate and a time, logged under the same labels as a buff.
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemovePlayerDebuffToMaster
			, SendEventReceiver.Master
			, logString
			, "味方へのデバフ効果消去イベントを送信しました。" );

		// Player debuff removal to Master, using the eight-value buff layout.
		SendEvent( MultiBattleEventCode.RemovePlayerDebuffToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定したプレイヤーのデバフ効果を消去するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendRemovePlayerDebuffToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemovePlayerDebuffToAll
			, SendEventReceiver.All
			, logString
			, "味方へのデバフ効果消去イベントを送信しました。" );

		// Player debuff removal to All, with the same layout.
		SendEvent( MultiBattleEventCode.RemovePlayerDebuffToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定した敵のデバフ効果を消去するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendRemoveEnemyDebuffToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemoveEnemyDebuffToMaster
			, SendEventReceiver.Master
			, logString
			, "敵へのデバフ効果消去イベントを送信しました。" );

		// Enemy debuff removal to Master; the target string is positioned as in the player
		// variants.
		SendEvent( MultiBattleEventCode.RemoveEnemyDebuffToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定した敵のデバフ効果を消去するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendRemoveEnemyDebuffToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemoveEnemyDebuffToAll
			, SendEventReceiver.All
			, logString
			, "敵へのデバフ効果消去イベントを送信しました。" );

		// Enemy debuff removal to All, with the same layout as the Master variant.
		SendEvent( MultiBattleEventCode.RemoveEnemyDebuffToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定したプレイヤーのバフ効果を消去するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendRemovePlayerBuffToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemovePlayerBuffToMaster
			, SendEventReceiver.Master
			, logString
			, "味方へのバフ効果消去イベントを送信しました。" );

		// Player buff removal to Master, using the shared eight-value layout.
		SendEvent( MultiBattleEventCode.RemovePlayerBuffToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定したプレイヤーのバフ効果を消去するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendRemovePlayerBuffToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemovePlayerBuffToAll
			, SendEventReceiver.All
			, logString
			, "味方へのバフ効果消去イベントを送信しました。" );

		// Player buff removal to All, with the same order.
		SendEvent( MultiBattleEventCode.RemovePlayerBuffToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}
	/// <summary>
	/// 指定した敵のバフ効果を消去するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendRemoveEnemyBuffToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemoveEnemyBuffToMaster
			, SendEventReceiver.Master
			, logString
			, "敵へのバフ効果消去イベントを送信しました。" );

		// Enemy buff removal to Master, with the same order as the other removal events.
		SendEvent( MultiBattleEventCode.RemoveEnemyBuffToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// 指定した敵のバフ効果を消去するイベントを全プレイヤーに送信する。
	/// </summary>
	public void SendRemoveEnemyBuffToAll( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.RemoveEnemyBuffToAll
			, SendEventReceiver.All
			, logString
			, "敵へのバフ効果消去イベントを送信しました。" );

		// Enemy buff removal to All, with the same layout as its Master variant.
		SendEvent( MultiBattleEventCode.RemoveEnemyBuffToAll
			, SendEventReceiver.All
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}

	/// <summary>
	/// プレイヤーの召還速度バフ倍率を設定するイベントをマスタークライアント(のみ)に送信する。
	/// </summary>
	public void SendBuffPlayerSummonSpeedUpToMaster( int fromNo, string target, float rate, float time, float posX, float posZ, string effectName, string seId )
	{
		string logString = "送信元ID:" + fromNo
						 + " 対象プレイヤーID:" + target
						 + " バフ倍率:" + rate
						 + " 効果時間:" + time
						 + " エフェクト名:" + effectName
						 + " SEID:" + seId
						 + " " + GetVectorLogString( "現在位置", posX, posZ );
		string debugString = PhotonSendLog( MultiBattleEventCode.BuffPlayerSummonSpeedUpToMaster
			, SendEventReceiver.Master
			, logString
			, "味方への召喚速度アップイベントを送信しました。" );

		// Summon speed buff to Master, using the same eight-value order as the other buff senders.
		SendEvent( MultiBattleEventCode.BuffPlayerSummonSpeedUpToMaster
			, SendEventReceiver.Master
			, debugString
			, fromNo, target, rate, time, posX, posZ, effectName, seId );
	}
#endregion

}
