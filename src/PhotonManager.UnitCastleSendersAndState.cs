/*
 * Sends multi-battle events through Photon and answers questions about the connection and the
 * room. Each sender works the same way: it builds a readable description of its payload, gives
 * that to PhotonSendLog together with the event code and the receiver to get a log string, and
 * then calls SendEvent with the code, the receiver (a group, or an array of Photon IDs), that log
 * string and the payload values. The receiving handler has to read the values back in the same
 * positions. The state half reads the PeerState through GetState and the Photon player list. It
 * also reads and writes fields shared with the rest of the class, such as userIdSlot,
 * senderIdSlot, readyPlayers, joinedPlayers, completeMakePandoraPlayers and delayMilliSec. Room
 * custom properties hold names under "n"+ID, delays under "d"+ID and user IDs under slot-index
 * keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using System;

public partial class PhotonManager : Photon.MonoBehaviour {

	//
	//	Project		：	神拳
	//	Summary		：	Photonに依存する処理をまとめる
	//	Date		：	2014/7/2
	//

	public void SendChangeEnemyHeartIncreaseEventToMaster(int fromNo, float power, float time, float posX, float posZ, string effectName, string seId) {
		// The item string only feeds the log; what goes over the network is the argument list
		// given to SendEvent below, in the order fromNo, power, time, posX, posZ, effectName,
		// seId.
		var item = "送信元ID:" + fromNo + 
			" 倍率:" + power + 
			" 効果時間:" + time + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		// PhotonSendLog gets the same code and receiver as SendEvent, so the log line names the
		// destination that is really used; its return value becomes SendEvent's log argument.
		var logString = PhotonSendLog(MultiBattleEventCode.ChangeEnemyHeartIncreaseToMaster, SendEventReceiver.Master, item, "パンドラの箱、敵へのハート採掘量イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.ChangeEnemyHeartIncreaseToMaster, SendEventReceiver.Master, logString, 
		          fromNo, power, time, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// Unlike the ToMaster variant, this payload has target as its second element, so handlers for
	/// the two codes read different layouts even though their log items look alike.
	/// </summary>
	public void SendChangeEnemyHeartIncreaseEventToAll(int fromNo, string target, float power, float time, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 倍率:" + power + 
			" 効果時間:" + time + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll, SendEventReceiver.All, item, "パンドラの箱、敵へのハート採掘量イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll, SendEventReceiver.All, logString, 
		          fromNo, target, power, time, posX, posZ, effectName, seId);
	}
	
	/// <summary>
	/// The single target ID is wrapped in a one-element array so that the array overloads of
	/// PhotonSendLog and SendEvent send the event to that one player instead of to a receiver
	/// group.
	/// </summary>
	public void SendPlayerUnitDirectDamageEventToTarget(int fromNo, int target, string charaIds, int unitNum, float power, float posX, float posZ, string effectName, string seId) {
		int[] targetPhotonIdList = {target};
		
		var item = "送信元ID:" + fromNo + 
			" 対象プレイヤーPhotonID:" + target +
			" 対象プレイヤーキャラID:" + charaIds + 
			" 対象ユニット数:" + unitNum +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.PlayerUnitDirectDamageToTarget, targetPhotonIdList, item, "パンドラの箱、味方のユニットへのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.PlayerUnitDirectDamageToTarget, targetPhotonIdList, logString, 
		          fromNo, charaIds, unitNum, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// The ToOthers form carries a character string and a unit ID string where the ToTarget form
	/// carries a character string and a unit count; both strings are passed on as given, with no
	/// parsing or checks here.
	/// </summary>
	public void SendPlayerUnitDiretDamageEventToOthers(int fromNo, string charaNos, string unitIds, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 対象キャラID:" + charaNos + 
			" 対象ユニットID:" + unitIds +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.PlayerUnitDirectDamageToOthers, SendEventReceiver.Others, item, "パンドラの箱、味方のユニットへのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.PlayerUnitDirectDamageToOthers, SendEventReceiver.Others, logString, 
		          fromNo, charaNos, unitIds, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// Uses the same payload layout as SendPlayerUnitDirectDamageEventToTarget; only the event code
	/// and the log message differ, so receivers tell heal from damage by the code alone.
	/// </summary>
	public void SendPlayerUnitHealEventToTarget(int fromNo, int target, string charaIds, int unitNum, float power, float posX, float posZ, string effectName, string seId) {
		int[] targetPhotonIdList = {target};
		
		var item = "送信元ID:" + fromNo + 
			" 対象プレイヤーPhotonID:" + target +
			" 対象プレイヤーキャラID:" + charaIds + 
			" 対象ユニット数:" + unitNum +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.PlayerUnitHealToTarget, targetPhotonIdList, item, "パンドラの箱、味方のユニットへの回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.PlayerUnitHealToTarget, targetPhotonIdList, logString, 
		          fromNo, charaIds, unitNum, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// Same layout as SendPlayerUnitDiretDamageEventToOthers (fromNo, charaNos, unitIds, power,
	/// position, effect, SE); only the code separates the two.
	/// </summary>
	public void SendPlayerUnitHealEventToOthers(int fromNo, string charaNos, string unitIds, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 対象キャラID:" + charaNos + 
			" 対象ユニットID:" + unitIds +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.PlayerUnitHealToOthers, SendEventReceiver.Others, item, "パンドラの箱、味方のユニットへの回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.PlayerUnitHealToOthers, SendEventReceiver.Others, logString, 
		          fromNo, charaNos, unitIds, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// Enemy-unit events follow the same split as the player-unit ones: the ToMaster form sends a
	/// target string and a unit count, and the ToOthers form below sends ID strings.
	/// </summary>
	public void SendEnemyUnitDirectDamageEventToMaster(int fromNo, string enemyTarget, int unitNum, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 対象敵ID:" + enemyTarget +
			" 対象ユニット数:" + unitNum +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyUnitDirectDamageToMaster, SendEventReceiver.Master, item, "パンドラの箱、敵のユニットへのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyUnitDirectDamageToMaster, SendEventReceiver.Master, logString, 
		          fromNo, enemyTarget, unitNum, power, posX, posZ, effectName, seId);
	}
	
	public void SendEnemyUnitDiretDamageEventToOthers(int fromNo, string charaNos, string unitIds, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 対象キャラID:" + charaNos + 
			" 対象ユニットID:" + unitIds +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyUnitDirectDamageToOthers, SendEventReceiver.Others, item, "パンドラの箱、敵のユニットへのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyUnitDirectDamageToOthers, SendEventReceiver.Others, logString, 
		          fromNo, charaNos, unitIds, power, posX, posZ, effectName, seId);
	}
	
	/// <summary>
	/// Payload matches SendEnemyUnitDirectDamageEventToMaster position for position; the event code
	/// is the only difference.
	/// </summary>
	public void SendEnemyUnitHealEventToMaster(int fromNo, string enemyTarget, int unitNum, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 対象敵ID:" + enemyTarget +
			" 対象ユニット数:" + unitNum +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyUnitHealToMaster, SendEventReceiver.Master, item, "パンドラの箱、敵のユニットへの回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyUnitHealToMaster, SendEventReceiver.Master, logString, 
		          fromNo, enemyTarget, unitNum, power, posX, posZ, effectName, seId);
	}
	
	public void SendEnemyUnitHealEventToOthers(int fromNo, string charaNos, string unitIds, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" 対象キャラID:" + charaNos + 
			" 対象ユニットID:" + unitIds +
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyUnitHealToOthers, SendEventReceiver.Others, item, "パンドラの箱、敵のユニットへの回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyUnitHealToOthers, SendEventReceiver.Others, logString, 
		          fromNo, charaNos, unitIds, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// Castle events name no target; the event code alone picks which castle and whether the event
	/// is damage or recovery. All eight castle senders send the same six values: fromNo, power,
	/// posX, posZ, effectName, seId.
	/// </summary>
	public void SendPlayerCastleDirectDamageEventToMaster(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectDamagePlayerCastleToMaster, SendEventReceiver.Master, item, "パンドラの箱、プレイヤー城へのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectDamagePlayerCastleToMaster, SendEventReceiver.Master, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// The All receiver group also delivers the event to the sending client, unlike Others.
	/// </summary>
	public void SendPlayerCastleDirectDamageEventToAll(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectDamagePlayerCastleToAll, SendEventReceiver.All, item, "パンドラの箱、プレイヤー城へのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectDamagePlayerCastleToAll, SendEventReceiver.All, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}

	public void SendEnemyCastleDirectDamageEventToMaster(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectDamageEnemyCastleToMaster, SendEventReceiver.Master, item, "パンドラの箱、敵城へのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectDamageEnemyCastleToMaster, SendEventReceiver.Master, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}

	public void SendEnemyCastleDirectDamageEventToAll(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectDamageEnemyCastleToAll, SendEventReceiver.All, item, "パンドラの箱、敵城へのダメージイベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectDamageEnemyCastleToAll, SendEventReceiver.All, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}

	/// <summary>
	/// The recovery senders reuse the castle damage payload layout, so handlers must branch on the
	/// event code to decide whether power is taken away or restored.
	/// </summary>
	public void SendPlayerCastleDirectRecoveryEventToMaster(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectRecoveryPlayerCastleToMaster, SendEventReceiver.Master, item, "パンドラの箱、プレイヤー城への回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectRecoveryPlayerCastleToMaster, SendEventReceiver.Master, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}
	
	public void SendPlayerCastleDirectRecoveryEventToAll(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectRecoveryPlayerCastleToAll, SendEventReceiver.All, item, "パンドラの箱、プレイヤー城への回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectRecoveryPlayerCastleToAll, SendEventReceiver.All, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}
	
	public void SendEnemyCastleDirectRecoveryEventToMaster(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectRecoveryEnemyCastleToMaster, SendEventReceiver.Master, item, "パンドラの箱、敵城への回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectRecoveryEnemyCastleToMaster, SendEventReceiver.Master, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}
	
	public void SendEnemyCastleDirectRecoveryEventToAll(int fromNo, float power, float posX, float posZ, string effectName, string seId) {
		var item = "送信元ID:" + fromNo + 
			" ダメージ:" + power + 
			" エフェクト名:" + effectName + 
			" SEID:" + seId + 
			" " + GetVectorLogString("現在位置", posX, posZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.DirectRecoveryEnemyCastleToAll, SendEventReceiver.All, item, "パンドラの箱、敵城への回復イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.DirectRecoveryEnemyCastleToAll, SendEventReceiver.All, logString, 
		          fromNo, power, posX, posZ, effectName, seId);
	}
	
	/// <summary>
	/// Only the sender ID is sent, so the event code itself carries the message.
	/// </summary>
	public void SendCompleteMakePandoraBoxEventToMaster(int fromNo) {
		var dataString = "送信元ID:" + fromNo;
		
		var logString = PhotonSendLog(MultiBattleEventCode.CompleteMakePandoraBoxToMaster, SendEventReceiver.Master, dataString, "パンドラの箱生成完了イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.CompleteMakePandoraBoxToMaster, SendEventReceiver.Master, logString, fromNo);
	}

	public void SendGainPlayerHeartEventToMaster(int fromNo, int heartNum) {
		// The heart senders skip PhotonSendLog and pass a fixed "-" as the log string, so no
		// descriptive log line is built for these events.
		var logString = "-";

		SendEvent(MultiBattleEventCode.GainPlayerHeartToMaster, SendEventReceiver.Master, logString, 
		          fromNo, heartNum);
	}
	
	public void SendGainPlayerHeartEventToOthers(int fromNo, int heartNum) {
		var logString = "-";
		
		SendEvent(MultiBattleEventCode.GainPlayerHeartToOthers, SendEventReceiver.Others, logString, 
		          fromNo, heartNum);
	}
	
	/// <summary>
	/// ids is one string that holds the group of unit IDs; this method neither splits nor checks it
	/// and forwards it as-is.
	/// </summary>
	public void SendPlayerUnitDeadEventToMaster(int fromNo, string ids) {
		var dataString = "送信元ID:" + fromNo + " 対象ユニットid群:" + ids;
		
		var logString = PhotonSendLog(MultiBattleEventCode.PlayerUnitDeadToMaster, SendEventReceiver.Master, dataString, "味方ユニット死亡イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.PlayerUnitDeadToMaster, SendEventReceiver.Master, logString, fromNo, ids);
	}
	
	public void SendPlayerUnitDeadEventToOthers(int fromNo, string ids) {
		var dataString = "送信元ID:" + fromNo + " 対象ユニットid群:" + ids;
		
		var logString = PhotonSendLog(MultiBattleEventCode.PlayerUnitDeadToOthers, SendEventReceiver.Others, dataString, "味方ユニット死亡イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.PlayerUnitDeadToOthers, SendEventReceiver.Others, logString, fromNo, ids);
	}
	
	public void SendEnemyUnitDeadEventToMaster(int fromNo, string ids) {
		var dataString = "送信元ID:" + fromNo + " 対象ユニットid群:" + ids;
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyUnitDeadToMaster, SendEventReceiver.Master, dataString, "敵ユニット死亡イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyUnitDeadToMaster, SendEventReceiver.Master, logString, fromNo, ids);
	}
	
	public void SendEnemyUnitDeadEventToOthers(int fromNo, string ids) {
		var dataString = "送信元ID:" + fromNo + " 対象ユニットid群:" + ids;
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyUnitDeadToOthers, SendEventReceiver.Others, dataString, "敵ユニット死亡イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyUnitDeadToOthers, SendEventReceiver.Others, logString, fromNo, ids);
	}

	/// <summary>
	/// unitId is sent as an int here, while the death events send their IDs as a string.
	/// </summary>
	public void SendPlayerSummonCompleteEventToOthers(int fromNo, int unitId) {
		var dataString = "送信元ID:" + fromNo + " 対象ユニットid:" + unitId;

		var logString = PhotonSendLog(MultiBattleEventCode.PlayerSummonCompleteToOthers, SendEventReceiver.Others, dataString, "味方ユニット召喚完了イベントを送信しました。");

		SendEvent(MultiBattleEventCode.PlayerSummonCompleteToOthers, SendEventReceiver.Others, logString, fromNo, unitId);
	}

	public void SendEnemySummonCompleteEventToOthers(int fromNo, int unitId) {
		var dataString = "送信元ID:" + fromNo + " 対象ユニットid:" + unitId;

		var logString = PhotonSendLog(MultiBattleEventCode.EnemySummonCompleteToOthers, SendEventReceiver.Others, dataString, "味方ユニット召喚完了イベントを送信しました。");

		SendEvent(MultiBattleEventCode.EnemySummonCompleteToOthers, SendEventReceiver.Others, logString, fromNo, unitId);
	}

	/// <summary>
	/// The position goes into the payload but not into the log text, which names only the sender
	/// and the enemy number.
	/// </summary>
	public void SendEnemyStateToIdleFromSyncWaitToOthers(int fromNo, int enemyNo, float posX, float posZ) {
		var dataString = "送信元ID:" + fromNo + " 対象敵No:" + enemyNo;
		
		var logString = PhotonSendLog(MultiBattleEventCode.EnemyStateToIdleFromSyncWaitToOthers, SendEventReceiver.Others, dataString, "敵同期待ち状態解除イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.EnemyStateToIdleFromSyncWaitToOthers, SendEventReceiver.Others, logString, fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// The TouchType enum is cast to int for the payload, so receivers must cast it back, while the
	/// log item uses the enum's name; the tap position is logged under the move-destination label.
	/// </summary>
	public void SendTapForMultiBattle(int myNo, TouchType type, bool isInSight, float tapX, float tapZ) {
		var item = "キャラNo:" + myNo + 
			" タッチタイプ:" + type + 
			" 視界内:" + isInSight + 
			" " + GetVectorLogString("移動先", tapX, tapZ);
		
		var logString = PhotonSendLog(MultiBattleEventCode.TapForMultiBattle, SendEventReceiver.Others, item, "タップイベントを送信しました。");

		SendEvent(MultiBattleEventCode.TapForMultiBattle, SendEventReceiver.Others, logString, 
		          myNo, (int) type, isInSight, tapX, tapZ);
	}

	/// <summary> バトル開始時のパラメータを同期し、Masterのパラメータに統一する </summary>
	public void SendBeginBattleParameter(int fromNo, string parameter) {
		// Goes to the master only; parameter is an opaque string that this method does not
		// inspect.
		var log = "送信元ID:" + fromNo + " パラメータ:" + parameter;
		var logString = PhotonSendLog(MultiBattleEventCode.BeginBattleParameter, SendEventReceiver.Master, log, "バトル開始時のパラメータを送信しました。");

		SendEvent(MultiBattleEventCode.BeginBattleParameter, SendEventReceiver.Master, logString, fromNo, parameter);
	}
	
	/// <summary> バトルリザルトのパラメータを報告 </summary>
	public void SendBattleResult(int fromNo, PvpRematchType rematchType) {
		var log = "送信元ID:" + fromNo + " パラメータ:" + rematchType;
		// menuNumber is the int value of rematchType, and it is both the logged item and the
		// payload element; for example an enum member with value 2 is sent and logged as 2.
		int menuNumber = (int) rematchType;
		var logString = PhotonSendLog(MultiBattleEventCode.PvpGameResult, SendEventReceiver.Master, menuNumber.ToString(), "バトルリザルトのパラメータを送信しました。");
		
		SendEvent(MultiBattleEventCode.PvpGameResult, SendEventReceiver.Master, logString, fromNo, menuNumber);
	}
	
	/// <summary>
	/// side is sent as a plain int next to the heart id; no range is enforced here.
	/// </summary>
	public void SendHeartMachineBuildCompleteEventToMaster(int fromNo, int heartId, int side) {
		var dataString = "送信元ID:" + fromNo + 
			" 対象ハートid:" + heartId +
			" サイド:" + side;
		
		var logString = PhotonSendLog(MultiBattleEventCode.HeartMachineBuildCompleteToMaster, SendEventReceiver.Master, dataString, "ハート施設建設完了イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.HeartMachineBuildCompleteToMaster, SendEventReceiver.Master, logString, fromNo, heartId, side);
	}
	
	public void SendHeartMachineBuildCompleteEventToOthers(int fromNo, int heartId, int side) {
		var dataString = "送信元ID:" + fromNo + 
			" 対象ハートid:" + heartId +
			" サイド:" + side;
		
		var logString = PhotonSendLog(MultiBattleEventCode.HeartMachineBuildCompleteToOthers, SendEventReceiver.Others, dataString, "ハート施設建設完了イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.HeartMachineBuildCompleteToOthers, SendEventReceiver.Others, logString, fromNo, heartId, side);
	}

	/// <summary>
	/// Only the sender and the count are sent; num is not checked for sign or size.
	/// </summary>
	public void SendSummonNumEventToOthers(int fromNo, int num) {
		var dataString = "送信元ID:" + fromNo + 
			" サモン数:" + num;
		
		var logString = PhotonSendLog(MultiBattleEventCode.SyncSummonNum, SendEventReceiver.Others, dataString, "サモン数同期イベントを送信しました。");
		
		SendEvent(MultiBattleEventCode.SyncSummonNum, SendEventReceiver.Others, logString, 
		          fromNo, num);

	}

	/// <summary>
	/// This sender has no fromNo, so its payload begins with enemyNo, followed by the position.
	/// </summary>
	public void SendEnemyStayEventToOthers(int enemyNo, float posX, float posZ) {
		var item = "対象敵id:" + enemyNo + 
			" " + GetVectorLogString("現在位置", posX, posZ);

		var logString = PhotonSendLog(MultiBattleEventCode.EnemyStayToOthers, SendEventReceiver.Others, item, "敵アイドル移行イベントを送信しました。");

		SendEvent(MultiBattleEventCode.EnemyStayToOthers, SendEventReceiver.Others, logString, 
		          enemyNo, posX, posZ);

	}

	/// <summary>
	/// photonサーバと接続中かどうか
	/// </summary>
	public bool IsConnected() {
		// Reads PhotonNetwork.connected directly instead of comparing the PeerState like the other
		// queries.
		return PhotonNetwork.connected;
	}

	/// <summary>
	/// photonサーバと接続処理中かどうか
	/// </summary>
	public bool IsConnecting() {
		// GetState is called once for each comparison; the result is true during any of the three
		// connecting phases: name server, master server or game server.
		return GetState() == PeerState.ConnectingToGameserver
			|| GetState() == PeerState.ConnectingToMasterserver
			|| GetState() == PeerState.ConnectingToNameServer;
	}

	/// <summary>
	/// photonサーバから切断中かどうか
	/// </summary>
	public bool IsDisconnected() {
		return GetState() == PeerState.Disconnected;
	}

	/// <summary>
	/// photonサーバと切断処理中かどうか
	/// </summary>
	public bool IsDisconnecting() {
		return GetState() == PeerState.Disconnecting;
	}
	
	/// <summary>
	/// photonサーバのロビーに移行された状態かどうか
	/// </summary>
	public bool IsReadyLobby() {
		// While autoJoinLobby is on, this always returns false, even if the peer is in
		// ConnectedToMaster.
		if (PhotonNetwork.autoJoinLobby) {
			return false;
		}
		
		return GetState() == PeerState.ConnectedToMaster;
	}
	
	/// <summary>
	/// photonサーバのロビーに存在する部屋リストを取得し終わったかどうか
	/// </summary>
	public bool IsListedLobby() {
		// Returns the isListedLobby field as it stands; it is set elsewhere in the class.
		return this.isListedLobby;
	}

	/// <summary>
	/// photonサーバのロビーに参加中かどうか
	/// </summary>
	public bool IsJoinedLobby() {
		return GetState() == PeerState.JoinedLobby;
	}

	/// <summary>
	/// 部屋に参加した状態かどうか
	/// </summary>
	public bool IsJoinedRoom() {
		return GetState() == PeerState.Joined;
	}
	
	/// <summary>
	/// 自分しか部屋にいないかどうか
	/// </summary>
	public bool IsOnlyMe() {
		// Being in a room is required as well, so a player list of length one does not count on
		// its own.
		return PhotonNetwork.playerList.Length == 1 && IsJoinedRoom();
	}
	
	/// <summary>
	/// Photonのゲームサーバーに接続してから部屋に入るまでの状態かどうか
	/// </summary>
	public bool IsJoiningRoom() {
		return GetState() == PeerState.Joining;
	}

	/// <summary>
	/// photonサーバからの応答時間を取得　ミリ秒
	/// </summary>
	public int GetPing() {
		// The value comes straight from PhotonNetwork.GetPing and is not smoothed here.
		return PhotonNetwork.GetPing();
	}
	
	/// <summary>
	/// Maps the game's receiver enum to Photon's ReceiverGroup; Others, and any value without its
	/// own case, fall through to ReceiverGroup.Others.
	/// </summary>
	private ReceiverGroup GetReceiverGroup(SendEventReceiver receiver) {
		switch(receiver) {
		case SendEventReceiver.All:
			return ReceiverGroup.All;
		case SendEventReceiver.Master:
			return ReceiverGroup.MasterClient;
		}
		return ReceiverGroup.Others;
	}
	

	//
	//	直接参照する瞬間があるため、public
	//

	public void SetMyNameToRoom() {
		// Does nothing when there is no room. The key is "n" followed by the player ID, so player
		// 3 writes MyName under "n3".
		if (PhotonNetwork.room != null) {
			var hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add("n" + GetID().ToString(), MyName);
			// The expected-properties argument is null, so the write does not depend on the room's
			// current values.
			PhotonNetwork.room.SetCustomProperties(hash, null, false);
			Console.Log("n" + GetID().ToString() + " " + MyName, true);
		}
	}

	/// <summary>
	/// Writes the name and the delay in one property update, under "n"+ID and "d"+ID; for ID 2 the
	/// keys are "n2" and "d2".
	/// </summary>
	public void SetMyPropertiesToRoom() {
		if (PhotonNetwork.room != null) {
			var hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add("n" + GetID().ToString(), MyName);
			hash.Add("d" + GetID().ToString(), delayMilliSec);
			PhotonNetwork.room.SetCustomProperties(hash, null, false);
		}
	}

	/// <summary>
	/// 部屋の自分以外のプレイヤーが全員準備完了しているかどうか
	/// </summary>
	public bool IsAllPlayerReady() {
		// Starts at true, so when no player passes the filter below the method returns true.
		var retVal = true;


		// 退出済みプレーヤーの切り分け

		List<int> willCheckPlayers = new List<int>();

		// Only players in both the current Photon player list and joinedPlayers are checked;
		// players who have left are no longer in the list, and players in the room but not in
		// joinedPlayers are skipped.
		PhotonPlayer[] playerList = GetPlayerList();
		for (int i = 0; i < playerList.Length; i++) {
			if(joinedPlayers.Contains(playerList[i].ID)) willCheckPlayers.Add(playerList[i].ID);
		}

		for (var i = 0; i < willCheckPlayers.Count; i++) {
			int pl = willCheckPlayers[i];
			// A player with no entry in readyPlayers counts as not ready, the same as an explicit
			// false, and the loop stops at the first such player.
			if (!this.readyPlayers.ContainsKey(pl)) {
				retVal = false;
				break;
			}
			if (!this.readyPlayers[pl]) {
				retVal = false;
				break;
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// 全員がパンドラの箱作成を完了しているかどうか
	/// </summary>
	public bool IsAllPlayerCompleteMakePandoraBox() {
		// The number of entries must equal the player count, and then every entry must be true.
		// With 3 players and entries {1:true, 2:true} the result is false; with three entries and
		// one false it is also false. Only counts are compared, not keys against the current
		// player IDs.
		if (GetPlayerNum() != this.completeMakePandoraPlayers.Count) {
			return false;
		}
		var retVal = true;
		foreach (var pair in this.completeMakePandoraPlayers) {
			if (pair.Value == false) {
				retVal = false;
			}
		}

		if (retVal) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Stores the ping average capped at maxDelayMilliSec. If the cap were 200, an average of 350
	/// would store 200 and 150 would stay 150; there is no lower bound.
	/// </summary>
	public void SetDelayMilliSec(int pingAverage) {
		this.delayMilliSec = pingAverage;
		if (this.delayMilliSec > maxDelayMilliSec) {
			this.delayMilliSec = maxDelayMilliSec;
		}
	}

	/// <summary>
	/// Returns the value stored by SetDelayMilliSec, which is also what SetMyPropertiesToRoom
	/// publishes under "d"+ID.
	/// </summary>
	public int GetDelayMilliSec() {
		return this.delayMilliSec;
	}

	/// <summary>
	/// Puts userId into the first slot that is null or empty, scanning from index 0, and returns
	/// that index. For slots {"a", "", "c", null} the user lands in index 1.
	/// </summary>
	public int SetUserIdToMinBlankSlot(string userId) {
		var slot = -1;
		for (int i = 0; i < this.userIdSlot.Length; i++) {
			if (string.IsNullOrEmpty(this.userIdSlot[i])) {
				slot = i;
				break;
			}
		}
		this.userIdSlot[slot] = userId;
		DumpUserIdSlot();
		return slot;
	}
	
	/// <summary>
	/// Overwrites the slot with no bounds or emptiness check and does not touch room properties.
	/// </summary>
	public void SetUserIdToSlot(int index, string userId) {
		this.userIdSlot[index] = userId;
	}

	/// <summary>
	/// Copies the room properties keyed "0" to "3" into the local slots; a slot with no property
	/// keeps its local value. The loop bound is fixed at 4, whatever the length of userIdSlot.
	/// </summary>
	public void SetJoinedUserIdToLocalSlot() {
		for (int i = 0; i < 4; i++) {
			if (PhotonNetwork.room.customProperties.ContainsKey(i.ToString())) {
				this.userIdSlot[i] = PhotonNetwork.room.customProperties[i.ToString()].ToString();
			}
		}
	}
	
	/// <summary>
	/// Finds the first slot equal to userId, clears it locally, then writes an empty string under
	/// that slot's index key in the room properties so that other clients see the slot freed. It
	/// returns the cleared index.
	/// </summary>
	public int RemoveUserIdFromSlot(string userId) {
		var slot = -1;
		for (int i = 0; i < this.userIdSlot.Length; i++) {
			if (!string.IsNullOrEmpty(this.userIdSlot[i])) {
				if (userId.Equals(this.userIdSlot[i])) {
					slot = i;
					break;
				}
			}
		}
		this.userIdSlot[slot] = string.Empty;

		var hash = new ExitGames.Client.Photon.Hashtable();
		hash.Add(slot.ToString(), string.Empty);
		PhotonNetwork.room.SetCustomProperties(hash, null, false);
		DumpUserIdSlot();

		return slot;
	}
	
	/// <summary>
	/// Calls userId.Equals on each slot, so null slots simply do not match; returns the first
	/// matching index, or -1 when none does.
	/// </summary>
	public int GetIndexFromUserIdSlot(string userId) {
		for (int i = 0; i < this.userIdSlot.Length; i++) {
			if (userId.Equals(this.userIdSlot[i])) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// A senderIdSlot value of 0 marks an empty slot. A non-zero ID counts only when the room
	/// properties contain the key built by GetCompleteUserKey for it.
	/// </summary>
	public int GetCompletedJoinUserCount() {
		var count = 0;
		foreach (var id in senderIdSlot) {
			if (id == 0) {
				continue;
			}
			if (!PhotonNetwork.room.customProperties.ContainsKey(GetCompleteUserKey(id))) {
				continue;
			}
			count++;
		}
		return count;
	}
	
	/// <summary>
	/// Applies the same filter as GetCompletedJoinUserCount and returns the IDs in slot order, so
	/// its Count equals that method's result while the room properties are unchanged.
	/// </summary>
	public List<int> GetCompletedJoinPhotonIdList() {
		var list = new List<int>();
		foreach (var id in senderIdSlot) {
			if (id == 0) {
				continue;
			}
			if (!PhotonNetwork.room.customProperties.ContainsKey(GetCompleteUserKey(id))) {
				continue;
			}
			list.Add(id);
		}
		return list;
	}
	
	/// <summary>
	/// Uses the same convention where 0 means empty; returns the first such index, or -1 when every
	/// slot holds an ID.
	/// </summary>
	public int GetEmptySenderIdSlotIndex() {
		for (var i = 0; i < this.senderIdSlot.Length; i++) {
			if (this.senderIdSlot[i] == 0) {
				return i;
			}
		}
		return -1;
	}
}
