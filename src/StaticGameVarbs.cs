/*
 * Holds game state shared across scenes in static fields: server session data, choices made on one
 * screen and read by the next, and caches such as carried items and asset bundle name lists.
 * Several properties (judge, BattleMode, BattleInObjects and the item formats) keep no value of
 * their own and read and write MultiBattleStaticGameVarbs, so both classes see the same values.
 * The methods reset groups of this state at fixed points (title, battle start, cache clear, app
 * reset). They also build the bundle-name sets needed for battle, home and character details, and
 * write enhancement and evolution results back into CarryItems and CharacterList. Most methods
 * expect CharacterList, CarryItems and PlayerUserStatus to be filled before they are called.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 静的な状態を管理するシングルトン
/// </summary>
public static class StaticGameVarbs
{
#region Bundle
    //! アプリ容量削減用Bundle分割ダウンロード 前回リストアップデートしたか
    public static bool IsBootBundleListUpdate = false;
    //! 端末保存データ引き継ぎ用 入力出力する文字列
    public static string deviceMoveCode = string.Empty;
    //! 端末保存データ引き継ぎ用 文字列を取得した日付
    public static string deviceMoveDate = string.Empty;
    //! 端末保存データ引き継ぎ通常時用 文字列をクリアしたか
    public static int deviceMoveNewClear = 0;
#endregion

#region Login
    //! ユーザ作成で編集したユーザName
    public static string EditedUserName = string.Empty;
#endregion

#region Navigation
    //! ナビゲーションでの時代が押下された値
    public static AgeType SelectAgeData = AgeType.Another;
    //! ナビゲーションでHOMEからMAP画面へ変移したか
    public static bool IsTitleToHome = false;
    //! ナビゲーションで特定のシーンからTITLE画面を通過しBATTLE画面へ変移したか
    public static bool IsTitleToBattle = false;
#endregion

#region Stamina
    // lobbyとmulti room scene以外で持っていられる設定が無いので、staticにしていても良いので現在所持しているstaminaのhandlerを所持しておく
    //! 現在のスタミナ
    public static StaminaHandler MyStamina = null;
#endregion

#region ServerInfo
    //! サーバ停止メンテのためプレイ不可のステータス情報
    public static ServiceStatusData ServiceStatus = null;
#endregion

#region Character
    //! 時代ごとのキャラクター編成
    public static Dictionary<AgeType, List<CharaStatusData>> AgeCharaList = null;
#endregion

#region Tutorial
    //! チュートリアル OnekeyおまかせSkip用の能力イベントを表示したか
    public static bool isTutorialAbility = false;
    //! チュートリアル PandoraBox Skip用のパンドラシーケンス終了イベントを表示したか
    public static bool isTutorialPandoraBox = false;
    //! チュートリアル 戦況把握Skip用のイベントを表示したか
    public static bool isTutorialSight = false;
    //! チュートリアル Skip用のイベントを表示したか
    public static bool isTutorialSkipValid = false;
#endregion

#region Castle
    //! Castle レベルと所持資源上限数リソースダータ
    public static CastleResourceData CastleResource = null;
#endregion

#region UniqueCharacter
    //! ユニークキャラクターの一覧encrypt名称で取得できるキャッシュ
    public static Dictionary<string, CharacterData> UniqueCharacterList = null;
    //! あらかじめソートしたキャラクター一覧
    public static List<int> UniqueCharaSortOrder = null;
#endregion

#region UserStatus
    //! プレイヤー情報
    public static UserStatusData PlayerUserStatus = null;
#endregion

#region Home
    /// <summary>
    /// Read by UpdateCharaHomeWithBundleList for its ModelId and Level, so it must be set before
    /// the home bundle list is built.
    /// </summary>
    public static HomeCastleData HomeCastleStatus = null;

    /// <summary>
    /// Created on first use by MakeCharaIconCache. The key is the icon name, which is also used as
    /// both the bundle name and the asset name inside that bundle.
    /// </summary>
    public static Dictionary<string, Texture2D> CharaIconTexCache = null;

    public static bool InHomeOpenNewsInfo = false;

    //! ホームボイスリスト
    public static List<HomeVoiceData> HomeVoiceList = null;
#endregion

#region LoginBonus
    //! 表示ログインボーナス
    public static LoginBonusData MyLoginBonusData = null;
    //! 押下されたログインボーナスリスト
    public static LoginBonusData GetShowLoginBnsData = null;
    //! ログインボーナス取得モードを保存
    public static LoginBonusData.Mode SendLoginBonusMode = LoginBonusData.Mode.GetOrder;
#endregion

#region Post
    //! プレゼント箱のデータ
    public static PostData MyPostData = null;

    //! プレゼント箱の取得種別
    public static PostData.Type SendGetType;

    //! プレゼント箱の表示種別
    public static PostData.OrderType SendOrderState;

    //! 取得ボタン押下MailId
    public static List<int> SendReciveIdList = null;
    //! 既読ボタン押下MailId
    public static List<int> SendReadIdList = null;
    //! 保護ボタン押下MailId
    public static List<int> SendProtectIdList = null;
    //! 削除ボタン押下MailId
    public static List<int> SendRemoveIdList = null;
    //! 取得結果を返却したMailId
    public static List<int> ResponsedReceivedIdList = null;
    //! 保管上限で取得に失敗したMailId
    public static List<int> ResponsedLimitOverIdList = null;

    //! 受取後に画面遷移するMailId
    public static int SendFollowingMailId = 0;

    //! 受取済みの期間限定ユーザが保持しうる最大数超過をしたMailIdのリスト
    public static HashSet<int> RecivedMailLimitedList = null;
    
    //! 受取済みのみの期間限定ユーザが保持しうる最大数超過をしたMailIdのリスト
    public static bool IsRecivedMailLimited
    {
        // Returns true only when the set exists and holds at least one MailId. Both null and an
        // empty set give false.
        get
        {
            if(RecivedMailLimitedList != null && RecivedMailLimitedList.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
#endregion

#region Mission
    //! ミッション
    public static MissionList MyMissionList = null;
    //! ミッション受け取りNewId
    public static int SendMissionGetRewardId = 0;
    //! ミッション受け取りId
    public static int SendMissionGetRewardUniqueId = 0;
#endregion

#region StageQuest
    //! 選択ステージ時の情報
    public static StageQuestData SelectStageData = null;
    //! ステージ履歴
    public static int StageAfterOrder = 0;
    //! クエスト履歴
    public static Dictionary<int, int> QuestListAfterOrder = null;
    
    public static List<int> QuestUnlockCharaIds = null;

    //! プレイタイプ(マルチ・ソロ)
    public static PlayType NowPlayType
    {
        // When no stage is selected the getter reports Solo, so it can be read before
        // TitleInitStaticParams has run.
        get
        {
            if(SelectStageData == null)
            {
                return PlayType.Solo;
            }
            return SelectStageData.PlayType;
        }
        // The setter writes into SelectStageData, so SelectStageData must already exist. It also
        // keeps BattleMode in step, and BattleMode is stored in MultiBattleStaticGameVarbs.
        set
        {
            SelectStageData.PlayType = value;
            // MultiCoop maps to Multi, MultiPvp to PvP and MultiGvg to GvG. Solo and any other
            // value fall to Single. For example, setting MultiPvp makes IsMultiPlay true and, for
            // a non-host, IsMultiPvPGest true.
            switch(value)
            {
            case PlayType.MultiCoop:
                BattleMode = global::BattleMode.Multi;
                break;
            case PlayType.MultiPvp:
                BattleMode = global::BattleMode.PvP;
                break;
            case PlayType.MultiGvg:
                BattleMode = global::BattleMode.GvG;
                break;
            default:
                BattleMode = global::BattleMode.Single;
                break;
            }
        }
    }
#endregion
    
#region Character
    /// <summary>
    /// Index order matters: AsyncCharaDetailsBundleNames and CreateAsyncAttachWeaponBundleNames
    /// build one entry per position here, and UpdateCharaDetailWithBundleList later replaces
    /// entries by that same index. Characters are matched to items through Chara.Id against
    /// ItemData.EquipId.
    /// </summary>
    public static List<CharaStatusData> CharacterList = null;
    public static Dictionary<int, CharaResourceData> CharacterResourceDict = null;
    public static List<int> SelectCharaIds = null;
#endregion

#region Multi
    //! マルチプレイの一連でホストか
    public static bool IsMultiPlayerHost = false;
    //! マルチプレイの一連でsendしないdata
    public static MultiSendData MyMultiSendData = null;
    //! マルチプレイの見届け人用で入手した一連のクエスト情報
    public static StageQuestData HostQuestData = null;
    //! マルチ時のユーザ情報
    public static List<Dictionary<string, object>> MultiPlayUserList = null;
    //! マルチ時の部屋パスコード
    public static Dictionary<PlayType, string> MultiPasscodeDict = null;
#endregion

#region Helper
    //! ヘルパー時のキャラリスト
    public static List<CharaStatusData> HelperList;
#endregion

#region BattleChara
    //! 戦闘中のプレイヤーキャラクター情報
    public static List<CharaStatusData> BattleInPlayerCharaList = null;
#endregion
    
#region CharaDetails
    public static string CharaDetailsBgId;
    public static int SelectCharaId = 0;         //! 選択できているCharaData.Id
    /// <summary>
    /// DetailToEvoEnhancedItemData uses this value to choose whether the costume or the weapon
    /// dictionary of CarryItems is searched. Other tabs make it return null.
    /// </summary>
    public static STATUS_TAB_TYPE SelectCharaDetailTabType; //! キャラ詳細のタブ
    public static bool IsCharaDetailTransition = false;
#endregion

#region ReadyToBattle
    //! スキル指示リスト
    public static Dictionary<string, int> SendSetSkill = null;
#endregion

#region Battle
    //! ルール：降参・リタイア初期値
    public static int fGiveUp;
    //! ルール：チェックメイト発動可能？
    public static bool fEnableCheckmate;
    //! バトルプレイ時間(秒)
    public static float BattlePlayTime;
    //! 基本攻撃属性リスト
    public static List<EffectFormat> DefEffectList = null;
    //! 特殊攻撃属性リスト
    public static Dictionary<string, int> AddEffectList = null;
    //! 戦闘終了時戦果情報
    public static BattleScoreData BattleScore = null;
    //! コンティニュー情報
    public static BattleContinueData BattleContinue = null;
    //! 好きマーク
    public static HashSet<string> BattleNice = null;
    //! ステージミッション情報
    public static BattleMissionData BattleMission = null;
    //! リザルト表示情報
    public static ResultsData ResultsInfo = null;
    //! マルチプレイ時の初入室ボーナス情報
    public static List<MultiFirstMemberData> FirstMemberBonusList = null;

    //! 勝敗
    public static BattleJudge judge
    {
        // No backing field here. The value lives in MultiBattleStaticGameVarbs.judge, and
        // InitJudge resets it through this property.
        get { return MultiBattleStaticGameVarbs.judge; }
        set { MultiBattleStaticGameVarbs.judge = value; }
    }
    /// <summary>
    /// Unlike judge, these three are plain auto-properties stored in this class. Nothing in this
    /// class resets them.
    /// </summary>
    public static JudgeType judgeType { get; set; }
    public static JudgeRank judgeRank { get; set; }
    public static string ViewMapId { get; set; }
#endregion

#region CharacterSelect
    //! キャラ変更できる状態か
    public static bool IsCastleChange = false;
#endregion

#region Equipment
    //! 装備更新した対象者id
    public static int SelectEquipCharaId = 0;
    //! 装備画面で選択されている所持品
    public static ItemData SelectItem = null;
    //! 強化情報
    public static EnhancementParam EnhancementStatus = null;
    //! 強化対象素材装備品リスト
    public static List<ItemData> SelectMaterialItemList = null;
    //! 強化後
    public static ItemData EnhancedItem = null;
    //! 強化シミュレート後情報
    public static EnhancementSimulationParam EnhancementSimulation = null;
    //! 進化画面で選択されている所持品
    public static ItemData EvolutionItem = null;
    //! 進化素材
    public static EvoMaterialData SelectEvoMaterialItem = null;
    //! 装備売却時の入手金額
    public static int BoxSaleGold = 0;
#endregion

#region ChangeWeapon
    public static int ChangeEquipmentLastPage = -1;
    public static string EquipItemOverSceneName = string.Empty;
#endregion

#region Gacha
    //! ガチャ一覧
    public static List<GachaData> GachaList = null;
    //! ガチャボタンを押したガチャId
    public static int GachaSendButtonId = 0;
    //! ガチャ科演出に使うガチャ結果
    public static List<ItemData> GachaResultList = null;
    //! BfF-441で属性を追加したため、IDだけでは使えないマスタを引くための変数(引くIDとしては使わないこと)
    public static int GachaSelectedId = 0;
    //! ガチャ結果
    public static int GachaSendAfterId = 0;
    //! ガチャを引く時に送るデータ
    public static GachaProvideData GachaProvideData = null;
#endregion

#region Shop
    //! ショップ一覧
    public static ShopData ShopData = null;

    //! ショップ購入時の送信値
    public static int ShopBuySendId = 0;

    //! ストア種別
    public static ShopData.CurrencyType SelectCurrency;

    //! ショップ購入結果
    public static ShopBuyInfo ShopBuyFinishInfo = null;
#endregion

#region Rubyshop
    //! 課金宝石表示用リスト
    public static List<RubyData> RubyDataList = null;
    //! 生int.MaxGA内課金データ
    public static UserBillingData UserBillingData = null;
    //! クロスプラットフォームリンクIDを保存しておく
    public static string OutsideUrl = string.Empty;
    //! キャンペーンコードを入力する時に使うフィールド
    public static string InputCampaignCode = string.Empty;

    //! IOSProduct一覧
    public static PurchaseiOSProcutData IOSProductData = null;
    //! Android一覧
    public static PurchaseAndroidProductData AndroidProductData = null;
    //! 購入済みの課金アイテム情報
    public static List<VerifiedReceiptData> VerifiedReceiptData = null;
    //! 課金ショップ一覧
    public static RubyShopData RubyShopData = null;
    //! Android Google認証公開鍵
    public static string AndroidPublicKey;
#endregion

#region Warehouse
    //! 格納拡張一覧
    public static List<ExpansionWarehouseData> WarehouseList = null;

    public static int OldUserRuby;
#endregion

#region Purchase
    //! 直近の課金エラー情報
    public static string LastPurchaseErrorCode;
#endregion

#region Loader
    //! ホーム画面で使用するバンドル
    public static Dictionary<string, int> homeBundleNameList = null;
    //! 戦闘で使用するバンドル(背景・壁オブジェの共通以外)
    public static Dictionary<string, int> TitleToBattleBaseBundleList = null;
    //! 戦闘で使用するバンドル(非同期ロード時)
    public static List<Dictionary<string, int>> AsyncCharaDetailsBundleNames = null;
    /// <summary>
    /// Each list holds one bundle-name dictionary per load group. AsyncBattleIdBundleNames uses
    /// sets instead, the same shape that MakeBattleBundleList returns.
    /// </summary>
    public static List<Dictionary<string, int>> AsyncHelperBundleNames = null;
    public static List<Dictionary<string, int>> AsyncLastSendBundleNames = null;
    public static List<Dictionary<string, int>> AsyncMultiRoomBundleNames = null;
    public static List<HashSet<string>> AsyncBattleIdBundleNames = null;
    public static List<Dictionary<string, int>> AsyncResultBundleNames = null;
    //! 在庫にあるアイテムIconの共通バンドル
    public static Dictionary<string, int> ItemBundleNameList = null;
#endregion

#region Chance
    public static ChanceTimeData ChanceTime;
#endregion

#region PlayTime
    public static DateTime? UpdateNewsTime;
    //! 連続プレイ時間計測 開始日時
    public static DateTime? OneLaunchPlayTime;
    //! 連続プレイ時間(秒)
    public static int OneLaunchPlaySeconds;
#endregion

#region Battle Multi
    public static int DebugAddRubyNum = 0;

    public static int DebugRubyState = 0;
    //! 必殺音声の種類
    public static int AttackPatternNo = 1;
    //! どのチームが勝利したか
    public static BattleSide LastWinSide = BattleSide.Unknown;
    //! バトルモード
    public static BattleMode BattleMode 
    {
        // A forwarding property: a value assigned here (including through the NowPlayType setter)
        // is what MultiBattleStaticGameVarbs.BattleMode returns.
        get { return MultiBattleStaticGameVarbs.BattleMode; } 
        set { MultiBattleStaticGameVarbs.BattleMode = value; }
    }
    //! マルチプレイ(PvP除く)のときTrue
    public static bool IsMultiPlay
    {
        // True for BattleMode Multi or PvP. GvG and Single give false.
        get { return BattleMode == global::BattleMode.Multi ||
                     BattleMode == global::BattleMode.PvP;
        }
    }
    //! マルチプレイのとき、かつホスト以外trueになるプロパティ
    /// <summary>
    /// Determines whether this instance is multi pv p gest.
    /// </summary>
    public static bool IsMultiPvPGest
    {
        get
        {
            // True only in PvP mode when this client is not the host. Cooperative guests are
            // detected separately by IsMultiCoopGest, which reads SelectStageData.PlayType instead
            // of BattleMode.
            if(StaticGameVarbs.BattleMode == global::BattleMode.PvP && StaticGameVarbs.IsMultiPlayerHost == false)
            { 
                return true;
            }
            return false;
        }
    }
    
    public static string SelectedMultiLobbyName{ get; set;}

    public static string SelectedMultiRoomName{ get; set;}
    
    /// <summary>
    /// Like judge and BattleMode, this and the two item-format dictionaries below store nothing
    /// here. Reads and writes go to MultiBattleStaticGameVarbs, so battle code on either side sees
    /// the same object.
    /// </summary>
    public static BattleData BattleInObjects 
    {
        get { return MultiBattleStaticGameVarbs.BattleInObjects; } 
        set { MultiBattleStaticGameVarbs.BattleInObjects = value; }
    }
    
    public static Dictionary<int, RubyItemData> RubyItemFormat
    {
        get { return MultiBattleStaticGameVarbs.RubyItemFormat; } 
        set { MultiBattleStaticGameVarbs.RubyItemFormat = value; }
    }
    
    public static Dictionary<int, GoldItemData> GoldItemFormat
    {
        get { return MultiBattleStaticGameVarbs.GoldItemFormat; } 
        set { MultiBattleStaticGameVarbs.GoldItemFormat = value; }
    }
#endregion
    
#region Sorting
    //! 直近参照種類
    public static FilterCategory FilCategory{ get; set; }
    public static SortCategory SoCategory{ get; set; }
    public static bool IsEquippedItemWithFrontOfList{ get; set; }
    
    /// <summary> ソート昇順・降順 </summary>
    public static ListOrder ListOrderType { get; set; }
    
    /// <summary> ソート・フィルタ画面へ遷移するときの、今が何画面かを把握するために必要 </summary>
    public static ItemListType ItListType { get; set; }
    
    /// <summary> 装備強化のソートフィルタ画面かどうか。その他ソートフィルタにこのEnumTypeを使わないように注意 </summary>
    public static SortMenuBaseUI.SortMenuType SortMenuType { get; set; }

    /// <summary> 装備品ソートフィルタ画面で、どのScene名から来たかを判定するのに利用 </summary>
    public static SortFilterSeveSceneCategory FilSoSeveSceneName { get; set;}
#endregion

#region CarryLibraryItem
    /// <summary>
    /// The outer key is the item type and the inner key is CarryId. DetailToEvoEnhancedItemData,
    /// UpdateEnhancedCarryItems, RemoveCarryItem and NumCarryItem index by type directly, so a
    /// dictionary must exist for Weapon and Costume before they run.
    /// </summary>
    public static Dictionary<ItemType, Dictionary<int, ItemData>> CarryItems { get; set; }
    public static Dictionary<ItemType, Dictionary<int, ItemData>> LockCarryItems { get; set; }
    public static Dictionary<ItemType, Dictionary<int, ItemData>> LibraryItems { get; set; }
    public static Dictionary<ItemType, Dictionary<int, int>> NewGetItems { get; set; }
    
    /// <summary>
    /// Keyed by the integer material id. UpdateEvolutionCarryItems parses the string keys of
    /// ItemData.EvoCondition into these ints and subtracts from CarryNum.
    /// </summary>
    public static Dictionary<int, EvoMaterialData> CarryEvoMaterialItems { get; set; }
#endregion

#region Achievement
    /// <summary>
    /// Counts missions in State Clear across the limited and normal lists and saves that count to
    /// PlayerPreference.
    /// </summary>
    public static int NotReceiveMissionRewardCount()
    {
        int count = 0;

        // BfS-8358 ミッションデータが存在しない場合はプレイヤー情報に保存した進行中ミッションの数を返す
        if(MyMissionList == null ||
           MyMissionList.LimitedList == null ||
           MyMissionList.NormalList == null)
        {
            // Without loaded mission data, the count saved by the last successful run is returned.
            // It can be stale, but it avoids a server dependency.
            return PlayerPreference.MissionNotReceicedCnt;
        }

        int n = 0;

        n = MyMissionList.LimitedList.Count;
        // For example, 2 cleared limited missions and 3 cleared normal ones give 5. Missions in
        // any other state are not counted.
        for(int i = 0; i < n; ++i)
        {
            if(MyMissionList.LimitedList[i].State == MissionState.Clear)
            {
                ++count;
            }
        }
        
        n = MyMissionList.NormalList.Count;
        for(int i = 0; i < n; ++i)
        {
            if(MyMissionList.NormalList[i].State == MissionState.Clear)
            {
                ++count;
            }
        }
        
        // Saving here is what gives the fallback path above a value on later calls.
        PlayerPreference.MissionNotReceicedCnt = count;

        return count;
    }
#endregion

#region Title
    public static string nameEntryData = string.Empty;
#endregion

#region Battle
    public static string InBattleToken = string.Empty;
#endregion

    /// <summary>
    /// T変数の初期化を行う
    /// </summary>
    public static void TitleInitStaticParams()
    {
        // ステージクエストの初期化
        SelectStageData = new StageQuestData();
        // PlayerUserStatus must be loaded before this runs, because the default age is taken from
        // the player's own age.
        SelectStageData.Age = PlayerUserStatus.MyAge;
        SelectStageData.StageId = 0;
        SelectStageData.Difficulty = QuestDifficulty.Normal;
        SelectStageData.EventId = 0;
        SelectStageData.EventDifficulty = QuestDifficulty.Normal;
        SelectStageData.OpenQuestType = PlayerPreference.SelectedQuestType;

        // チュートリアル後なら、保存情報を取得する
        if(Tutorial.isEnd)
        {
            // Saved selections are used only after the tutorial. A null result means nothing was
            // saved, and the defaults set above stay in place. NowPlayType is assigned only after
            // SelectStageData exists, because its setter writes into that object.
            StageQuestData userQuestData = UserSelectStageData.LoadInSelectStage();
            if(userQuestData != null)
            {
                SelectStageData.Age = userQuestData.Age;
                SelectStageData.StageId = userQuestData.StageId;
                SelectStageData.Difficulty = userQuestData.Difficulty;
                SelectStageData.EventId = userQuestData.EventId;
                SelectStageData.EventDifficulty = userQuestData.EventDifficulty;
                // OpenQuestType comes from the preference in both branches, not from the saved
                // stage data.
                SelectStageData.OpenQuestType = PlayerPreference.SelectedQuestType;
            }
        }

        // プレイタイプ(マルチ・ソロ)
        NowPlayType = PlayType.Solo;

        // マルチ場合のパスコード初期化
        MultiPasscodeDict = new Dictionary<PlayType, string>() { { PlayType.MultiCoop, string.Empty }, { PlayType.MultiPvp, string.Empty } };
    }

    /// <summary>
    /// マスタのキャッシュ削除
    /// </summary>
    public static void MasterCacheClear(Action finishCallback = null)
    {
        // Drops every master table cache so the next read reloads from the JSON database. That
        // database is deleted below as well, so stale masters are not reread.
        WeaponMaster.CacheClear();
        UnitMaster.CacheClear();
        CostumeMaster.CacheClear();
        SkillMaster.CacheClear();
        EvoMaterialsMaster.CacheClear();
        MissionMaster.CacheClear();
        // The enhancement master keeps three separate caches (level/exp pairs, cost, growth
        // formula), and each is cleared on its own.
        EnhancementMaster.LvExpPairTableCacheClear();
        EnhancementMaster.CostTableCacheClear();
        EnhancementMaster.GrowthFormulaTableCacheClear();
        StageMaster.CacheClear();
        QuestListMaster.CacheClear();
        // These derived orderings come from the stage and quest masters cleared just above, so
        // they are reset together with them.
        StageAfterOrder = 0;
        QuestListAfterOrder = null;
        PvP.BattleRankMaster.CacheClear();

        // ゲート精算時はJsonのキャッシュもクリアする。(Json変更対策)
        JsonDbFiler.DeleteDBAll(finishCallback);

        // ゲートで再ダウンロード対象で、キャッシュされているTextureがある場合は、削除する。
        StaticImageLoaderCache.ClearTexDict();

        // Records the cache clear in the page-view counter after the clears have been started.
        // JsonDbFiler reports completion only through finishCallback.
        PvCountSetter.SetIncrement(PvCountTypes.CacheClear);
    }

    /// <summary>
    /// ゲートなど起動しなおしたほうが良いなら、アプリを再起動したような状態を作る
    /// </summary>
    public static void AppReset()
    {
        // チュートリアルのリセット
        Tutorial.Reset();
        
        // 固定前面画面を削除
        Toolbox.Get<GarbezaScreenManager>().RemovePanelAllObjectDestroy(GarbezaScreenManager.Layer.FrontGUI);
        // 固定UIを削除
        Toolbox.Get<GarbezaScreenManager>().RemovePanelAllObjectDestroy(GarbezaScreenManager.Layer.GUI);
        
        // ユーザ情報を削除。この後保存して、データをクリアし、再起動する。
        PlayerPreference.AppReset();
        // User-data JSON is deleted without a completion callback. The default files are then
        // recreated at once so the restarted app finds valid user data.
        JsonDbFiler.DeleteUDAll(null);
        UserSelectStageData.DefaultCreate();
        UserSelectCharaData.DefaultCreate();
        SortFilterLoadSave.CreateSortFilterInitialData();
        MissionMaster.InitializeUserUnlockData();

        // 表示ログインボーナスデータ
        GetShowLoginBnsData = null;

        // The same stage and quest cache reset as in MasterCacheClear, repeated here because
        // AppReset does not call that method.
        StageMaster.CacheClear();
        QuestListMaster.CacheClear();
        StageAfterOrder = 0;
        QuestListAfterOrder = null;
        
        // prepare battle
        OneLaunchPlayTime = null;
        
        // キャラクター情報をクリア
        CharaResourceData.CacheGameObjDestroy();
        // Castleの情報をクリア
        CastleResourceData.CacheGameObjDestroy();
        
        // 音声音楽設定初期化
        Toolbox.Get<SoundManager>().SetVolume(SoundCategory.SE, 100);
        // All three sound categories (SE, BGM, Voice) return to volume 100, as on a fresh install.
        Toolbox.Get<SoundManager>().SetVolume(SoundCategory.BGM, 100);
        Toolbox.Get<SoundManager>().SetVolume(SoundCategory.Voice, 100);
        
        // 説明画面遷移記録もリセット
        Toolbox.Get<DescriptionViewManager>().ResetShowedView();
        
        // 音楽停止(必要なバンドルを削除する前に)
        Toolbox.Get<SoundManager>().StopBgm((Action)null);

        // アプリ再起動
        SoftwareResetter.SoftwareReset();
    }

    /// <summary>
    /// 戦闘領域クリア
    /// </summary>
    public static void InitBattleStatic()
    {
        // Resets per-battle values before a battle starts. BattleScore is rebuilt each time, so
        // scores from the previous battle never carry over.
        BattlePlayTime = 0;
        BattleScore = new BattleScoreData();
        BattleScore.DropPickupIds = new List<int>();

        // An existing BattleContinue is kept, so continue state survives from one battle attempt
        // to the next. It is built with defaults only when absent.
        if(BattleContinue == null)
        {
            BattleContinue = new BattleContinueData();
            BattleContinue.DropPickupIds = new Dictionary<int, int>();
            BattleContinue.IsContinued = false;
            BattleContinue.EnemyCastleHp = 0;
        }

        // In PvP the continued flag is always cleared, even when BattleContinue was kept from an
        // earlier attempt.
        if(NowPlayType == PlayType.MultiPvp && BattleContinue != null)
        {
            BattleContinue.IsContinued = false;
        }

        // A fresh set each battle, so marks are counted per battle.
        BattleNice = new HashSet<string>();
        
        // Resets the judge and rule flags last, after the score and continue data are ready.
        InitJudge();
    }

    /// <summary>
    /// マルチ プレイヤー見届け側判定
    /// </summary>
    /// <returns><c>true</c> if this instance is multi coop gest; otherwise, <c>false</c>.</returns>
    public static bool IsMultiCoopGest()
    {
        // With no selected stage this cannot be a cooperative guest, so false is returned instead
        // of reading PlayType.
        if (SelectStageData == null) return false;

        //マルチ協力、かつ、部屋作成側以外trueになるように仕様変更
        if (   SelectStageData.PlayType == PlayType.MultiCoop && StaticGameVarbs.IsMultiPlayerHost == false)
        {
            return true;
        }
     
        return false;
    }

    /// <summary>
    /// バトルタイム セット
    /// だけどアプリに来る時点で計算にするのも手
    /// </summary>
    public static void SetClearTime()
    {
        // Copies the accumulated play time into the score. BattleScore must exist, which
        // InitBattleStatic ensures.
        BattleScore.ClearTimeSec = BattlePlayTime;
        BattleConsole.LogWarning("CLEAR TimeSec = " + BattleScore.ClearTimeSec);
    }
    
    /// <summary>
    /// Overload that takes the time from the caller instead of BattlePlayTime.
    /// </summary>
    public static void SetClearTime(float clearTime)
    {
        BattleScore.ClearTimeSec = clearTime;
        BattleConsole.LogWarning("CLEAR TimeSec = " + BattleScore.ClearTimeSec);

    }

    /// <summary>
    /// 勝敗初期化
    /// </summary>
    public static void InitJudge()
    {
        // Goes through the forwarding property, so MultiBattleStaticGameVarbs.judge is also reset
        // to None.
        judge = BattleJudge.None;
        LastWinSide = BattleSide.Unknown;

        fGiveUp = 0;
        // Rules return to their defaults: give-up counter 0 and checkmate allowed.
        fEnableCheckmate = true;
    }

    /// <summary>
    /// 静的変数全クリア
    /// </summary>
    public static void AllClear()
    {
    }


    /// <summary>
    /// 戦闘時のBundle検索リスト作成(マップ用)
    /// </summary>
    /// <param name="a_mapData">BattleFieldMapData</param>
    /// <returns>Bundle名一覧</returns>
    private static HashSet<string> MakeBattleBundleListMap(BattleFieldMapData a_mapData)
    {
        // Builds the set for the map and its fixed objects. Using a HashSet means a name shared by
        // two sources is loaded only once.
        HashSet<string> bundleNameList = new HashSet<string>();

        // 外部から変更されない情報を追加
        bundleNameList.Add("eff_tex");                      // effect参照テクスチャ
        // DefEffectList must be filled before a battle bundle list is built.
        foreach (var effect in DefEffectList)
        {
            bundleNameList.Add(effect.ModelId);             // 基本攻撃属性エフェクト
        }

        // BattleFieldData から
        bundleNameList.Add(a_mapData.ModelId);              // マップオブジェクト
        // Variant bundle names are formed by suffixing the model id. For a map model "X", the mask
        // bundle is "X_m".
        bundleNameList.Add(a_mapData.ModelId + "_m");       // マップオブジェクトマスク
        bundleNameList.Add(a_mapData.RouteAssetId);         // プレイヤー移動可能箇所
        bundleNameList.Add(a_mapData.GridAssetId);          // ユニットの配置されている場所
        bundleNameList.Add(a_mapData.HeartModelId);         // 城のハートアイコン
        bundleNameList.Add(a_mapData.ItemBoxModelId);       // 宝箱
        // For an item box model "B", this adds "B_1_tex", "B_2_tex" and "B_open" alongside "B"
        // itself.
        bundleNameList.Add(a_mapData.ItemBoxModelId + "_1_tex"); // DisableフォントColor
        bundleNameList.Add(a_mapData.ItemBoxModelId + "_2_tex"); // EnableフォントColor
        bundleNameList.Add(a_mapData.ItemBoxModelId + "_open");  // 開エフェクト(既存モデルなら不要になる)
        bundleNameList.Add(a_mapData.PandoraBoxModelId);    // パンドラの箱

        // main.unity, _tutorial で利用するbundle
        bundleNameList.Add("shadow");                       // 円形影
        bundleNameList.Add("box_idle");                     // box_idle
        bundleNameList.Add("gatagata_loop");                // gatagata_loop
        bundleNameList.Add("open_bad");                     // open_bad
        bundleNameList.Add("open_good");                    // open_good
        bundleNameList.Add("tap_reaction");                 // tap_reaction

        // field 毎のエフェクト
        AddStageEffectBundle(a_mapData.ModelId);

        // The stage effect step above writes into AddEffectList, not into this set. Those names
        // reach the load list through MakeBattleBundleListCharacter, which unions
        // AddEffectList.Keys, so the map must be processed before the characters.
        return bundleNameList;
    }

    /// <summary>
    /// 戦闘時のBundle検索リスト作成(城ハート用)
    /// </summary>
    /// <param name="a_side">BattleSide</param>
    /// <param name="a_sideData">BattleField用のSide情報</param>
    /// <returns>Bundle名一覧</returns>
    private static HashSet<string> MakeBattleBundleListMapSide(BattleSide a_side, BattleSideInObjectData a_sideData)
    {
        // Builds the castle and heart bundles for one side, using the castle's level as well as
        // its model ids.
        HashSet<string> bundleNameList = new HashSet<string>();
        
        string castleId = a_sideData.Castle.ModelId;
        int level = a_sideData.Castle.Level;
        string heartId = a_sideData.Heart.ModelId;
        // Only the keys of the returned dictionary are used. Its int values are ignored here.
        Dictionary<string, int> resouceList = Toolbox.Get<ModelCreator>().GetBattleObjectBundleNames(a_side, level, castleId, heartId);
        
        bundleNameList.UnionWith(resouceList.Keys);

        return bundleNameList;
    }

    /// <summary>
    /// 戦闘時のBundle検索リスト作成(キャラクター用)
    /// </summary>
    /// <param name="a_side">BattleSide</param>
    /// <param name="a_characters">BattleFieldFormatData.Characters</param>
    /// <returns>Bundle名一覧</returns>
    private static HashSet<string> MakeBattleBundleListCharacter(BattleSide a_side, List<CharaStatusData> a_characters)
    {
        // Collects every bundle one side's characters need: model, costume, weapon, unit, attack
        // effects, skill and common battle assets.
        HashSet<string> bundleNameList = new HashSet<string>();

        foreach (CharaStatusData characterData in a_characters)
        {
            string charaId  = characterData.Chara.ModelId;
            string costumeId       = characterData.Costume.ModelId;
            string weaponId = characterData.Weapon.ModelId;
            string unitId   = characterData.Unit.ModelId;
            string unitIconId = characterData.Unit.IconId;

            // Added once per character, but the set keeps it once.
            bundleNameList.Add("shadow");

            // LoadAnimType.All is requested for battle. Details and home screens ask for smaller
            // animation sets.
            Dictionary<string, int> resouceList = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(charaId, costumeId, weaponId, LoadAnimType.All);
            bundleNameList.UnionWith(resouceList.Keys);

            resouceList = Toolbox.Get<ModelCreator>().GetUnitBundleNames(a_side, unitId, false);
            bundleNameList.UnionWith(resouceList.Keys);

            string newAtkEffectId  = characterData.Weapon.AtkEffectId;
            string newWepEffectId  = characterData.Unit.AtkEffectId;
            string newSelfEffectId = characterData.Unit.SelfEffectId;
            resouceList = Toolbox.Get<ModelCreator>().GetAddEffectBundleNames(newAtkEffectId, newWepEffectId, newSelfEffectId);
            bundleNameList.UnionWith(resouceList.Keys);

            // Characters without a skill skip the skill bundles. Chara, Costume, Weapon and Unit
            // are read without checks and must be present.
            if(characterData.Skill != null)
            {
                resouceList = Toolbox.Get<ModelCreator>().GetSkillBundleNames(characterData.Skill, charaId);
                bundleNameList.UnionWith(resouceList.Keys);
            }

            resouceList = Toolbox.Get<ModelCreator>().GetBattleCommonBundleNames(a_side, charaId);
            bundleNameList.UnionWith(resouceList.Keys);

            // Unit icons are loaded only for the player's side.
            if(a_side == BattleSide.Player)
            {
                bundleNameList.Add(unitIconId);
            }
        }

        // 該当フィールドの全キャラ分の攻撃属性エフェクト
        bundleNameList.UnionWith(AddEffectList.Keys);

        // AddEffectList.Keys are added to both the player and the enemy set, so stage effects
        // added by AddStageEffectBundle end up in each.
        return bundleNameList;
    }

    /// <summary>
    /// 戦闘時のBundle検索リスト作成
    /// </summary>
    /// <returns>Bundle名一覧リスト</returns>
    public static List<HashSet<string>> MakeBattleBundleList(BattleData a_battleData)
    {
        // The result always has three sets in this order: index 0 is the map plus both castles,
        // index 1 is the player characters, index 2 is the enemy characters.
        List<HashSet<string>> bundleNameLists = new List<HashSet<string>>();
        HashSet<string> bundleNames;

        BattleFieldMapData  mapData  = a_battleData.Map;
        BattleSideInObjectData playerData = a_battleData.Player;
        BattleSideInObjectData enemyData  = a_battleData.Enemys;

        bundleNames = MakeBattleBundleListMap(mapData);
        // The two castle sets are merged into the map set, not kept as separate list entries.
        bundleNames.UnionWith(MakeBattleBundleListMapSide(BattleSide.Player, playerData));
        bundleNames.UnionWith(MakeBattleBundleListMapSide(BattleSide.Enemys, enemyData));

        bundleNameLists.Add(bundleNames);

        // The map set is built first so that stage effects are already in AddEffectList when the
        // character sets read it.
        bundleNameLists.Add(MakeBattleBundleListCharacter(BattleSide.Player, playerData.Characters));
        bundleNameLists.Add(MakeBattleBundleListCharacter(BattleSide.Enemys, enemyData.Characters));

        return bundleNameLists;
    }

    /// <summary>
    /// キャラクター名からutilsモジュールにキャラクターアイコンTextureのキャッシュを作る
    /// </summary>
    /// <param name="iconName">キャラクターアイコン名</param>
    public static bool MakeCharaIconCache(string iconName)
    {
        // Returns false when the bundle named iconName is not loaded, and the cache is left
        // unchanged. On success any existing entry for that name is overwritten.
        bool result = false;
            
        if(CharaIconTexCache == null)
        {
            CharaIconTexCache = new Dictionary<string, Texture2D>();
        }

        AssetBundle bundle = Toolbox.Get<AssetBundleManager>().GetBundle(iconName);
        if(bundle != null)
        {
            CharaIconTexCache[iconName] = bundle.LoadAsset<Texture2D>(iconName);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 渡されたBundleListにもう一つBundleListを合成する
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="mergeDict"></param>
    public static void MergedBundleNameList(ref Dictionary<string, int> dict , Dictionary<string, int> mergeDict )
    {
        // Replaces dict with a new dictionary. Because Concat puts dict first, its value wins on
        // duplicate keys. For example {a:1} merged with {a:2, b:3} gives {a:1, b:3}. Neither
        // argument may be null, since Concat throws on a null source.
        dict = dict.Concat(mergeDict).GroupBy(d => d.Key)
                        .ToDictionary(d => d.Key, d => d.First().Value);
    }
    /// <summary>
    /// 渡されたBundleListをマージして返す
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="mergeDict"></param>
    public static  Dictionary<string, int> BondMergedBundleNameList( Dictionary<string, int> dict , Dictionary<string, int> mergeDict )
    {
        // Same merge as MergedBundleNameList, but the result is returned and neither input is
        // changed.
        return dict.Concat(mergeDict).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
    }

    /// <summary>
    /// BundleNameListをログに出す
    /// </summary>
    /// <param name="bundleNameList"></param>
    public static void LogBundleNames(Dictionary<string, int> bundleNameList)
    {
        // Logs one line per key with its position. The values are not written.
        string[] keys = bundleNameList.Keys.ToArray();
        for (int i = 0; i < keys.Length; i++)
        {
            Console.Log("LogBundleNames BundleNameList[" + i + "] = " + keys[i]);
        }
    }

    /// <summary>
    /// 装備画面のアイテムを詳細画面のバンドルリストに変換
    /// </summary>
    /// <returns>目的のバンドルが含まれる装備品Item</returns>
    public static ItemData DetailToEvoEnhancedItemData()
    {
        // Finds the carried costume or weapon equipped by the selected character, and seeds
        // SelectItem and EnhancedItem from it when they are empty.
        if(SelectCharaId == 0)
        {
            // MEMO : 装備獲得画面からCharaDetailへ遷移した時は，
            //        切替終了時にキャラのTransformオブジェクトが存在しない為，
            //        切替処理で何もしない様にする。
            return null;
        }

        ItemData removeItem = null;
        // A value no tab maps to. The switch overwrites it on every path that continues.
        ItemType itemType = ItemType.Length;

        switch(SelectCharaDetailTabType)
        {
        case STATUS_TAB_TYPE.COSTUME:
            itemType = ItemType.Costume;
            break;
        case STATUS_TAB_TYPE.WEAPON:
            itemType = ItemType.Weapon;
            break;
        default:
            Console.LogWarning("Not SelectCharaDetailTabType");
            return null;
        }

        // The keys are copied first, then the first carried item whose EquipId equals
        // SelectEquipCharaId is taken. The search uses SelectEquipCharaId, not SelectCharaId,
        // which is only checked for zero above.
        int[] carryCarryIds = CarryItems[itemType].Keys.ToArray();
        for(int i = 0; i < carryCarryIds.Length; i++)
        {
            if(CarryItems[itemType][carryCarryIds[i]].EquipId == SelectEquipCharaId)
            {
                removeItem = CarryItems[itemType][carryCarryIds[i]];
                break;
            }
        }
        if(removeItem == null)
        {
            return null;
        }
        // EnhancedItem gets a new ItemData built from the found item, while SelectItem refers to
        // the found item itself. Values already set are not replaced.
        if(EnhancedItem == null)
        {
            EnhancedItem = new ItemData(removeItem);
        }
        if(SelectItem == null)
        {
            SelectItem = removeItem;
        }

        return removeItem;
    }
    
    /// <summary>
    /// Applies a changed weapon/unit or costume to every CharacterList entry whose Chara.Id equals
    /// the item's EquipId. Other item types change nothing.
    /// </summary>
    public static void UpdateCharacterData(ItemData data)
    {
        if(CharacterList == null)
        {
            return;
        }

        for(int i = 0; i < CharacterList.Count; i++)
        {
            if(CharacterList[i].Chara.Id == data.EquipId)
            {
                switch(data.Type)
                {
                case ItemType.Weapon:
                    if(CharacterList[i].Weapon == null)
                    {
                        // Inside the switch, continue moves on to the next character in the for
                        // loop.
                        continue; // 無いと進化タブから戻った時に落ちる
                    }
                    CharacterList[i].UpdateWepUnit(data.Weapon, data.Unit);
                    break;
                case ItemType.Costume:
                    CharacterList[i].UpdateCostume(data.Costume);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// CharaDetails用のバンドルリストの成形
    /// </summary>
    /// <param name="changeItemData">変更された装備Item</param>
    public static void UpdateCharaDetailWithBundleList(ItemData changeItemData, int charaId)
    {
        // On the first call the list is built for every character. On later calls only the entry
        // for charaId is rebuilt, in place by index.
        bool isCreate = false;
        if(AsyncCharaDetailsBundleNames == null)
        {
            AsyncCharaDetailsBundleNames = new List<Dictionary<string, int>>();
            isCreate = true;
        }

        if(CharacterList != null && AsyncCharaDetailsBundleNames != null)
        {
            for(int i = 0; i < CharacterList.Count; i++)
            {
                // Later calls skip other characters, so their entries keep the bundle names from
                // the previous build.
                if(!isCreate && CharacterList[i].Chara.Id != charaId)
                {
                    // 新規作成でない場合は、指定されたキャラだけ作成すればいい
                    continue;
                }

                // Characters with no weapon are skipped. On a first build an empty entry is added
                // for them so the list stays matched to CharacterList by index.
                if(CharacterList[i].Weapon == null)
                {
                    // CharacterList[i].Weapon が設定されていないと進化到達タブから戻った時に落ちる。
                    if(isCreate)
                    {
                        AsyncCharaDetailsBundleNames.Add(new Dictionary<string, int>());
                    }
                    continue;
                }
                // The changed item is applied to the character before its bundle names are read,
                // so the new weapon or costume is what gets loaded.
                if(CharacterList[i].Chara.Id == charaId)
                {
                    switch(changeItemData.Type)
                    {
                    case ItemType.Weapon:
                        CharacterList[i].UpdateWepUnit(changeItemData.Weapon, changeItemData.Unit);
                        break;
                    case ItemType.Costume:
                        CharacterList[i].UpdateCostume(changeItemData.Costume);
                        break;
                    }
                }

                Dictionary<string, int> dic = new Dictionary<string, int>();
                string ownerID = CharacterList[i].Chara.ModelId;
                string costumeID = CharacterList[i].Costume.ModelId;
                string weaponID = CharacterList[i].Weapon.ModelId;
                string unitID = CharacterList[i].Unit.ModelId;
                dic["shadow"] = 1;
                // Details screens need only idle and attack animations, not the full battle set.
                Dictionary<string, int> tmpDic = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(ownerID, costumeID, weaponID, LoadAnimType.IdleAndAttack);
                MergedBundleNameList(ref dic, tmpDic);
                tmpDic = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unitID, true);
                MergedBundleNameList(ref dic, tmpDic);

                // Replacing by index needs the list to have been built from the same CharacterList
                // order and length. The empty entries for weaponless characters on the first build
                // keep those positions lined up.
                if(!isCreate)
                {
                    AsyncCharaDetailsBundleNames[i] = dic;
                }
                else
                {
                    AsyncCharaDetailsBundleNames.Add(dic);
                }
            }
        }

        return;
    }

    /// <summary>
    /// CharaHome用のバンドルリストの成形
    /// </summary>
    /// <param name="changeItemData">変更された装備Item</param>
    public static void UpdateCharaHomeWithBundleList(ItemData changeItemData)
    {
        // Rebuilt from scratch on every call, starting with the home castle model and its castle
        // object bundles.
        homeBundleNameList = new Dictionary<string, int>();
        homeBundleNameList[HomeCastleStatus.ModelId] = 1;
        Dictionary<string, int> tmpDic = Toolbox.Get<ModelCreator>().GetCastleObjectBundleNames(BattleSide.Player, HomeCastleStatus.Level, HomeCastleStatus.ModelId);
        MergedBundleNameList(ref homeBundleNameList, tmpDic);

        if(CharacterList != null)
        {
            for(int i = 0; i < CharacterList.Count; i++)
            {
                string ownerID = CharacterList[i].Chara.ModelId;
                // An empty id is passed when the character has no costume or weapon, instead of
                // skipping the character.
                string costumeID = "";
                if(CharacterList[i].Costume != null)
                {
                    costumeID = CharacterList[i].Costume.ModelId;
                }
                string weaponID = "";
                if(CharacterList[i].Weapon != null)
                {
                    weaponID = CharacterList[i].Weapon.ModelId;
                }
                // Shadow is set inside the loop but lands on a single key with value 1.
                homeBundleNameList["shadow"] = 1;
                tmpDic = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(ownerID, costumeID, weaponID, LoadAnimType.HomeAllIdle);
                MergedBundleNameList(ref homeBundleNameList, tmpDic);

                string unitID = "";
                // Unit bundles are added only for characters that have a unit.
                if(CharacterList[i].Unit != null)
                {
                    unitID = CharacterList[i].Unit.ModelId;
                    tmpDic = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unitID, true);
                    MergedBundleNameList(ref homeBundleNameList, tmpDic);
                }
            }
        }

        return;
    }
    
    /// <summary>
    /// CharaDetailsのチェイン装着に必要なバンドル情報(fig_ust)の作成
    /// </summary>
    /// <returns>ユニット編成情報</returns>
    /// <description change="2014/04/26">ListからDictionaryに変更</description>
    public static List<Dictionary<string, int>> CreateAsyncAttachWeaponBundleNames()
    {
        // One dictionary per CharacterList index, in list order.
        List<Dictionary<string, int>> dicList = new List<Dictionary<string, int>>();

        for(int i = 0; i < CharacterList.Count; i++)
        {
            dicList.Add(CreateSingleIndexAttachWeaponBundleNames(CharacterList[i]));
        }

        return dicList;
    }


    /// <summary>
    /// The same per-character names, merged into one dictionary for all characters. On a duplicate
    /// key the value already present is kept.
    /// </summary>
    public static Dictionary<string, int> CreateAttachWeaponBundleNames()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();

        for(int i = 0; i < CharacterList.Count; i++)
        {
            MergedBundleNameList(ref dic, CreateSingleIndexAttachWeaponBundleNames(CharacterList[i]));
        }

        return dic;
    }

    /// <summary>
    /// Uses only the first character with a matching Chara.Id. With no match an empty dictionary is
    /// returned.
    /// </summary>
    public static Dictionary<string, int> CreateSingleAttachWeaponBundleNames(int charaId)
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();

        for(int i = 0; i < CharacterList.Count; i++)
        {
            if(charaId == CharacterList[i].Chara.Id)
            {
                MergedBundleNameList(ref dic, CreateSingleIndexAttachWeaponBundleNames(CharacterList[i]));
                return dic;
                
            }
        }
        return dic;
    }

    /// <summary>
    /// CreateAttachWeaponBundleNamesにおける、単体キャラクターの指定部分を作る
    /// </summary>
    /// <returns>The attach weapon bundle names.</returns>
    /// <param name="cData">C data.</param>
    public static Dictionary<string, int> CreateSingleIndexAttachWeaponBundleNames(CharaStatusData cData)
    {
        // Weapon, Unit and Costume must all be present on cData. Only icons are taken from the
        // costume; its model is not loaded here.
        Dictionary<string, int> dic = new Dictionary<string, int>();

        string ownerID = cData.Chara.ModelId;
        string weaponID = cData.Weapon.ModelId;
        string unitID = cData.Unit.ModelId;
        string unitIconID = cData.Unit.IconId;
        string weaponIconID = cData.Weapon.IconId;
        string costumeIconID = cData.Costume.IconId;
        // Only the weapon model and the idle/attack animations are requested, not the full
        // character model.
        Dictionary<string, int> tmpDic = Toolbox.Get<ModelCreator>().GetWeaponBundleNames(ownerID, weaponID, LoadAnimType.IdleAndAttack);
        MergedBundleNameList(ref dic, tmpDic);
        tmpDic = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unitID, true);
        MergedBundleNameList(ref dic, tmpDic);

        // Icon bundles are set directly with value 1. A key already present is kept, with its
        // value overwritten.
        dic[unitIconID] = 1;
        dic[weaponIconID] = 1;
        dic[costumeIconID] = 1;

        return dic;
    }

    /// <summary>
    /// Adds at most one extra effect to AddEffectList for known field model ids, with a count that
    /// differs per group. Any id not listed adds nothing.
    /// </summary>
    private static void AddStageEffectBundle(string modelId)
    {
        switch(modelId)
        {
        case "fld1010_11":
        case "fld1010_12":
        case "fld1010_13":
        case "fld1010_21":
        case "fld1010_22":
        case "fld1010_23":
            //目エフェクト出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9005_0_l", 12, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1020_11":
        case "fld1020_12":
        case "fld1020_13":
            //クグリフエフェクト出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9001_2_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1020_21":
        case "fld1020_22":
        case "fld1020_23":
            //ガチフエフェクト出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9002_2_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1030_11":
        case "fld1030_12":
        case "fld1030_13":
            //暗黒騎士出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9003_2_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1030_21":
        case "fld1030_22":
        case "fld1030_23":
            //黒よだれ出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9004_2_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1060_11":
        case "fld1060_12":
        case "fld1060_13":
            //アンデット出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9006_0_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1050_11":
        case "fld1050_12":
        case "fld1050_13":
        case "fld1060_21":
        case "fld1060_22":
        case "fld1060_23":
            //邪眼石出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9007_0_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1050_21":
        case "fld1050_22":
        case "fld1050_23":
            //ラーバ出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9008_0_l", 1, ref StaticGameVarbs.AddEffectList);
            break;
        case "fld1090_11":
        case "fld1090_12":
        case "fld1090_13":
        case "fld1090_21":
        case "fld1090_22":
        case "fld1090_23":
            //残骸出現用
            Toolbox.Get<ModelCreator>().AddEffectList("eff_9009_0_l", 15, ref StaticGameVarbs.AddEffectList);
            break;
        }
    }

    /// <summary>
    /// 強化する予定の所持品にシミュレートした経験値を加算する
    /// </summary>
    /// <param name="originalItem">加算するItem</param>
    public static void UpdateItemExp(ItemData originalItem)
    {
        // Without enhancement parameters nothing is added and an error is logged.
        if(EnhancementStatus == null)
        {
            Console.LogError("EnhancementStatus null");
            return;
        }

        float lvBonus = EnhancementStatus.LvBonus;
        int lvBonusPlus = EnhancementStatus.LvBonusPlus;

        // The item is passed by ref, so the exp calculation writes into the caller's ItemData.
        EnhancementMaster.AddExpCalc(ref originalItem, lvBonus, lvBonusPlus);
    }

    /// <summary>
    /// Item置換で所持品一覧を更新する
    /// </summary>
    /// <param name="originalItem">置換対象のItem</param>
    public static void UpdateEnhancedCarryItems(ItemData originalItem)
    {
        // Order matters: the original is removed by its CarryId first, then EnhancedItem is stored
        // under its own type and CarryId. When both keys match, the result is a plain replacement.
        // Exp, material removal and character updates follow.
        CarryItems[originalItem.Type].Remove(originalItem.CarryId);
        CarryItems[EnhancedItem.Type][EnhancedItem.CarryId] = EnhancedItem;
        UpdateItemExp(EnhancedItem);
        SelectItemAndCarryItemRemove();
        UpdateCharacterData(EnhancedItem);
    }

    /// <summary>
    /// 素材の進化素材レア度に基づいて素材を減らして、所持品置換を行う
    /// </summary>
    /// <param name="originalItem">置換対象のItem</param>
    public static void UpdateEvolutionCarryItems(ItemData originalItem)
    {
        // EvoCondition maps a material id, as a string, to the amount used. Each key is parsed
        // with int.Parse, so a non-numeric key throws.
        Dictionary<string, int> materialDic = originalItem.EvoCondition;
        foreach(string key in materialDic.Keys)
        {
            Console.LogWarning(string.Format("Material[{0}] = ({1} - {2})",
                                                         key,
                                                         CarryEvoMaterialItems[int.Parse(key)].CarryNum,
                                                         materialDic[key]));
            // For example, CarryNum 5 with a requirement of 3 leaves 2.
            CarryEvoMaterialItems[int.Parse(key)].CarryNum -= materialDic[key];
        }

        // The evolved item is a copy of EvolutionItem and is stored under the original's type and
        // CarryId, so it takes the original's slot.
        ItemData evolutionItemData = new ItemData(EvolutionItem);

        CarryItems[originalItem.Type][originalItem.CarryId] = evolutionItemData;
        UpdateItemExp(evolutionItemData);
        if(ItemBundleNameList == null)
        {
            ItemBundleNameList = new Dictionary<string, int>();
        }

        // Weapons register both the weapon icon and the unit icon; costumes register the item's
        // own icon. Other types only log an error.
        switch(evolutionItemData.Type)
        {
        default:
            Console.LogError("UpdateEvolutionCarryItems ItemBundleNameList Type Error!");
            break;
        case ItemType.Weapon:
            ItemBundleNameList[evolutionItemData.Weapon.IconId] = 1;
            ItemBundleNameList[evolutionItemData.Unit.IconId] = 1;
            break;
        case ItemType.Costume:
            ItemBundleNameList[evolutionItemData.IconId] = 1;
            break;
        }

        // Unequipped items (EquipId 0) need no character or bundle update.
        if(originalItem.EquipId == 0)
        {
            return;
        }

        // CharacterList is updated first, so both bundle rebuilds below read the evolved
        // equipment.
        UpdateCharacterData(evolutionItemData);
        // CharacterListを更新後 CharaResourceを 必要なIdで作る。
        UpdateCharaDetailWithBundleList(evolutionItemData, evolutionItemData.EquipId);
        UpdateCharaHomeWithBundleList(evolutionItemData);
        // CharaResourceを削除。(現在生成は不可能)
        CharaResourceData.CacheResourceDestroy(originalItem.EquipId);
    }

    /// <summary>
    /// 選択素材の所持品の装備品と所持数を減らす
    /// </summary>
    public static void SelectItemAndCarryItemRemove()
    {
        // The carried count drops by the number of materials before they are removed.
        PlayerUserStatus.CarryItemNow = PlayerUserStatus.CarryItemNow - SelectMaterialItemList.Count;
        // Walking backwards while removing keeps the remaining indexes valid as the list shrinks.
        // The list is empty when the loop ends.
        for(int i = SelectMaterialItemList.Count - 1; i >= 0; i--) // 減らす装備品を所持品一覧から削除する
        {
            RemoveCarryItem(SelectMaterialItemList[i]);
            SelectMaterialItemList.Remove(SelectMaterialItemList[i]);
        }
    }

    private static void RemoveCarryItem(ItemData removeItem)
    {
        CarryItems[removeItem.Type].Remove(removeItem.CarryId);
    }

    /// <summary>
    /// 装備画面で所持している装備品の数(出撃中のキャラを含む)
    /// </summary>
    /// <returns>所持数</returns>
    public static int NumCarryItem()
    {
        // Counts only weapons and costumes, including items equipped by characters.
        int count = 0;
        count += CarryItems[ItemType.Weapon].Count;
        count += CarryItems[ItemType.Costume].Count;
        return count;
    }

    /// <summary>
    /// 強化関連の情報初期化
    /// </summary>
    public static void EnhanceEvoClear()
    {
        // Clears all enhancement and evolution selections, so the next screen starts with no item
        // chosen.
        SelectItem = null;
        EnhancedItem = null;
        EnhancementStatus = null;
        EnhancementSimulation = null;
        SelectEvoMaterialItem = null;
        EvolutionItem = null;
        BoxSaleGold = 0;
        
        if(SelectMaterialItemList != null)
        {
            for(int i = 0; i < SelectMaterialItemList.Count; i++)
            {
                // Each material's MaterialId is reset to 0 before the list is dropped, so those
                // ItemData objects no longer count as selected elsewhere.
                SelectMaterialItemList[i].MaterialId = 0;
            }
        
            SelectMaterialItemList = null;
        }
    }

    /// <summary>
    /// 超過状態ならダイアログで確認
    /// </summary>
    /// <returns>true 超過状態
    /// false 問題なし
    /// </returns>
    public static bool CheckCarryItemOver(GarbezaScreenManager.Layer layer = GarbezaScreenManager.Layer.FrontGUI, Action finishCallback = null)
    {
        // Without player data nothing is checked and the state counts as not over.
        if(PlayerUserStatus == null)
        {
            return false;
        }

        // Strictly greater: holding exactly CarryItemMax items is allowed.
        if(PlayerUserStatus.CarryItemNow > PlayerUserStatus.CarryItemMax)
        {
            // A paused fade is resumed so the window is not hidden behind the screen mask.
            if (ScreenMaskFade.IsFading())
            {
                ScreenMaskFade.FadeResume();
            }
            
            // Input is turned off until the window's Open callback turns it back on.
            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);

            // 「超過状態」で装備獲得画面を表示する
            OwnedOverWindowUI itemsOverWindow = OwnedOverWindowUI.CreateUI(GarbezaScreenManager.Layer.FrontGUI, "AnchorOwnedOverWindow");
            itemsOverWindow.SetParameter(PlayerUserStatus);
            itemsOverWindow.Open(delegate {Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);});
            
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// 次回ログインボーナス日時がデータ更新可能な日時なのか
    /// </summary>
    /// <returns></returns>
    public static bool CheckLoginBonusDate()
    {
        // Local time is compared with the saved next-bonus date. A date that fails to parse,
        // including an empty string, gives false.
        DateTime nowDateTime = DateTime.Now;
        DateTime nextDateTime;
        if(DateTime.TryParse(PlayerPreference.NextLoginBonusDate, out nextDateTime)
           && nextDateTime <= nowDateTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 連続プレイ時間計測 開始
    /// </summary>
    public static void StartPlayTimeCount()
    {
        // Starts a new measurement and zeroes both the in-memory and the saved seconds.
        OneLaunchPlayTime = DateTime.Now;
        OneLaunchPlaySeconds = 0;
        PlayerPreference.OnePlaySec = 0;
    }

    /// <summary>
    /// 連続プレイ時間計測 終了
    /// </summary>
    public static int SuspendPlayTimeCount()
    {
        if(OneLaunchPlayTime != null)
        {
            // Elapsed time is truncated to whole seconds, for example 90.7 gives 90. A negative
            // span from a clock moved back is clamped to 0.
            OneLaunchPlaySeconds = (int)(DateTime.Now - (DateTime)OneLaunchPlayTime).TotalSeconds;
            if(OneLaunchPlaySeconds < 0)
            {
                OneLaunchPlaySeconds = 0;
            }

            Console.Log("OneLaunch : SuspendPlayTimeCount = " + OneLaunchPlaySeconds + "秒");
            PlayerPreference.OnePlaySec = OneLaunchPlaySeconds;
        }
        else
        {
            // Without a start time nothing is saved, and 0 is returned.
            OneLaunchPlaySeconds = 0;
        }
        return OneLaunchPlaySeconds;
    }

    /// <summary>
    /// アプリが停止させられたときにLocalNotifyを設定しておく
    /// </summary>
    public static void SuspendSetLocalNotify()
    {
        // Schedules a local notification for when stamina would be full. Nothing is scheduled when
        // stamina is already full or the missing amount is below one recovery step.
        if(PlayerUserStatus != null)
        {
            int nowSta = PlayerUserStatus.NowStamina;
            int maxSta = PlayerUserStatus.MaxStamina;
            // Example: NowStamina 40 and MaxStamina 100 give deltaSta 60.
            int deltaSta = maxSta - nowSta;
            if(deltaSta <= 0)
            {
                return;
            }

            // Integer division: with RecoverPerStamina 10, a delta of 60 gives 6 steps and 15
            // gives 1, while 9 gives 0 and returns.
            int recoverStaminaTime = deltaSta / PlayerUserStatus.RecoverPerStamina;
            if(recoverStaminaTime <= 0)
            {
                return;
            }

            int recoverAllSec = 0;

            // The first step uses RecoverStaminaSec and each further step adds RecoverPerSec. With
            // 6 steps that is RecoverPerSec * 5 + RecoverStaminaSec.
            if(recoverStaminaTime == 1)
            {
                // ステータスTextは何か補正が乗る場合もあるようなのでPlayerUserStatus.RecoverPerSecを使う
                recoverAllSec = PlayerUserStatus.RecoverStaminaSec;
            }
            else
            {
                // float → int にするときに、大きい数値を換算するので誤差が大きくおきるのでここでもローカル通知の精動が乱れないようにする
                recoverAllSec = PlayerUserStatus.RecoverPerSec * (recoverStaminaTime - 1);
                recoverAllSec += PlayerUserStatus.RecoverStaminaSec;
            }


            string title = Toolbox.Get<GarbezaSystemText>().GetText("AppName");
            string message = Toolbox.Get<GarbezaSystemText>().GetText("LocalNotifyStaminaFull");
            // The delay in seconds, the message and the app name as the title are passed to the
            // native plugin.
            NativeUnityPlugin.ScheduledLocalNotify(recoverAllSec, message, title);
        }
    }
}
