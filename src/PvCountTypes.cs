/// <summary>
/// Holds fixed string codes, one per screen or action, each made of an area prefix such as HOME,
/// QUEST, EQUIP, MENU or OPTION plus a two-digit sequence number. Code elsewhere reads these fields
/// to identify where an event took place. The fields are static readonly, not const, so their
/// values are read at run time rather than copied into callers, and they cannot be used as switch
/// case labels. Within each prefix the numbers run from 01 without gaps, and no two fields share a
/// code.
/// </summary>
public static class PvCountTypes
{
    public static readonly string Home                      = "HOME01";  // ホーム
    public static readonly string HomeUserDetail            = "HOME02";  // ユーザー詳細
    public static readonly string HomePost                  = "HOME03";  // ポスト
    public static readonly string HomeMission               = "HOME04";  // ミッション
    public static readonly string HomeMenu                  = "HOME05";  // メニュー
    public static readonly string HomeNews                  = "HOME06";  // お知らせ

    public static readonly string QuestStageSelect          = "QUEST01"; // ステージ選択
    public static readonly string QuestSoloSelect           = "QUEST02"; // ソロ選択
    public static readonly string QuestSoloHelperSelect     = "QUEST03"; // サポート選択
    public static readonly string QuestCoopGestSelect       = "QUEST04"; // ホスト選択
    public static readonly string QuestCoopHostSelect       = "QUEST05"; // サポート選択
    public static readonly string QuestCoopLastConfirmation = "QUEST06"; // みんなでクエスト 最終確認
    public static readonly string QuestCoopRoomList         = "QUEST07"; // みんなでクエスト ルーム一覧

    public static readonly string EventList                 = "EVENT01"; // イベント一覧
    public static readonly string EventDetailLink           = "EVENT02"; // イベント詳細

    public static readonly string EquipChange               = "EQUIP01"; // 装備変更
    public static readonly string EquipEvolutionList        = "EQUIP02"; // 進化一覧
    public static readonly string EquipEvolution            = "EQUIP03"; // 進化
    public static readonly string EquipEnhancementList      = "EQUIP04"; // 強化一覧
    public static readonly string EquipEnhancement          = "EQUIP05"; // 強化
    public static readonly string EquipEvoMaterial          = "EQUIP06"; // 進化素材
    public static readonly string EquipSale                 = "EQUIP07"; // 売却素材
    public static readonly string EquipLibrary              = "EQUIP08"; // 図鑑

    public static readonly string Gacha                     = "GACHA01"; // ガチャ
    public static readonly string GachaInDescription        = "GACHA02"; // ガチャの説明
    public static readonly string GachaDetail               = "GACHA03"; // 結果

    /// <summary>
    /// SHOP and CHARA have a single entry each, so their codes end in 01.
    /// </summary>
    public static readonly string Shop                      = "SHOP01";      // ショップ

    public static readonly string CharacterDetail           = "CHARA01"; // ステータス

    public static readonly string MenuOption                = "MENU01"; // オプション
    public static readonly string MenuTitle                 = "MENU02"; // タイトル
    public static readonly string MenuAgreement             = "MENU03"; // ご利用規約
    public static readonly string MenuCarryRuby             = "MENU04";        // 引き継ぎ
    public static readonly string MenuPrivacyPolicy         = "MENU05"; // プライバシーポリシー
    /// <summary>
    /// OPTION and CHANCE codes sit among the MENU entries but follow their own numbering; MENU06
    /// continues the MENU series after MENU05.
    /// </summary>
    public static readonly string OptionAllDownload         = "OPTION01"; // 全データDL
    public static readonly string ChanceTime                = "CHANCE01"; // チャンスタイム
    public static readonly string MenuLobi                  = "MENU06"; // Lobi

    /// <summary>
    /// OPTION02 to OPTION04 continue the OPTION series begun by OptionAllDownload.
    /// </summary>
    public static readonly string CacheClear                = "OPTION02"; // キャッシュクリア
    /// <summary>
    /// PVP codes form their own series starting at 01.
    /// </summary>
    public static readonly string PvPRankList               = "PVP01"; // ランキング
    public static readonly string PvPAutoMatchingTimeOut    = "PVP02"; // 自動マッチングタイムアウト
    public static readonly string OptionCameraFocusOn       = "OPTION03"; // カメラ焦点ON
    public static readonly string OptionCameraFocusOff      = "OPTION04"; // カメラ焦点OFF
}
