/*
 * Spawns on-screen battle messages from a prefab. Alert messages get their text, icon, colour,
 * exit timing and vertical line from the alert type and the sender, while free messages take text
 * from the caller. Each message is created under the battle screen's UI scaler, and its y position
 * comes from per-line locators that alternate between two slots. Alert types on screen are kept in
 * a set so the same alert cannot stack, and the message's exit callback removes the type again.
 * Start must run before AddAlertMessage, because it creates that set and registers the manager
 * with the current battle scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleMessageManager : MonoBehaviour
{
    /// <summary>
    /// Values from HeartIsNotEnough onward run from 0 to 15 and map to text keys by adding one.
    /// Strategy is -1 and is used only to pick a line for free messages.
    /// </summary>
    public enum AlertType
    {
        Strategy = -1,                      // さくせん
        HeartIsNotEnough,                   // {0}はハートが足りない
        CanNotSummonAnyMore,                // {0}はこれ以上召喚できない
        UnitWasWipedOut,                    // {0}の部隊はやられてしまった
        HeartFacilityWasCompleted,          // {0}のハートしせつが完成
        HeartFacilityHasBeenDestroyed,      // {0}のハートしせつが破壊されました
        HasBeenAttack,                      // 味方の城が攻撃を受けている
        BattleHasStarted,                   // 戦闘が開始した
        HeartFacilityHasBeenAttack,         // {0}のハートしせつが攻撃されています
        CastleHasBeenAttack,                // {0}の城が攻撃を受けているぞ
        CastlePartialDestruction,           // {0}の城を部分的に破壊した
        CastleDying,                        // {0}の城を瀕死にしたぞ
        CanNotHaveAnyMoreHeart,             // ハートを確保できなくなってしまった
        ReceivedTheHeart,                   // {0}がハートを確保した
        InvokeTheSkills,                    // {0}が{1}を発動させた
        CharacterDown,                      // {0}が倒れた
        HeartFacilityDestroyed,             // {0}のハートしせつが破壊された
    }

    /// <summary>
    /// Receives the id passed to BattleMessage.SetCallBack; alerts pass their AlertType cast to
    /// int.
    /// </summary>
    public delegate void ExitCallBack(int a_messageId);

    // 文言の出し方
    private enum LineType
    {
        /// <summary>
        /// Values double as sender indexes, because GetLineType casts a sender index straight to
        /// this enum, so Character1 is index 1. Max (5) bounds the locator loop and names no
        /// locator.
        /// </summary>
        System = 0,
        Character1,
        Character2,
        Character3,
        Character4,
        Max,
    }

    // 文言の色
    private enum MessageColor
    {
        Normal,
        Caution,                    // 注意
        Warning,                    // 警告
        GoodNews,                   // 朗報!
    }

    /// <summary>
    /// Gives y positions inside one locator's vertical extent, taken from the locator's local scale
    /// and position.
    /// </summary>
    private class Location
    {
        public Location(Transform a_locator)
        {
            height = a_locator.localScale.y;
            top = a_locator.localPosition.y + height / 2.0f;

            next = height / 4.0f;
        }

        private float top { get; set; }
        private float height { get; set; }
        private float next { get; set; }

        public float GetLineY()
        {
            float spawnY = top - next;

            // Example: a locator at y 0 with scale y 100 gives top 50 and next 25. The first call
            // returns 25 and sets next to 75; the second returns -25 and sets next back to 25.
            // Successive messages on a line therefore alternate between a quarter and three
            // quarters of the height below the top.
            next = (next < height / 2.0f) ? 3.0f * height / 4.0f : height / 4.0f;

            return spawnY;
        }
    }

    // アラート文言のキーの書式
    private const string SystemTextFormat = "txt_alert_{0:000}";
    // プレハブ
    private const string PrefabPass = "2D/Parts/Comment/BattleMessage";

    // UIスケーラーのパス
    private const string UIScalerPath = "AnchorCenter/UIScaler";
    // ロケータ群がある親の名前
    private const string LocatorRootName = "MsgLocators";
    // ロケータの名前
    private static readonly string[] LocatorName = new string[]{ "System",      // システム
                                                                "Character1",   // 自分のキャラ
                                                                "Character2",   // 仲間
                                                                "Character3",   // 仲間
                                                                "Character4" }; // 仲間

    /// <summary>
    /// Loaded on the first message and reused after that; Start resets it to null.
    /// </summary>
    private GameObject m_prefab;
    /// <summary>
    /// Built lazily by the first GetLineY call, and holds only the line types whose locator object
    /// was found.
    /// </summary>
    private Dictionary<LineType, Location> m_location;
    // 表示しているアラートのハッシュを取っておく
    private HashSet<AlertType> m_alertHash;

    // アラートを表示できるかどうか
    private bool isEnableAlert = true;

    public bool IsEnableAlert
    {
        get
        {
            return isEnableAlert;
        }

        set
        {
            isEnableAlert = value;
        }
    }

    /// <summary>
    /// Looked up again through Toolbox on every access; nothing is cached.
    /// </summary>
    public static GarbezaScreenManager ScreenManager
    {
        get
        {
            return Toolbox.Get<GarbezaScreenManager>();
        }
    }

    /// <summary>
    /// Null when the screen manager has no "AnchorBattle" object, which makes message creation
    /// return null.
    /// </summary>
    private static GameObject ScreenObject
    {
        get
        {
            return ScreenManager.GetGameObject("AnchorBattle");
        }
    }

    /// <summary>
    /// Null if the current scene is not a BaseSceneBattle.
    /// </summary>
    protected static BaseSceneBattle scene
    {
        get
        {
            return Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
        }
    }

    protected static PlayerManager playerManager
    {
        get
        {
            return scene.Get<PlayerManager>();
        }
    }

    private static string LocatorPath
    {
        get
        {
            return UIScalerPath + "/" + LocatorRootName;
        }
    }

    /// <summary>
    /// Registers this manager with the battle scene so other code can fetch it, and creates the set
    /// of alerts on screen.
    /// </summary>
    protected virtual void Start()
    {
        scene.Set(this);

        m_alertHash = new HashSet<AlertType>();

        m_prefab = null;
    }

    /// <summary>
    /// Returns null without loading anything when the battle anchor is missing. Otherwise it
    /// instantiates the cached prefab, adds it to the GUI layer and reparents it under the UI
    /// scaler so its size does not depend on resolution. The result is null if the prefab has no
    /// BattleMessage component.
    /// </summary>
    protected BattleMessage MakeMessageObject()
    {
        if (ScreenObject == null)
        {
            return null;
        }

        if (m_prefab == null)
        {
            m_prefab = Resources.Load<GameObject>(PrefabPass);
        }

        // プレハブからゲームオブジェクトを作る
        GameObject prefab = GameObject.Instantiate(m_prefab) as GameObject;

        // GUIのレイヤーに追加する(引数はtrueで固定)
        ScreenManager.AddObject(GarbezaScreenManager.Layer.GUI, prefab, true);

        // UIScalerオブジェクト(解像度に影響しない)を持ってくる
        GameObject findObject;
        Utility.FindChildNullCheck(ScreenObject.transform, UIScalerPath, out findObject);
        
        // 親をUIScalerに持たせる
        prefab.transform.parent = findObject.transform;

        return prefab.GetComponent<BattleMessage>();
    }

    /// <summary>
    /// Looks up one child per LineType below "AnchorCenter/UIScaler/MsgLocators", for example
    /// ".../Character2". Missing locators are skipped, so their lines fall back to y 0 in GetLineY.
    /// </summary>
    private void InitLocator()
    {
        if (ScreenObject == null)
        {
            return;
        }

        m_location = new Dictionary<LineType, Location>();

        // LocatorName is indexed in step with LineType, so the two must keep the same order and
        // length.
        for (int i = 0; i < (int)LineType.Max; i++)
        {
            GameObject findObject;

            if (Utility.FindChildNullCheck(ScreenObject.transform, LocatorPath + "/" + LocatorName[i], out findObject) == false)
            {
                continue;
            }
            m_location.Add((LineType)i, new Location(findObject.transform));
        }
    }

    /// <summary>
    /// Returns 0 for a line type without a locator instead of failing.
    /// </summary>
    private float GetLineY(LineType a_type)
    {
        if (m_location == null)
        {
            InitLocator();
        }

        if (m_location.ContainsKey(a_type) == false)
        {
            return 0.0f;
        }

        return m_location[a_type].GetLineY();
    }

    protected float GetLineY(AlertType a_type, int a_senderIndex = 0)
    {
        return GetLineY(GetLineType(a_type, a_senderIndex));
    }

    /// <summary>
    /// Sender index 0 always means the system line. For other senders, the castle and heart alerts
    /// listed below still go to the system line, and every other type uses the line numbered by the
    /// sender; sender 3 with CharacterDown, for example, gives Character3. A sender index of 5 or
    /// more, or a negative one, has no locator and ends at y 0.
    /// </summary>
    private LineType GetLineType(AlertType a_type, int a_senderIndex = 0)
    {
        if (a_senderIndex == 0)
        {
            return LineType.System;
        }

        switch (a_type)
        {
            // システムメッセージ扱い
            case AlertType.HeartFacilityHasBeenDestroyed:
            case AlertType.HeartFacilityHasBeenAttack:
            case AlertType.CastleHasBeenAttack:
            case AlertType.CastlePartialDestruction:
            case AlertType.CastleDying:
            case AlertType.CanNotHaveAnyMoreHeart:
            case AlertType.ReceivedTheHeart:
                return LineType.System;
            default:
                break;
        }

        return (LineType)a_senderIndex;
    }

    /// <summary>
    /// Normal leaves whatever colours the message starts with; every other value passes a fixed
    /// pair of colours to the message.
    /// </summary>
    private static void SetColor(BattleMessage a_mes, MessageColor a_color)
    {
        switch (a_color)
        {
            case MessageColor.Caution: a_mes.SetColor(Color.yellow, Color.gray);    break;
            case MessageColor.Warning: a_mes.SetColor(Color.red, Color.black);      break;
            case MessageColor.GoodNews: a_mes.SetColor(Color.green, Color.white);   break;
        }
    }

    // アラートメッセージの追加
    public bool AddAlertMessage(AlertType a_type, int a_senderIndex = 0)
    {
        // Returns false and shows nothing when alerts are disabled, when the same alert type is
        // still on screen, or when no message object can be made. Only a successful call adds the
        // type to m_alertHash.
        if (IsEnableAlert == false)
        {
            return false;
        }

        // すでに出ている時はダメ
        if (m_alertHash.Contains(a_type) == true)
        {
            return false;
        }

        var mes = MakeMessageObject();

        if (mes == null)
        {
            return false;
        }

        // Both the text and the line depend on the sender. With sender 0, the name and skill
        // placeholders get empty strings and the message goes on the system line.
        mes.Initialize(GetAlertText(a_type, a_senderIndex), GetLineY(a_type, a_senderIndex));
        mes.SetIcon(GetSenderFace(a_senderIndex), GetIconName(a_type));

        SetColor(mes, GetColorType(a_type));

        // The alert type doubles as the message id, so AlertCallBack can clear exactly this entry
        // when the message exits. Until then, further alerts of this type are refused.
        mes.SetCallBack(new ExitCallBack(AlertCallBack), (int)a_type, GetExistType(a_type));
        m_alertHash.Add(a_type);

        return true;
    }

    /// <summary>
    /// Removing the type lets the next AddAlertMessage for it succeed.
    /// </summary>
    void AlertCallBack(int a_messageId)
    {
        m_alertHash.Remove((AlertType)a_messageId);
    }

    // アラートの種類よりタイプを取得
    private MessageColor GetColorType(AlertType a_type)
    {
        // Types not listed here, such as BattleHasStarted or CastleHasBeenAttack, stay Normal and
        // keep the default colours.
        switch (a_type)
        {
            // 注意
            case AlertType.HeartIsNotEnough:    // {0}はハートが足りない
            case AlertType.CanNotSummonAnyMore:        // {0}はこれ以上召喚できない
            case AlertType.CanNotHaveAnyMoreHeart:        // ハートを確保できなくなってしまった
                return MessageColor.Caution;

            // 警告
            case AlertType.UnitWasWipedOut:              // {0}の部隊はやられてしまった
            case AlertType.HeartFacilityHasBeenDestroyed:    // {0}のハートしせつが破壊されました
            case AlertType.CastlePartialDestruction:        // {0}の城を部分的に破壊した
            case AlertType.CastleDying:                    // {0}の城を瀕死にしたぞ
            case AlertType.CharacterDown:                  // キャラが倒れた
                return MessageColor.Warning;

            // 朗報
            case AlertType.HeartFacilityWasCompleted:          // {0}のハートしせつが完成
            case AlertType.ReceivedTheHeart:                    // {0}がハートを確保した
            case AlertType.InvokeTheSkills:                          // {0}が{1}を発動させた
            case AlertType.HeartFacilityDestroyed:                  // {0}のハートしせつが破壊された
                return MessageColor.GoodNews;

        }

        return MessageColor.Normal;
    }

    // アラートの種類より出っぱなしかどうかを取得
    private BattleMessage.ExitTiming GetExistType(AlertType a_type)
    {
        // Returns Enter for the listed types and Half for the rest: HeartIsNotEnough,
        // CanNotSummonAnyMore, BattleHasStarted, CanNotHaveAnyMoreHeart and Strategy.
        switch (a_type)
        {
            case AlertType.UnitWasWipedOut:              // {0}の部隊はやられてしまった
            case AlertType.HeartFacilityWasCompleted:          // {0}のハートしせつが完成
            case AlertType.HeartFacilityHasBeenDestroyed:    // {0}のハートしせつが破壊されました
            case AlertType.HasBeenAttack:            // 味方の城が攻撃を受けている
            case AlertType.HeartFacilityHasBeenAttack:       // {0}のハートしせつが攻撃されています
            case AlertType.CastleHasBeenAttack:              // {0}の城が攻撃を受けているぞ
            case AlertType.CastlePartialDestruction:        // {0}の城を部分的に破壊した
            case AlertType.CastleDying:                    // {0}の城を瀕死にしたぞ
            case AlertType.ReceivedTheHeart:                    // ハートを確保できた
            case AlertType.InvokeTheSkills:                        // {0}がスキル発動させた
            case AlertType.CharacterDown:                  // キャラが倒れた
            case AlertType.HeartFacilityDestroyed:                  // {0}のハートしせつが破壊された
                return BattleMessage.ExitTiming.Enter;
        }

        return BattleMessage.ExitTiming.Half;
    }

    // 送信者の顔
    private static string GetSenderFace(int a_senderIndex)
    {
        // Sender index 0 has no face. Other indexes go straight to the player manager, whereas the
        // name and skill lookups below subtract one to index the character list.
        if (a_senderIndex == 0)
        {
            return string.Empty;
        }

        return playerManager.ForceGetPlayerParameter(a_senderIndex).GetIconTextureId();
    }

    // 送信者の名前
    private static string GetSenderName(int a_senderIndex)
    {
        if (a_senderIndex == 0)
        {
            return string.Empty;
        }

        // Sender index n reads character n - 1, so index 1 is the first character.
        return StaticGameVarbs.BattleInObjects.Player.Characters[a_senderIndex - 1].Chara.Name;
    }

    // 送信者のスキル名前
    private static string GetSkillName(int a_senderIndex)
    {
        if (a_senderIndex == 0)
        {
            return string.Empty;
        }

        // A character without a skill yields an empty skill name.
        SkillData skill = StaticGameVarbs.BattleInObjects.Player.Characters[a_senderIndex - 1].Skill;

        if (skill == null)
        {
            return string.Empty;
        }

        return skill.Name;
    }

    // アラートの文言の取得
    private static string GetAlertText(AlertType a_type, int a_senderIndex)
    {
        // The key number is the enum value plus one, so HeartIsNotEnough (0) gives "txt_alert_001"
        // and Strategy (-1) gives "txt_alert_000".
        string text = String.Format(SystemTextFormat, (int)a_type + 1);

        // The localized text is itself a format string: {0} receives the sender name and {1} the
        // skill name. Texts with fewer placeholders ignore the extra arguments.
        return String.Format(Toolbox.Get<GarbezaSystemText>().GetText(text), GetSenderName(a_senderIndex), GetSkillName(a_senderIndex));
    }

    // アイコンのファイル名を取得
    private string GetIconName(AlertType a_type)
    {
        // Some types share an icon. InvokeTheSkills, CharacterDown and Strategy get an empty name.
        switch (a_type)
        {
            case AlertType.HeartIsNotEnough: return "message_01";
            case AlertType.CanNotSummonAnyMore: return "message_02";
            case AlertType.UnitWasWipedOut: return "message_03";
            case AlertType.HeartFacilityWasCompleted: return "message_04";
            case AlertType.HeartFacilityHasBeenDestroyed: return "message_05";
            case AlertType.HasBeenAttack: return "message_06";
            case AlertType.BattleHasStarted: return "message_06";
            case AlertType.HeartFacilityHasBeenAttack: return "message_08";
            case AlertType.CastleHasBeenAttack: return "message_09";
            case AlertType.CastlePartialDestruction: return "message_09";
            case AlertType.CastleDying: return "message_09";
            case AlertType.CanNotHaveAnyMoreHeart: return "message_12";
            case AlertType.ReceivedTheHeart: return "message_13";
            case AlertType.HeartFacilityDestroyed: return "message_05";
        }

        return string.Empty;
    }

    // 文字列次第でフリーメッセージを追加
    public bool AddFreeMessage(string a_text, int a_lineIndex = 0)
    {
        // Free messages skip the enable flag and the duplicate check and register no exit
        // callback, so any number can be on screen at once.
        BattleMessage mes = MakeMessageObject();

        if (mes == null)
        {
            return false;
        }

        // Strategy is not among the system-only types, so line index 0 picks the system line and 1
        // to 4 pick the matching character line.
        mes.Initialize(a_text, GetLineY(AlertType.Strategy, a_lineIndex));

        return true;
    }

    // 文字列次第でフリーメッセージを追加カラー付
    public bool AddFreeMessage(string a_text, Color a_color, int a_lineIndex = 0)
    {
        BattleMessage mes = MakeMessageObject();

        if (mes == null)
        {
            return false;
        }

        mes.Initialize(a_text, GetLineY(AlertType.Strategy, a_lineIndex));

        // Takes a single colour; the overloads below pass two colours, and optionally a tween
        // duration.
        mes.SetColor(a_color);

        return true;
    }

    // 文字列次第でフリーメッセージを追加カラー2種付
    public bool AddFreeMessage(string a_text, Color a_firstColor, Color a_secondColor, int a_lineIndex = 0)
    {
        BattleMessage mes = MakeMessageObject();

        if (mes == null)
        {
            return false;
        }

        mes.Initialize(a_text, GetLineY(AlertType.Strategy, a_lineIndex));

        mes.SetColor(a_firstColor, a_secondColor);

        return true;
    }

    // 文字列次第でフリーメッセージを追加カラー2種付
    public bool AddFreeMessage(string a_text, Color a_firstColor, Color a_secondColor, float a_tweenDuration, int a_lineIndex = 0)
    {
        BattleMessage mes = MakeMessageObject();

        if (mes == null)
        {
            return false;
        }

        mes.Initialize(a_text, GetLineY(AlertType.Strategy, a_lineIndex));

        // Passes the tween duration through to the message together with both colours.
        mes.SetColor(a_firstColor, a_secondColor, a_tweenDuration);

        return true;
    }
}
