/*
 * Sends the multiplayer battle events for enemy retreat, summons, stray heart construction and its
 * pause, the start of attacks and the switch into attack states against castles, heart machines,
 * enemies and players, castle and heart machine damage, heart machine destruction, and tap
 * actions. Each method does the same three steps. It builds a readable description of its
 * arguments, or leaves it empty; integer grid points are formatted with GetPointLogString and
 * float X/Z positions with GetVectorLogString. It passes the event code, the receiver and that
 * description to PhotonSendLog, which returns a log message. It then hands the same code and
 * receiver, that message and the raw values to SendEvent. Most actions have one variant per
 * receiver (Master, Others or All), each with its own MultiBattleEventCode. Nothing here keeps
 * state between calls.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using Photon;

public partial class PhotonManager {
	/// <summary>
	/// 指定敵退避移動イベントを送信する。
	/// </summary>
	/// <param name="enemyNo">退避対象敵No</param>
	/// <param name="goalX">退避先X</param>
	/// <param name="goalY">退避先Y</param>
	/// <param name="posX">退避元X（送信側の退避対象の現在位置）</param>
	/// <param name="posZ">退避元Z（送信側の退避対象の現在位置）</param>
	public void SendEnemyGoBackWardEvent(int enemyNo, int goalX, int goalY,
		float posX, float posZ) {
		// The retreat goal is an integer point and is logged through GetPointLogString, while the
		// sender's current position is a float X/Z pair and is logged through GetVectorLogString,
		// so the two appear in different formats in the log.
		string logInfo = "敵ID:" + enemyNo + " " +
			GetPointLogString("退避先", goalX, goalY) + " " +
			GetVectorLogString("現在位置", posX, posZ);
		// PhotonSendLog is given the same event code and receiver that SendEvent gets next, and
		// its return value becomes the message passed to SendEvent. If the two calls are edited
		// apart, the log names a different route from the one actually used.
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.EnemyGoBackWard,
			PhotonManager.SendEventReceiver.Others, logInfo, "敵AIの退避移動イベントを送信しました。");
		// Only the Others receiver is targeted, and this action has no Master or All variant here.
		// The payload order is enemyNo, goalX, goalY, posX, posZ; for example, enemy 4 retreating
		// to goal (5, 3) from position (1.5, -2.0) sends 4, 5, 3, 1.5f, -2.0f in that order.
		this.SendEvent(PhotonManager.MultiBattleEventCode.EnemyGoBackWard,
			PhotonManager.SendEventReceiver.Others, logMsg, enemyNo, goalX, goalY, posX, posZ);
	}

	/// <summary>
	/// マスターへ召喚イベントを送信する
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	public void SendSummonEventToMaster(int fromNo) {
		// The description is string.Empty, so fromNo is sent in the payload but never appears in
		// the log text for this Master variant.
		string logMsg = this.PhotonSendLog(PhotonManager.MultiBattleEventCode.SummonToMaster,
			PhotonManager.SendEventReceiver.Master, string.Empty, "召喚イベントを送信しました。");
		// The payload is the single value fromNo, sent to the Master receiver under
		// SummonToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SummonToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo);
	}

	/// <summary>
	/// イベントを全員に送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	public void SendSummonEventToAll(int fromNo) {
		// Unlike the Master variant, this one writes fromNo into the log description.
		string logInfo = "送信元ID:" + fromNo;
		string logMsg = this.PhotonSendLog(PhotonManager.MultiBattleEventCode.SummonToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "召喚イベントを送信しました。");
		// Same single-value payload as the Master variant, but under the SummonToAll code and the
		// All receiver, so the two differ only in event code and route.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SummonToAll,
			PhotonManager.SendEventReceiver.All, logMsg, fromNo);
	}

	/// <summary>
	/// イベントを自分以外に送信する。
	/// </summary>
	/// <param name="senderId">送信者ID</param>
	/// <param name="fromNo">送信元ID</param>
	public void SendSummonEventToOthers(int senderId, int fromNo) {
		// The Others variant has two identifiers, senderId and fromNo, and both are written into
		// the description.
		string logInfo = "送信SenderId:" + senderId + " 送信元ID:" + fromNo;
		string logMsg = this.PhotonSendLog(PhotonManager.MultiBattleEventCode.SummonToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "召喚イベントを送信しました。");
		// Payload order is senderId then fromNo. This is one value more than the Master and All
		// summon variants, which send fromNo alone.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SummonToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, senderId, fromNo);
	}

	/// <summary>
	/// 敵と衝突した野良ハート施設のマスターへ建造開始・再開ないうベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="type">タッチタイプ</param>
	/// <param name="tapX">建設先X</param>
	/// <param name="tapY">建設先Y</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendBuildStrayHeartEventToMaster(int fromNo, TouchType type, int tapX, int tapY,
		float posX, float posZ) {
		// fromNo is sent but not logged here. The touch type is logged by its enum name through
		// ToString, while the build target and current position use the point and vector
		// formatters.
		string logInfo = "タッチタイプ:" + type.ToString() + " " +
			GetPointLogString("建設先", tapX, tapY) + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.BuildStrayHeartToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "ハート施設の建造開始・再開イベントを送信しました。");
		// The touch type goes out as its integer value through the (int) cast, not as the enum.
		// Payload order is fromNo, type, tapX, tapY, posX, posZ, the same six values as the Others
		// variant.
		this.SendEvent(PhotonManager.MultiBattleEventCode.BuildStrayHeartToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, (int)type, tapX, tapY, posX, posZ);
	}

	/// <summary>
	/// 敵と衝突した野良ハート施設のマスター以外へ建造開始・再開ないうベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="type">タッチタイプ</param>
	/// <param name="tapX">建設先X</param>
	/// <param name="tapY">建設先Y</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendBuildStrayHeartEventToOthers(int fromNo, TouchType type, int tapX, int tapY,
		float posX, float posZ) {
		// Same description as the Master variant, with fromNo added at the front.
		string logInfo = "送信元ID:" + fromNo + " タッチタイプ:" + type.ToString() + " " +
			GetPointLogString("建設先", tapX, tapY) + " " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.BuildStrayHeartToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "ハート施設の建造開始・再開イベントを送信しました。");
		// The payload matches the Master variant value for value; only the event code
		// BuildStrayHeartToOthers and the Others receiver differ.
		this.SendEvent(PhotonManager.MultiBattleEventCode.BuildStrayHeartToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, (int)type, tapX, tapY, posX, posZ);
	}

	/// <summary>
	/// Sends the pause of heart machine construction to the Master as fromNo followed by side. The
	/// description is string.Empty, so neither value is written into the log text.
	/// </summary>
	public void SendPauseBuildHeartEventToMaster(int fromNo, int side) {
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.PauseBuildHeartToMaster,
			PhotonManager.SendEventReceiver.Master, string.Empty, "ハート施設の建造中断イベントを送信しました。");
		this.SendEvent(PhotonManager.MultiBattleEventCode.PauseBuildHeartToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, side);
	}

	/// <summary>
	/// Others counterpart of the construction pause. Only fromNo is logged, while the payload still
	/// carries fromNo followed by side under PauseBuildHeartToOthers.
	/// </summary>
	public void SendPauseBuildHeartEventToOthers(int fromNo, int side) {
		string logInfo = "送信元ID:" + fromNo;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.PauseBuildHeartToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "ハート施設の建造中断イベントを送信しました。");
		this.SendEvent(PhotonManager.MultiBattleEventCode.PauseBuildHeartToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, side);
	}

	/// <summary>
	/// マスターへ敵城への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendAttackEnemyCastleEventToMaster(int fromNo, float posX, float posZ) {
		// The description carries the sender id and the current float position; the target is the
		// enemy castle, so no target id is needed.
		string logInfo = "送信元ID:" + fromNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵城への攻撃開始イベントを送信しました。");
		// Payload order is fromNo, posX, posZ, sent to the Master under AttackEnemyCastleToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, posX, posZ);
	}

	/// <summary>
	/// 自分以外へ敵城への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendAttackEnemyCastleEventToOthers(int fromNo, float posX, float posZ) {
		// Built exactly like the Master variant; only the event code and receiver below differ.
		string logInfo = "送信元ID:" + fromNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyCastleToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "敵城への攻撃開始イベントを送信しました。");
		// Same three values, fromNo, posX, posZ, under AttackEnemyCastleToOthers for the Others
		// receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyCastleToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, posX, posZ);
	}

	/// <summary>
	/// 全員へ敵城への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendAttackEnemyCastleEventToAll(int fromNo, float posX, float posZ) {
		// The All variant of the castle attack start uses the same description layout as the
		// Master and Others variants.
		string logInfo = "送信元ID:" + fromNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyCastleToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵城への攻撃開始イベントを送信しました。");
		// Same three-value payload under AttackEnemyCastleToAll with the All receiver, so each of
		// the three routes has its own event code.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyCastleToAll,
			PhotonManager.SendEventReceiver.All, logMsg, fromNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ敵城への攻撃状態に移行することを知らせるための
	/// 攻撃移行イベントを送信する。
	/// </summary>
	///<param name="posX">現在位置X</param>
	///<param name="posZ">現在位置Z</param>
	public void SendSwapStatusToAttackEnemyCastleToMaster(float posX, float posZ) {
		// There is no sender id parameter, so the description is only the current position
		// formatted by GetVectorLogString.
		string logInfo = GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵城への攻撃移行イベントを送信しました。");
		// The payload is just posX, posZ. The All variant below puts fromNo in front, so the two
		// variants of this state change differ in both payload length and order.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, posX, posZ);
	}

	/// <summary>
	/// 敵城への攻撃状態に移行することを知らせるための
	/// 攻撃移行イベントを送信する。
	///</summary>
	///<param name="fromNo">送信元ID</param>
	///<param name="posX">現在位置X</param>
	///<param name="posZ">現在位置Z</param>
	public void SendSwapStatusToAttackEnemyCastleToAll(int fromNo, float posX, float posZ) {
		// Unlike the Master variant, the description here starts with fromNo.
		string logInfo = "送信元ID:" + fromNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyCastleToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵城への攻撃移行イベントを送信しました。");
		// Payload order is fromNo, posX, posZ under SwapStatusToAttackEnemyCastleToAll for the All
		// receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyCastleToAll,
			PhotonManager.SendEventReceiver.All, logMsg, fromNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ敵ハート施設への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendAttackEnemyHeartMachineEevntToMaster(int fromNo, int heartNo,
		float posX, float posZ) {
		// The description orders sender id, heart machine id, then position, which matches the
		// payload order below.
		string logInfo = "送信元ID:" + fromNo +
			" ハート施設ID:" + heartNo + " " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo,
			"敵ハート施設への攻撃開始イベントを送信しました。");
		// Payload order is fromNo, heartNo, posX, posZ to the Master. The spelling of this
		// method's name differs from its All and Others siblings, so callers must use the name
		// exactly as declared.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, heartNo, posX, posZ);
	}

	/// <summary>
	/// 敵ハート施設への攻撃開始イベントを全員へ送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendAttackEnemyHeartMachineEventToAll(int fromNo, int heartNo,
		float posX, float posZ) {
		// Same description layout as the Master variant of the heart machine attack start.
		string logInfo = "送信元ID:" + fromNo +
			" ハート施設ID:" + heartNo + " " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToAll,
			PhotonManager.SendEventReceiver.All, logInfo,
			"敵ハート施設への攻撃開始イベントを送信しました。");
		// Same four values, fromNo, heartNo, posX, posZ, under AttackEnemyHeartMachineToAll for
		// the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, heartNo, posX, posZ);
	}

	/// <summary>
	/// 敵ハート施設への攻撃開始イベントを自分以外へ送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="posX">現在位置X</param>
	/// <param name="posZ">現在位置Z</param>
	public void SendAttackEnemyHeartMachineEventToOthers(int fromNo, int heartNo,
		float posX, float posZ) {
		// Same description as the Master and All variants; only the event code and receiver below
		// change.
		string logInfo = "送信元ID:" + fromNo +
			" ハート施設ID:" + heartNo + " " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo,
			"敵ハート施設への攻撃開始イベントを送信しました。");
		// Four-value payload under AttackEnemyHeartMachineToOthers for the Others receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg,
			fromNo, heartNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ敵ハート施設への攻撃状態に移行することを知らせるための
	/// 攻撃移行イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	///<param name="posX">現在位置X</param>
	///<param name="posZ">現在位置Z</param>
	public void SendSwapStatusToAttackEnemyHeartMachineToMaster(int fromNo, int heartNo,
		float posX, float posZ) {
		// Unlike the castle state change, this Master variant takes fromNo and a heart machine id
		// as well as the position.
		string logInfo = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo +
			" " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo,
			"敵のハート施設への攻撃移行イベントを送信しました。");
		// Payload order is fromNo, heartNo, posX, posZ under
		// SwapStatusToAttackEnemyHeartMachineToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, heartNo, posX, posZ);
	}

	/// <summary>
	/// 敵ハート施設への攻撃状態に移行することを知らせるための
	/// 攻撃移行イベントを全員へ送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	///<param name="posX">現在位置X</param>
	///<param name="posZ">現在位置Z</param>
	public void SendSwapStatusToAttackEnemyHeartMachineToAll(int fromNo, int heartNo,
		float posX, float posZ) {
		// Built the same way as the Master variant of the heart machine state change.
		string logInfo = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo +
			" " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToAll,
			PhotonManager.SendEventReceiver.All, logInfo,
			"敵のハート施設への攻撃移行イベントを送信しました。");
		// Identical four-value payload, only under SwapStatusToAttackEnemyHeartMachineToAll and
		// the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, heartNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ敵拠点に与ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamageEnemyCastleEventToMaster(int fromNo, int damage) {
		// The damage integer is appended to the description as given; for example fromNo 2 and
		// damage 150 give "送信元ID:2 ダメージ:150".
		string logInfo = "送信元ID:" + fromNo + " ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamageEnemyCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵城への与ダメージイベントを送信しました。");
		// Payload order is fromNo, damage, sent to the Master.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamageEnemyCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, damage);
	}

	/// <summary>
	/// 自分以外へ敵拠点に与ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamageEnemyCastleEventToOthers(int fromNo, int damage) {
		// Same description as the Master variant of castle damage.
		string logInfo = "送信元ID:" + fromNo + " ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamageEnemyCastleToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "敵城への与ダメージイベントを送信しました。");
		// Same two values under DamageEnemyCastleToOthers for the Others receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamageEnemyCastleToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, damage);
	}

	/// <summary>
	/// マスターへプレイヤー拠点に被ダメージイベントを送信する。
	/// </summary>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamagePlayerCastleEventToMaster(int enemyNo, int damage) {
		// There is no sender id here: the attacking enemy number is both the first logged value
		// and the first payload slot.
		string logInfo = "攻撃元敵ID:" + enemyNo + " ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamagePlayerCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "プレイヤー城への被ダメージイベントを送信しました。");
		// Payload order is enemyNo, damage. The All variant below sends three values, fromNo,
		// enemyNo, damage, so the two player castle damage events do not share a layout.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamagePlayerCastleToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, enemyNo, damage);
	}

	/// <summary>
	/// 全員へプレイヤー拠点に被ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamagePlayerCastleEventToAll(int fromNo, int enemyNo, int damage) {
		// Adds fromNo in front of the attacking enemy id and the damage.
		string logInfo = "送信元ID:" + fromNo + " 攻撃敵ID:" + enemyNo +
			" ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamagePlayerCastleToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "プレイヤー城への被ダメージイベントを送信しました。");
		// Payload order is fromNo, enemyNo, damage under DamagePlayerCastleToAll.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamagePlayerCastleToAll,
			PhotonManager.SendEventReceiver.All, logMsg, fromNo, enemyNo, damage);
	}

	/// <summary>
	/// マスターへ敵ハート施設に与ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamageEnemyHeartMachineEventToMaster(int fromNo, int heartNo, int damage) {
		// The description lists sender, heart machine id and damage in the same order as the
		// payload below.
		string logInfo = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo +
			" ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamageEnemyHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master,
			logInfo, "敵ハート施設への与ダメージイベントを送信しました。");
		// Payload order is fromNo, heartNo, damage to the Master under
		// DamageEnemyHeartMachineToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamageEnemyHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, heartNo, damage);
	}

	/// <summary>
	/// 自分以外へ敵ハート施設に与ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamageEnemyHeartMachineEventToOthers(
		int fromNo, int heartNo, int damage) {
		// Same description layout as the Master variant of enemy heart machine damage.
		string logInfo = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo +
			" ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamageEnemyHeartMachineToOthers,
			PhotonManager.SendEventReceiver.Others,
			logInfo, "敵ハート施設への与ダメージイベントを送信しました。");
		// Same three values under DamageEnemyHeartMachineToOthers for the Others receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamageEnemyHeartMachineToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, heartNo, damage);
	}

	/// <summary>
	/// マスターへプレイヤー拠点に被ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamagePlayerHeartMachineEventToMaster(
		int fromNo, int enemyNo, int heartNo, int damage) {
		// Unlike player castle damage, every variant of player heart machine damage carries
		// fromNo, the attacking enemy id, the heart machine id and the damage.
		string logInfo = "送信元ID:" + fromNo + " 攻撃敵ID:" + enemyNo +
			" ハート施設ID:" + heartNo + " ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master,
			logInfo, "プレイヤーハート施設への被ダメージイベントを送信しました。");
		// Payload order is fromNo, enemyNo, heartNo, damage to the Master.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, enemyNo, heartNo, damage);
	}

	/// <summary>
	/// 全員へプレイヤー拠点に被ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamagePlayerHeartMachineEventToAll(
		int fromNo, int enemyNo, int heartNo, int damage) {
		// Same four-part description as the Master variant.
		string logInfo = "送信元ID:" + fromNo + " 攻撃敵ID:" + enemyNo +
			" ハート施設ID:" + heartNo + " ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToAll,
			PhotonManager.SendEventReceiver.All,
			logInfo, "プレイヤーハート施設への被ダメージイベントを送信しました。");
		// Same four values under DamagePlayerHeartMachineToAll with the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToAll,
			PhotonManager.SendEventReceiver.All, logMsg, fromNo, enemyNo, heartNo, damage);
	}

	/// <summary>
	/// 自分以外へプレイヤー拠点に被ダメージイベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="damage">ダメージ</param>
	public void SendDamagePlayerHeartMachineEventToOthers(
		int fromNo, int enemyNo, int heartNo, int damage) {
		// Same description as the Master and All variants of player heart machine damage.
		string logInfo = "送信元ID:" + fromNo + " 攻撃敵ID:" + enemyNo +
			" ハート施設ID:" + heartNo + " ダメージ:" + damage;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToOthers,
			PhotonManager.SendEventReceiver.Others,
			logInfo, "プレイヤーハート施設への被ダメージイベントを送信しました。");
		// Same four values under DamagePlayerHeartMachineToOthers for the Others receiver; each of
		// the three routes has a distinct event code.
		this.SendEvent(PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg,
			fromNo, enemyNo, heartNo, damage);
	}

	/// <summary>
	/// マスターへハート施設破壊イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="side">サイド</param>
	public void SendHeartMachineDestroyEventToMaster(int fromNo, int heartNo, int side) {
		// side is a plain int here, not the BattleSide enum used by the tap events, and it is
		// written into the description as a number.
		string logInfo = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " サイド:" +
			side;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.HeartMachineDestroyToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "ハート施設破壊イベントを送信しました。");
		// Payload order is fromNo, heartNo, side to the Master under HeartMachineDestroyToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.HeartMachineDestroyToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, heartNo, side);
	}

	/// <summary>
	/// マスター以外先ハート施設破壊イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="heartNo">ハート施設ID</param>
	/// <param name="side">サイド</param>
	public void SendHeartMachineDestroyEventToOthers(int fromNo, int heartNo, int side) {
		// Same description as the Master variant of heart machine destruction.
		string logInfo = "送信元ID:" + fromNo + " ハート施設ID:" + heartNo + " サイド:" +
			side;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.HeartMachineDestroyToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "ハート施設破壊イベントを送信しました。");
		// Same three values under HeartMachineDestroyToOthers for the Others receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.HeartMachineDestroyToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, heartNo, side);
	}

	/// <summary>
	/// マスターへ敵への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendAttackEnemyEventToMaster(int fromNo, int enemyNo, float posX, float posZ) {
		// The description holds the sender, the targeted enemy and the sender's current position,
		// in payload order.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵への攻撃開始イベントを送信しました。");
		// Payload order is fromNo, enemyNo, posX, posZ to the Master.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// 自分以外へ敵への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendAttackEnemyEventToOthers(
		int fromNo, int enemyNo, float posX, float posZ) {
		// Same description layout as the Master variant of the enemy attack start.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "敵への攻撃開始イベントを送信しました。");
		// Same four values under AttackEnemyToOthers for the Others receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg,
			fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// 全員へ敵への攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendAttackEnemyEventToAll(
		int fromNo, int enemyNo, float posX, float posZ) {
		// Same description as the other two enemy attack start variants.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackEnemyToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵への攻撃開始イベントを送信しました。");
		// Same four values under AttackEnemyToAll with the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackEnemyToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ敵タップ02イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendEnemyTap02EventToMaster(
		int fromNo, int enemyNo, float posX, float posZ, BattleSide battleSide) {
		// battleSide is concatenated into the text, so the enum's name appears in the log, while
		// the payload below carries its integer value.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.EnemyTap02ToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵タップ02イベントを送信しました。");
		// Payload order is fromNo, enemyNo, posX, posZ, then (int)battleSide. The side is the only
		// value that differs from the enemy attack start payload.
		this.SendEvent(PhotonManager.MultiBattleEventCode.EnemyTap02ToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, enemyNo, posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// 全員へ敵タップ02イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendEnemyTap02EventToAll(
		int fromNo, int enemyNo, float posX, float posZ, BattleSide battleSide) {
		// Same description as the Master variant of the enemy tap 02 event.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.EnemyTap02ToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵タップ02イベントを送信しました。");
		// Same five values under EnemyTap02ToAll with the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.EnemyTap02ToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, enemyNo, posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// マスターへ敵拠点タップ02イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param> 
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	/// <param name="battleSide">サイド</param>
	public void SendEnemyCastleTap02EventToMaster(
		int fromNo, float posX, float posZ, BattleSide battleSide) {
		// There is no target id because the target is the enemy castle; the description is sender,
		// position and side name.
		string logInfo = "送信元ID:" + fromNo + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.EnemyCastleTap02ToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵拠点タップ02イベントを送信しました。");
		// Payload order is fromNo, posX, posZ, (int)battleSide to the Master.
		this.SendEvent(PhotonManager.MultiBattleEventCode.EnemyCastleTap02ToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// 全員へ敵拠点タップ02イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param> 
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	/// <param name="battleSide">サイド</param>
	public void SendEnemyCastleTap02EventToAll(
		int fromNo, float posX, float posZ, BattleSide battleSide) {
		// Same description as the Master variant of the castle tap 02 event.
		string logInfo = "送信元ID:" + fromNo + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.EnemyCastleTap02ToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵拠点タップ02イベントを送信しました。");
		// Same four values under EnemyCastleTap02ToAll with the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.EnemyCastleTap02ToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// マスターへ敵ハート施設タップ02イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	/// <param name="battleSide">サイド</param>
	public void SendTapHeartMachineEvent02EventToMaster(
		int fromNo, float posX, float posZ, int heartNo, BattleSide battleSide) {
		// The description puts heartNo before the position, but the payload below puts it after
		// the position.
		string logInfo = "送信元ID:" + fromNo + " タップ対象ハート施設ID:" + heartNo + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.TapHeartMachine02ToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵タップ02イベントを送信しました。");
		// Payload order is fromNo, posX, posZ, heartNo, (int)battleSide. This follows the
		// parameter order rather than the log text, and it differs from the other heart machine
		// events, which send heartNo second.
		this.SendEvent(PhotonManager.MultiBattleEventCode.TapHeartMachine02ToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, posX, posZ, heartNo, (int)battleSide);
	}

	/// <summary>
	/// 全員へ敵ハート施設タップ02イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	/// <param name="battleSide">サイド</param>
	public void SendTapHeartMachineEvent02EventToAll(
		int fromNo, float posX, float posZ, int heartNo, BattleSide battleSide) {
		// Same description as the Master variant of the heart machine tap 02 event.
		string logInfo = "送信元ID:" + fromNo + " タップ対象ハート施設ID:" + heartNo + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.TapHeartMachine02ToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵タップ02イベントを送信しました。");
		// Same payload order as the Master variant: fromNo, posX, posZ, heartNo, then the side as
		// an int.
		this.SendEvent(PhotonManager.MultiBattleEventCode.TapHeartMachine02ToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, posX, posZ, heartNo, (int)battleSide);
	}

	/// <summary>
	/// マスターへ敵への攻撃移行イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendSwapStatusToAttackEnemyEventToMaster(
		int fromNo, int enemyNo, float posX, float posZ) {
		// The description holds sender, target enemy and position, matching the payload order
		// below.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "敵への攻撃移行イベントを送信しました。");
		// Payload order is fromNo, enemyNo, posX, posZ to the Master under
		// SwapStatusToAttackEnemyToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ野良ハートタップ01イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="type">タッチタイプ</param>
	/// <param name="tapX">建設先X</param>
	/// <param name="tapY">建設先Y</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendStrayHeartTap01EventToMaster(int fromNo, TouchType type, int tapX, int tapY,
		float posX, float posZ, BattleSide battleSide) {
		// fromNo is sent first in the payload but is not part of this description. The touch type
		// appears by enum name and the side by enum name.
		string logInfo = "タッチタイプ:" + type.ToString() + " " +
			GetPointLogString("建設先", tapX, tapY) + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.StrayHeartTap01ToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo, "野良ハートタップ01イベントを送信しました。");
		// Seven values go out: fromNo, (int)type, tapX, tapY, posX, posZ, (int)battleSide. Both
		// enums travel as integers.
		this.SendEvent(PhotonManager.MultiBattleEventCode.StrayHeartTap01ToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg, fromNo, (int)type, tapX, tapY,
			posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// 自分以外へ野良ハートタップ01イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="type">タッチタイプ</param>
	/// <param name="tapX">建設先X</param>
	/// <param name="tapY">建設先Y</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendStrayHeartTap01EventToOthers(int fromNo, TouchType type, int tapX, int tapY,
		float posX, float posZ, BattleSide battleSide) {
		// Same description as the Master variant of stray heart tap 01; fromNo again is not
		// logged.
		string logInfo = "タッチタイプ:" + type.ToString() + " " +
			GetPointLogString("建設先", tapX, tapY) + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.StrayHeartTap01ToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo, "野良ハートタップ01イベントを送信しました。");
		// Same seven values under StrayHeartTap01ToOthers for the Others receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.StrayHeartTap01ToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg, fromNo, (int)type, tapX, tapY,
			posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// 全員へ野良ハートタップ01イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="type">タッチタイプ</param>
	/// <param name="tapX">建設先X</param>
	/// <param name="tapY">建設先Y</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendStrayHeartTap01EventToAll(int fromNo, TouchType type, int tapX, int tapY,
		float posX, float posZ, BattleSide battleSide) {
		// Same description as the other two stray heart tap 01 variants.
		string logInfo = "タッチタイプ:" + type.ToString() + " " +
			GetPointLogString("建設先", tapX, tapY) + " " +
			GetVectorLogString("現在位置", posX, posZ) + " サイド:" + battleSide;
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.StrayHeartTap01ToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "野良ハートタップ01イベントを送信しました。");
		// Same seven values under StrayHeartTap01ToAll with the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.StrayHeartTap01ToAll,
			PhotonManager.SendEventReceiver.All, logMsg, fromNo, (int)type, tapX, tapY,
			posX, posZ, (int)battleSide);
	}

	/// <summary>
	/// 全員へ敵への攻撃移行イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃対象敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendSwapStatusToAttackEnemyEventToAll(
		int fromNo, int enemyNo, float posX, float posZ) {
		// Same description as the Master variant of the switch to attacking an enemy.
		string logInfo = "送信元ID:" + fromNo + " 攻撃対象敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyToAll,
			PhotonManager.SendEventReceiver.All, logInfo, "敵への攻撃移行イベントを送信しました。");
		// Same four values, fromNo, enemyNo, posX, posZ, under SwapStatusToAttackEnemyToAll with
		// the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// マスターへ敵によるプレイヤーへの攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="playerNo">攻撃対象プレイヤーID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendAttackPlayerEventToMaster(
		int enemyNo, int playerNo, float posX, float posZ) {
		// There is no fromNo in this Master variant: the attacking enemy id leads both the
		// description and the payload.
		string logInfo = "攻撃元敵ID:" + enemyNo + " 攻撃対象プレイヤーID:" + playerNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackPlayerToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo,
			"敵によるプレイヤーへの攻撃開始イベントを送信しました。");
		// Payload order is enemyNo, playerNo, posX, posZ. The Others variant below sends five
		// values with fromNo first, so the two do not line up by position.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackPlayerToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			enemyNo, playerNo, posX, posZ);
	}

	/// <summary>
	/// 自分以外へ敵によるプレイヤーへの攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="playerNo">攻撃対象プレイヤーID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendAttackPlayerEventToOthers(
		int fromNo, int enemyNo, int playerNo, float posX, float posZ) {
		// Adds fromNo in front of the attacking enemy id, the targeted player id and the position.
		string logInfo = "送信元ID:" + fromNo + " 攻撃元敵ID:" + enemyNo +
			" 攻撃対象プレイヤーID:" + playerNo + " " + GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.AttackPlayerToOthers,
			PhotonManager.SendEventReceiver.Others, logInfo,
			"敵によるプレイヤーへの攻撃開始イベントを送信しました。");
		// Payload order is fromNo, enemyNo, playerNo, posX, posZ under AttackPlayerToOthers.
		this.SendEvent(PhotonManager.MultiBattleEventCode.AttackPlayerToOthers,
			PhotonManager.SendEventReceiver.Others, logMsg,
			fromNo, enemyNo, playerNo, posX, posZ);
	}

	/// <summary>
	/// マスターへカウンター攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendCounterAttackEnemyEventToMaster(
		int fromNo, int enemyNo, float posX, float posZ) {
		// enemyNo is labelled as the attacking enemy here, and the description lists sender, that
		// enemy and the current position.
		string logInfo = "送信元ID:" + fromNo + " 攻撃元敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.CounterAttackEnemyToMaster,
			PhotonManager.SendEventReceiver.Master, logInfo,
			"カウンター攻撃開始イベントを送信しました。");
		// Payload order is fromNo, enemyNo, posX, posZ to the Master under
		// CounterAttackEnemyToMaster.
		this.SendEvent(PhotonManager.MultiBattleEventCode.CounterAttackEnemyToMaster,
			PhotonManager.SendEventReceiver.Master, logMsg,
			fromNo, enemyNo, posX, posZ);
	}

	/// <summary>
	/// 全員へカウンター攻撃開始イベントを送信する。
	/// </summary>
	/// <param name="fromNo">送信元ID</param>
	/// <param name="enemyNo">攻撃元敵ID</param>
	/// <param name="posX">送信元現在位置X</param>
	/// <param name="posZ">送信元現在位置Z</param>
	public void SendCounterAttackEnemyEventToAll(
		int fromNo, int enemyNo, float posX, float posZ) {
		// Same description as the Master variant of the counter attack start.
		string logInfo = "送信元ID:" + fromNo + " 攻撃元敵ID:" + enemyNo + " " +
			GetVectorLogString("現在位置", posX, posZ);
		string logMsg = this.PhotonSendLog(
			PhotonManager.MultiBattleEventCode.CounterAttackEnemyToAll,
			PhotonManager.SendEventReceiver.All, logInfo,
			"カウンター攻撃開始イベントを送信しました。");
		// Same four values under CounterAttackEnemyToAll with the All receiver.
		this.SendEvent(PhotonManager.MultiBattleEventCode.CounterAttackEnemyToAll,
			PhotonManager.SendEventReceiver.All, logMsg,
			fromNo, enemyNo, posX, posZ);
	}
}
