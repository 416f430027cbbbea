/*
 * Sends battle status-effect events over Photon: ally summon-speed buffs, enemy attack,
 * move-speed, defense and summon-speed debuffs, poison, invincibility, and the Pandora box stat
 * and heart changes. Every public method takes the same three steps: it concatenates its arguments
 * into a labelled detail string, passes that string with an event code and a receiver to
 * PhotonSendLog to get a log message, then calls SendEvent with the same code and receiver, that
 * message and the raw argument values. Most effects come as a pair, one addressed to Master and
 * one to All, that differ only in code and receiver, while poison damage goes to Others. The
 * methods keep no state and never call one another, so the caller chooses which variant to send.
 */
using Photon;
using UnityEngine;
using System.Linq;
/// <summary>
/// フォトンマネージャークラス
/// </summary>
public partial class PhotonManager
{
    /// <summary>
    /// 味方への召喚速度アップイベントを送信する
    /// </summary>
    /// <param name="fromNo">召喚したプレイヤー番号</param>
    /// <param name="target">目標ID</param>
    /// <param name="rate">速度上昇倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ＩＤ</param>
    public void SendBuffPlayerSummonSpeedUpToAll(int fromNo, string target, float rate, float time,
                                            float posX, float posZ, string effectName, string seId)
    {
        // Builds the detail text for the log by plain concatenation. With fromNo 1, target "P2",
        // rate 1.5 and time 10, it starts "送信元ID:1 対象プレイヤーID:P2 バフ倍率:1.5 効果時間:10". A null target,
        // effectName or seId adds nothing after its label instead of throwing.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // PhotonSendLog gets the same event code and receiver that SendEvent gets below, plus the
        // detail text and a fixed summary. Its returned string becomes SendEvent's log message, so
        // this call has to come before the send.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "味方への召喚速度アップイベントを送信しました。");

        // Sends to receiver All. The eight values after logMessage go out in the order fromNo,
        // target, rate, time, posX, posZ, effectName, seId. That order is the payload layout, so
        // reordering or dropping a value changes what is sent.
        SendEvent(PhotonManager.MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// マスターに対して敵への攻撃力ダウンイベントを送信する
    /// </summary>
    /// <param name="fromNo">デバフ魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendDebuffEnemyPowerDownToMaster(int fromNo, string target, float rate, float time,
                                          float posX, float posZ, string effectName, string seId)
    {
        // Uses the same label layout as the buff sender, with the target shown as an enemy ID. For
        // fromNo 3, target "E1", rate 0.8 and time 5, the text reads "送信元ID:3 対象敵ID:E1 バフ倍率:0.8
        // 効果時間:5", then effect name, SE ID and position.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // The code DebuffEnemyPowerDownToMaster and the receiver Master appear both here and in
        // SendEvent. Editing one without the other would log a different event from the one
        // actually sent.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "敵への攻撃力ダウンイベントを送信しました。");

        // Addresses only the master client. The eight values match the all-clients variant below
        // in number and order, so the two methods of the pair differ only in event code and
        // receiver.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 敵への攻撃力ダウンイベントを送信する
    /// AIを持たない敵に使用する
    /// </summary>
    /// <param name="fromNo">デバフ魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendDebuffEnemyPowerDownToAll(int fromNo, string target, float rate, float time,
                                        float posX, float posZ, string effectName, string seId)
    {
        // The detail text is the same as the master variant's. Per the summary, this all-clients
        // form is the one used for enemies that have no AI.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Compared with the master variant, only the code DebuffEnemyPowerDownToAll and the
        // receiver All change here. The fixed summary text passed in is the same.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "敵への攻撃力ダウンイベントを送信しました。");

        // Broadcasts to All with the same eight values in the same order as the master variant, so
        // both codes carry an identical payload layout.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// マスターに対して敵への移動速度ダウンイベントを送信する
    /// </summary>
    /// <param name="fromNo">デバフ魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendDebuffEnemyRunSpeedDownEventToMaster(int fromNo, string target, float rate, float time,
                                                  float posX, float posZ, string effectName, string seId)
    {
        // GetVectorLogString formats posX and posZ under the label "現在位置", and the result is
        // appended after a space. Only X and Z exist in these senders, so no height travels with
        // the effect position.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message from the DebuffEnemyRunSpeedDownToMaster code and the Master
        // receiver, matching the SendEvent call below so the log names the event really sent.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "敵への移動速度ダウンイベントを送信しました。");

        // Sends to Master only, with rate and time as floats. A rate of 0.7 and a time of 8 go out
        // unchanged as the third and fourth values, since nothing here clamps or checks them.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 敵への移動速度ダウンイベントを送信する
    /// AIを持たない敵に使用
    /// </summary>
    /// <param name="fromNo">デバフ魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendDebuffEnemyRunSpeedDownEventToAll(int fromNo, string target, float rate, float time,
                                                 float posX, float posZ, string effectName, string seId)
    {
        // Rebuilds the detail text on every call. Floats use their default ToString, so the
        // decimal separator follows the current culture, and 1.5 may log as "1,5" on some systems.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Pairs DebuffEnemyRunSpeedDownToAll with receiver All for the log message, mirroring the
        // send below so the log and the event agree.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "敵への移動速度ダウンイベントを送信しました。");

        // Sends to receiver All. The payload order fromNo, target, rate, time, posX, posZ,
        // effectName, seId is the same as in the master variant and in the other rate-based debuff
        // senders.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// マスターに対して敵への防御力ダウンイベントを送信する
    /// </summary>
    /// <param name="fromNo">デバフ魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendDebuffEnemyDefenseDownEventToMaster(int fromNo, string target, float rate, float time,
                                             float posX, float posZ, string effectName, string seId)
    {
        // For a defense debuff from fromNo 2 on enemy "E4" with rate 0.6 and time 12, the text is
        // "送信元ID:2 対象敵ID:E4 バフ倍率:0.6 効果時間:12", followed by effect name, SE ID and position.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for code DebuffEnemyDefenseDownToMaster with receiver Master. It
        // must exist before SendEvent, because SendEvent takes it as an argument.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "敵への防御力ダウンイベントを送信しました。");

        // Sends the defense debuff to Master only. Nothing is validated, so an empty target string
        // or a zero time is sent as given.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 敵への防御力ダウンイベントを送信する
    /// AIを持たない敵に使用
    /// </summary>
    /// <param name="fromNo">デバフ魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendDebuffEnemyDefenseDownEventToAll(int fromNo, string target, float rate, float time,
                                             float posX, float posZ, string effectName, string seId)
    {
        // The all-clients defense debuff logs exactly the same fields as its master counterpart.
        // The two log lines can be told apart only by the event code and receiver that
        // PhotonSendLog adds.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Gives PhotonSendLog the pair DebuffEnemyDefenseDownToAll and All, the same pair that
        // SendEvent uses below.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "敵への防御力ダウンイベントを送信しました。");

        // Broadcasts to All with the eight-value payload. Per the summary, this form is used for
        // enemies that have no AI.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 敵への召喚速度ダウンイベントを送信する
    /// </summary>
    /// <param name="fromNo">召喚したプレイヤー番号</param>
    /// <param name="target">目標ID</param>
    /// <param name="rate">速度上昇倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ＩＤ</param>
    public void SendDebuffEnemySummonSpeedDownEventToMaster(int fromNo, string target, float rate, float time,
                                             float posX, float posZ, string effectName, string seId)
    {
        // The summon-speed debuff reuses the buff's field list. With fromNo 4, target "E2", rate
        // 0.5 and time 6, the text begins "送信元ID:4 対象敵ID:E2 バフ倍率:0.5 効果時間:6".
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for code DebuffEnemySummonSpeedDownToMaster with receiver Master,
        // matching the send that follows.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "敵への召喚速度ダウンイベントを送信しました。");

        // Sends to Master only. It uses the same eight values and order as
        // SendBuffPlayerSummonSpeedUpToAll at the top, so the ally summon buff and the enemy
        // summon debuff share one payload layout.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 敵への召喚速度ダウンイベントを送信する
    /// </summary>
    /// <param name="fromNo">召喚したプレイヤー番号</param>
    /// <param name="target">目標ID</param>
    /// <param name="rate">速度上昇倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ＩＤ</param>
    public void SendDebuffEnemySummonSpeedDownEventToAll(int fromNo, string target, float rate, float time,
                                         float posX, float posZ, string effectName, string seId)
    {
        // The detail text is the same as the master summon-speed debuff's. Only the event code and
        // receiver used below differ.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for DebuffEnemySummonSpeedDownToAll addressed to All, using the
        // same summary text as the master variant.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "敵への召喚速度ダウンイベントを送信しました。");

        // Broadcasts to All. Together with the master variant above, this completes the pair of
        // enemy summon-speed debuff senders.
        SendEvent(PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// マスタークライアントに対して毒イベントを送信する
    /// マスタークライアントのみが持つ敵情報に毒状態の情報を反映するイベント
    /// </summary>
    /// <param name="fromNo">毒魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別する敵のID</param>
    /// <param name="power">毒ダメージ</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendPoisonEnemyEventToMaster(int fromNo, string target, int power, float time,
                                      float posX, float posZ, string effectName, string seId)
    {
        // Poison logs 毒ダメージ in place of a rate. With fromNo 1, target "E5", power 20 and time 3.5,
        // the text starts "送信元ID:1 対象敵ID:E5 毒ダメージ:20 効果時間:3.5".
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 毒ダメージ:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Uses code PoisonEnemyToMaster with receiver Master. Per the summary, only the master
        // client holds the enemy data that this event updates with the poison state.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PoisonEnemyToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "敵への毒イベントを送信しました。");

        // power is an int, so the third payload value is an integer rather than the float that the
        // debuff senders put there. The other seven values keep the usual order.
        SendEvent(PhotonManager.MultiBattleEventCode.PoisonEnemyToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 全クライアントに対して毒イベントを送信する
    /// </summary>
    /// <param name="fromNo">毒魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別する敵のID</param>
    /// <param name="power">毒ダメージ</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendPoisonEnemyEventToAll(int fromNo, string target, int power, float time,
                                          float posX, float posZ, string effectName, string seId)
    {
        // Logs the same poison fields as the master variant. power stays an int through
        // concatenation, so 20 logs as "20" with no decimal part.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 毒ダメージ:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PoisonEnemyToAll with receiver All, reusing the master
        // variant's summary text.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PoisonEnemyToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "敵への毒イベントを送信しました。");

        // Broadcasts the poison event to All with the same eight values, in the same order, as
        // PoisonEnemyToMaster.
        SendEvent(PhotonManager.MultiBattleEventCode.PoisonEnemyToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 敵への毒ダメージイベントを送信する
    /// 送信先は自分以外のクライアント
    /// </summary>
    /// <param name="fromNo">毒魔法を使用したプレイヤー番号</param>
    /// <param name="enemyNo">対象を識別する敵のID</param>
    /// <param name="damage">毒ダメージ(0補正済み)</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    public void SendPosionDamageEnemyToOthers(int fromNo, int enemyNo, int damage,
                                      float posX, float posZ, string effectName)
    {
        // This sender has no time or SE ID, and enemyNo is an int rather than a string target. For
        // fromNo 2, enemyNo 7 and damage 15, the text starts "送信元ID:2 対象敵ID:7 毒ダメージ:15".
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + enemyNo
            + " 毒ダメージ:" + damage
            + " エフェクト名:" + effectName
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Uses receiver Others, the only receiver in this file besides Master and All, with code
        // PoisonDamageToOthers. The summary says this excludes the sending client.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PoisonDamageToOthers,
                                          PhotonManager.SendEventReceiver.Others,
                                          log,
                                          "敵への毒イベントを送信しました。");

        // Sends six values: fromNo, enemyNo, damage, posX, posZ, effectName. The summary says
        // damage is already 0-corrected by the caller; nothing here adjusts it.
        SendEvent(PhotonManager.MultiBattleEventCode.PoisonDamageToOthers,
            PhotonManager.SendEventReceiver.Others, logMessage,
            fromNo, enemyNo, damage, posX, posZ, effectName);
    }

    /// <summary>
    /// マスターに対して味方への無敵イベントを送信する
    /// </summary>
    /// <param name="fromNo">無敵魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendPlayerInvincibleEventToMaster(int fromNo, string target, float rate, float time,
                                           float posX, float posZ, string effectName, string seId)
    {
        // Invincibility keeps the buff field list, including the rate, with the target labelled as
        // a player ID.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Pairs code BuffPlayerInvincibleToMaster with receiver Master for the log message,
        // matching the send below.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "味方への無敵イベントを送信しました。");

        // Sends the invincibility event to Master only. rate is sent as the third value, like the
        // other buffs, even though the effect is invincibility.
        SendEvent(PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// 味方への無敵イベントを送信する
    /// </summary>
    /// <param name="fromNo">無敵魔法を使用したプレイヤー番号</param>
    /// <param name="target">対象を識別するID 味方ならプレイヤーのID 敵なら敵のID</param>
    /// <param name="rate">デバフ倍率</param>
    /// <param name="time">効果時間</param>
    /// <param name="posX">エフェクトを発生させるX座標</param>
    /// <param name="posZ">エフェクトを発生するさせるZ座標</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">効果音ID</param>
    public void SendPlayerInvincibleEventToAll(int fromNo, string target, float rate, float time,
                                         float posX, float posZ, string effectName, string seId)
    {
        // Logs the same fields as the master variant. For fromNo 1, target "P1", rate 1 and time
        // 5, the text starts "送信元ID:1 対象プレイヤーID:P1 バフ倍率:1 効果時間:5".
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " バフ倍率:" + rate + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for BuffPlayerInvincibleToAll with receiver All, using the same
        // summary as the master variant.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "味方への無敵イベントを送信しました。");

        // Broadcasts to All with the same eight values and order as the master invincibility send.
        SendEvent(PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, rate, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への移動速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerRunSpeedEventToMaster(int fromNo, string target, float power, float time,
                                    float posX, float posZ, string effectName, string seId)
    {
        // The Pandora senders label their float 倍率 and name it power. With fromNo 3, target "P4",
        // power 1.2 and time 15, the text starts "送信元ID:3 対象プレイヤーID:P4 倍率:1.2 効果時間:15".
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Uses the code name PandoraPlayerRunSpeedChangeToMaser as it stands. It must match the
        // code passed to SendEvent so the log names the event sent.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToMaser,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、味方への移動速度変更イベントを送信しました。");

        // Sends the Pandora ally move-speed change to Master only. The payload order is fromNo,
        // target, power, time, posX, posZ, effectName, seId.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToMaser,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への移動速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerRunSpeedEventToAll(int fromNo, string target, float power, float time,
                                 float posX, float posZ, string effectName, string seId)
    {
        // Logs the same Pandora ally move-speed fields as the master variant, so the two log lines
        // differ only in code and receiver.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerRunSpeedChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、味方への移動速度変更イベントを送信しました。");

        // Broadcasts to All. With the previous method, this forms the pair of ally move-speed
        // senders for the Pandora box.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への移動速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemyRunSpeedEventToMaster(int fromNo, string target, float power, float time,
                                   float posX, float posZ, string effectName, string seId)
    {
        // This is the enemy form of the Pandora move-speed change, so the target is labelled 対象敵ID
        // in the text.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemyRunSpeedChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、敵への移動速度変更イベントを送信しました。");

        // Sends to Master only. power is a float, so a value such as 0.5 or 2 goes out unrounded
        // as the third value.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への移動速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemyRunSpeedEventToAll(int fromNo, string target, float power, float time,
                            float posX, float posZ, string effectName, string seId)
    {
        // Logs the same enemy move-speed fields as the master variant above.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemyRunSpeedChangeToAll with receiver All, matching
        // the send that follows.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、敵への移動速度変更イベントを送信しました。");

        // Broadcasts to All with the eight-value Pandora payload, in the same order as the master
        // variant.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への攻撃力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerAttackEventToMaster(int fromNo, string target, float power, float time,
                                  float posX, float posZ, string effectName, string seId)
    {
        // Covers the Pandora ally attack change. With fromNo 2, target "P3", power 1.5 and time
        // 20, the text starts "送信元ID:2 対象プレイヤーID:P3 倍率:1.5 効果時間:20".
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerAttackChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、味方への攻撃力変更イベントを送信しました。");

        // Sends to Master only. The same power float is logged and sent, so the log line reflects
        // the value in the payload.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への攻撃力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerAttackEventToAll(int fromNo, string target, float power, float time,
                               float posX, float posZ, string effectName, string seId)
    {
        // Logs the same ally attack fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerAttackChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、味方への攻撃力変更イベントを送信しました。");

        // Broadcasts to All. The code and receiver are the only differences from the master attack
        // send.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への攻撃力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemyAttackEventToMaster(int fromNo, string target, float power, float time,
                                 float posX, float posZ, string effectName, string seId)
    {
        // Covers the Pandora enemy attack change, so the target is labelled as an enemy ID in the
        // text.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemyAttackChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、敵への攻撃力変更イベントを送信しました。");

        // Sends the Pandora enemy attack change to Master only, with the usual eight values in the
        // usual order.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への攻撃力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemyAttackEventToAll(int fromNo, string target, float power, float time,
                              float posX, float posZ, string effectName, string seId)
    {
        // Logs the same enemy attack fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemyAttackChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、敵への攻撃力変更イベントを送信しました。");

        // Broadcasts the Pandora enemy attack change to All, with the same payload layout as the
        // master send.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への防御力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerDefenseEventToMaster(int fromNo, string target, float power, float time,
                                   float posX, float posZ, string effectName, string seId)
    {
        // Covers the Pandora ally defense change. For power 0.9 and time 10, the text carries
        // "倍率:0.9 効果時間:10" after the source and target IDs.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerDefenseChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、味方への防御力変更イベントを送信しました。");

        // Sends to Master only. As elsewhere, the values are passed straight through with no range
        // check on power or time.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への防御力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerDefenseEventToAll(int fromNo, string target, float power, float time,
                                float posX, float posZ, string effectName, string seId)
    {
        // Logs the same ally defense fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerDefenseChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、味方への防御力変更イベントを送信しました。");

        // Broadcasts to All, completing the ally defense pair with the same eight values.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への防御力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemyDefenseEventToMaster(int fromNo, string target, float power, float time,
                                  float posX, float posZ, string effectName, string seId)
    {
        // Covers the Pandora enemy defense change, with the target labelled as an enemy ID.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemyDefenseChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、敵への防御力変更イベントを送信しました。");

        // Sends the enemy defense change to Master only, using the eight-value Pandora layout.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への防御力変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemyDefenseEventToAll(int fromNo, string target, float power, float time,
                               float posX, float posZ, string effectName, string seId)
    {
        // Logs the same enemy defense fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemyDefenseChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、敵への防御力変更イベントを送信しました。");

        // Broadcasts the enemy defense change to All. Code and receiver are the only differences
        // from the master send.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への召喚速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerSummonSpeedEventToMaster(int fromNo, string target, float power, float time,
                                   float posX, float posZ, string effectName, string seId)
    {
        // Covers the Pandora ally summon-speed change. With fromNo 1, target "P2", power 0.8 and
        // time 12, the text starts "送信元ID:1 対象プレイヤーID:P2 倍率:0.8 効果時間:12".
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerSummonSpeedChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、味方への召喚速度変更イベントを送信しました。");

        // Sends to Master only with fromNo, target, power, time, posX, posZ, effectName, seId in
        // that order.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方への召喚速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraPlayerSummonSpeedEventToAll(int fromNo, string target, float power, float time,
                                float posX, float posZ, string effectName, string seId)
    {
        // Logs the same ally summon-speed fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraPlayerSummonSpeedChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、味方への召喚速度変更イベントを送信しました。");

        // Broadcasts the ally summon-speed change to All with the shared eight-value payload.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への召喚速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemySummonSpeedEventToMaster(int fromNo, string target, float power, float time,
                                  float posX, float posZ, string effectName, string seId)
    {
        // Covers the Pandora enemy summon-speed change, using the same field list as the other
        // Pandora senders.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemySummonSpeedChangeToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、敵への召喚速度変更イベントを送信しました。");

        // Sends the enemy summon-speed change to Master only, with the usual eight values.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵への召喚速度変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendPandoraEnemySummonSpeedEventToAll(int fromNo, string target, float power, float time,
                               float posX, float posZ, string effectName, string seId)
    {
        // Logs the same fields as the master enemy summon-speed sender.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for PandoraEnemySummonSpeedChangeToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、敵への召喚速度変更イベントを送信しました。");

        // Broadcasts the enemy summon-speed change to All. It matches the master variant apart
        // from code and receiver.
        SendEvent(PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方へのハート量変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendChangePlayerHeartEventToMaster(int fromNo, string target, float power, float time,
                                float posX, float posZ, string effectName, string seId)
    {
        // The ally heart change uses the same power and time fields as the stat changes. power 2
        // and time 0 would log "倍率:2 効果時間:0", since a zero time is not rejected.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for ChangePlayerHeartToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.ChangePlayerHeartToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、味方へのハート量変更イベントを送信しました。");

        // Sends the ally heart change to Master only, with the eight values in the usual order.
        SendEvent(PhotonManager.MultiBattleEventCode.ChangePlayerHeartToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方へのハート量変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendChangePlayerHeartEventToAll(int fromNo, string target, float power, float time,
                             float posX, float posZ, string effectName, string seId)
    {
        // Logs the same ally heart fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象プレイヤーID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for ChangePlayerHeartToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.ChangePlayerHeartToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、味方へのハート量変更イベントを送信しました。");

        // Broadcasts the ally heart change to All with the same payload layout as the master send.
        SendEvent(PhotonManager.MultiBattleEventCode.ChangePlayerHeartToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵へのハート量変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendChangeEnemyHeartEventToMaster(int fromNo, string target, float power, float time,
                               float posX, float posZ, string effectName, string seId)
    {
        // Covers the enemy heart change, so the target is labelled 対象敵ID in the text.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for ChangeEnemyHeartToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、敵へのハート量変更イベントを送信しました。");

        // Sends the enemy heart change to Master only, with the eight-value layout.
        SendEvent(PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、敵へのハート量変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendChangeEnemyHeartEventToAll(int fromNo, string target, float power, float time,
                            float posX, float posZ, string effectName, string seId)
    {
        // Logs the same enemy heart fields as the master variant.
        string log = "送信元ID:" + fromNo + " 対象敵ID:" + target
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for ChangeEnemyHeartToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、敵へのハート量変更イベントを送信しました。");

        // Broadcasts the enemy heart change to All. Code and receiver are the only differences
        // from the master send.
        SendEvent(PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方へのハート採掘量変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendChangePlayerHeartIncreaseEventToMaster(int fromNo, float power, float time,
                            float posX, float posZ, string effectName, string seId)
    {
        // This method takes no target, so the text holds only source, power, time, effect, SE and
        // position. For fromNo 1, power 1.5 and time 30, it starts "送信元ID:1 倍率:1.5 効果時間:30".
        string log = "送信元ID:" + fromNo
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for ChangePlayerHeartIncreaseToMaster with receiver Master.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToMaster,
                                          PhotonManager.SendEventReceiver.Master,
                                          log,
                                          "パンドラの箱、味方へのハート採掘量イベントを送信しました。");

        // Sends seven values with no target: fromNo, power, time, posX, posZ, effectName, seId.
        // This layout is one value shorter than every other Master sender in this file.
        SendEvent(PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToMaster,
            PhotonManager.SendEventReceiver.Master, logMessage,
            fromNo, power, time, posX, posZ, effectName, seId);
    }

    /// <summary>
    /// パンドラの箱、味方へのハート採掘量変更イベントを送信する
    /// </summary>
    /// <param name="fromNo">パンドラの箱使用者</param>
    /// <param name="target">対象</param>
    /// <param name="power">倍率</param>
    /// <param name="time">時間</param>
    /// <param name="posX">エフェクト生成位置X</param>
    /// <param name="posZ">エフェクト生成位置Z</param>
    /// <param name="effectName">エフェクト名</param>
    /// <param name="seId">SE_ID</param>
    public void SendChangePlayerHeartIncreaseEventToAll(int fromNo, string target, float power, float time,
                                 float posX, float posZ, string effectName, string seId)
    {
        // The all-clients heart-increase text leaves target out, just like the master variant's,
        // though target is still passed to SendEvent below.
        string log = "送信元ID:" + fromNo
            + " 倍率:" + power + " 効果時間:" + time
            + " エフェクト名:" + effectName + " SEID:" + seId
            + " " + GetVectorLogString("現在位置",posX,posZ);

        // Builds the log message for ChangePlayerHeartIncreaseToAll with receiver All.
        string logMessage = PhotonSendLog(PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToAll,
                                          PhotonManager.SendEventReceiver.All,
                                          log,
                                          "パンドラの箱、味方へのハート採掘量イベントを送信しました。");

        // Sends eight values with target second. This All payload has one more value than its
        // master counterpart, so power and every later value sit one position further along.
        SendEvent(PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToAll,
            PhotonManager.SendEventReceiver.All, logMessage,
            fromNo, target, power, time, posX, posZ, effectName, seId);
    }
}
