/*
 * Builds and dispatches multiplayer battle events for damage, deaths, revivals, summons and enemy
 * movement orders. Each method turns its arguments into a readable log line and passes it, with an
 * event code and a receiver, to PhotonSendLog. It then hands the returned message and the raw
 * values to SendEvent. Most events come in Master, Others or All variants that differ only in
 * MultiBattleEventCode and SendEventReceiver, so the variant a caller picks decides who receives
 * the event. Senders that carry per-unit damage flatten a dictionary into two comma-separated
 * strings of ids and values, paired by position. None of these methods reads or writes a field
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public partial class PhotonManager
{
	/// <summary>
	/// 敵への攻撃(マスタークライアントへのみ)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="damageBean">Damage bean.</param>
	public void SendDamageEnemyEventToMaster (int fromNo, int enemyNo, BaseController.DamageInfoBean damageBean)
	{
		// Both strings start empty, so when UnitDamage has no entries they stay empty, the trim
		// below is skipped, and two empty strings are sent.
		string unitDamageIds = string.Empty;
		string unitDamageValues = string.Empty;

		// Each entry appends its key to one string and its value to the other in the same pass, so
		// the nth id and the nth value always belong together. For example, {3:10, 7:25} gives
		// "3,7," and "10,25,". A null damageBean or a null UnitDamage throws here, before anything
		// is logged or sent.
		foreach (KeyValuePair<int, int> unitIdValue in damageBean.UnitDamage) {
			unitDamageIds += unitIdValue.Key.ToString () + ',';
			unitDamageValues += unitIdValue.Value.ToString () + ',';
		}

		// Only the ids string is tested because both strings grow together, so a non-empty ids
		// string implies a non-empty values string. The guard also avoids Remove(-1, 1) on an
		// empty string, which would throw.
		if (!string.IsNullOrEmpty (unitDamageIds)) {
			// Drops the trailing comma from each string, so "3,7," becomes "3,7" and "10,25,"
			// becomes "10,25"; integers never contain a comma, so the comma is an unambiguous
			// separator.
			unitDamageIds = unitDamageIds.Remove (unitDamageIds.Length - 1, 1);
			unitDamageValues = unitDamageValues.Remove (unitDamageValues.Length - 1, 1);
		}

		// This string is for the log only; the joined strings appear in it exactly as they will be
		// sent.
		var eventLogString = "攻撃元キャラID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " 敵キャラ本体へのダメージ:" + damageBean.CharacterDamage +
			" 敵被ダメ対象ユニットID群:" + unitDamageIds + " 敵被ダメ対象ユニットダメージ値群:" + unitDamageValues;

		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DamageEnemyToMaster, SendEventReceiver.Master, eventLogString, "敵への与ダメージイベントを送信しました。");

		// The payload order is fromNo, enemyNo, character damage, unit ids, unit values. The three
		// sibling senders below use the same order and differ only in event code and receiver.
		SendEvent (MultiBattleEventCode.DamageEnemyToMaster, SendEventReceiver.Master, message, fromNo, enemyNo, damageBean.CharacterDamage, unitDamageIds, unitDamageValues);
	}

	/// <summary>
	/// 敵への攻撃(他のプレイヤーに送る)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="damageBean">Damage bean.</param>
	public void SendDamageEnemyEventToOthers (int fromNo, int enemyNo, BaseController.DamageInfoBean damageBean)
	{
		// Same flattening as the master variant; it is repeated here rather than shared, so a
		// change to the id/value format has to be made in every copy to keep the strings
		// consistent.
		string unitDamageIds = string.Empty;
		string unitDamageValues = string.Empty;

		// Ids and values are appended in one loop so they stay aligned by position even though
		// dictionary enumeration order is not sorted.
		foreach (KeyValuePair<int, int> unitIdValue in damageBean.UnitDamage) {
			unitDamageIds += unitIdValue.Key.ToString () + ',';
			unitDamageValues += unitIdValue.Value.ToString () + ',';
		}

		// The guard on the ids string is enough because every iteration writes to both strings.
		if (!string.IsNullOrEmpty (unitDamageIds)) {
			// Strips the single trailing comma left by the last iteration.
			unitDamageIds = unitDamageIds.Remove (unitDamageIds.Length - 1, 1);
			unitDamageValues = unitDamageValues.Remove (unitDamageValues.Length - 1, 1);
		}

		// Builds the log text only; the integers and strings sent below are the same values it
		// shows.
		var eventLogString = "攻撃元キャラID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " 敵キャラ本体へのダメージ:" + damageBean.CharacterDamage +
			" 敵被ダメ対象ユニットID群:" + unitDamageIds + " 敵被ダメ対象ユニットダメージ値群:" + unitDamageValues;

		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DamageEnemyToOthers, SendEventReceiver.Others, eventLogString, "敵への与ダメージイベントを送信しました。");

		// Same payload layout as SendDamageEnemyEventToMaster, but under the ToOthers code and the
		// Others receiver.
		SendEvent (MultiBattleEventCode.DamageEnemyToOthers, SendEventReceiver.Others, message, fromNo, enemyNo, damageBean.CharacterDamage, unitDamageIds, unitDamageValues);
	}
	
	/// <summary>
	/// プレイヤーキャラが敵本体へイベントでダメージを与える送信処理(マスターのみ受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNos">Enemy nos.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void SendDirectDamageEnemyEventToMaster (int fromNo, string enemyNos, int damage, string effectName, string seId)
	{
		// enemyNos is a string that is passed through unchanged, so any list format inside it is
		// set by the caller; this method neither splits nor checks it.
		string eventLogString = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNos + " ダメージ:" + damage + 
			" エフェクト名:" + effectName + " SEID:" + seId;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DirectDamageEnemyToMaster, SendEventReceiver.Master, eventLogString, 
			"敵本体への与ダメージイベントを送信しました。");

		// The payload is fromNo, the target string, damage, effectName and seId, in that order;
		// effectName and seId travel as given, even when null or empty.
		SendEvent (MultiBattleEventCode.DirectDamageEnemyToMaster, SendEventReceiver.Master, message, fromNo, enemyNos, damage, effectName, seId);
	}

	/// <summary>
	/// プレイヤーキャラが敵本体へイベントでダメージを与える送信処理(全員受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNos">Enemy nos.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void SendDirectDamageEnemyEventToAll (int fromNo, string enemyNos, int damage, string effectName, string seId)
	{
		// Identical content to the master variant; only the event code and the All receiver
		// differ.
		string eventLogString = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNos + " ダメージ:" + damage + " エフェクト名:" + effectName + " SEID:" + seId;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DirectDamageEnemyToAll, SendEventReceiver.All, eventLogString, "敵本体への与ダメージイベントを送信しました。");

		// Same five-value payload as SendDirectDamageEnemyEventToMaster, addressed to every
		// client.
		SendEvent (MultiBattleEventCode.DirectDamageEnemyToAll, SendEventReceiver.All, message, fromNo, enemyNos, damage, effectName, seId);
	}
	
	/// <summary>
	/// 敵がプレイヤーキャラ本体へイベントでダメージを与える送信処理(マスターのみ受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="playerNos">Player nos.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void SendDirectDamagePlayerEventToMaster (int fromNo, string playerNos, int damage, string effectName, string seId)
	{
		// The enemy-to-player direct damage log mirrors the player-to-enemy one, with playerNos in
		// place of enemyNos.
		string eventLogString = "送信元ID:" + fromNo + " ダメージ対象キャラID:" + playerNos + " ダメージ:" + damage + " エフェクト名:" + 
			effectName + " SEID:" + seId;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DirectDamagePlayerToMaster, SendEventReceiver.Master, eventLogString,
			"プレイヤー本体への被ダメージイベントを送信しました。") ;

		// playerNos is forwarded as a raw string, like enemyNos in the enemy-directed senders
		// above.
		SendEvent (MultiBattleEventCode.DirectDamagePlayerToMaster, SendEventReceiver.Master, message, fromNo, playerNos, damage, effectName, seId);
	}

	/// <summary>
	/// 敵がプレイヤーキャラ本体へイベントでダメージを与える送信処理(全員受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="playerNos">Player nos.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="effectName">Effect name.</param>
	/// <param name="seId">Se identifier.</param>
	public void SendDirectDamagePlayerEventToAll (int fromNo, string playerNos, int damage, string effectName, string seId)
	{
		// Same log text as the master variant; only the routing changes.
		string eventLogString = "送信元ID:" + fromNo + " ダメージ対象キャラID:" + playerNos + " ダメージ:" + damage + " エフェクト名:" + 
			effectName + " SEID:" + seId;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DirectDamagePlayerToAll, SendEventReceiver.All, eventLogString,
			"プレイヤー本体への被ダメージイベントを送信しました。") ;
		
		// Uses the All receiver with the DirectDamagePlayerToAll code and the same argument order
		// as the master version.
		SendEvent (MultiBattleEventCode.DirectDamagePlayerToAll, SendEventReceiver.All, message, fromNo, playerNos, damage, effectName, seId);
	}

	/// <summary>
	/// プレイヤーユニットから敵への攻撃(マスタークライアントへのみ)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="damageBean">Damage bean.</param>
	public void SendUnitDamageEnemyEventToMaster (int fromNo, int enemyNo, BaseController.DamageInfoBean damageBean)
	{
		// Player-unit damage uses the same two-string encoding as the character damage senders, so
		// the same pairing and empty-input rules apply.
		string unitDamageIds = string.Empty;
		string unitDamageValues = string.Empty;

		// Example: UnitDamage {12:40} yields "12," and "40,", which the trim below turns into "12"
		// and "40".
		foreach (KeyValuePair<int, int> unitIdValue in damageBean.UnitDamage) {
			unitDamageIds += unitIdValue.Key.ToString () + ',';
			unitDamageValues += unitIdValue.Value.ToString () + ',';
		}
		
		// Skipped when UnitDamage is empty, which leaves both strings empty and avoids removing
		// from an empty string.
		if (!string.IsNullOrEmpty (unitDamageIds)) {
			unitDamageIds = unitDamageIds.Remove (unitDamageIds.Length - 1, 1);
			unitDamageValues = unitDamageValues.Remove (unitDamageValues.Length - 1, 1);
		}

		// Log text only; it includes the character damage taken from damageBean alongside the
		// joined unit lists.
		var eventLogString = "攻撃元キャラID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " 敵キャラ本体へのダメージ:" + damageBean.CharacterDamage +
			" 敵被ダメ対象ユニットID群:" + unitDamageIds + " 敵被ダメ対象ユニットダメージ値群:" + unitDamageValues;

		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamageEnemyToMaster, SendEventReceiver.Master, eventLogString, "プレイヤーユニットの敵への与ダメージイベントを送信しました。");

		// Sent under UnitDamageEnemyToMaster with the same five-value layout as
		// SendDamageEnemyEventToMaster.
		SendEvent (MultiBattleEventCode.UnitDamageEnemyToMaster, SendEventReceiver.Master, message, fromNo, enemyNo, damageBean.CharacterDamage, unitDamageIds, unitDamageValues);
	}
	
	/// <summary>
	/// プレイヤーユニットから敵への攻撃(他のプレイヤーに送る)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="damageBean">Damage bean.</param>
	public void SendUnitDamageEnemyEventToOthers (int fromNo, int enemyNo, BaseController.DamageInfoBean damageBean)
	{
		// Fourth copy of the id/value flattening; keep all copies in step if the separator or
		// order changes.
		string unitDamageIds = string.Empty;
		string unitDamageValues = string.Empty;

		// Keys and values are written in the same iteration, so their positions match.
		foreach (KeyValuePair<int, int> unitIdValue in damageBean.UnitDamage) {
			unitDamageIds += unitIdValue.Key.ToString () + ',';
			unitDamageValues += unitIdValue.Value.ToString () + ',';
		}

		// A non-empty ids string guarantees the values string is non-empty too, so both can be
		// trimmed safely.
		if (!string.IsNullOrEmpty (unitDamageIds)) {
			unitDamageIds = unitDamageIds.Remove (unitDamageIds.Length - 1, 1);
			unitDamageValues = unitDamageValues.Remove (unitDamageValues.Length - 1, 1);
		}

		// The log line lists the unit ids and damage values exactly as they are sent.
		var eventLogString = "攻撃元キャラID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " 敵キャラ本体へのダメージ:" + damageBean.CharacterDamage +
			" 敵被ダメ対象ユニットID群:" + unitDamageIds + " 敵被ダメ対象ユニットダメージ値群:" + unitDamageValues;

		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamageEnemyToOthers, SendEventReceiver.Others, eventLogString, "プレイヤーユニットの敵への与ダメージイベントを送信しました。");
		
		// The payload order matches the master variant, addressed to the other clients.
		SendEvent (MultiBattleEventCode.UnitDamageEnemyToOthers, SendEventReceiver.Others, message, fromNo, enemyNo, damageBean.CharacterDamage, unitDamageIds, unitDamageValues);
	}

	/// <summary>
	/// プレイヤーユニットから敵城への攻撃(マスタークライアントへのみ)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamageEnemyCastleEventToMaster (int fromNo, int damage)
	{
		// The log shows only the damage, but fromNo is still included in the payload sent below.
		var eventLogString = "ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamageEnemyCastleToMaster, SendEventReceiver.Master, eventLogString, "プレイヤーユニットの敵城への与ダメージイベントを送信しました。");

		// The castle has no id argument; the payload is just fromNo and damage.
		SendEvent (MultiBattleEventCode.UnitDamageEnemyCastleToMaster, SendEventReceiver.Master, message, fromNo, damage);
	}
	
	/// <summary>
	/// プレイヤーユニットから敵城への攻撃(他のプレイヤーに送る)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamageEnemyCastleEventToOthers (int fromNo, int damage)
	{
		// Unlike the master variant, this log line also names the sender.
		var eventLogString = "送信元ID:" + fromNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamageEnemyCastleToOthers, SendEventReceiver.Others, eventLogString, "プレイヤーユニットの敵城への与ダメージイベントを送信しました。");
		
		// Same two-value payload as SendUnitDamageEnemyCastleEventToMaster, under the ToOthers
		// code.
		SendEvent (MultiBattleEventCode.UnitDamageEnemyCastleToOthers, SendEventReceiver.Others, message, fromNo, damage);
	}

	/// <summary>
	/// 敵ユニットからのプレイヤー城への被ダメージ処理(マスターのみ受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamagePlayerCastleEventToMaster (int fromNo, int damage)
	{
		// As with the enemy-castle master sender, the log omits fromNo while the payload keeps it.
		var eventLogString = "ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamagePlayerCastleToMaster, SendEventReceiver.Master, eventLogString,
			"敵ユニットからのプレイヤー城への被ダメージイベントを送信しました。");

		// Sends fromNo and damage to the master under UnitDamagePlayerCastleToMaster.
		SendEvent (MultiBattleEventCode.UnitDamagePlayerCastleToMaster, SendEventReceiver.Master, message, fromNo, damage);
	}

	/// <summary>
	/// 敵ユニットからのプレイヤー城への被ダメージ処理(全員が受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamagePlayerCastleEventToAll (int fromNo, int damage)
	{
		// Log text includes the sender for the All variant.
		var eventLogString = "送信元ID:" + fromNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamagePlayerCastleToAll, SendEventReceiver.All, eventLogString, 
			"敵ユニットからのプレイヤー城への被ダメージイベントを送信しました。");
		
		// The All receiver with the same two values as the master variant.
		SendEvent (MultiBattleEventCode.UnitDamagePlayerCastleToAll, SendEventReceiver.All, message, fromNo, damage);
	}
	
	/// <summary>
	/// プレイヤーユニットから敵ハート施設への攻撃(マスタークライアントへのみ)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="heartNo">Heart no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamageEnemyHeartMachineEventToMaster (int fromNo, int heartNo, int damage)
	{
		// Heart machine events add heartNo between the sender and the damage in both the log and
		// the payload.
		var eventLogString = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamageEnemyHeartMachineToMaster, SendEventReceiver.Master, eventLogString,
			"プレイヤーユニットの敵ハート施設への与ダメージイベントを送信しました。");

		// The payload order is fromNo, heartNo, damage; the enemy and player heart senders all
		// share it.
		SendEvent (MultiBattleEventCode.UnitDamageEnemyHeartMachineToMaster, SendEventReceiver.Master, message, fromNo, heartNo, damage);
	}
	
	/// <summary>
	/// プレイヤーユニットから敵ハート施設への攻撃(他のプレイヤーに送る)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="heartNo">Heart no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamageEnemyHeartMachineEventToOthers (int fromNo, int heartNo, int damage)
	{
		// Same log content as the master variant; only the routing differs.
		var eventLogString = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamageEnemyHeartMachineToOthers, SendEventReceiver.Others, eventLogString, 
			"プレイヤーユニットの敵ハート施設への与ダメージイベントを送信しました。");
		
		// Sends the same three values to the other clients.
		SendEvent (MultiBattleEventCode.UnitDamageEnemyHeartMachineToOthers, SendEventReceiver.Others, message, fromNo, heartNo, damage);
	}

	/// <summary>
	/// 敵ユニットからのプレイヤーハート施設への被ダメージ処理(マスターのみ受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="heartNo">Heart no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamagePlayerHeartMachineEventToMaster (int fromNo, int heartNo, int damage)
	{
		// Player heart damage has three routings (Master, All, Others), each with its own event
		// code and the same three-value payload.
		var eventLogString = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamagePlayerHeartMachineToMaster, SendEventReceiver.Master, eventLogString,
			"敵ユニットからのプレイヤーハート施設への被ダメージイベントを送信しました。");
		
		// Master-only variant of the player heart damage event.
		SendEvent (MultiBattleEventCode.UnitDamagePlayerHeartMachineToMaster, SendEventReceiver.Master, message, fromNo, heartNo, damage);
	}
	
	/// <summary>
	/// 敵ユニットからのプレイヤーハート施設への被ダメージ処理(全員が受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="heartNo">Heart no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamagePlayerHeartMachineEventToAll (int fromNo, int heartNo, int damage)
	{
		// The All routing; the log text is identical to the other two variants.
		var eventLogString = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamagePlayerHeartMachineToAll, SendEventReceiver.All, eventLogString,
			"敵ユニットからのプレイヤーハート施設への被ダメージイベントを送信しました。");
		
		// Same fromNo, heartNo, damage order as the master and Others variants.
		SendEvent (MultiBattleEventCode.UnitDamagePlayerHeartMachineToAll, SendEventReceiver.All, message, fromNo, heartNo, damage);
	}
		
	/// <summary>
	/// 敵ユニットからのプレイヤーハート施設への被ダメージ処理(自分以外が受け取り)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="heartNo">Heart no.</param>
	/// <param name="damage">Damage.</param>
	public void SendUnitDamagePlayerHeartMachineEventToOthers (int fromNo, int heartNo, int damage)
	{
		// The third routing of the player heart damage event, for every client except the sender.
		var eventLogString = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " ダメージ:" + damage;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.UnitDamagePlayerHeartMachineToOthers, SendEventReceiver.Others, eventLogString,
			"敵ユニットからのプレイヤーハート施設への被ダメージイベントを送信しました。");
		
		// Uses the ToOthers code together with the Others receiver.
		SendEvent (MultiBattleEventCode.UnitDamagePlayerHeartMachineToOthers, SendEventReceiver.Others, message, fromNo, heartNo, damage);
	}

	/// <summary>
	/// 敵死亡イベント送信処理(全員が受け取り)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	public void SendDeadEnemyEventToAll (int enemyNo) 
	{
		// The death event carries only the enemy number, so the log holds just that id.
		var eventLogString = "死亡敵ID:" + enemyNo;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DeadEnemyToAll, SendEventReceiver.All, eventLogString, "敵死亡イベントを送信しました。");

		// The payload is the single enemyNo, sent to all clients.
		SendEvent (MultiBattleEventCode.DeadEnemyToAll, SendEventReceiver.All, message, enemyNo);
	}

	/// <summary>
	/// 敵死亡イベント送信処理(自分以外が受け取り)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	public void SendDeadEnemyEventToOthers (int enemyNo)
	{
		// Same content as SendDeadEnemyEventToAll; only the code and receiver differ.
		var eventLogString = "死亡敵ID:" + enemyNo;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.DeadEnemyToOthers, SendEventReceiver.Others, eventLogString, "敵死亡イベントを送信しました。");

		// Sends only enemyNo to the other clients.
		SendEvent (MultiBattleEventCode.DeadEnemyToOthers, SendEventReceiver.Others, message, enemyNo);
	}

	/// <summary>
	/// 敵追跡中止イベント送信処理(自分以外が受け取り)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendEnemyCancelTrailToOthers (int enemyNo, float posX, float posZ)
	{
		// The log names only the enemy, but the position below is still sent with it.
		var eventLogString = "追跡中止対象敵ID:" + enemyNo;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.CancelTrailToOthers, SendEventReceiver.Others, eventLogString, "敵追跡中止イベントを送信しました。");
		
		// The payload is enemyNo, posX, posZ; the position is sent as two floats, x and z.
		SendEvent (MultiBattleEventCode.CancelTrailToOthers, SendEventReceiver.Others, message, enemyNo, posX, posZ);
	}

	/// <summary>
	/// 自身への被ダメージイベント送信処理
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="attackType">Attack type.</param>
	/// <param name="attack">Attack.</param>
	/// <param name="attackNum">Attack number.</param>
	/// <param name="attackBonusRate">Attack bonus rate.</param>
	/// <param name="attackSkillRate">Attack skill rate.</param>
	/// <param name="defenseSkillRate">Defense skill rate.</param>
	public void SendGetDamageEvent (int fromNo, WeaponParameter.AttackType attackType, int attack, int attackNum, 
		float attackBonusRate, float attackSkillRate, float defenseSkillRate)
	{
		// The attack type enum is logged by name here but sent as its integer value below.
		var eventLogString = "攻撃元敵ID:" + fromNo + " 攻撃タイプ:" + attackType.ToString () + 
			" 攻撃力:" + attack + " 攻撃回数:" + attackNum + " 地形ボーナス倍率:" + attackBonusRate + 
			" 攻撃バフスキル倍率:" + attackSkillRate + " 防御バフスキル倍率:" + defenseSkillRate;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.GetDamage, SendEventReceiver.Others, eventLogString, "自身への被ダメージイベントを送信しました。");

		// (int)attackType sends the enum's numeric value, so reordering or renumbering
		// WeaponParameter.AttackType changes what this integer means on the receiving side. The
		// three rate floats follow in attack bonus, attack skill, defense skill order.
		SendEvent (MultiBattleEventCode.GetDamage, SendEventReceiver.Others, message, fromNo, (int)attackType, 
			attack, attackNum, attackBonusRate, attackSkillRate, defenseSkillRate);
	}

	/// <summary>
	/// 被ダメージ計算をゲストに任せる場合のイベント送信処理
	/// </summary>
	/// <param name="damagedNo">Damaged no.</param>
	/// <param name="fromNo">From no.</param>
	/// <param name="totalCharaDamage">Total chara damage.</param>
	/// <param name="unitDamgeDict">Unit damage dictionary.</param>
	public void SendGetDamageModEvent (int damagedNo, int fromNo, int totalCharaDamage, Dictionary<int, int> unitDamgeDict)
	{
		// This takes a plain dictionary rather than a DamageInfoBean, but uses the same
		// comma-joined id/value encoding as the enemy damage senders.
		string unitDamageIds = string.Empty;
		string unitDamageValues = string.Empty;
		// A null unitDamgeDict throws here; an empty one leaves both strings empty.
		foreach (KeyValuePair<int, int> unitIdValue in unitDamgeDict) {
			unitDamageIds += unitIdValue.Key.ToString () + ',';
			unitDamageValues += unitIdValue.Value.ToString () + ',';
		}

		// Trims only when at least one entry was written, for example turning "5,9," and "30,15,"
		// into "5,9" and "30,15".
		if (!string.IsNullOrEmpty (unitDamageIds)) {
			unitDamageIds = unitDamageIds.Remove (unitDamageIds.Length - 1, 1);
			unitDamageValues = unitDamageValues.Remove (unitDamageValues.Length - 1, 1);
		}

		// Log text records the damaged character, the attacker, the total character damage and
		// both unit lists.
		var eventLogString = "攻撃を受けているキャラNo:" + damagedNo + " 攻撃元敵ID:" + fromNo +
			" キャラ本体へのダメージ:" + totalCharaDamage + " 被ダメ対象ユニットID群:" +
			unitDamageIds + " 被ダメ対象ユニットダメージ値群:" + unitDamageValues;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.GetDamageMod, SendEventReceiver.Others, eventLogString, "自身への被ダメージイベントを送信しました。");
		
		// Unlike the enemy damage senders, the payload starts with damagedNo, followed by fromNo,
		// total damage, ids and values.
		SendEvent (MultiBattleEventCode.GetDamageMod, SendEventReceiver.Others, message, damagedNo, fromNo, totalCharaDamage, unitDamageIds, unitDamageValues);
	}

	/// <summary>
	/// 死亡イベント送信処理
	/// </summary>
	/// <param name="fromNo">From no.</param>
	public void SendDeadEvent (int fromNo)
	{
		// The death event carries only the sender number.
		var eventLogString = "送信元ID:" + fromNo;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.Dead, SendEventReceiver.Others, eventLogString, "自身の死亡イベントを送信しました。");

		// Sent under the Dead code to the other clients with fromNo as the sole value.
		SendEvent (MultiBattleEventCode.Dead, SendEventReceiver.Others, message, fromNo);
	}
	
	/// <summary>
	/// プレイヤーキャラ復活イベント送信処理
	/// </summary>
	/// <param name="fromNo">送信者No</param>
	/// <param name="startX">X座標</param>
	/// <param name="startY">Y座標</param>
	public void SendPlayerReviveEventToMaster (int fromNo, int startX, int startY)
	{
		// The revive position is logged through GetPointLogString as an integer pair.
		var eventLogString = "送信元ID:" + fromNo + " " + 
			GetPointLogString ("復活位置", startX, startY);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.PlayerReviveToMaster, SendEventReceiver.Master, eventLogString, "プレイヤーの復活イベントを送信しました。");

		// The payload is fromNo, startX, startY, sent only to the master client.
		SendEvent (MultiBattleEventCode.PlayerReviveToMaster, SendEventReceiver.Master, message, fromNo, startX, startY);		
	}
	
	/// <summary>
	/// プレイヤーキャラ復活イベント送信処理
	/// </summary>
	/// <param name="senderId">送信元SenderId</param>
	/// <param name="fromNo">送信者No</param>
	/// <param name="startX">X座標</param>
	/// <param name="startY">Y座標</param>
	public void SendPlayerReviveEventToAll (int senderId, int fromNo, int startX, int startY)
	{
		// The All variant adds senderId ahead of fromNo, in both the log and the payload.
		var eventLogString = "送信元SenderId:" + senderId + " 送信元ID:" + fromNo + " " +
			GetPointLogString ("復活位置", startX, startY);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.PlayerReviveToAll, SendEventReceiver.All, eventLogString,
			"プレイヤーの復活イベントを送信しました。");
		
		// The payload order is senderId, fromNo, startX, startY, one value longer than the master
		// variant.
		SendEvent (MultiBattleEventCode.PlayerReviveToAll, SendEventReceiver.All, message, senderId, fromNo, startX, startY);		
	}

	/// <summary>
	/// 敵によるプレイヤー追跡開始イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="playerNo">Player no.</param>
	/// <param name="goalX">Goal x.</param>
	/// <param name="goalY">Goal y.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendTrailPlayerEventToMaster (int enemyNo, int playerNo, int goalX, int goalY, float posX, float posZ)
	{
		// The goal is an integer point and the current position is a float x/z pair, formatted by
		// separate helpers.
		var eventLogString = "敵ID:" + enemyNo + " 追跡対象プレイヤーID:" + playerNo + " " +
			GetPointLogString ("追跡先:", goalX, goalY) + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.TrailPlayerToMaster, SendEventReceiver.Master, eventLogString,
			"敵によるプレイヤー追跡開始イベントを送信しました。");

		// The master variant has no fromNo; the payload is enemyNo, playerNo, goalX, goalY, posX,
		// posZ.
		SendEvent (MultiBattleEventCode.TrailPlayerToMaster, SendEventReceiver.Master, message, enemyNo, playerNo, goalX, goalY, posX, posZ);
	}

	/// <summary>
	/// 敵によるプレイヤー追跡開始イベント送信処理(マスタークライアント以外が受信)
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="playerNo">Player no.</param>
	/// <param name="goalX">Goal x.</param>
	/// <param name="goalY">Goal y.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendTrailPlayerEventToOthers (int fromNo, int enemyNo, int playerNo, int goalX, int goalY, float posX, float posZ)
	{
		// The Others variant prepends fromNo to the log and the payload.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " 追跡対象プレイヤーID:" + playerNo + " " +
			GetPointLogString ("追跡先", goalX, goalY) + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.TrailPlayerToOthers, SendEventReceiver.Others, eventLogString,
			"敵によるプレイヤー追跡開始イベントを送信しました。");
		
		// Seven values: fromNo, then the same six as the master variant, in the same order.
		SendEvent (MultiBattleEventCode.TrailPlayerToOthers, SendEventReceiver.Others, message, fromNo, enemyNo, playerNo, goalX, goalY, posX, posZ);
	}

	/// <summary>
	/// 敵によるプレイヤー城への攻撃開始イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendAttackPlayerCastleEventToMaster (int enemyNo, float posX, float posZ)
	{
		// The log records the enemy and its current x/z position.
		var eventLogString = "敵ID:" + enemyNo + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.AttackPlayerCastleToMaster, SendEventReceiver.Master, eventLogString,
			"敵のプレイヤー城への攻撃開始イベントを送信しました。");

		// Payload: enemyNo, posX, posZ, to the master client.
		SendEvent (MultiBattleEventCode.AttackPlayerCastleToMaster, SendEventReceiver.Master, message, enemyNo, posX, posZ);
	}
	
	/// <summary>
	/// Others counterpart of SendAttackPlayerCastleEventToMaster; it adds fromNo in front of the
	/// same enemy and position values.
	/// </summary>
	public void SendAttackPlayerCastleEventToOthers (int fromNo, int enemyNo, float posX, float posZ)
	{
		// Log text includes the sender as well as the enemy and position.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.AttackPlayerCastleToOthers, SendEventReceiver.Others, eventLogString,
			"敵のプレイヤー城への攻撃開始イベントを送信しました。");
		
		// Payload: fromNo, enemyNo, posX, posZ.
		SendEvent (MultiBattleEventCode.AttackPlayerCastleToOthers, SendEventReceiver.Others, message, fromNo, enemyNo, posX, posZ);
	}
	
	/// <summary>
	/// 敵によるプレイヤー城への移動開始イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="goalX">Goal x.</param>
	/// <param name="goalY">Goal y.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendMoveToPlayerCastleEventToMaster (int enemyNo, int goalX, int goalY, float posX, float posZ)
	{
		// The target is logged as an integer grid point and the current position as floats.
		var eventLogString = "敵ID:" + enemyNo + " " + 
			GetPointLogString ("目標", goalX, goalY) + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.MoveToPlayerCastleToMaster, SendEventReceiver.Master, eventLogString,
			"敵のプレイヤー城への移動開始イベントを送信しました。");
		
		// Master variant without fromNo: enemyNo, goalX, goalY, posX, posZ.
		SendEvent (MultiBattleEventCode.MoveToPlayerCastleToMaster, SendEventReceiver.Master, message, enemyNo, goalX, goalY, posX, posZ);
	}
	
	/// <summary>
	/// Others counterpart of SendMoveToPlayerCastleEventToMaster, with fromNo placed first.
	/// </summary>
	public void SendMoveToPlayerCastleEventToOthers (int fromNo, int enemyNo, int goalX, int goalY, float posX, float posZ)
	{
		// Same content as the master log, plus the sender.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " " + 
			GetPointLogString ("目標", goalX, goalY) + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.MoveToPlayerCastleToOthers, SendEventReceiver.Others, eventLogString,
			"敵のプレイヤー城への移動開始イベントを送信しました。");
		
		// Six values, with fromNo followed by the master variant's five in the same order.
		SendEvent (MultiBattleEventCode.MoveToPlayerCastleToOthers, SendEventReceiver.Others, message, fromNo, enemyNo, goalX, goalY, posX, posZ);
	}

	/// <summary>
	/// 敵ユニットの召喚イベント送信処理
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="maxNum">Max Num.</param>
	public void SendEnemySummonEventToMaster (int enemyNo, int maxNum)
	{
		// maxNum is logged and sent as given; this method does not check its range.
		var eventLogString = "敵ID:" + enemyNo + " 召喚最大数:" + maxNum;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.EnemySummonToMaster, SendEventReceiver.Master, eventLogString,
			"敵の召喚イベントを送信しました。");
		
		// Payload: enemyNo and maxNum, to the master client.
		SendEvent (MultiBattleEventCode.EnemySummonToMaster, SendEventReceiver.Master, message, enemyNo, maxNum);
	}
	
	/// <summary>
	/// 敵ユニットの召喚イベント送信処理
	/// </summary>
	/// <param name="fromNo">From no.</param>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="maxNum">Max Num.</param>
	public void SendEnemySummonEventToAll (int fromNo, int enemyNo, int maxNum)
	{
		// The All variant adds fromNo before the enemy number.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " 召喚最大数:" + maxNum;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.EnemySummonToAll, SendEventReceiver.All, eventLogString,
			"敵の召喚イベントを送信しました。");
		
		// Payload: fromNo, enemyNo, maxNum, for every client.
		SendEvent (MultiBattleEventCode.EnemySummonToAll, SendEventReceiver.All, message, fromNo, enemyNo, maxNum);
	}
	
	/// <summary>
	/// Sends the summon event under the ToOthers code with the same fromNo, enemyNo, maxNum payload
	/// as the All variant.
	/// </summary>
	public void SendEnemySummonEventToOthers (int fromNo, int enemyNo, int maxNum)
	{
		// Log text matches SendEnemySummonEventToAll.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " 召喚最大数:" + maxNum;
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.EnemySummonToOthers, SendEventReceiver.All, eventLogString,
			"敵の召喚イベントを送信しました。");
		
		// The three values are sent in the same order as the All variant.
		SendEvent (MultiBattleEventCode.EnemySummonToOthers, SendEventReceiver.Others, message, fromNo, enemyNo, maxNum);
	}

	/// <summary>
	/// 敵によるプレイヤーハート施設への攻撃開始イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="heartNo">Heart no.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendAttackPlayerHeartMachineEventToMaster (int enemyNo, int heartNo, float posX, float posZ)
	{
		// The log names the enemy, the targeted heart machine and the enemy's current position.
		var eventLogString = "敵ID:" + enemyNo + " ハート施設ID:" + heartNo + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.AttackPlayerHeartMachineToMaster, SendEventReceiver.Master, eventLogString,
			"敵によるプレイヤーハート施設への攻撃開始イベントを送信しました。");
		
		// Payload: enemyNo, heartNo, posX, posZ, to the master client.
		SendEvent (MultiBattleEventCode.AttackPlayerHeartMachineToMaster, SendEventReceiver.Master, message, enemyNo, heartNo, posX, posZ);
	}
	
	/// <summary>
	/// Others counterpart of SendAttackPlayerHeartMachineEventToMaster, with fromNo first.
	/// </summary>
	public void SendAttackPlayerHeartMachineEventToOthers (int fromNo, int enemyNo, int heartNo, float posX, float posZ)
	{
		// Log text adds the sender to the master variant's content.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " ハート施設ID:" + heartNo + " " + 
			GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.AttackPlayerHeartMachineToOthers, SendEventReceiver.Others, eventLogString,
			"敵によるプレイヤーハート施設への攻撃開始イベントを送信しました。");
		
		// Five values: fromNo, enemyNo, heartNo, posX, posZ.
		SendEvent (MultiBattleEventCode.AttackPlayerHeartMachineToOthers, SendEventReceiver.Others,
		           message, fromNo, enemyNo, heartNo, posX, posZ);
	}
		
	/// <summary>
	/// 敵によるプレイヤーハート施設建造・再開イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="tapX">Tap x.</param>
	/// <param name="tapY">Tap y.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendEnemyBuildStrayHeartEventToMaster (int enemyNo, int tapX, int tapY, float posX, float posZ)
	{
		// The build position comes from integer tap coordinates, while the enemy position is a
		// float x/z pair.
		var eventLogString = "敵ID:" + enemyNo + " " + GetPointLogString ("建設位置", tapX, tapY) + " " + 
			GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.EnemyBuildStrayHeartToMaster, SendEventReceiver.Master, eventLogString,
			"敵によるハート施設建造・再開イベントを送信しました。");
		
		// Payload: enemyNo, tapX, tapY, posX, posZ, to the master client.
		SendEvent (MultiBattleEventCode.EnemyBuildStrayHeartToMaster, SendEventReceiver.Master, message, enemyNo, tapX, tapY,
		           posX, posZ);
	}
	
	/// <summary>
	/// Unlike the other Others senders here, this one takes enemyNo before fromNo, and the payload
	/// below keeps that order.
	/// </summary>
	public void SendEnemyBuildStrayHeartEventToOthers (int enemyNo, int fromNo, int tapX, int tapY, float posX, float posZ)
	{
		// The log still lists the sender before the enemy, even though the arguments put enemyNo
		// first.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " " + GetPointLogString ("建設位置", tapX, tapY) + " " + 
			GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.EnemyBuildStrayHeartToOthers, SendEventReceiver.Others, eventLogString,
			"敵によるハート施設建造・再開イベントを送信しました。");
		
		// The payload starts with enemyNo, then fromNo, so code that reads this event must not
		// assume fromNo comes first.
		SendEvent (MultiBattleEventCode.EnemyBuildStrayHeartToOthers, SendEventReceiver.Others, message, enemyNo, fromNo,
		           tapX, tapY, posX, posZ);
	}

	/// <summary>
	/// 敵による移動開始イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="goalX">Goal x.</param>
	/// <param name="goalY">Goal y.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendMoveToPlayerHeartMachineEventToMaster (int enemyNo, int goalX, int goalY, float posX, float posZ)
	{
		// The log records the enemy, its integer goal point and its current float position.
		var eventLogString = "敵ID:" + enemyNo + GetPointLogString ("目標", goalX, goalY) + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.MoveToPlayerHeartMachineToMaster, SendEventReceiver.Master, eventLogString,
			"敵のプレイヤーハート施設への移動開始イベントを送信しました。");
		
		// Payload: enemyNo, goalX, goalY, posX, posZ, to the master client.
		SendEvent (MultiBattleEventCode.MoveToPlayerHeartMachineToMaster, SendEventReceiver.Master, message, enemyNo, goalX, goalY,
		           posX, posZ);
	}
	
	/// <summary>
	/// Others counterpart of SendMoveToPlayerHeartMachineEventToMaster, with fromNo placed first.
	/// </summary>
	public void SendMoveToPlayerHeartMachineEventToOthers (int fromNo, int enemyNo, int goalX, int goalY, float posX, float posZ)
	{
		// Same content as the master log, plus the sender id.
		var eventLogString = "送信元ID:" + fromNo + " 敵ID:" + enemyNo + " " + GetPointLogString ("目標", goalX, goalY) + " " + 
			GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.MoveToPlayerHeartMachineToOthers, SendEventReceiver.Others, eventLogString,
			"敵のプレイヤーハート施設への移動開始イベントを送信しました。");
		
		// Six values: fromNo, enemyNo, goalX, goalY, posX, posZ.
		SendEvent (MultiBattleEventCode.MoveToPlayerHeartMachineToOthers, SendEventReceiver.Others, message, fromNo, enemyNo,
		           goalX, goalY, posX, posZ);
	}
	
	/// <summary>
	/// 敵による移動開始イベント送信処理(マスタークライアントのみ受信)
	/// </summary>
	/// <param name="enemyNo">Enemy no.</param>
	/// <param name="goalX">Goal x.</param>
	/// <param name="goalY">Goal y.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	public void SendMoveToStrayHeartEventToMaster (int enemyNo, int goalX, int goalY, float posX, float posZ)
	{
		// Same log layout as the heart machine move sender, but for the stray heart target.
		var eventLogString = "敵ID:" + enemyNo + GetPointLogString ("目標", goalX, goalY) + " " + GetVectorLogString ("現在位置", posX, posZ);
		//イベント通信前にログを表示しておく。
		string message = PhotonSendLog (MultiBattleEventCode.MoveToStrayHeartToMaster, SendEventReceiver.Master, eventLogString,
			"敵の野良ハートへの移動開始イベントを送信しました。");
		
		// Payload: enemyNo, goalX, goalY, posX, posZ, under the MoveToStrayHeartToMaster code, to
		// the master client only.
		SendEvent (MultiBattleEventCode.MoveToStrayHeartToMaster, SendEventReceiver.Master, message, enemyNo, goalX, goalY, posX, posZ);
	}
}
