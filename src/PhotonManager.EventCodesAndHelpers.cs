/*
 * Defines the event vocabulary and small helpers that the rest of PhotonManager uses in
 * multiplayer battles: enums that number events, send targets and custom-property keys, plus
 * methods that keep per-player heart counts, track which guests have lost or finished continuing,
 * copy received positions onto local characters, build lobby names and format send and receive log
 * lines tagged with an MD5 trace code. Heart counts live in two dictionaries,
 * syncPlayerHeartNumDict and localPlayerHeartNumDict, and GetPlayerHeartNum chooses between them
 * by isEnableLocalHeartNum. The lose and continue lists are reset by their Init methods and count
 * as complete when their size equals GetPlayerNum. Scene objects are looked up through Toolbox and
 * the current scene on each call rather than cached.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public partial class PhotonManager
{
    /// <summary>
    /// Callback shapes for a player joining or leaving; the int is the sender ID of that join or
    /// leave.
    /// </summary>
    public delegate void JoinEvent(int senderId);
    public delegate void LeaveEvent(int senderId);

    #region [enum]

    /// <summary>
    /// Values start at 1, so a default-initialised variable of this type (0) matches no member, and
    /// GetSendEventReceiverString reports it as 該当無し.
    /// </summary>
    public enum SendEventReceiver {
        All = 1,
        Others = 2,
        Master = 3
    }

    // マルチバトル上位分類コード
    public enum MultiBattleClassificationCode {
        /// <summary>
        /// The two application groups take 1 and 2, while the join and leave members reuse the
        /// numbers Photon delivers, so those two cannot be renumbered freely.
        /// </summary>
        MultiBattle = 1,        // マルチバトル用
        PlayerMatching = 2,     // プレイヤーマッチング用
        PlayerEventJoin = 255,  // プレイヤー入室 (Photon delivers join as 255)
        PlayerEventLeave = 254  // プレイヤー退室 (Photon delivers leave as 254)
    }

    // マルチバトルイベントコード
    public enum MultiBattleEventCode
    {
        /// <summary>
        /// Event codes are explicit and not contiguous: most lie between 1 and 244, and a second
        /// block starts at 10000. A new member needs a number no other member uses, because C#
        /// compares enum members by value, so two members sharing a number could not be told apart.
        /// </summary>
        TapForMultiBattle = 10000,          // マルチバトルにてのMasterのみのタップ時
        TapForMove = 2,                     // 通常時のタップ時
        TapHeartMachine02ToMaster = 222,    // タップするHM
        TapHeartMachine02ToAll = 223,        // タップするHM
        BeginBattleParameter = 10001,       // バトルパラメータの取得開始 
        /// <summary>
        /// Values below 100 are zero-padded in the logs by the D3 format, so BattleStart prints as
        /// E001 and TapForMove as E002.
        /// </summary>
        BattleStart = 1,                    // バトル開始
        GameStart = 34,                     // ゲーム開始
        PlayPvPBattleStart = 244,           // PvPバトル開始
        FinishInitializeToMaster = 32,      // 初期化完了(ホストへ)
        FinishInitializeToAll = 33,         // 初期化完了(全員へ)
        FinishCastleToOthers = 242,         // 砦完了
        FinishPlayStartCamera = 243,        // 開始カメラに切り替わり(自動/タップ)
        SummonToMaster = 3,                 // 自分の召喚開始時(ホストへ)
        SummonToAll = 4,                    // 自分の召喚開始時(全員へ)
        SummonToOthers = 142,               // 自分の召喚開始時(自分以外へ)
        BuildStrayHeartToMaster = 5,        // 放浪ハート建造開始時(ホストへ)
        BuildStrayHeartToOthers = 6,        // 放浪ハート建造開始時(自分以外へ)
        PauseBuildHeartToMaster = 7,        // ハート建造途中停止(ホストへ)
        PauseBuildHeartToOthers = 8,        // ハート建造途中停止(自分以外へ)
        AttackEnemyCastleToMaster = 9,      // 敵城攻撃開始時(ホストへ)
        AttackEnemyCastleToAll = 10,        // 敵城攻撃開始時(他端末へ)
        AttackEnemyCastleToOthers = 226,    // 敵城攻撃開始時(他端末へのみ)
        DamageEnemyCastleToMaster = 11,     // 敵城へのダメージ(ホストへ)
        DamageEnemyCastleToOthers = 12,     // 敵城へのダメージ(他端末へ)
        AttackEnemyHeartMachineToMaster = 13,   // 敵HM攻撃開始時(ホストへ)
        AttackEnemyHeartMachineToAll = 14,      // 敵HM攻撃開始時(他端末へ)
        AttackEnemyHeartMachineToOthers = 199,  // 敵HM攻撃開始時(他端末へ)
        DamageEnemyHeartMachineToMaster = 15,   // 敵HMへのダメージ(ホストへ)
        DamageEnemyHeartMachineToOthers = 16,   // 敵HMへのダメージ(他端末へ)
        AttackEnemyToMaster = 17,               // 敵攻撃開始時(ホストへ)
        AttackEnemyToAll = 18,                  // 敵攻撃開始時(他端末へ)
        AttackEnemyToOthers = 227,              // 敵攻撃開始時(他端末へ)
        DamageEnemyToMaster = 19,               // 敵へのダメージ(ホストへ)
        DamageEnemyToOthers = 20,               // 敵へのダメージ(他端末へ)
        DeadEnemyToAll = 21,                    // 敵のHPが0
        DeadEnemyToOthers = 111,                // 敵のHPが0
        Dead = 22,                          // HPが0
        GetDamage = 23,                     // ダメージを受けた
        GetDamageMod = 77,                  // ダメージを受けた(信じるスキル以外の場合)
        GoBackWard = 24,                    // 後退開始(ホストへ)
        TrailPlayerToMaster = 43,               // 追跡開始(ホストへ)
        TrailPlayerToAll = 231,                 // 追跡開始(全端末へ)
        TrailPlayerToOthers = 44,               // 追跡開始(他端末へ)
        TrailEnemy = 25,                        // 追跡開始（ホストで行われる敵の処理のため使用対象外？）
        UpdateTrailTarget = 26,                 // 追跡ターゲット指定（ホストで行われる敵の処理のため使用対象外？）
        WaitStartTrail = 27,                    // 追跡インターバル開始（ホストで行われる敵の処理のため使用対象外？）
        CounterAttackEnemyToMaster = 28,        // 敵のカウンター開始(ホストへ)
        CounterAttackEnemyToAll = 29,           // 敵のカウンター開始(他端末へ)
        PlayerReviveToMaster = 30,              // プレイヤのリザレクション開始(ホストへ)
        PlayerReviveToAll = 31,                 // プレイヤのリザレクション開始(他端末へ)
        UnitDamageEnemyToMaster = 35,           // 自ユニットから敵へのダメージ(ホストへ)
        UnitDamageEnemyToOthers = 36,           // 自ユニットから敵へのダメージ(他端末へ)
        UnitDamageEnemyCastleToMaster = 37,     // 自ユニットから敵城へのダメージ(ホストへ)
        UnitDamageEnemyCastleToOthers = 38,     // 自ユニットから敵城へのダメージ(他端末へ)
        UnitDamageEnemyHeartMachineToMaster = 39,   // 自ユニットから敵HMへのダメージ(ホストへ)
        UnitDamageEnemyHeartMachineToOthers = 40,   // 自ユニットから敵HMへのダメージ(他端末へ)
        UnitDamagePlayerHeartMachineToMaster = 71, // 自ユニットからプレイヤHMへのダメージ(ホストへ)
        UnitDamagePlayerHeartMachineToOthers = 206, // 自ユニットからプレイヤHMへのダメージ(他端末へ)
        UnitDamagePlayerHeartMachineToAll = 72, // 自ユニットからプレイヤHMへのダメージ(全端末へ)
        UnitDamagePlayerCastleToMaster = 73,       // 自ユニットから敵城へのダメージ(ホストへ)
        UnitDamagePlayerCastleToAll = 74,          // 自ユニットから敵城へのダメージ(他端末へ)
        AttackPlayerToMaster = 41,              // プレイヤユニットの攻撃開始（ホストへ）
        AttackPlayerToOthers = 42,              // プレイヤユニットの攻撃開始（他端末へ）
        AttackPlayerToAll = 232,                // プレイヤユニットの攻撃開始（全端末へ）
        AttackPlayerCastleToMaster = 45,        // プレイヤユニットの城攻撃開始（ホストへ）
        AttackPlayerCastleToOthers = 46,        // プレイヤユニットの城攻撃開始（他端末へ）
        AttackPlayerCastleToAll = 234,          // プレイヤユニットの城攻撃開始（全端末へ）
        DamagePlayerCastleToMaster = 55,        // 自城へのダメージ(ホストへ)
        DamagePlayerCastleToAll = 56,           // 自城へのダメージ(他端末へ)
        MoveToPlayerCastleToMaster = 47,        // プレイヤユニットの城移動開始（ホストへ）
        MoveToPlayerCastleToOthers = 48,        // プレイヤユニットの城移動開始（他端末へ）
        MoveToPlayerCastleToAll = 233,          // プレイヤユニットの城移動開始（全端末へ）
        EnemySummonToMaster = 49,               // 敵ユニットの召喚開始（ホストへ）
        EnemySummonToAll = 50,                  // 敵ユニットの召喚開始（他端末へ）
        EnemySummonToOthers = 193,              // 敵ユニットの召喚開始（他端末へ）
        AttackPlayerHeartMachineToMaster = 51,  // プレイヤユニットのHM攻撃開始（ホストへ）
        AttackPlayerHeartMachineToOthers = 52,  // プレイヤユニットのHM攻撃開始（他端末へ）
        AttackPlayerHeartMachineToAll = 239,    // プレイヤユニットのHM攻撃開始（他端末へ）
        DamagePlayerHeartMachineToMaster = 53,  // プレイヤユニットのHM攻撃ダメージ（ホストへ）
        DamagePlayerHeartMachineToAll = 54,     // プレイヤユニットのHM攻撃ダメージ（全員へ）
        DamagePlayerHeartMachineToOthers = 203, // プレイヤユニットのHM攻撃ダメージ（自身以外へ）
        EnemyBuildStrayHeartToMaster = 57,      // 敵 放浪ハート建造開始時（ホストへ）
        EnemyBuildStrayHeartToOthers = 58,      // 敵 放浪ハート建造開始時（他端末へ）
        MoveToPlayerHeartMachineToMaster = 59,  // 敵ユニットのHM移動開始時（ホストへ）
        MoveToPlayerHeartMachineToOthers = 60,  // 敵ユニットのHM移動開始時（他端末へ）
        MoveToPlayerHeartMachineToAll = 240,    // 敵ユニットのHM移動開始時（ファイヤーウォール対応）
        MoveToStrayHeartToMaster = 61,          // 敵ユニットの放浪ハート移動開始時（ホストへ）
        MoveToStrayHeartToOthers = 62,          // 敵ユニットの放浪ハート移動開始時（他端末へ）
        MoveToStrayHeartToAll = 235,            // 敵ユニットの放浪ハート移動開始時（ファイヤーウォール対応）
        EnemyReviveToMaster = 63,               // 敵蘇生開始（ホストへ）
        EnemyReviveToAll = 64,                  // 敵蘇生開始（他端末へ）
        EnemyReviveToOthers = 241,              // 敵蘇生開始（自分以外へ）
        CheckmateWinToAll = 65,                 // 詰みチェックにてハートが３つ以上でゲーム終了（勝利）
        CheckmateLoseToAll = 66,                // 詰みチェックにてハートが３つ未満でゲーム終了（敗北）
        GameWinToAll = 67,                      // 勝利
        GameLoseToAll = 68,                     // 敗北
        GameEndToAll = 69,                      // ゲーム終了。全側で詰みチェックが入った場合を想定
        EnemyGoBackWard = 70,                   // 敵ユニット 後退開始時（ホストへ）
        DirectDamagePlayerCastleToMaster = 178, // 直接ダメージプレイヤ砦(ホストへ)
        DirectDamagePlayerCastleToAll = 179,    // 直接ダメージプレイヤ砦(他端末へ)
        DirectDamageEnemyCastleToMaster = 180, // 直接ダメージ敵砦(ホストへ)
        DirectDamageEnemyCastleToAll = 181,    // 直接ダメージ敵砦(他端末へ)
        DirectRecoveryPlayerCastleToMaster = 182, // 直接回復プレイヤ砦(ホストへ)
        DirectRecoveryPlayerCastleToAll = 183,    // 直接回復プレイヤ砦(他端末へ)
        DirectRecoveryEnemyCastleToMaster = 184, // 直接回復敵砦(ホストへ)
        DirectRecoveryEnemyCastleToAll = 185,    // 直接回復敵砦(他端末へ)
        GainPlayerHeartToMaster = 140,          // ハート獲得（ホストへ）
        GainPlayerHeartToOthers = 141,              // ハート獲得（自端末以外へ）
        GainPlayerHeartToAll = 75,          // ハート獲得
        GainEnemyHeartToAll = 76,           // ハート獲得
        GainEnemyHeartToOthers = 10004,     // 敵 ハート獲得（自端末以外へ）
        SwapStatusToAttackEnemyHeartMachineToMaster = 78,   // 状態がエネミーHM攻撃へ交代（ホストへ）
        SwapStatusToAttackEnemyHeartMachineToAll = 79,   // 状態がエネミーHM攻撃へ交代（全体へ）
        SwapStatusToAttackEnemyCastleToMaster = 80,   // 状態がエネミー城攻撃へ交代（ホストへ）
        SwapStatusToAttackEnemyCastleToAll = 81,   // 状態がエネミー城攻撃へ交代（全体へ）
        SwapStatusToAttackEnemyToMaster = 82,   // 状態がエネミー攻撃へ交代（ホストへ）
        SwapStatusToAttackEnemyToAll = 83,   // 状態がエネミー攻撃へ交代（全体へ）
        SyncHeartNumToAll = 84,         // 同期ハート数（全員に向けて送信）
        SyncHeartNumToOthers = 200,         // 同期ハート数（自分以外に向けて送信）
        StrategyMessage = 85,         // 軍師メッセージ表示
        SendHeartToMaster = 86,     // ハート送る（ホスト宛に送信)
        SendHeartToTarget = 87,     // ハート送る（対象相手にのみ送信)
        SendHeartToAll = 143,       // 送信者に向けて
        ReceiveHeartToMaster = 88,      // ハート受信（ホスト宛に送信)
        ReceiveHeartToAll = 89,     // ハート受信（全員に向けて送信）
        SendBackPlusHeartToMaster = 208,     //戻すハート(ホスト宛に送信)
        OpenSkillToAll = 90,    // 戦略スキル 発動（全員へ送信）
        OpenSkillEnemyToAll = 10002,    // 敵 戦略スキル 発動（全員へ送信）
        DirectDamageEnemyToMaster = 91,         // 敵に直接ダメージ（ホスト宛に送信）
        DirectDamageEnemyToAll = 92,     // 敵に直接ダメージ（全員へ送信）
        PlayerHpRecoveryToMaster = 93,      // 味方ユニットをHP回復（ホスト宛に送信）
        PlayerHpRecoveryToAll = 94,         // 味方ユニットHP回復（全員へ送信）
        OpenPandoraBoxToMaster = 95,        //　パンドラの箱 開封（ホスト宛に送信）
        OpenPandoraBoxToAll = 96,           // パンドラの箱 開封（全員へ送信）
        CancelOpenPandoraBoxToMaster = 97,  // パンドラの箱 強制閉じる（ホスト宛に送信）
        CancelOpenPandoraBoxToAll = 98,     // パンドラの箱 強制閉じる（全員へ送信）
        CancelOpenPandoraBoxToMasterForOther = 99,     // パンドラの箱 強制閉じる（他プレイヤ操作によるホスト宛に送信）
        CancelOpenPandoraBoxToTarget = 100,            // パンドラの箱 強制閉じる（対象となる端末へ送信）
        MoveToCenterForStayToAll = 101,     // 中央へ移動（全員へ送信）
        StayToAll = 102, // 停止（全員へ送信）
        EnemyMoveToCenterForStayToAll = 118,     // 敵 中央へ移動（全員へ送信）
        EnemyStayToAll = 10003, //敵 停止（全員へ送信）
        EnemyStayToOthers = 10015, // 敵 停止（自分以外に送信）
        PushBattleStart = 103,                  // Push通知 バトル開始（ホスト宛に送信）
        PushBattleStartToTarget = 209,                 // Push通知 バトル開始（対象デバイス）
        DirectDamagePlayerToMaster = 104,       // プレイヤに直接ダメージ（ホスト宛に送信）
        DirectDamagePlayerToAll = 105,          // プレイヤに直接ダメージ（全員へ送信）
        SendGuestLoseToMaster = 106,            // ゲーム終了リザルト ゲスト側の処理 ゲームオーバー（続行処理、退却処理ともに）Masterへ送信
        SendContinueToOthers = 107,             // ゲーム終了リザルト ゲスト側の処理 コンティニュー処理 Masterが演出に入ったタイミングで送信
        SendCompleteContinueProcToMaster = 108, // ゲーム終了リザルト ゲスト側の処理 コンティニュー完了演出 MasterへSenderID付き送信
        SendGameRestartToAll = 109,             // ゲーム終了リザルト バトル再開始処理 全員へ送信
        SendGiveUpToOthers = 110,               // ゲーム終了リザルト ゲスト側の処理 退却処理 MasterIDと引数を付けて他へ送る
        EnemyMoveToTargetPatrolPointToMaster = 112, // 敵 追跡対象の索敵地点へ移動（ホスト宛に送信）
        EnemyMoveToTargetPatrolPointToOthers = 113, // 敵 追跡対象の索敵地点へ移動（他端末へ送信）
        EnemyMoveToTargetPatrolPointToAll = 236, // 敵 追跡対象の索敵地点へ移動（全員へ送信）
        EnemyMoveToTargetCharacterForDefenceToMaster = 114, // 敵 攻撃対象のキャラの防衛誘導地点へ移動（ホスト宛に送信）
        EnemyMoveToTargetCharacterForDefenceToOthers = 115, // 敵 攻撃対象のキャラの防衛誘導地点へ移動（他端末へ送信）
        EnemyMoveToTargetCharacterForDefenceToAll = 237, // 敵 攻撃対象のキャラの防衛誘導地点へ移動（全員へ送信）
        EnemyMoveToTargetStartGridToMaster = 116,   // 敵 召喚地点に帰還（ホスト宛に送信）
        EnemyMoveToTargetStartGridToOthers = 117,   // 敵 召喚地点に帰還（他端末へ送信）
        EnemyMoveToTargetStartGridToAll = 238,   // 敵 召喚地点に帰還（全員へ送信）
        BuffPlayerPowerUpToMaster = 119,            // バフ解除時 攻撃力UP（ホストへ送信）
        BuffPlayerPowerUpToAll = 120,               // バフ解除時 攻撃力UP（全員へ送信）
        BuffPlayerRunSpeedUpToMaster = 121,         // バフ解除時 速度UP（ホストへ送信）
        BuffPlayerRunSpeedUpToAll = 122,            // バフ解除時 速度UP（全員へ送信）
        BuffPlayerDefenseUpToMaster = 123,          // バフ解除時 防御UP（ホストへ送信）
        BuffPlayerDefenseUpToAll = 124,             // バフ解除時 防御UP（全員へ送信）
        BuffPlayerSummonSpeedUpToMaster = 125,      // バフ解除時 召喚速度UP（ホストへ送信）
        BuffPlayerSummonSpeedUpToAll = 126,         // バフ解除時 召喚速度UP（全員へ送信）
        BuffEnemyPowerUpToAll = 10120,        //バフ解除時 攻撃力UP（全員へ送信）
        BuffEnemyRunSpeedUpToAll = 10122,       // バフ解除時 速度UP（全員へ送信）
        BuffEnemyDefenseUpToAll = 10124,        // バフ解除時 防御UP（全員へ送信）
        BuffEnemySummonSpeedUpToAll = 10126,    // バフ解除時 召喚速度UP（全員へ送信）
        DebuffEnemyPowerDownToMaster = 127,         // デバフ解除時 攻撃力DOWN（ホストへ送信）
        DebuffEnemyPowerDownToAll = 128,            // デバフ解除時 攻撃力DOWN（全員へ送信）
        DebuffEnemyRunSpeedDownToMaster = 129,      // デバフ解除時 速度DOWN（ホストへ送信）
        DebuffEnemyRunSpeedDownToAll = 130,         // デバフ解除時 速度DOWN（全員へ送信）
        DebuffEnemyDefenseDownToMaster = 131,       // デバフ解除時 防御DOWN（ホストへ送信）
        DebuffEnemyDefenseDownToAll = 132,          // デバフ解除時 防御DOWN（全員へ送信）
        DebuffEnemySummonSpeedDownToMaster = 133,   // デバフ解除時 召喚速度DOWN（ホストへ送信）
        DebuffEnemySummonSpeedDownToAll = 134,      // デバフ解除時 召喚速度DOWN（全員へ送信）
        DebuffPlayerPowerDownToAll = 10128,      //敵 デバフ解除時 攻撃力DOWN（全員へ送信）
        DebuffPlayerRunSpeedDownToAll = 10130,       // 敵 デバフ解除時 速度DOWN（全員へ送信）
        DebuffPlayerDefenseDownToAll = 10132,        // 敵 デバフ解除時 防御DOWN（全員へ送信）
        DebuffPlayerSummonSpeedDownToAll = 10134,    // 敵 デバフ解除時 召喚速度DOWN（全員へ送信）
        PandoraPlayerRunSpeedChangeToMaser = 144, // パンドラの箱 プレイヤパラメータ通知（ホスト宛）
        PandoraPlayerRunSpeedChangeToAll = 145, // パンドラの箱 プレイヤパラメータ通知（全員へ）
        PandoraEnemyRunSpeedChangeToMaster = 146, // パンドラの箱 エネミーパラメータ通知（ホスト宛）
        PandoraEnemyRunSpeedChangeToAll = 147, // パンドラの箱 エネミーパラメータ通知（全員へ）
        PandoraPlayerAttackChangeToMaster = 148, // パンドラの箱 プレイヤパラメータ通知（ホスト宛）
        PandoraPlayerAttackChangeToAll = 149, // パンドラの箱 プレイヤパラメータ通知（全員へ）
        PandoraEnemyAttackChangeToMaster = 150, // パンドラの箱 エネミーパラメータ通知（ホスト宛）
        PandoraEnemyAttackChangeToAll = 151, // パンドラの箱 エネミーパラメータ通知（全員へ）
        PandoraPlayerDefenseChangeToMaster = 152, // パンドラの箱 プレイヤパラメータ通知（ホスト宛）
        PandoraPlayerDefenseChangeToAll = 153, // パンドラの箱 プレイヤパラメータ通知（全員へ）
        PandoraEnemyDefenseChangeToMaster = 154, // パンドラの箱 エネミーパラメータ通知（ホスト宛）
        PandoraEnemyDefenseChangeToAll = 155, // パンドラの箱 エネミーパラメータ通知（全員へ）
        PandoraPlayerSummonSpeedChangeToMaster = 162,   // パンドラの箱 プレイヤパラメータ通知（ホスト宛）
        PandoraPlayerSummonSpeedChangeToAll = 163,  // パンドラの箱 プレイヤパラメータ通知（全員へ）
        PandoraEnemySummonSpeedChangeToMaster = 164,    // パンドラの箱 エネミーパラメータ通知（ホスト宛）
        PandoraEnemySummonSpeedChangeToAll = 165,   // パンドラの箱 エネミーパラメータ通知（全員へ）
        PoisonEnemyToMaster = 135,  // 敵を毒状態にする（ホスト宛）
        PoisonEnemyToAll = 136,     // 敵を毒状態にする（全員へ）
        PoisonDamageToOthers = 137,     // 敵を毒ダメージ（他端末に送信）
        PoisonPlayerToAll = 10006,      //敵対ユニットを毒状態にする（全員へ）
        PoisonDamagePlayerToOthers = 10020,     // 敵対ユニットを毒ダメージ（他端末に送信）
        BuffPlayerInvincibleToMaster = 138,             // 自陣を無敵にする判定依頼（ホスト宛）
        BuffPlayerInvincibleToAll = 139,                // 自陣を無敵にする判定依頼（他端末へ）
        BuffEnemyInvincibleToAll = 10005,   // 敵を無敵にする判定依頼（全員へ）
        ChangePlayerHeartToMaster = 158,    //　パンドラの箱 プレイヤハート数変動（ホスト宛）
        ChangePlayerHeartToAll = 159,       //　パンドラの箱 プレイヤハート数変動（ファイヤーウォール対応）
        ChangeEnemyHeartToMaster = 160,     // パンドラの箱 エネミーハート数変動（ホスト宛）
        ChangeEnemyHeartToAll = 161,        // パンドラの箱 エネミーハート数変動（ファイヤーウォール対応）
        ChangePlayerHeartIncreaseToMaster = 166,    //　パンドラの箱 プレイヤハート増加（ホスト宛）
        ChangePlayerHeartIncreaseToAll = 167,       //　パンドラの箱 プレイヤハート増加（ファイヤーウォール対応）
        ChangeEnemyHeartIncreaseToMaster = 168,     // パンドラの箱 エネミーハート増加（ホスト宛）
        ChangeEnemyHeartIncreaseToAll = 169,        // パンドラの箱 エネミーハート増加（ファイヤーウォール対応）
        PlayerUnitDirectDamageToTarget = 170,       // プレイヤユニットダメージ（単体対象）
        PlayerUnitDirectDamageToOthers = 171,       // プレイヤユニットダメージ（非対象端末へ）
        EnemyUnitDirectDamageToMaster = 172,        // 敵ユニットダメージ(ホストへ)
        EnemyUnitDirectDamageToOthers = 173,   // 敵ユニットダメージ(ホスト以外);
        PlayerUnitHealToTarget = 174,               // プレイヤユニット回復（単体対象）
        PlayerUnitHealToOthers = 175,               // プレイヤユニット回復（非対象端末へ）
        EnemyUnitHealToMaster = 176,                // 敵ユニット回復(ホストへ)
        EnemyUnitHealToOthers = 177,                // 敵ユニット回復(ホスト以外へ);
        CompleteMakePandoraBoxToMaster = 186,   // パンドラの箱生成完了を通知（ホスト宛）
        RequestFinishInitToOther = 187, // ↑を受けてホストへの強制フィニッシュ初期化リクエスト
        EnemyHpRecoveryToMaster = 156,  // 敵ユニットをHP回復（ホスト宛に送信）
        EnemyHpRecoveryToAll = 157, // 敵ユニットをHP回復（全員へ送信）
        CancelTrailToOthers = 188,  // ホストより他への追跡キャンセル
        PlayerUnitDeadToMaster = 189,   // プレイヤ側ユニットのDead
        PlayerUnitDeadToOthers = 190,   // プレイヤ側ユニットのDead
        PlayerSummonCompleteToOthers = 191, // プレイヤ側召喚演出スキップ
        EnemySummonCompleteToOthers = 192,  // エネミー側召喚演出スキップ
        EnemyUnitDeadToMaster = 194,    // 敵側ユニとのDead
        EnemyUnitDeadToOthers = 195,     //　敵側ユニットのDead
        EnemyStateToIdleFromSyncWaitToOthers = 196, // HostのみでSyncState⇒Idleに変更を行った際に他へ通知
        ProvideJoinUserToMaster = 197,  // 協力プレイに参加したユーザの情報を配布する（ホスト宛に送信）
        ProvideJoinUserToOthers = 198,  // 協力プレイに参加したユーザの情報を配布する（Host以外）
        HeartMachineBuildCompleteToMaster = 201,    // HM建造完了時にHostへ依頼（ホスト宛に送信）
        HeartMachineBuildCompleteToOthers = 202,    // HM建造完了時にHostへ依頼（Host以外）
        HeartMachineDestroyToMaster = 204,      // HostへHM増援停止通知（ホスト宛に送信）
        HeartMachineDestroyToOthers = 205,      // HostへHM増援停止通知（Host以外）
        SyncSummonNum = 207,    // 召喚完了タイミングでSummonコストを同時させる
        MoveAfterOepnSkill = 210, // 位置調整判定
        EnemyTapForMove = 211,  // 相手プレイヤーがタップした時
        EnemyTap02ToMaster = 212,   // エネミー側タップ02（攻撃族）
        EnemyTap02ToAll = 213,   // エネミー側タップ02（攻撃族）
        TapEvent = 10014,   //　プレイヤーのタップイベント
        RemovePlayerDebuffToMaster = 214,   //　プレイヤー デバフ削除
        RemovePlayerDebuffToAll = 215,      //　プレイヤー デバフ削除
        RemoveEnemyDebuffToMaster = 216,    //　エネミー デバフ削除
        RemoveEnemyDebuffToAll = 217,       //　エネミー デバフ削除
        RemovePlayerBuffToMaster = 218, //　プレイヤー バフ削除
        RemovePlayerBuffToAll = 219,    //　プレイヤー バフ削除
        RemoveEnemyBuffToMaster = 220,    //　エネミー バフ削除
        RemoveEnemyBuffToAll = 221,     //　エネミー バフ削除
        EnemyCastleTap02ToMaster = 224,     //　エネミー砦　Tap02（攻撃族）
        EnemyCastleTap02ToAll = 225,     //　エネミー砦　Tap02（攻撃族）
        StrayHeartTap01ToMaster = 228,  // 放浪ハートタップ1（援護族） 自身に使用
        StrayHeartTap01ToOthers = 229,  // 放浪ハートタップ1（援護族） 自身に使用
        StrayHeartTap01ToAll = 230,     // 放浪ハートタップ1（援護族） 他者に使用
        
        //MultiBattle用
        ServerError = 10009,    // WebAPIにアクセスする際に、ServerErrorが発生した場合に送信するイベント
        ServerApiError = 10010, // WebAPIにアクセスする際に、独自例外が発生した場合に送信するイベント
        PvpGameEnd = 10007,     // ゲーム終了(勝敗未確定）
        PvpGameResult = 10008,     // ゲーム終了（勝敗確定済み）
        PvpRematchSelected = 10012,     // 再戦判断通知 : 1=協力を選択時の通知(再戦ラインアップへ遷移), 0=終了を選択時の通知(部屋から退出）
        HealthCheck = 10013,     // HealthCheckのイベントコード

    }

    // プレイヤキャラクタデータのカスタムプロパティキー
    private enum PlayerCharacterDataKeyEnum {
        /// <summary>
        /// Members after ID take implicit values counting up from 0, so Name is 1 and ParentUserID
        /// is 21; inserting or reordering a member shifts every value after it.
        /// </summary>
        ID = 0,
        Name,
        Level,
        Luck,
        LuckMax,
        WLevel,
        WRarity,
        WEvoRank,
        CLevel,
        CRarity,
        CEvoRank,
        HeadModelId,
        BodyModelId,
        WeaponModelId,
        UnitModelId,
        Hp,
        Defense,
        Attack,
        WeaponAttackType,
        SkillName,
        Ability,          // 能力0固定
        ParentUserID,       // 親分プレイヤーのID
    }

    // プレイヤーデータのカスタムプロパティキー
    private enum PlayerDataKeyEnum {
        /// <summary>
        /// Implicit values from UserID 0 to MapMasterId 7; the order of the members is what fixes
        /// each key.
        /// </summary>
        UserID = 0,
        UserName,
        UserLevel,
        UserNiceCount,
        RoomName,
        RoomPassword,
        ClassRank,
        MapMasterId,
    }

    // クエストデータのカスタムプロパティキー
    private enum QuestDataKeyEnum {
        /// <summary>
        /// Implicit values from Age 0 to IsEvent 7; inserting a member shifts every key after it,
        /// as in the other key enums.
        /// </summary>
        Age = 0,
        StageId,
        QuestId,
        Title,
        Difficulty,
        StageName,
        MapId,
        IsEvent,
    }

    // 接続先定義
    public enum PvPConnectTo {
        /// <summary>
        /// Real targets take 0 to 4, and NumOfTarget takes the next value, 5, so it equals the
        /// number of real targets and can bound a loop or size an array over them.
        /// </summary>
        Develop = 0,
        TALocal,
        PDPDravitia,
        Staging,
        Production,
        NumOfTarget,
    }

    #endregion

    #region [ヘルパー]
    /// <summary>
    /// Mutable pair of a host string and a port for one connection target; the constructor only
    /// copies its two arguments, and nothing checks the address format or the port range.
    /// </summary>
    public class PvPConnectInfo
    {
        public PvPConnectInfo(string address, int port)
        {
            IPAddress = address;
            Port = port;
        }

        public string IPAddress { get; set; }
        public int Port { get; set; }
    }
    #endregion

    #region [メソッド]

    /// <summary>
    /// 敗北したゲストのリストにマスタークライアントIDを追加する
    /// </summary>
    public void AddMasterClientIdToLoseGuestList()
    {
        // Appends masterClientId, not this device's own ID. The list does not skip duplicates, so
        // two calls add two entries and both count toward the total that IsAllGuestLoseGame
        // compares.
        loseGuestPhotonIdList.Add(masterClientId);
    }

    /// <summary>
    /// 敗北したゲストのリストを初期化する
    /// </summary>
    public void InitLoseGuestList()
    {
        // Replaces the list with a new empty one rather than clearing it, so a reference to the
        // old list taken earlier keeps its old entries.
        loseGuestPhotonIdList = new List<int>();
    }

    /// <summary>
    /// コンティニュー完了したプレイヤのリストにマスタークライアントIDを追加する
    /// </summary>
    public void AddMasterClientIdToCompleteContinueList()
    {
        // Also appends masterClientId and allows duplicates, so each call raises the count that
        // IsAllGuestCompleteContinue checks.
        completeContinuePhotonIdList.Add(masterClientId);
    }

    /// <summary>
    /// コンティニュー完了したプレイヤのリストを初期化する
    /// </summary>
    public void InitCompleteContinueList()
    {
        // Swaps in a fresh empty list, the same way InitLoseGuestList does.
        completeContinuePhotonIdList = new List<int>();
    }

    /// <summary>
    /// 全員が敗北したかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsAllGuestLoseGame()
    {
        // Complete only when the entry count equals GetPlayerNum exactly. With 3 players, 2
        // entries give false, 3 give true, and 4 (after a duplicate add) give false again. Which
        // IDs were added is not checked.
        if (loseGuestPhotonIdList.Count != GetPlayerNum())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 全員がコンティニューを完了したかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsAllGuestCompleteContinue()
    {
        // Same exact-count rule as IsAllGuestLoseGame, applied to the continue list.
        if (completeContinuePhotonIdList.Count != GetPlayerNum())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 送信元の端末が自分の端末と異なるグリッドにいる場合、自分の方を相手との位置情報を同期させる
    /// </summary>
    /// <param name="charaNo"></param>
    /// <param name="posX"></param>
    /// <param name="posZ"></param>
    /// <param name="side"></param>
    private void SyncSenderGridPosition(int charaNo, float posX, float posZ, BaseController.GameSide side)
    {
        // Current local grid cell of the character the event is about, read from the player or
        // enemy manager by side. GetPlayer and GetEnemy are used with no null check, so charaNo
        // has to name a character present in this scene.
        var senderGrid = BaseController.GameSide.Player == side
            ? Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter().ConvertGridPosition(Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(charaNo).transform.position)
            : Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter().ConvertGridPosition(Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(charaNo).transform.position);

        // Grid cell of the position carried by the event; y is fixed to 0 because only x and z are
        // received.
        var afterPositionGrid = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter().ConvertGridPosition(new Vector3(posX, 0f, posZ));

        // Only a change of grid cell triggers a correction. A difference inside the same cell is
        // left alone, so small drift is tolerated and the character jumps only when the two
        // devices disagree on the cell.
        if (senderGrid != afterPositionGrid) {
            if (BaseController.GameSide.Player == side) {
                // Snaps to the exact received coordinates, not to the cell centre, with height set
                // to 0.
                Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(charaNo).transform.position = new Vector3(posX, 0f, posZ);
            } else {
                Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(charaNo).transform.position = new Vector3(posX, 0f, posZ);
            }

            // In this log, 送信元グリッド is the cell from the event and 実際のグリッド is the local cell before
            // the snap.
            PhotonLog("送信者のグリッドが異なるため同期を実施 => 送信者ID:" + charaNo + " 送信元グリッド( " + afterPositionGrid.x + "," + afterPositionGrid.y + ") 実際のグリッド(" + senderGrid.x + "," +
                      senderGrid.y + ")");
        }
    }

    /// <summary>
    /// Unconditional counterpart of SyncSenderGridPosition: it always overwrites the transform with
    /// the received x and z at height 0, and it picks the player or enemy manager by BattleSide
    /// rather than BaseController.GameSide.
    /// </summary>
    private void SyncSenderPosition(int charaNo, float posX, float posZ, BattleSide side)
    {
        if (BattleSide.Player == side)
        {
            Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(charaNo).transform.position = new Vector3(posX, 0f, posZ);
        }
        else
        {
            Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy(charaNo).transform.position = new Vector3(posX, 0f, posZ);
        }
    }

    /// <summary>
    /// ゲストへの送信は、戦略UIのアップデート毎にHostから送信される
    /// そのため、ここでは何も行わない。
    /// </summary>
    /// <param name="photonId"></param>
    /// <param name="afterHeart"></param>
    /// <param name="shakeIcon"></param>
    private void SetPlayerHeartNum(int photonId, int afterHeart, bool shakeIcon = false)
    {
    }

    /// <summary>
    /// 保持ハート数を更新する
    /// 0未満、最大ハート数を超える値は範囲内に収め、画面描画を行う
    /// </summary>
    /// <param name="photonId"></param>
    /// <param name="currentNum"></param>
    /// <param name="shakeIcon"></param>
    private void UpdatePlayerHeartNum(int photonId, int currentNum, bool shakeIcon = false)
    {
        // An unknown photonId is ignored: no entry is created, nothing is drawn and the value is
        // dropped.
        if (!syncPlayerHeartNumDict.ContainsKey(photonId))
        {
            return;
        }

        // The value is stored first and then clamped in place. With a maximum of 10 from
        // PlayerHeartManager, 12 is stored as 10 and -3 as 0, while values in range stay as given.
        syncPlayerHeartNumDict[photonId] = currentNum;

        if (syncPlayerHeartNumDict[photonId] < 0)
        {
            syncPlayerHeartNumDict[photonId] = 0;
        }
        else if (syncPlayerHeartNumDict[photonId] > Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().GetMaxHeart())
        {
            syncPlayerHeartNumDict[photonId] = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().GetMaxHeart();
        }

        // The shaking and plain draws are exclusive; the early return keeps SetMultiHeartNum from
        // also running after the shaking variant.
        if (shakeIcon)
        {
            // With no ScreenBattle the clamped value is still stored; only the drawing is skipped.
            if (null != ScreenBattle)
            {
                // The UI slot comes from GetMinPlayerSlotIndex(photonId), not from the Photon ID
                // itself.
                ScreenBattle.SetMultiHeartNumWithShake(GetMinPlayerSlotIndex(photonId), syncPlayerHeartNumDict[photonId]);
            }
            return;
        }

        if (null != ScreenBattle)
        {
            ScreenBattle.SetMultiHeartNum(GetMinPlayerSlotIndex(photonId), syncPlayerHeartNumDict[photonId]);
        }
    }

    /// <summary>
    /// プレイヤアイコンを揺れさせるための関数
    /// </summary>
    /// <param name="increase"></param>
    private void ShakeMyHeartIcon(bool increase)
    {
        // Does nothing when ScreenBattle is null.
        if (null!= ScreenBattle)
        {
            ScreenBattle.ShakeHeartIcon(increase);
        }
    }

    /// <summary>
    /// Forwards to ScreenBattle by slot index and does nothing when ScreenBattle is null.
    /// </summary>
    private void SetActivePlayerHreatIcon(int index, bool active)
    {
        if (null != ScreenBattle)
        {
            ScreenBattle.SetMultiHeartActive(index, active);
        }
    }

    /// <summary>
    /// 指定したID以外のプレイヤーID配列を返す
    /// </summary>
    public int[] GetPlayerIdExceptArg(int exceptId)
    {
        // Starts from GetValidSenderIdList and keeps its order. Every entry equal to exceptId is
        // dropped, and if exceptId is absent the result holds all IDs. Example: [1,2,3] with
        // exceptId 2 gives [1,3].
        int[] idList = this.GetValidSenderIdList();

        List<int> exceptList = new List<int>();
        foreach (int playerId in idList)
        {
            if (exceptId != playerId)
            {
                exceptList.Add(playerId);
            }
        }

        // A new array is built on each call, so callers can change it without touching the source
        // list.
        return exceptList.ToArray();
    }

    /// <summary>
    /// この端末が想定遅延時間平均を待つべき待ち時間を取得する
    /// ※ 小数点第３位まで （ミリ秒未満切り捨て）
    /// </summary>
    /// <returns></returns>
    private float GetMyWaitTime()
    {
        // 端末遅延の想定平均より自端末の想定遅延が大きい場合は0を返す
        var isExceedWaitTime = this.delayMilliSec >= this.playersDelayMilliSecAverage;
        // A device at or above the average delay waits nothing, so the method never returns a
        // negative time.
        if (isExceedWaitTime)
        {
            return 0;
        }

        // 補正を行う
        var diffWaitTime = this.playersDelayMilliSecAverage - this.delayMilliSec;
        // The inputs are milliseconds and the result is seconds. Example: an average of 120 ms and
        // an own delay of 80 ms give 40 ms, returned as 0.04.
        var diffWaitSecond = diffWaitTime / 1000f;

        return diffWaitSecond;
    }

    /// <summary>
    /// 本端末におけるプレイヤごとの保持ハート量を返す
    /// </summary>
    /// <param name="pid"></param>
    /// <returns></returns>
    public int GetPlayerHeartNum(int pid)
    {
        // Chooses the local or the synced dictionary by isEnableLocalHeartNum. Unlike
        // UpdatePlayerHeartNum there is no ContainsKey check here, so pid must already be a key of
        // whichever dictionary is chosen.
        if (isEnableLocalHeartNum)
        {
            return localPlayerHeartNumDict[pid];
        }
        else
        {
            return syncPlayerHeartNumDict[pid];
        }
    }

    /// <summary>
    /// 全プレイヤが蘇生に必要なハート数を保持しているかどうか
    /// </summary>
    /// <returns></returns>
    public bool HaveEnoughHeartToRevive(bool exceptMe = false)
    {
        // Always reads the synced dictionary, even when isEnableLocalHeartNum is set. An empty
        // dictionary, or one whose only entry is skipped, returns true.
        foreach (KeyValuePair<int, int> dict in syncPlayerHeartNumDict)
        {
            // exceptMe leaves this device's own ID out of the check.
            if (exceptMe && dict.Key == GetID())
            {
                continue;
            }

            // Any single player below GameConst.REVIVE_HEART_NUM makes the whole check false;
            // holding exactly that many is enough.
            if (dict.Value < GameConst.REVIVE_HEART_NUM)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// ローカル管理の保持ハート数をプラスする
    /// </summary>
    /// <param name="num"></param>
    public void PlusLocalPlayerHeart(int num)
    {
        // Adds num to every ID in coopPlayersKeyList that already has a local entry; IDs without
        // an entry are skipped, not added. No clamp is applied, so unlike the synced values these
        // can drop below 0 or rise above the maximum heart count.
        foreach (int pid in coopPlayersKeyList)
        {
            if (localPlayerHeartNumDict.ContainsKey(pid))
            {
                localPlayerHeartNumDict[pid] += num;
            }
        }
    }

    /// <summary>
    /// ローカル管理の保持ハート数をプラスする（プレイヤID指定）
    /// </summary>
    /// <param name="num"></param>
    public void PlusLocalPlayerHeart(int id, int num)
    {
        // Same no-clamp rule for a single ID; an ID that is absent is ignored.
        if (localPlayerHeartNumDict.ContainsKey(id))
        {
            localPlayerHeartNumDict[id] += num;
        }
    }

    // ローカル管理の保持ハート数をマイナスする
    public void MinusLocalPlayerHeart(int num)
    {
        // Passes the negated amount, so a negative num here adds hearts.
        PlusLocalPlayerHeart(-num);
    }

    // ローカル管理の保持ハート数をマイナスする
    public void MinusLocalPlayerHeart(int id , int num)
    {
        // Same negation, for a single ID.
        PlusLocalPlayerHeart(id , -num);
    }

    /// <summary>
    /// プレイヤ毎の保持ハート数をログ出力する
    /// </summary>
    public void DumpSyncHeartNum()
    {
        // Logs at error level, in the dictionary's enumeration order.
        foreach (KeyValuePair<int, int> dict in syncPlayerHeartNumDict)
        {
            if (dict.Key == GetID())
            {
                continue; // 自分のハート量は記録しない
            }

            Console.LogError("### [同期ハート量] PlayerNo." + dict.Key + " Num:" + dict.Value, true);
        }
    }

    /// <summary>
    /// プレイヤ毎の保持ハート数をログ出力する(ローカル管理用)
    /// </summary>
    private void DumpLocalHeartNum()
    {
        // Unlike DumpSyncHeartNum, this includes this device's own entry.
        foreach (KeyValuePair<int, int> dict in localPlayerHeartNumDict)
        {
            Console.LogError("### [ローカル管理ハート量] PlayerNo." + dict.Key + " Num:" + dict.Value, true);
        }
    }

    /// <summary>
    /// 共通ログ文字列を取得する
    /// </summary>
    /// <returns></returns>
    private string GetLogString()
    {
        // Prefix shared by both PhotonLog overloads: this device's Photon player ID and the string
        // from GetStateString, so each line shows who logged it and in which state.
        return "### PhotonLog " +
               "ID:" + PhotonNetwork.player.ID + " " +
               "state[" + this.GetStateString() + "] ";
    }

    /// <summary>
    /// Photon関連のコンソールログを出力
    /// </summary>
    /// <param name="message"></param>
    private void PhotonLog(string message)
    {
        Console.Log(GetLogString() + message, true);
    }

    private void PhotonLog(string message, int senderId)
    {
        // Same prefix as the overload above, with the sender ID added after the message.
        Console.Log(GetLogString() + message + " senderId:" + senderId, true);
    }

    private string PhotonSendLog(MultiBattleEventCode code, SendEventReceiver receiver, string param, string message)
    {
        // A fresh trace code is made for each send and returned to the caller. PhotonReceiveLog
        // takes a trace code as input, so a send line and its receive line share one code only if
        // the caller carries it along with the event.
        var traceCode = this.MakeTraceCode();
        // D3 pads to at least three digits: code 2 prints as E002, 222 as E222 and 10000 as
        // E10000.
        var codeStr = ((int)code).ToString("D3");
        var receiverStr = GetSendLogSuffix(GetID(), receiver, param);
        // The timestamp has one-second resolution; the trace code is what separates several sends
        // within the same second.
        var now = DateTime.Now;
        Console.Log("[イベント送信] [" + traceCode + "] [" + now.ToString("HH:mm:ss") + "] E" + codeStr + " $" + message + " (送信情報) " + receiverStr, true);
        return traceCode;
    }

    /// <summary>
    /// Same as the overload above, but the target is an explicit list of IDs instead of a
    /// SendEventReceiver group.
    /// </summary>
    private string PhotonSendLog(MultiBattleEventCode code, int[] target, string param, string message)
    {
        var traceCode = this.MakeTraceCode();
        var codeStr = ((int)code).ToString("D3");
        var receiverStr = GetSendLogSuffix(GetID(), target, param);
        var now = DateTime.Now;
        Console.Log("[イベント送信] [" + traceCode + "] [" + now.ToString("HH:mm:ss") + "] E" + codeStr + " $" + message + " (送信情報) " + receiverStr, true);
        return traceCode;
    }

    /// <summary>
    /// Uses the trace code passed in rather than making a new one, so a receive line can repeat the
    /// code of its send line.
    /// </summary>
    private void PhotonReceiveLog(MultiBattleEventCode code, string traceCode, int senderId, string param, string message)
    {
        var codeStr = ((int)code).ToString("D3");
        var receiverStr = GetReceiveLogSuffix(senderId, GetID(), param);
        var now = DateTime.Now;
        Console.Log("[イベント受信] [" + traceCode + "] [" + now.ToString("HH:mm:ss") + "] E" + codeStr + " #" + message + " (受信情報) " + receiverStr, true);
    }

    /// <summary>
    /// For events known only by a raw byte code, with no trace code and no parameter string; the
    /// code is printed unpadded after WE.
    /// </summary>
    private void PhotonWellKnownEventLog(byte code, int senderId, string message)
    {
        var receiverStr = GetReceiveLogSuffix(senderId, GetID(), string.Empty);
        var now = DateTime.Now;
        Console.Log("[well-knownイベント受信] [" + now.ToString("HH:mm:ss") + "] WE" + code + " !!!" + message + " (受信情報) " + receiverStr, true);
    }

    private void PhotonErrorLog(string message)
    {
        // Logged at warning level and tagged with this device's ID.
        Console.LogWarning("[SyncDelayWarning] MyPhotonID:" + GetID() + " Message:" + message, true);
    }

    private string GetReceiveLogSuffix(int senderId, int receiverId, string param)
    {
        // Marks sender ID 1 as <Host> by comparing with the literal 1, not with masterClientId.
        var senderStr = senderId == 1 ? "<Host>" : string.Empty;
        return "受信者ID:" + receiverId + " " +
               "イベント発行者ID:" + senderId + senderStr + " " +
               param;
    }

    private string GetSendLogSuffix(int senderId, SendEventReceiver receiver, string param)
    {
        // The group label comes from GetSendEventReceiverString.
        var senderStr = senderId == 1 ? "<Host>" : string.Empty;
        return "イベント発行者ID:" + senderId + senderStr + " " +
               "送信対象:" + GetSendEventReceiverString(receiver) + " " + param;
    }

    private string GetSendLogSuffix(int senderId, int[] target, string param)
    {
        var senderStr = senderId == 1 ? "<Host>" : string.Empty;
        return "イベント発行者ID:" + senderId + senderStr+ " " +
               "送信対象ID:[" + GetSendEventTargetString(target) + "] " + param;
    }

    /// <summary>
    /// Maps each of the three groups to a Japanese label; any other value, such as a cast 0, falls
    /// through to 該当無し.
    /// </summary>
    private string GetSendEventReceiverString(SendEventReceiver receiver)
    {
        switch (receiver)
        {
            case SendEventReceiver.All:
                return "全プレイヤー";
            case SendEventReceiver.Master:
                return"ホスト";
            case SendEventReceiver.Others:
                return "自身以外の全プレイヤー";
            default:
                return "該当無し";
        }
    }

    private string GetSendEventTargetString(int[] target)
    {
        // Joins the IDs with commas and no spaces: [2,3,5] gives "2,3,5", a single ID gives just
        // that ID, and an empty array gives an empty string.
        var str = string.Empty;
        for (var i = 0; i < target.Length; i++)
        {
            str += target[i].ToString();
            if (i != (target.Length - 1))
            {
                str += ",";
            }
        }

        return str;
    }

    private string GetPointLogString(string prefix ,int x, int y)
    {
        // Example: prefix Grid with 3 and 4 gives Grid:(3,4).
        return prefix + ":" + "(" + x + "," + y + ")";
    }

    private string GetVectorLogString(string prefix , float x, float z)
    {
        // Height is always printed as 0, matching positions synced only in x and z: prefix Pos
        // with 1.5 and 2 gives Pos:(1.5, 0, 2).
        return prefix + ":" + "(" + x + ", 0, "  + z + ")";
    }

    private string MakeTraceCode()
    {
        // The hash input is only realtimeSinceStartup as text, so two calls that read the same
        // float value produce the same code; the code marks a moment in time, not a particular
        // event.
        string sourceStr = Time.realtimeSinceStartup.ToString();
        return CalcMd5(sourceStr);
    }

    private string CalcMd5(string srcStr)
    {
        // The hash turns the time text into a fixed-length tag for the log lines.
        var hasher = MD5.Create();
        var srcByte = Encoding.UTF8.GetBytes(srcStr);
        // The UTF-8 bytes of the text are hashed, and MD5 yields 16 bytes.
        var hashByte = hasher.ComputeHash(srcByte);

        StringBuilder strBld = new StringBuilder();
        foreach(var b in hashByte)
        {
            // x2 writes each byte as two lowercase hex digits, keeping any leading zero, so 16
            // bytes always make 32 characters.
            strBld.Append(b.ToString("x2"));
        }

        return strBld.ToString();
    }
    
    // PhotonIDから表示用のID文字列を返す
    private string GetNameFromPhotonID(int a_id)
    {
        // Example: 5 gives ID:5.
        return "ID:" + a_id.ToString();
    }

    /// <summary>
    /// 端末のミリ秒単位のローカル時刻
    /// </summary>
    /// <returns>時刻（ミリ秒）</returns>
    public double GetLocalTime()
    {
        // Both operands are long, so the division truncates before the conversion to double and
        // the result is whole milliseconds. Example: 12,345,678 ticks give 1234 ms, since
        // TicksPerMillisecond is 10,000. It follows the device clock, so changing that clock
        // shifts the value.
        return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
    }

    /// <summary>
    /// Photonサーバ基準の時刻
    /// </summary>
    /// <returns>時刻</returns>
    public double GetServerTime()
    {
        // Returned without conversion, so its unit is whatever PhotonNetwork.time provides; do not
        // mix it with the milliseconds from GetLocalTime.
        return PhotonNetwork.time;
    }

    /// <summary>
    /// ゲーム開始からの経過時刻
    /// </summary>
    /// <returns>時刻（ミリ秒）</returns>
    public double GetSequenceTime()
    {
        // startTime is subtracted with no conversion, so it has to hold a value on the same
        // local-millisecond scale, such as one taken from GetLocalTime.
        return (double)GetLocalTime() - this.startTime;
    }

    /// <summary>
    /// （召喚された者〜死亡していない）生存している状態の敵の MultiEnemyController を取得する
    /// </summary>
    /// <param name="enemyNo"></param>
    /// <returns></returns>
    public MultiEnemyController GetMultiEnemyController(int enemyNo)
    {
        // Searches living enemies only; a dead enemy gives null here and needs
        // GetDeadMultiEnemyController instead.
        EnemyController enemyController = GetEnemyController(enemyNo);
        if (null == enemyController)
        {
            return null;
        }

        // Explicit cast: a controller that is not a MultiEnemyController throws
        // InvalidCastException instead of returning null.
        return (MultiEnemyController)enemyController;
    }

    /// <summary>
    /// 死亡している敵の MultiEnemyController を取得する
    /// </summary>
    /// <param name="enemyNo"></param>
    /// <returns></returns>
    public MultiEnemyController GetDeadMultiEnemyController(int enemyNo)
    {
        // Same null-then-cast pattern, applied to the dead enemies.
        EnemyController enemyController = GetDeadEnemyController(enemyNo);
        if (null == enemyController)
        {
            return null;
        }

        return (MultiEnemyController)enemyController;
    }

    /// <summary>
    /// （召喚された者〜死亡していない）生存している状態の敵の EnemyController を取得する
    /// </summary>
    /// <param name="enemyNo"></param>
    /// <returns></returns>
    public EnemyController GetEnemyController(int enemyNo)
    {
        // Looked up through Toolbox and the current scene on every call. Nothing is cached, so the
        // result follows scene changes.
        var enemyController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyController(enemyNo);
        return enemyController;
    }

    /// <summary>
    /// 死亡している敵の EnemyController を取得する
    /// </summary>
    /// <param name="enemyNo"></param>
    /// <returns></returns>
    public EnemyController GetDeadEnemyController(int enemyNo)
    {
        // Reads EnemyManager's dead collection, which is kept apart from the living one, as
        // DumpEnemyController shows.
        var enemyController = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetDeadEnemyController(enemyNo);
        return enemyController;
    }

    /// <summary>
    /// （召喚された者〜死亡していない）生存している状態のプレイヤの MultiPlayerController を取得する
    /// </summary>
    /// <param name="playerNo"></param>
    /// <returns></returns>
    public MultiPlayerController GetMultiPlayerController(int playerNo)
    {
        // Living players only; the cast rule of GetMultiEnemyController applies here to
        // MultiPlayerController.
        PlayerController playerController = GetPlayerController(playerNo);
        if (null == playerController)
        {
            return null;
        }

        return (MultiPlayerController)playerController;
    }

    /// <summary>
    /// 死亡しているプレイヤの MultiPlayerController を取得する
    /// </summary>
    /// <param name="playerNo"></param>
    /// <returns></returns>
    public MultiPlayerController GetDeadMultiPlayerController(int playerNo)
    {
        // Dead players only, with the same null check before the cast.
        PlayerController playerController = GetDeadPlayerController(playerNo);
        if (null == playerController)
        {
            return null;
        }

        return (MultiPlayerController)playerController;
    }

    /// <summary>
    /// （召喚された者〜死亡していない）生存している状態のプレイヤの PlayerController を取得する
    /// </summary>
    /// <param name="playerNo"></param>
    /// <returns></returns>
    public PlayerController GetPlayerController(int playerNo)
    {
        // Same per-call scene lookup as GetEnemyController, through PlayerManager.
        var playerController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(playerNo);
        return playerController;
    }

    /// <summary>
    /// 死亡しているプレイヤの PlayerController を取得する
    /// </summary>
    /// <param name="playerNo"></param>
    /// <returns></returns>
    public PlayerController GetDeadPlayerController(int playerNo)
    {
        var playerController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetDeadPlayerController(playerNo);
        return playerController;
    }

    public void DumpEnemyController()
    {
        Console.Log("===== alive dict =====", true);
        // Prints the keys of the living enemy dictionary and then the dead one in two framed
        // blocks, so each enemy number can be checked against both.
        var dict = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemyControllerDictionary();
        foreach (KeyValuePair<int, EnemyController> element in dict)
        {
            Console.Log("no:" + element.Key , true);
        }
        Console.Log("======================", true);

        Console.Log("===== dead dict ======", true);
        var deadDict = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetDeadEnemyControllerDictionary();
        foreach (KeyValuePair<int, EnemyController> element in deadDict)
        {
            Console.Log("no:" + element.Key, true);
        }
        Console.Log("======================", true);
    }

    public string MakeLobbyName(string password,int guildid = 0)
    {
        var lobbyname = string.Empty;

        // Guild IDs of 0 or below take the non-guild path.
        if (guildid > 0)
        {
            // ギルドIDを0埋めして右から２桁を取る
            // 例:1 -> "G01"
            var UpStr = ("00000000" + guildid.ToString());
            // Padding and then keeping the last two characters keeps only guildid mod 100: 7 gives
            // G07 and 123 gives G23, so guilds 23 and 123 share a lobby name.
            lobbyname = "G" + UpStr.Substring(UpStr.Length - 2, 2);
            // A password of exactly four characters adds its third and fourth characters, so guild
            // 7 with 1234 gives G07P34. Any other length adds nothing, and the name stays G07.
            if (password.Length == 4)
            {
                lobbyname += "P" + password.Substring(2, 2);
            }
        }
        else
        {
            if (password.Length == 4)
            {
                // Without a guild, 1234 gives P34, so passwords that share their last two
                // characters map to the same lobby.
                lobbyname = "P" + password.Substring(2, 2);
            }
            else
            {
                // With no four-character password the name comes from LobbyNames: an entry is
                // picked at random and written to the LobbyName field, which is a lasting side
                // effect of building the name.
                if (this.LobbyNames.Count > 0)
                {
                    this.LobbyName = this.LobbyNames[UnityEngine.Random.Range(0, this.LobbyNames.Count - 1)];
                }

                // If LobbyNames is empty and LobbyName still holds an empty string, the fallback
                // name is L0.
                lobbyname = LobbyName == string.Empty ? "L0" : LobbyName;
            }
        }

        return lobbyname;
    }

    /// <summary>
    /// 指定したロビーにjoinする
    /// 現在のロビーと異なるロビーを指定する場合はleaveしてからjoinする
    /// </summary>
    /// <param name="lobbyName"></param>
    /// <returns></returns>
    public bool changeLobby(string lobbyName)
    {
        // PhotonNetwork.lobby is read before any check, so this needs a current lobby object.
        Console.Log("changeLobby: " + PhotonNetwork.lobby.Name.ToString() + " -> " + lobbyName, true);

        // Returns true only when Photon already reports the requested lobby. Every other path
        // returns false, meaning the client is not in that lobby yet.
        if (PhotonNetwork.lobby.Name == lobbyName)
        {
            // ロビー変更無し
            return true;
        }
        
        // ロビーIDが異なるとき
        if (this.LobbyName != lobbyName)
        {
            // The comparison uses the LobbyName field, not Photon's lobby. When the field differs,
            // EnterLobby starts the switch and false is returned because the join has not
            // finished. When the field already equals the requested name but Photon's lobby does
            // not, nothing is started and false is returned.
            this.EnterLobby(lobbyName, false);
            return false;
        }
        
        return false;
    }

    /// <summary>
    /// PhotonServerへの接続、もしくは接続試行を切断し、変数を初期化する
    /// </summary>
    public void GeneralErrorProc()
    {
        // Acts only while connected or in one of the three connecting states; in any other state
        // the call does nothing.
        if(PhotonNetwork.connected
            || this.GetState() == PeerState.ConnectingToGameserver 
            || this.GetState() == PeerState.ConnectingToMasterserver
            || this.GetState() == PeerState.ConnectingToNameServer)
        {
            // Local variables and lobby data are cleared before the network calls, and the room is
            // left before the disconnect.
            ClearVarbs();                   // 変数初期化
            InitLobby();                    // ロビー受信データ初期化
            PhotonNetwork.LeaveRoom();      // ルーム退出処理
            PhotonNetwork.Disconnect();     // 切断
        }
    }

    /// <summary>
    /// スキル使用のSEを鳴らす
    /// </summary>
    /// <param name="soundId"></param>
    private void PlaySkillSe(string soundId)
    {

        // A null or empty soundId plays nothing.
        if (!string.IsNullOrEmpty(soundId))
        {
            // The ID is mapped to an SE event name, which is played at the camera's listener
            // point.
            var seEventName = SoundNames.Instance.GetSkillSEEventName(soundId);
            Toolbox.Get<SoundManager>().PlaySe(seEventName, Toolbox.Get<SceneManager>().CurrentScene.Get<CameraManager>().ListenerPoint, null);
        }
    }

    private string[] SplitIds(string target)
    {
        // Checked first because splitting an empty string gives one empty element, not none: ""
        // gives an empty array here and "3,7" gives 3 and 7. Parts are not trimmed, so "3, 7"
        // keeps the space in the second part.
        if (target.Length == 0)
        {
            return new string[0];
        }

        return target.Split(',');
    }
    #endregion
}
