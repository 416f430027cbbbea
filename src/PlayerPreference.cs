/*
 * Keeps per-player settings and credentials in static fields and stores them in Unity's
 * PlayerPrefs. Four string values go through PlayerPrefsWithEncryptor instead. LoadPrefs fills
 * every field from storage once, guarded by m_loaded. Each public setter stores its value and then
 * calls SavePrefs, which writes every key back and flushes with PlayerPrefs.Save. Until LoadPrefs
 * runs, getters return the field initializers. Reset and AppReset clear m_loaded, reload, adjust
 * values and save again, while a per-developer flag dictionary and the log and debug values are
 * read from storage only when IsDevelopment is true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーの設定系
/// プレイヤー毎に個別の値
/// </summary>
public static class PlayerPreference
{
	/// <summary>
	/// BFTokenのプレイヤー毎のKey
	/// </summary>
	const string kBFTokenKey = "BfToken";
	/// <summary>
	/// WoSIDのプレイヤー毎のKey
	/// </summary>
	const string kWOSIDKey = "WoSID";
	/// <summary>
	/// AID/Serialのプレイヤー影のKEY
	/// </summary>
	const string kAidSerialKey = "AidSerial";
	/// <summary>
	/// BattleTokenのプレイヤー毎のKey
	/// </summary>
	const string kBattleTokenKey = "BattleToken";
	/// <summary>
	/// BundleVersionのプレイヤー毎のKey
	/// </summary>
	const string kBundleUpdate = "BundleUpdate";
	/// <summary>
	/// ユーザーIDのプレイヤー毎のKey
	/// </summary>
	const string kUIDKey = "UserID";
	/// <summary>
	/// 選択した時代のプレイヤー毎のKey
	/// </summary>
	const string kSelectedAge = "SelectedAge";
	/// <summary>
	/// 選択したばずクエストのプレイヤー毎のKey
	/// </summary>
	const string kSelectedQuestType = "SelectedQuestType";
	/// <summary>
	/// 機種移行コードのプレイヤー毎のKey
	/// </summary>
	const string kDeviceMoveCode = "DeviceTransfer";
	/// <summary>
	/// PushNotification用トークンのプレイヤー毎のKey
	/// </summary>
	const string kPushNotifyToken = "PushNotifyToken";
	/// <summary>
	/// 規約承認のプレイヤー毎のKey
	/// </summary>
	const string AgreementVersionKey = "AgreementVersion";
	/// <summary>
	/// 新規プレイヤーキー
	/// </summary>
	const string kFirstUserKey = "FirstUser";
	/// <summary>
	/// チュートリアルの進行状況Key
	/// </summary>
	const string kTutorialProgress = "TutorialProgress";
	/// <summary>
	/// アプリ起動後の経過時間(単位：秒)
	/// </summary>
	const string kOnePlaySec = "OnePlaySec";
	/// <summary>
	/// 次回初回ログインボーナス受取り日時
	/// </summary>
	const string kNextLoginBonusDate = "NextLoginBonusDate";
	/// <summary>
	/// 未受取りミッションの数
	/// </summary>
	const string kMissionNotReceicedCnt = "MissionNotReceicedCnt";
	/// <summary>
	/// お知らせの最終取得時間
	/// </summary>
	const string kLastUpdateNewsTime = "LastUpdateNewsTime";
	/// <summary>
	/// ガチャステップアップ用性別Key
	/// </summary>
	const string kInGachaShopMemKey = "InGachaShopMem";
	/// <summary>
	/// ダウンロードキャッシュ削除時の日付
	/// </summary>
	const string kCacheClearDate = "cacheClearDate";
	/// <summary>
	/// タップ無しのプレイヤー毎のKey
	/// </summary>
	const string kNoEnemyKey = "NoEnemy";
	/// <summary>
	/// 音再生ON/OFFのKey
	/// </summary>
	const string EnableAudioKey = "EnableAudio";

	/// <summary>
	/// ボリュームBGMプレイヤー毎のKey
	/// </summary>
	const string VolumeBgmKey = "VolumeBgm";
	/// <summary>
	/// ボリュームSEプレイヤー毎のKey
	/// </summary>
	const string VolumeSeKey = "VolumeSe";
	/// <summary>
	/// ボリュームVoiceプレイヤー毎のKey
	/// </summary>
	const string VolumeVoiceKey = "VolumeVoice";
	/// <summary>
	/// 自動戦闘ONOFFフラグプレイヤー毎のキー
	/// </summary>
	const string EnableAutoBattleKey = "EnableAutoBattle";
	/// <summary>
	/// 演出効果ONOFFフラグプレイヤー毎のキー
	/// </summary>
	const string EnableEffectKey = "EnableEffect";
	/// <summary>
	/// ロングタップONOFFフラグプレイヤー毎のキー
	/// </summary>
	const string EnablePowerSavingKey = "EnablePowerSaving";
	/// <summary>
	/// PushNotificationをONONOFFフラグプレイヤー毎のキー
	/// </summary>
	const string kEnablePushNotify = "EnablePushNotify";
	/// <summary>
	/// バトルカメラにキャラクタをズームするONONOFFフラグプレイヤー毎のキー
	/// </summary>
	const string EnableBattleCameraFocusKey = "EnableBattleCameraFocus";
	/// <summary>
	/// ワールドマップで新しい時代に切り替わる画面を表示するOFFフラグプレイヤー毎のキー
	/// </summary>
	const string kEnableNewAgeChangePopUp = "EnableNewAgeChangePopUp";
	/// <summary>
	/// PvPマップ選択前回選択時代プレイヤー毎のKey
	/// </summary>
	const string PvPMapSelectLastAgeKey = "";
	/// <summary>
	/// ホーム画面ボイスは最後の時間帯プレイヤー毎のキー
	/// </summary>
	const string kHomeVoiceLastTimeZone = "HomeVoiceLastTimeZone";
	/// <summary>
	/// Coopの合言葉プレイヤー毎のKey
	/// </summary>
	const string kCoopPasscode = "CoopPasscode";
	/// <summary>
	/// PvPの合言葉プレイヤー毎のKey
	/// </summary>
	const string kPvPPasscode = "PvPPasscode";
	/// <summary>
	/// バトルカメラにアイコンをズーム機能をするONがOFフラグプレイヤー毎のキー
	/// </summary>
	const string EnableBattleIconFocusKey = "EnableBattleIconFocus";
	/// <summary>
	/// 最後にアクセスしたアクセス先
	/// </summary>
	const string kLastApiAccessTarget = "LastApiAccessTarget";

	/// <summary>
	/// debug用 AssetからのLOAD表示設定記憶用Key
	/// </summary>
	const string LogEnableAssetBundleKey = "LogEnableAssetBundle";
	/// <summary>
	/// debug用 通信Log表示設定記憶用Key
	/// </summary>
	const string LogEnableNetworkKey = "LogEnableNetwork";
	/// <summary>
	/// debug用 SndLog表示設定記憶用Key
	/// </summary>
	const string LogEnableSoundKey = "LogEnableSound";
	/// <summary>
	/// debug用 Battle表示設定記憶用Key
	/// </summary>
	const string LogEnableBattleKey = "LogEnableBattle";
	/// <summary>
	/// debug用 Calc表示設定記憶用Key
	/// </summary>
	const string LogEnableCalculationKey = "LogEnableCalculation";
	/// <summary>
	/// debug用リソース読み込み先変更設定記憶用キー
	/// </summary>
	const string ResourceTargetKey = "ResourceTarget";

	/// <summary>
	/// debug用サウンドスキップ設定記憶用キー
	/// </summary>
	const string SkipSoundKey = "SkipSound";

	/// <summary>
	/// debug用ロングタップ間隔設定記憶用キー
	/// </summary>
	const string DebugHoldIntervalKey = "HoldInterval";

	/// <summary>
	/// debug用PvP接続先設定記憶用キー
	/// </summary>
	const string PvPConnectToKey = "PvPConnectTo";

	/// <summary>
	/// Fixed at false here, so the development branches in SavePrefs and LoadPrefs are skipped.
	/// LoadPrefs then takes its else branch, which zeroes the developer dictionary and forces the
	/// debug values to fixed settings.
	/// </summary>
	private static readonly bool IsDevelopment = false;

	/// <summary>
	/// Set at the end of LoadPrefs so later calls return at once; Reset and AppReset clear it to
	/// force a fresh read from PlayerPrefs.
	/// </summary>
	static bool m_loaded = false;

	/// <summary>
	/// Like every persisted setter in this class, assigning stores the field and then calls
	/// SavePrefs. That rewrites all keys, not just this one, and flushes, so setting many values in
	/// a row pays for a full save each time.
	/// </summary>
	public static string BfToken
	{
		get { return m_BfToken; }
		set
		{
			m_BfToken = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// Persisted through PlayerPrefsWithEncryptor under kBFTokenKey, as are the WoSID, AidSerial
	/// and BattleToken fields below.
	/// </summary>
	static string m_BfToken = string.Empty;

	public static string WoSID
	{
		get { return m_wosID; }
		set
		{
			m_wosID = value;
			SavePrefs();
		}
	}
	static string m_wosID = string.Empty;

	public static string AidSerial
	{
		get { return m_serialID; }
		set
		{
			m_serialID = value;
			SavePrefs();
		}
	}
	static string m_serialID = string.Empty;

	public static string BattleToken
	{
		get { return m_battleToken; }
		set
		{
			m_battleToken = value;
			SavePrefs();
		}
	}
	static string m_battleToken = string.Empty;

	public static string BundleUpdate
	{
		get { return m_BundleUpdate; }
		set
		{
			m_BundleUpdate = value;
			SavePrefs();
		}
	}
	static string m_BundleUpdate = string.Empty;

	public static string UserId
	{
		get { return m_UserID; }
		set
		{
			m_UserID = value;
			SavePrefs();
		}
	}
	static string m_UserID = string.Empty;

	public static AgeType SelectedAge
	{
		get { return m_SelectedAge; }
		set
		{
			m_SelectedAge = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// Saved as its int value; LoadPrefs reads it with no fallback, so a missing key yields
	/// (AgeType)0 rather than this initializer.
	/// </summary>
	static AgeType m_SelectedAge = AgeType.None;

	public static OpenQuestType SelectedQuestType
	{
		get { return m_SelectedQuestType; }
		set
		{
			m_SelectedQuestType = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// AppReset restores this initializer, but LoadPrefs reads without a fallback, so a missing key
	/// yields (OpenQuestType)0.
	/// </summary>
	static OpenQuestType m_SelectedQuestType = OpenQuestType.Normal;

	public static string DeviceMoveCode
	{
		get { return m_DeviceMoveCode; }
		set
		{
			m_DeviceMoveCode = value;
			SavePrefs();
		}
	}
	static string m_DeviceMoveCode = string.Empty;

	public static string PushNotifyToken
	{
		get { return m_PushNotifyToken; }
		set
		{
			m_PushNotifyToken = value;
			SavePrefs();
		}
	}
	static string m_PushNotifyToken = string.Empty;

	public static int AgreementVersion
	{
		get { return m_agreementVersion; }
		set
		{
			m_agreementVersion = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// -1 is both the initializer and LoadPrefs' fallback, so a player with no stored value reads
	/// -1.
	/// </summary>
	static int m_agreementVersion = -1;

	/// <summary>
	/// 新規ユーザーフラグ.
	/// </summary>
	public static bool FirstUser
	{
		// Flags are kept as ints, 0 or 1, because PlayerPrefs has no bool type; any nonzero stored
		// value reads as true.
		get { return (m_firstUser != 0); }
		set
		{
			m_firstUser = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_firstUser = 0;

	public static Tutorial.Progress TutorialProgress
	{
		get { return m_TutorialProgress; }
		set
		{
			m_TutorialProgress = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// Persisted as its int value; a missing key loads as (Tutorial.Progress)0.
	/// </summary>
	static Tutorial.Progress m_TutorialProgress = Tutorial.Progress.Default;

	public static int OnePlaySec
	{
		get { return m_OnePlaySec; }
		set
		{
			m_OnePlaySec = value;
			// Each assignment triggers a full SavePrefs, so updating this counter often means
			// frequent writes of every key.
			SavePrefs();
		}
	}
	static int m_OnePlaySec = 0;


	public static string NextLoginBonusDate
	{
		get { return m_NextLoginBonusDate; }
		set
		{
			m_NextLoginBonusDate = value;
			SavePrefs();
		}
	}
	static string m_NextLoginBonusDate = string.Empty;


	/// <summary>
	/// 未受取りミッション数
	/// </summary>
	public static int MissionNotReceicedCnt
	{
		get { return m_MissionNotReceicedCnt; }
		set
		{
			m_MissionNotReceicedCnt = value;
			SavePrefs();
		}
	}
	static int m_MissionNotReceicedCnt = 0;

	/// <summary>
	/// お知らせの最終取得時間
	/// </summary>
	public static string LastUpdateNewsTime
	{
		get { return m_LastUpdateNewsTime; }
		set
		{
			m_LastUpdateNewsTime = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// This initializer is also LoadPrefs' fallback and the value AppReset restores, so the three
	/// strings must match if one is changed.
	/// </summary>
	static string m_LastUpdateNewsTime = "2016/07/11 00:00:00";

	public static bool InGachaShopMem
	{
		get { return (m_InGachaShopMem != 0); }
		set
		{
			m_InGachaShopMem = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_InGachaShopMem = 0;

	public static string CacheClearDate
	{
		get { return m_cacheClearDate; }
		set
		{
			m_cacheClearDate = value;
			SavePrefs();
		}
	}
	/// <summary> ダウンロードキャッシュ削除を行った日時 </summary>
	static string m_cacheClearDate = string.Empty;

	#region DEBUG Mode
	public static bool NoEnemy
	{
		get { return (m_noEnemy != 0); }
		set
		{
			m_noEnemy = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_noEnemy = 0;
	#endregion //DEBUG_MODE

	/// <summary>
	/// 音再生ON/OFF
	/// </summary>
	public static bool EnableAudio
	{
		get { return (m_enableAudio != 0); }
		set
		{
			m_enableAudio = value ? 1 : 0;
			SavePrefs();
		}
	}
	/// <summary>
	/// Audio starts on: both this initializer and LoadPrefs' fallback are 1.
	/// </summary>
	static int m_enableAudio = 1;

	public static float VolumeBgm
	{
		get { return m_volumeBgm; }
		set
		{
			m_volumeBgm = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// Volumes default to 100 here, in LoadPrefs and in AppReset; the setters apply no range check.
	/// </summary>
	static float m_volumeBgm = 100;

	public static float VolumeSe
	{
		get { return m_volumeSe; }
		set
		{
			m_volumeSe = value;
			SavePrefs();
		}
	}
	static float m_volumeSe = 100;

	public static float VolumeVoice
	{
		get { return m_volumeVoice; }
		set
		{
			m_volumeVoice = value;
			SavePrefs();
		}
	}
	static float m_volumeVoice = 100;

	public static bool EnableAutoBattle
	{
		get { return (m_enableAutoBattle != 0); }
		set
		{
			m_enableAutoBattle = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_enableAutoBattle = 0;

	public static bool EnableEffect
	{
		get { return (m_enableEffect != 0); }
		set
		{
			m_enableEffect = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_enableEffect = 1;

	/// <summary>
	/// 省電力設定. OFF時はロングタップ無効
	/// </summary>
	public static bool EnablePowerSaving
	{
		get { return (m_enablePowerSaving != 0); }
		set
		{
			m_enablePowerSaving = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_enablePowerSaving = 0;

	public static bool EnablePushNotify
	{
		get { return (m_enablePushNotify != 0); }
		set
		{
			m_enablePushNotify = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_enablePushNotify = 1;

	/// <summary>
	/// バトルカメラ制御
	/// ON の時はキャラクタを絞る
	/// </summary>
	public static bool EnableBattleCameraFocus
	{
		get { return (m_enableBattleCameraFocus != 0); }
		set
		{
			m_enableBattleCameraFocus = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_enableBattleCameraFocus = 1;

	public static bool EnableNewAgeChangePopUp
	{
		get { return (m_enableNewAgeChangePopUp != 0); }
		set
		{
			m_enableNewAgeChangePopUp = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_enableNewAgeChangePopUp = 0;

	public static int PvPMapSelectLastAge
	{
		get { return m_pvpMapSelectLastAge; }
		set
		{
			m_pvpMapSelectLastAge = value;
			SavePrefs();
		}
	}
	static int m_pvpMapSelectLastAge = 0;

	public static string CoopPasscode
	{
		get { return m_CoopPasscode; }
		set
		{
			m_CoopPasscode = value;
			SavePrefs();
		}
	}
	static string m_CoopPasscode = string.Empty;

	public static string PvPPasscode
	{
		get { return m_PvPPasscode; }
		set
		{
			m_PvPPasscode = value;
			SavePrefs();
		}
	}
	static string m_PvPPasscode = string.Empty;

	public static int HomeVoiceLastTimeZone
	{
		get { return m_homeVoiceLastTimeZone; }
		set
		{
			m_homeVoiceLastTimeZone = value;
			SavePrefs();
		}
	}
	static int m_homeVoiceLastTimeZone = 0;

	/// <summary>
	/// バトルカメラ制御
	/// ON の時はアイコンを絞る
	/// </summary>
	public static bool EnableBattleIconFocus
	{
		get { return (m_enableBattleIconFocus != 0); }
		set
		{
			m_enableBattleIconFocus = value ? 1 : 0;
			SavePrefs();
		}
	}
	/// <summary>
	/// The initializer is 1, but LoadPrefs falls back to 0 when the key is missing, so a player
	/// with no stored value reads false after loading.
	/// </summary>
	static int m_enableBattleIconFocus = 1;

	/// <summary>
	/// 説明表示表示する/しない
	/// ON の時は表示する
	/// </summary>
	static string DescriptionViewShowFlagKey(DescriptionViewManager.DescriptionViewType type)
	{
		// Builds the PlayerPrefs key from the enum name: a member named Foo gives "FooShowFlag".
		// An index with no matching member gives its number instead, such as "2ShowFlag".
		return type.ToString() + "ShowFlag";
	}
	public static void SetDescriptionViewShowFlag(DescriptionViewManager.DescriptionViewType type, bool showFlag)
	{
		int i = (int)type;
		// Out-of-range indexes, negatives included, are ignored and nothing is saved.
		if (i < 0 || i >= m_descriptionViewShowFlags.Length)
		{
			return;
		}

		m_descriptionViewShowFlags[i] = showFlag ? 1 : 0;
		SavePrefs();
	}
	public static bool GetDescriptionViewShowFlag(DescriptionViewManager.DescriptionViewType type)
	{
		int i = (int)type;
		// An index outside the array reads as false, the same as a hidden view.
		if (i < 0 || i >= m_descriptionViewShowFlags.Length)
		{
			return false;
		}
		return m_descriptionViewShowFlags[i] != 0;
	}
	public static void ResetDescriptionViewShowFlags()
	{
		// Sets every slot to 1 (show) and saves once after the loop rather than per slot.
		for (int i = 0; i < m_descriptionViewShowFlags.Length; i++)
		{
			m_descriptionViewShowFlags[i] = 1;
		}

		SavePrefs();
	}
	/// <summary>
	/// Fixed at three slots, indexed by the cast value of DescriptionViewType. SavePrefs and
	/// LoadPrefs walk indexes 0 to 2 and cast them back to the enum to build each key.
	/// </summary>
	static int[] m_descriptionViewShowFlags = new int[3];

	/// <summary>
	/// 最後にアクセスしたアクセス先
	/// </summary>
	public static RequestClient.AccessTarget LastApiAccessTarget
	{
		get { return m_LastApiAccessTarget; }
		set
		{
			m_LastApiAccessTarget = value;
			SavePrefs();
		}
	}
	static RequestClient.AccessTarget m_LastApiAccessTarget = RequestClient.AccessTarget.FirstLaunch;

	#region DEBUG_MODE for Programer
	/// <summary>
	/// Maps each name from DeveloperList to 0 or 1; it stays null until ClearDeveloperFlag creates
	/// it during LoadPrefs.
	/// </summary>
	public static Dictionary<string, int> Programer { get; set; }

	public static bool LogEnableAssetBundle
	{
		get { return (m_logEnableAssetBundle != 0); }
		set
		{
			m_logEnableAssetBundle = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_logEnableAssetBundle = 1;
	public static bool LogEnableNetwork
	{
		get { return (m_logEnableNetwork != 0); }
		set
		{
			m_logEnableNetwork = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_logEnableNetwork = 1;
	public static bool LogEnableSound
	{
		get { return (m_logEnableSound != 0); }
		set
		{
			m_logEnableSound = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_logEnableSound = 1;
	public static bool LogEnableBattle
	{
		get { return (m_logEnableBattle != 0); }
		set
		{
			m_logEnableBattle = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_logEnableBattle = 1;
	public static bool LogEnableCalculation
	{
		get { return (m_logEnableCalculation != 0); }
		set
		{
			m_logEnableCalculation = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_logEnableCalculation = 1;

	public static bool StoryEditMode
	{
		get { return false; }
		set { m_storyEditMode = value ? 1 : 0; }
	}
	static int m_storyEditMode = 0;

	public static int ResourceTarget
	{
		get { return m_resourceTarget; }
		set
		{
			// Clamped into 0..7, so 9 is stored as 7 and -3 as 0.
			m_resourceTarget = Mathf.Clamp(value, 0, 7);
			SavePrefs();
		}
	}
	static int m_resourceTarget = 0;

	public static bool SkipSound
	{
		get { return m_skipSound != 0; }
		set
		{
			m_skipSound = value ? 1 : 0;
			SavePrefs();
		}
	}
	static int m_skipSound = 0;

	public static int HoldInterval
	{
		get { return m_holdInterval; }
		set
		{
			m_holdInterval = value;
			SavePrefs();
		}
	}
	/// <summary>
	/// 1 is the starting value and the development fallback; outside development LoadPrefs sets it
	/// to 60.
	/// </summary>
	static int m_holdInterval = 1;

	public static int PvPConnectTo
	{
		get { return m_pvpConnectTo; }
		set
		{
			m_pvpConnectTo = value;
			SavePrefs();
		}
	}
	static int m_pvpConnectTo = 0;
	#endregion //DEBUG_MODE

	#region *** Funcs ***
	// 設定データ保存
	public static void SavePrefs()
	{
		// Developer flags and debug values are written only when IsDevelopment is true; otherwise
		// they are never persisted.
		if (IsDevelopment)
		{
			SaveDeveloperFlag();
			PlayerPrefs.SetInt(LogEnableAssetBundleKey, m_logEnableAssetBundle);
			PlayerPrefs.SetInt(LogEnableNetworkKey, m_logEnableNetwork);
			PlayerPrefs.SetInt(LogEnableSoundKey, m_logEnableSound);
			PlayerPrefs.SetInt(LogEnableBattleKey, m_logEnableBattle);
			PlayerPrefs.SetInt(LogEnableCalculationKey, m_logEnableCalculation);
			PlayerPrefs.SetInt(ResourceTargetKey, m_resourceTarget);
			PlayerPrefs.SetInt(SkipSoundKey, m_skipSound);
			PlayerPrefs.SetInt(DebugHoldIntervalKey, m_holdInterval);
			PlayerPrefs.SetInt(PvPConnectToKey, m_pvpConnectTo);
		}

		// Only these four values use PlayerPrefsWithEncryptor.Save; every other value uses plain
		// PlayerPrefs setters.
		PlayerPrefsWithEncryptor.Save(kBFTokenKey, m_BfToken);
		PlayerPrefsWithEncryptor.Save(kWOSIDKey, m_wosID);
		PlayerPrefsWithEncryptor.Save(kAidSerialKey, m_serialID);
		PlayerPrefsWithEncryptor.Save(kBattleTokenKey, m_battleToken);
		PlayerPrefs.SetString(kBundleUpdate, m_BundleUpdate);
		PlayerPrefs.SetString(kUIDKey, m_UserID);
		PlayerPrefs.SetString(kCacheClearDate, m_cacheClearDate);
		PlayerPrefs.SetString(kDeviceMoveCode, m_DeviceMoveCode);
		PlayerPrefs.SetString(kPushNotifyToken, m_PushNotifyToken);
		PlayerPrefs.SetInt(kSelectedAge, (int)m_SelectedAge);
		PlayerPrefs.SetInt(kSelectedQuestType, (int)m_SelectedQuestType);
		PlayerPrefs.SetInt(AgreementVersionKey, m_agreementVersion);
		PlayerPrefs.SetInt(kFirstUserKey, m_firstUser);
		PlayerPrefs.SetInt(kTutorialProgress, (int)m_TutorialProgress);
		PlayerPrefs.SetInt(kOnePlaySec, m_OnePlaySec);
		PlayerPrefs.SetInt(kInGachaShopMemKey, m_InGachaShopMem);
		PlayerPrefs.SetInt(EnableAudioKey, m_enableAudio);
		PlayerPrefs.SetFloat(VolumeSeKey, m_volumeSe);
		PlayerPrefs.SetFloat(VolumeVoiceKey, m_volumeVoice);
		PlayerPrefs.SetFloat(VolumeBgmKey, m_volumeBgm);
		PlayerPrefs.SetInt(EnableAutoBattleKey, m_enableAutoBattle);
		PlayerPrefs.SetInt(EnableEffectKey, m_enableEffect);
		PlayerPrefs.SetInt(EnablePowerSavingKey, m_enablePowerSaving);
		PlayerPrefs.SetInt(kEnablePushNotify, m_enablePushNotify);
		PlayerPrefs.SetInt(kEnableNewAgeChangePopUp, m_enableNewAgeChangePopUp);
		PlayerPrefs.SetInt(PvPMapSelectLastAgeKey, m_pvpMapSelectLastAge);
		PlayerPrefs.SetInt(kHomeVoiceLastTimeZone, m_homeVoiceLastTimeZone);
		PlayerPrefs.SetInt(kMissionNotReceicedCnt, m_MissionNotReceicedCnt);
		PlayerPrefs.SetString(kNextLoginBonusDate, m_NextLoginBonusDate);
		PlayerPrefs.SetString(kLastUpdateNewsTime, m_LastUpdateNewsTime);
		PlayerPrefs.SetString(kCoopPasscode, m_CoopPasscode);
		PlayerPrefs.SetString(kPvPPasscode, m_PvPPasscode);
		PlayerPrefs.SetInt(EnableBattleIconFocusKey, m_enableBattleIconFocus);
		PlayerPrefs.SetInt(kLastApiAccessTarget, (int)m_LastApiAccessTarget);
		PlayerPrefs.SetInt(EnableBattleCameraFocusKey, m_enableBattleCameraFocus);
		// Writes one key per description-view slot, naming each from the index cast back to the
		// enum.
		for (int i = 0; i < m_descriptionViewShowFlags.Length; i++)
		{
			PlayerPrefs.SetInt(DescriptionViewShowFlagKey((DescriptionViewManager.DescriptionViewType)i), m_descriptionViewShowFlags[i]);
		}

		// Commits the pending writes to storage now instead of leaving them until the application
		// quits.
		PlayerPrefs.Save();
	}

	// 設定データ読み込み
	public static void LoadPrefs()
	{
		// Later calls are no-ops until m_loaded is cleared, so values changed in memory are not
		// overwritten by a second load.
		if (m_loaded)
		{
			return;
		}

		if (IsDevelopment)
		{
			LoadDeveloperFlag();
			m_logEnableAssetBundle = PlayerPrefs.GetInt(LogEnableAssetBundleKey, 1);
			m_logEnableNetwork = PlayerPrefs.GetInt(LogEnableNetworkKey, 1);
			m_logEnableSound = PlayerPrefs.GetInt(LogEnableSoundKey, 1);
			m_logEnableBattle = PlayerPrefs.GetInt(LogEnableBattleKey, 1);
			m_logEnableCalculation = PlayerPrefs.GetInt(LogEnableCalculationKey, 1);
			m_resourceTarget = PlayerPrefs.GetInt(ResourceTargetKey, 0);
			m_skipSound = PlayerPrefs.GetInt(SkipSoundKey, 0);
			m_holdInterval = PlayerPrefs.GetInt(DebugHoldIntervalKey, 1);
			m_pvpConnectTo = PlayerPrefs.GetInt(PvPConnectToKey, 0);
		}
		else
		{
			// Outside development the developer dictionary is created or zeroed and the debug
			// values take fixed settings, whatever is stored. HoldInterval becomes 60 here, not
			// its initializer of 1.
			ClearDeveloperFlag();
			m_logEnableAssetBundle = 0;
			m_logEnableNetwork = 0;
			m_logEnableSound = 0;
			m_logEnableBattle = 0;
			m_logEnableCalculation = 0;
			m_resourceTarget = 0;
			m_skipSound = 0;
			m_holdInterval = 60;
			m_pvpConnectTo = 0;
		}		
		// Story edit mode is never read from storage; it is 0 after every load.
		m_storyEditMode = 0;
		m_BfToken = PlayerPrefsWithEncryptor.LoadString(kBFTokenKey);
		m_wosID = PlayerPrefsWithEncryptor.LoadString(kWOSIDKey);
		m_serialID = PlayerPrefsWithEncryptor.LoadString(kAidSerialKey);
		m_battleToken = PlayerPrefsWithEncryptor.LoadString(kBattleTokenKey);
		// PlayerPrefs.GetString without a fallback returns an empty string for a missing key.
		m_BundleUpdate = PlayerPrefs.GetString(kBundleUpdate);
		m_UserID = PlayerPrefs.GetString(kUIDKey);
		m_cacheClearDate = PlayerPrefs.GetString(kCacheClearDate);
		m_DeviceMoveCode = PlayerPrefs.GetString(kDeviceMoveCode);
		m_PushNotifyToken = PlayerPrefs.GetString(kPushNotifyToken);
		// GetInt without a fallback returns 0 for a missing key, and that 0 is then cast to the
		// enum.
		m_SelectedAge = (AgeType)PlayerPrefs.GetInt(kSelectedAge);
		m_SelectedQuestType = (OpenQuestType)PlayerPrefs.GetInt(kSelectedQuestType);
		m_agreementVersion = PlayerPrefs.GetInt(AgreementVersionKey, -1);
		m_firstUser = PlayerPrefs.GetInt(kFirstUserKey, 0);
		m_TutorialProgress = (Tutorial.Progress)PlayerPrefs.GetInt(kTutorialProgress, 0);
		m_OnePlaySec = PlayerPrefs.GetInt(kOnePlaySec, 0);
		m_InGachaShopMem = PlayerPrefs.GetInt(kInGachaShopMemKey, 0);
		m_enableAudio = PlayerPrefs.GetInt(EnableAudioKey, 1);
		m_volumeBgm = PlayerPrefs.GetFloat(VolumeBgmKey, 100);
		m_volumeSe = PlayerPrefs.GetFloat(VolumeSeKey, 100);
		m_volumeVoice = PlayerPrefs.GetFloat(VolumeVoiceKey, 100);
		m_enableAutoBattle = PlayerPrefs.GetInt(EnableAutoBattleKey, 0);
		m_enableEffect = PlayerPrefs.GetInt(EnableEffectKey, 1);
		m_enablePowerSaving = PlayerPrefs.GetInt(EnablePowerSavingKey, 0);
		m_enablePushNotify = PlayerPrefs.GetInt(kEnablePushNotify, 1);
		m_enableNewAgeChangePopUp = PlayerPrefs.GetInt(kEnableNewAgeChangePopUp, 0);
		m_MissionNotReceicedCnt		= PlayerPrefs.GetInt(kMissionNotReceicedCnt, 0);
		m_NextLoginBonusDate = PlayerPrefs.GetString(kNextLoginBonusDate);
		m_LastUpdateNewsTime = PlayerPrefs.GetString(kLastUpdateNewsTime, "2016/07/11 00:00:00");
		m_pvpMapSelectLastAge = PlayerPrefs.GetInt(PvPMapSelectLastAgeKey, 0);
		m_homeVoiceLastTimeZone = PlayerPrefs.GetInt(kHomeVoiceLastTimeZone, 0);
		m_CoopPasscode = PlayerPrefs.GetString(kCoopPasscode);
		m_PvPPasscode = PlayerPrefs.GetString(kPvPPasscode);
		m_enableBattleIconFocus = PlayerPrefs.GetInt(EnableBattleIconFocusKey, 0);
		// A missing key gives (AccessTarget)-1 here, not the field's initial FirstLaunch.
		m_LastApiAccessTarget = (RequestClient.AccessTarget)PlayerPrefs.GetInt(kLastApiAccessTarget, -1);
		m_enableBattleCameraFocus = PlayerPrefs.GetInt(EnableBattleCameraFocusKey, 1);
		for (int i = 0; i < m_descriptionViewShowFlags.Length; i++)
		{
			// Missing flags default to 1, so each description view shows until the player turns it
			// off.
			m_descriptionViewShowFlags[i] = PlayerPrefs.GetInt(DescriptionViewShowFlagKey((DescriptionViewManager.DescriptionViewType)i), 1);
		}

		// Set only after every field is read, so if a read throws partway, m_loaded stays false
		// and the next call reads everything again.
		m_loaded = true;
	}

	/// <summary>
	/// 全削除
	/// </summary>
	public static void Reset()
	{
		// Clearing m_loaded first lets LoadPrefs run again. After DeleteAll every key is missing,
		// so the load yields all fallback values, which SavePrefs then writes back.
		m_loaded = false;
		PlayerPrefs.DeleteAll();
		LoadPrefs();
		SavePrefs();
		Console.LogWarning("PlayerPreference Reset!", true);
	}

	public static void AppReset()
	{
		// Reloads stored values, restores a subset to defaults, then saves. BfToken, WoSID,
		// AidSerial, user ID, agreement version, tutorial progress and the audio, effect and
		// notification toggles keep their stored values.
		m_loaded = false;

		LoadPrefs();

		m_volumeBgm = 100;
		m_volumeSe = 100;
		m_volumeVoice = 100;
		m_SelectedQuestType = OpenQuestType.Normal;
		m_battleToken = string.Empty;
		m_enableNewAgeChangePopUp = 0;
		m_pvpMapSelectLastAge = 0;
		m_homeVoiceLastTimeZone = 0;
		m_MissionNotReceicedCnt = 0;
		m_NextLoginBonusDate = string.Empty;
		m_LastUpdateNewsTime = "2016/07/11 00:00:00";
		m_CoopPasscode = string.Empty;
		m_PvPPasscode = string.Empty;
		m_enableBattleCameraFocus = 1;
		for (int i = 0; i < m_descriptionViewShowFlags.Length; i++)
		{
			m_descriptionViewShowFlags[i] = 1;
		}

		SavePrefs();
	}

	/// <summary>
	///メンバー名リストの作成
	/// </summary>
	public static List<string> DeveloperList()
	{
		// Returns a new list on each call. These names are both the keys of Programer and the raw
		// PlayerPrefs keys used by LoadDeveloperFlag and SaveDeveloperFlag.
		List<string> list = new List<string>();
		list.Add ("developer01");
		list.Add ("developer02");
		list.Add ("developer03");
		list.Add ("developer04");
		list.Add ("developer05");
		list.Add ("developer06");
		list.Add ("developer07");
		list.Add ("developer08");
		list.Add ("developer09");
		list.Add ("developer10");

		// メンテナンス要員
		list.Add ("maintainer01");
		list.Add ("maintainer02");

		return list;
	}

	/// <summary>
	/// 開発者デバッグ用フラグ
	/// </summary>
	public static bool GetDeveloperFlag(string member)
	{
		// Logs an error when called before LoadPrefs, but still reads the dictionary; a name not
		// in DeveloperList throws KeyNotFoundException from the indexer.
		if (!m_loaded) Console.LogError("PlayerPreference not load yet.", true);
		return Programer[member] == 1;
	}

	/// <summary>
	/// 開発者デバッグ用フラグ
	/// </summary>
	public static void SetDeveloperFlag(string member, bool flag)
	{
		// The indexer adds an entry for an unknown name, but SaveDeveloperFlag writes only names
		// from DeveloperList, so such an entry is not persisted. SavePrefs writes the flags only
		// when IsDevelopment is true.
		Programer[member] = flag ? 1 : 0;
		SavePrefs();
	}

	/// <summary>
	/// 各開発者の登録をリセット
	/// </summary>
	static void ClearDeveloperFlag()
	{
		// On first use this creates the dictionary with every listed name at 0. Later calls keep
		// the same instance and zero only the listed names, leaving any other keys as they are.
		if ( Programer == null )
		{
			Programer = new Dictionary<string, int>();
			List<string> developers = DeveloperList();
			foreach (string name in developers)
			{
				Programer.Add(name, 0);
			}
		}
		else
		{
			List<string> developers = DeveloperList();
			foreach (string name in developers)
			{
				Programer[name] = 0;
			}
		}
	}

	/// <summary>
	/// 各開発者の登録状況をロードする
	/// </summary>
	static void LoadDeveloperFlag()
	{
		// リストクリア
		ClearDeveloperFlag();

		// Clearing first guarantees every listed name has an entry. Each is then read from a
		// PlayerPrefs key equal to the name, with 0 as the fallback.
		List<string> developers = DeveloperList();
		foreach (string name in developers)
		{
			Programer[name] = PlayerPrefs.GetInt(name, 0);
		}
	}

	/// <summary>
	/// 各開発者の登録状況を保存する
	/// </summary>
	static void SaveDeveloperFlag()
	{
		List<string> developers = DeveloperList();
		foreach (string name in developers)
		{
			// Every listed name must already be in Programer or the indexer throws; that holds
			// once LoadPrefs has run ClearDeveloperFlag.
			PlayerPrefs.SetInt(name, Programer[name]);
		}
	}
	#endregion
}
