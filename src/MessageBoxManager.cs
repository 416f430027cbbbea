/*
 * Shows one modal message box built from NGUI widgets, kept alive across scene loads. The Start
 * coroutine finds or creates the box under the system GUI layer, caches its labels, sprites and
 * buttons, and only then registers the manager in the Toolbox. Each SetActive or SetAutoClose
 * overload fills a MsgData, then InitMsg sizes the title, text, frame and decorations to fit the
 * text and wires the button callbacks, and then Open plays the scale tween forward. A button press
 * runs BtnAction, which maps a button name such as "Btn_2" to an entry in BtnActs, and may then
 * close the box through AutoPassive. Close plays the tween in reverse, hides the shield, turns
 * touch input back on and runs the completion callback; m_popupState tracks these open and close
 * phases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メッセージウィンドウマネージャー 
/// version 1.0
/// </summary>
public class MessageBoxManager : IToolboxSingleton {
    /// <summary>
    /// Floor for the body font size, and for the title font size when one is given; InitMsg raises
    /// smaller values to this.
    /// </summary>
    public const int TextSizeMin = 22;

    const int BtnMax = 2;

    const int WindowTextInHeight = 18;
    const int WindowTextOutHeight = 30;
    const int WindowTextOutWidth = 48;

    /// <summary>
    /// Lower bounds in pixels for the body label; InitMsg clamps the measured label to these and
    /// the frame grows by however far the label exceeds them.
    /// </summary>
    const int MinHeight = 140;
    const int MinWidth = 388;

    /// <summary>
    /// Upper bounds for the body label: text wider than MaxWidth wraps, and text taller than
    /// MaxHeight is cut to this size.
    /// </summary>
    const int MaxHeight = 400;
    const int MaxWidth = 800;

    /// <summary>
    /// Frame and background size when the label is at its minimum; the frame is this plus the
    /// label's excess, so a 500x200 label gives a 596x360 frame.
    /// </summary>
    const int MinFrameHeight = 300;
    const int MinFrameWidth = 484;

    const int BtnHeight = 64;

    /// <summary>
    /// Clamp range for the title label width; every pixel above MinTitleWidth widens both the title
    /// frame and the window.
    /// </summary>
    public const int MinTitleWidth = 80;
    public const int MaxTitleWidth = 240;

    /// <summary>
    /// Added to the title sprite's own minWidth to give the base title frame width before it grows
    /// to fit the title.
    /// </summary>
    public const int MinTitleBaseWidth = 200;

    /// <summary>
    /// Default tap sounds: in the two-button layout index 0 gets DefBtn01Se and index 1 gets
    /// DefBtn02Se, and the single button uses DefBtn02Se.
    /// </summary>
    const string DefBtn01Se = "PLAY_SE_0002";
    const string DefBtn02Se = "PLAY_SE_0001";

    /// <summary>
    /// Positions at the minimum window size; InitMsg adds half of the window's growth so these
    /// parts follow the frame edges as it grows around its centre.
    /// </summary>
    Vector3 DecoLUDefPos = new Vector3(-200, 107);
    Vector3 DecoRUDefPos = new Vector3(200, 107);
    Vector3 BtnDefPos = new Vector3(0, -118, 0);
    Vector3 TitleDefPos = new Vector3(0, 114, 0);

    /// <summary>
    /// Tween that scales the box in and out; it stays null until Start finds it, and Open and Close
    /// return early while it is null.
    /// </summary>
    TweenScale m_tweenScale = null;

    /// <summary>
    /// Handle of the pending auto-close timer, kept so InitMsg can stop it before a new message
    /// would be closed by the old timer.
    /// </summary>
    Coroutine m_autoCloseCoroutine = null;

    /// <summary>
    /// システムテキスト
    /// </summary>
    public GarbezaSystemText SystemText {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }
    /// <summary>
    /// スクリーンマネージャ
    /// </summary>
    public GarbezaScreenManager ScreenManager {
        get { return Toolbox.Get<GarbezaScreenManager>(); }
    }
    /// <summary>
    /// 状態
    /// </summary>
    public enum PopupState {
        Close = 0,
        CloseAnimation,
        Open,
        OpenAnimation,

        NumOfState
    }
    PopupState m_popupState = PopupState.Close;

    /// <summary>
    /// メッセージボックスの種類
    /// </summary>
    public enum MsBoxType {
        OneBtn = 0,
        TwoBtn,
    }

    /// <summary>
    /// ボタン使用回数
    /// </summary>
    public enum MsBtnActionType {
        Onece, //1回まで
        Always, //常に使用可能
    }

    /// <summary>
    /// The animating states count as their target state, so calling Open during the opening
    /// animation just runs its callback and does not restart the tween.
    /// </summary>
    public bool IsOpen { get { return m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation; } }
    public bool IsClose { get { return m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation; } }
    public PopupState CurrentPopupState { get { return m_popupState; } }

    /// <summary>
    /// When true, InitMsg appends AutoPassive to the button finish callbacks, so a press also
    /// closes the box.
    /// </summary>
    public bool IsButtonPushClose {
        get;
        private set;
    }

    /// <summary>
    /// Set from the closedCallback given to InitMsg and run when AutoPassive or the auto-close
    /// timer closes the box; each new message replaces it.
    /// </summary>
    public System.Action CloseCompetedCallback;

    /// <summary>
    /// ボタン関係
    /// </summary>
    public class BtnActData {
        public string SEName;
        public string SpriteName;
        public string BtnName;
        public System.Action Act;
    }
    /// <summary>
    /// メッセージボックスメッセージ
    /// </summary>
    public class MsgData {
        public string Text;
        public int FontSize;
        public NGUIText.Alignment Alignment = NGUIText.Alignment.Center;
        public BtnActData[] BtnActs;
        public MsBtnActionType BtnActionType = MsBtnActionType.Always;
        public string TitleText;
        public int TitleFontSize;

        public bool IsAutoClose;
        public float AutoCloseSec;
    }

    /// <summary>
    /// These widget references are cached by Start and used by InitMsg and the button setup.
    /// </summary>
    GameObject m_titleObj;
    GameObject m_singleBtnObj;
    GameObject m_doubleBtnObj;
    UILabel m_label;
    UILabel m_titleLabel;

    UISprite m_frame;
    UISprite m_bg;
    UISprite m_decoLU;
    UISprite m_decoRU;
    UISprite m_titleFrame;
    UISprite m_shield;

    /// <summary>
    /// メッセージボックスメッセージ
    /// </summary>
    MsgData m_msgData;

    /// <summary>
    /// DoubleUIButtons holds Btn_1 then Btn_2, so a list index equals the BtnActs index and one
    /// less than the number in the button's name.
    /// </summary>
    public GarbezaUIButton SingleUIButton { get; private set; }
    public List<GarbezaUIButton> DoubleUIButtons { get; private set; }

    /// <summary>
    /// DontDestroyOnLoad keeps the manager, and the message box it holds, through scene changes.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Start()
    /// </summary>
    IEnumerator Start() {
        // Waits one frame at a time until the screen manager is in the Toolbox, since every lookup
        // below goes through it.
        while (ScreenManager == null) {
            yield return 0;
        }

        // Reuses an existing AnchorMessageBox on the SystemGUI layer, or instantiates the prefab
        // under that layer's panel.
        GameObject obj = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.SystemGUI, "AnchorMessageBox");
        if (obj == null) {
            obj = GarbezaUIUtility.CreateGameObject("AnchorMessageBox", ScreenManager.GetPanel(GarbezaScreenManager.Layer.SystemGUI), "2D/Parts/Common/AnchorMessageBox");
        }
        ScreenManager.AddObject(GarbezaScreenManager.Layer.SystemGUI, obj, false);

        // From here on obj is the child at GameConst.FILE_DEF_PATH, and the MessageBox and Shield
        // lookups search under it.
        if (!Utility.FindChildNullCheck(obj.transform, GameConst.FILE_DEF_PATH, out obj)) {
            yield return true;
        }

        TweenScale twScl = null;
        if (!Utility.FindChildAndComponentNullCheck<TweenScale>(obj, "MessageBox", out twScl)) {
            yield return true;
        }

        DoubleUIButtons = new List<GarbezaUIButton>();
        m_tweenScale = twScl;

        // Walks the tween object's direct children and caches the widgets of each group by child
        // name; children with other names are ignored.
        for (int i = 0; i < m_tweenScale.transform.childCount; i++) {
            Transform child = m_tweenScale.transform.GetChild(i);
            GarbezaUIButton btn = null;
            switch (child.name) {
                case "Text": {
                        if (!Utility.ComponentNullCheck<UILabel>(child.gameObject, out m_label)) {
                            yield return true;
                        }
                        m_label.text = string.Empty;
                        // ResizeFreely lets the label grow to the natural size of its text, which
                        // InitMsg then measures.
                        m_label.overflowMethod = UILabel.Overflow.ResizeFreely;
                    }
                    break;
                case "TitleAll": {
                        m_titleObj = child.gameObject;
                        if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "Title", out m_titleFrame) ||
                            !Utility.FindChildAndComponentNullCheck<UILabel>(child.gameObject, "Text", out m_titleLabel)) {
                            yield return true;
                        }
                    }
                    break;
                case "SingleBtnAll": {
                        m_singleBtnObj = child.gameObject;
                        // Both button groups are switched on here; InitMsg later shows only the
                        // one each message needs.
                        m_singleBtnObj.SetActive(true);
                        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(child.gameObject, "Btn_1", out btn)) {
                            yield return true;
                        }
                        SingleUIButton = btn;
                    }
                    break;

                case "DoubleBtnAll": {
                        m_doubleBtnObj = child.gameObject;
                        m_doubleBtnObj.SetActive(true);

                        // Fills DoubleUIButtons with Btn_1 and Btn_2 in that order.
                        for (int j = 0; j < 2; j++) {
                            btn = null;
                            if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(child.gameObject, string.Format("Btn_{0}", j + 1), out btn)) {
                                yield return true;
                            }
                            DoubleUIButtons.Add(btn);
                        }
                    }
                    break;

                case "FrameAll": {
                        if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "Frame", out m_frame) ||
                            !Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "Bg", out m_bg) ||
                            !Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "DecoLU", out m_decoLU) ||
                            !Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "DecoRU", out m_decoRU)) {
                            yield return true;
                        }
                    }
                    break;
            }
        }

        if (!Utility.FindChildAndComponentNullCheck<UISprite>(obj, "Shield", out m_shield)) {
            yield return true;
        }
        // The shield stays hidden until a message is shown; InitMsg turns it on and the end of
        // Close turns it off.
        m_shield.gameObject.SetActive(false);

        // Registration comes last, so Toolbox.Get returns this manager only after all the lookups
        // above have run.
        Toolbox.Set<MessageBoxManager>(this);
    }

    /// <summary>
    /// Lays out the box for m_msgData and wires its buttons; it expects the widgets cached by Start
    /// and is called by every SetActive overload before Open.
    /// </summary>
    void InitMsg(bool fButtonSendClose = true, System.Action closedCallback = null) {
        CloseCompetedCallback = closedCallback;
        IsButtonPushClose = fButtonSendClose;

        // Stops a timer left by the previous message so it cannot close this one.
        if (m_autoCloseCoroutine != null) {
            StopCoroutine(m_autoCloseCoroutine);
            m_autoCloseCoroutine = null;
        }

        if (m_msgData == null) {
            Console.LogError("MsgData Null Error", true);
        }

        if (m_shield != null) {
            m_shield.gameObject.SetActive(true);
        }

        if (m_msgData.FontSize < TextSizeMin) {
            m_msgData.FontSize = TextSizeMin;
        }

        // Touch input is turned on while a message is shown; the end of Close turns it on again.
        ScreenManager.SetEventReceiver(true); ;    // メッセージ表示時はタッチを受け付ける
        // Picks the layout: auto-close hides both groups, more than one action shows the
        // two-button group, and otherwise the single button is shown, with an empty BtnActData
        // created when no actions were given.
        if (m_msgData.IsAutoClose) {
            m_singleBtnObj.SetActive(false);
            m_doubleBtnObj.SetActive(false);
        } else {
            if (m_msgData.BtnActs != null && m_msgData.BtnActs.Length > 1) {
                m_singleBtnObj.SetActive(false);
                m_doubleBtnObj.SetActive(true);
            } else {
                if (m_msgData.BtnActs == null) {
                    m_msgData.BtnActs = new BtnActData[1];
                    m_msgData.BtnActs[0] = new BtnActData();
                }
                m_singleBtnObj.SetActive(true);
                m_doubleBtnObj.SetActive(false);
            }

            if (m_msgData.BtnActs != null) {
                for (int i = 0; i < m_msgData.BtnActs.Length; i++) {
                    // Fills missing labels: index 0 gets txt_sys_0001 and index 1 gets
                    // txt_sys_0018, while later entries stay null.
                    if (m_msgData.BtnActs[i].BtnName == null) {
                        switch (i) {
                            case 0:
                                m_msgData.BtnActs[i].BtnName = SystemText.GetText("txt_sys_0001");
                                break;
                            case 1:
                                m_msgData.BtnActs[i].BtnName = SystemText.GetText("txt_sys_0018");
                                break;
                        }
                    }
                }
            }
        }

        //TitleText判定  
        int addWindowWidth = 0;
        if (string.IsNullOrEmpty(m_msgData.TitleText)) {
            Console.LogError("MessageBoxManager: TitleText is Null or Empty. Please set!", true);
            m_msgData.TitleText = string.Empty;
        }

        // The title frame is reset to its base width, then the title is measured and its width
        // clamped to 80..240; a 150-pixel title widens the frame and the window by 70.
        m_titleObj.SetActive(true);
        m_titleFrame.SetDimensions(m_titleFrame.minWidth + MinTitleBaseWidth, m_titleFrame.height);
        m_titleLabel.text = m_msgData.TitleText;
        m_titleLabel.ProcessText();
        m_titleLabel.width = Mathf.Clamp(m_titleLabel.width, MinTitleWidth, MaxTitleWidth);
        if (m_titleLabel.width != MinTitleWidth) {
            addWindowWidth = m_titleLabel.width - MinTitleWidth;
            m_titleFrame.SetDimensions(m_titleFrame.width + addWindowWidth, m_titleFrame.height);
        }

        if (m_msgData.TitleFontSize != 0) {
            if (m_msgData.TitleFontSize < TextSizeMin) {
                m_msgData.TitleFontSize = TextSizeMin;
            }
            m_titleLabel.fontSize = m_msgData.TitleFontSize;
        }

        //ウィンドウ
        m_label.width = MinWidth;
        m_label.height = MinHeight;
        // Measured from the minimum size with ResizeFreely, so after ProcessText the label's width
        // and height are the text's natural size.
        m_label.text = m_msgData.Text;
        m_label.fontSize = m_msgData.FontSize;
        m_label.overflowMethod = UILabel.Overflow.ResizeFreely;

        m_label.ProcessText();

        // Narrow text is widened to MinWidth; text that reaches MaxWidth switches to ResizeHeight,
        // so it wraps at 800 pixels and grows downward instead.
        m_label.width = Mathf.Clamp(m_label.width, MinWidth, MaxWidth);
        if (m_label.width == MaxWidth) {
            m_label.overflowMethod = UILabel.Overflow.ResizeHeight;
            m_label.ProcessText();
        }

        // A height below 140 becomes 140; a height of 400 or more switches to ClampContent and a
        // fixed 800x400 box, so text past that size is cut off.
        int height = Mathf.Clamp(m_label.height, MinHeight, MaxHeight);
        if (height == MinHeight) {
            m_label.height = MinHeight;
        } else if (height == MaxHeight) {
            //はみ出し分スクロール
            m_label.overflowMethod = UILabel.Overflow.ClampContent;
            m_label.ProcessText();
            m_label.width = MaxWidth;
            m_label.height = MaxHeight;
        }

        m_label.transform.localPosition = Vector3.zero;
        m_label.alignment = m_msgData.Alignment;

        //枠の大きさ可変
        int addWindowWidthTmp = m_label.width - MinWidth;
        // How far the label grew past its minimum; the width growth is the larger of the body's
        // and the title's, so a 600x200 label with a 150-pixel title grows the frame by 212x60 to
        // 696x360.
        int addWindowHeight = m_label.height - MinHeight;

        if (addWindowWidthTmp < addWindowWidth) {
            addWindowWidthTmp = addWindowWidth;
        }

        //枠の大きさセット
        m_frame.SetDimensions(MinFrameWidth + addWindowWidthTmp, MinFrameHeight + addWindowHeight);
        m_bg.SetDimensions(MinFrameWidth + addWindowWidthTmp, MinFrameHeight + addWindowHeight);

        //枠装飾の位置を調整
        m_decoLU.transform.localPosition = DecoLUDefPos + new Vector3(-addWindowWidthTmp * 0.5f, addWindowHeight * 0.5f);
        // Each decoration moves outward and upward by half the growth, since the frame grows
        // evenly about its centre.
        m_decoRU.transform.localPosition = DecoRUDefPos + new Vector3(addWindowWidthTmp * 0.5f, addWindowHeight * 0.5f);

        //タイトル位置の調整
        if (m_msgData.TitleText != null) {
            // The title rises by half the height growth to stay on the frame's top edge.
            m_titleObj.transform.localPosition = TitleDefPos + new Vector3(0, addWindowHeight * 0.5f);
            m_titleLabel.gameObject.transform.localPosition = Vector3.zero;
        }

        if (m_msgData.IsAutoClose) {
            // The handle is cleared before Close so a later InitMsg does not try to stop a
            // finished coroutine.
            m_autoCloseCoroutine = StartCoroutine(DelayClose(m_msgData.AutoCloseSec, () => {
                m_autoCloseCoroutine = null;
                Close(CloseCompetedCallback);
            }));
        } else {
            /////////////////////////////////////////////////////////////////////////////////
            //ボタン設定
            if (m_msgData.BtnActs == null) {
                //自動でCloseさせる
                if (IsButtonPushClose) {
                    SingleUIButton.FinishCallback = AutoPassive;
                }
            } else {
                // Both button groups move down by half the height growth to stay on the frame's
                // bottom edge.
                int btnType = 0;
                if (m_msgData.BtnActs != null && m_msgData.BtnActs.Length > 1) {
                    btnType = 1;
                }

                switch ((MsBoxType)btnType) {
                    case MsBoxType.OneBtn:
                        SingleBtnInit(BtnDefPos + new Vector3(0, -addWindowHeight * 0.5f));
                        break;
                    case MsBoxType.TwoBtn:
                        DoubleBtnInit(BtnDefPos + new Vector3(0, -addWindowHeight * 0.5f));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs the action after waitTime seconds; WaitForSeconds counts scaled game time.
    /// </summary>
    IEnumerator DelayClose(float waitTime, System.Action action) {
        yield return new WaitForSeconds(waitTime);
        action();
    }

    /// <summary>
    /// ボタン作成
    /// </summary>
    void SingleBtnInit(Vector3 BtnPos) {
        //ボタン画像の切り替え
        if (string.IsNullOrEmpty(m_msgData.BtnActs[0].SpriteName)) {
            // An empty sprite name shows GameConst.YES_BTN_NAME, and an empty sound name plays
            // DefBtn02Se.
            SingleUIButton.SpriteName = GameConst.YES_BTN_NAME;
        } else {
            SingleUIButton.SpriteName = m_msgData.BtnActs[0].SpriteName;
        }

        //SEの切り替え
        if (string.IsNullOrEmpty(m_msgData.BtnActs[0].SEName)) {
            SingleUIButton.TapSE = DefBtn02Se;
        } else {
            SingleUIButton.TapSE = m_msgData.BtnActs[0].SEName;
        }

        //ラベル整え
        SingleUIButton.Label.Text = m_msgData.BtnActs[0].BtnName;

        // Assignment drops handlers left by an earlier message; AutoPassive is appended after
        // BtnAction, so the action runs before the box starts closing.
        SingleUIButton.FinishCallback = BtnAction;

        if (IsButtonPushClose) {
            //押したらCloseさせる
            SingleUIButton.FinishCallback += AutoPassive;
        }

        m_singleBtnObj.transform.localPosition = BtnPos;
    }

    /// <summary>
    /// ボタン作成
    /// </summary>
    void DoubleBtnInit(Vector3 BtnPos) {
        // Needs at least two actions, since the loop reads BtnActs[0] and BtnActs[1].
        if (m_msgData.BtnActs.Length <= 1) {
            Console.LogError("BtnActs Length Errer", true);
            return;
        }

        for (int i = 0; i < DoubleUIButtons.Count; i++) {
            // Defaults by index: the first button shows GameConst.NO_BTN_NAME with DefBtn01Se, and
            // the second shows GameConst.YES_BTN_NAME with DefBtn02Se. The loop runs over the two
            // cached buttons, so any BtnActs entries after the second are not used.
            string[] btnName = { GameConst.NO_BTN_NAME, GameConst.YES_BTN_NAME };
            string[] defTapSEs = { DefBtn01Se, DefBtn02Se };

            //ボタン画像の切り替え
            if (string.IsNullOrEmpty(m_msgData.BtnActs[i].SpriteName)) {
                DoubleUIButtons[i].SpriteName = btnName[i];
            } else {
                DoubleUIButtons[i].SpriteName = m_msgData.BtnActs[i].SpriteName;
            }

            //SEの切り替え
            if (string.IsNullOrEmpty(m_msgData.BtnActs[i].SEName)) {
                DoubleUIButtons[i].TapSE = defTapSEs[i];
            } else {
                DoubleUIButtons[i].TapSE = m_msgData.BtnActs[i].SEName;
            }

            //ラベル整え
            DoubleUIButtons[i].Label.Text = m_msgData.BtnActs[i].BtnName;

            // On click the other button is disabled so both cannot fire; once the press finishes,
            // BtnAction runs and then both buttons are enabled again.
            DoubleUIButtons[i].ClickCallback = (btn) => {
                for (int j = 0; j < DoubleUIButtons.Count; j++) {
                    if (DoubleUIButtons[j] != btn) {
                        //押されていないボタンは停止
                        DoubleUIButtons[j].SetEnable(false, false);
                    }
                }
            };

            DoubleUIButtons[i].FinishCallback = (btn) => {
                BtnAction(btn);
                for (int j = 0; j < DoubleUIButtons.Count; j++) {
                    //全ボタンを再度有効化
                    DoubleUIButtons[j].SetEnable(true, false);
                }
            };

            if (IsButtonPushClose) {
                //押したらCloseさせる
                DoubleUIButtons[i].FinishCallback += AutoPassive;
            }
        }

        m_doubleBtnObj.transform.localPosition = BtnPos;
    }

    /// <summary>
    /// MessageBoxの自動閉じる命令
    /// ここでは自動閉じるパターンを用意
    /// </summary>
    public void SetAutoClose(string title, string message, float closeSec, System.Action openedCallback = null, System.Action closedCallback = null) {
        //データ準備
        m_msgData = new MsgData();
        // Builds a message with no buttons that closes itself after closeSec seconds and then runs
        // closedCallback; openedCallback runs when the opening tween ends.
        m_msgData.TitleText = title;
        m_msgData.Text = message;
        m_msgData.FontSize = TextSizeMin;
        m_msgData.IsAutoClose = true;
        m_msgData.AutoCloseSec = closeSec;

        InitMsg(true, closedCallback);

        Open(openedCallback);
    }

    /// <summary>
    /// MessageBoxの呼び出し
    /// ここでは汎用仕様を用意。
    /// 情報定義２個、ボタン1個、自動閉じるパターンを用意
    /// </summary>
    public void SetActive(string title, string message, System.Action openedCallback = null, System.Action closedCallback = null) {
        // Passing no actions gives one default button labelled with txt_sys_0001 that closes the
        // box when pressed.
        SetActive(title, message, null, null, openedCallback, closedCallback);
    }
    /// <summary>
    /// One BtnActData is made per action, and btnNames is read at the same index, so a non-null
    /// btnNames must be at least as long as act; a null name gets the default label.
    /// </summary>
    public void SetActive(string title, string message, string[] btnNames, System.Action[] act, System.Action openedCallback = null, System.Action closedCallback = null) {
        m_msgData = new MsgData();
        m_msgData.TitleText = title;
        m_msgData.Text = message;
        m_msgData.FontSize = TextSizeMin;

        if (act != null) {
            m_msgData.BtnActs = new BtnActData[act.Length];
            for (int i = 0; i < m_msgData.BtnActs.Length; i++) {
                m_msgData.BtnActs[i] = new BtnActData();
                m_msgData.BtnActs[i].Act = act[i];
                if (btnNames != null && btnNames[i] != null) {
                    m_msgData.BtnActs[i].BtnName = btnNames[i];
                }
            }
        }

        InitMsg(true, closedCallback);

        Open(openedCallback);
    }

    /// <summary>
    /// MessageBoxの呼び出し
    /// シンプル仕様
    /// </summary>
    public void SetActive(string title, string text, int fontSize, string[] btnNames, System.Action[] act = null, bool fButtonSendClose = true, System.Action closedCallback = null, MsBtnActionType buttonActionType = MsBtnActionType.Always) {
        // Uses the caller's font size, raised to TextSizeMin if smaller, along with the button
        // action type and close flag; Open gets no callback here.
        m_msgData = new MsgData();
        m_msgData.TitleText = title;
        m_msgData.Text = text;
        m_msgData.FontSize = fontSize;
        m_msgData.BtnActionType = buttonActionType;

        if (act != null) {
            m_msgData.BtnActs = new BtnActData[act.Length];
            for (int i = 0; i < m_msgData.BtnActs.Length; i++) {
                m_msgData.BtnActs[i] = new BtnActData();
                m_msgData.BtnActs[i].Act = act[i];
                if (btnNames != null && btnNames[i] != null) {
                    m_msgData.BtnActs[i].BtnName = btnNames[i];
                }
            }
        }

        InitMsg(fButtonSendClose, closedCallback);

        Open();
    }

    /// <summary>
    /// MessageBoxの呼び出し
    /// 特別な仕組み
    /// </summary>
    public void SetActive(MsgData mData, bool fButtonSendClose = true, System.Action closedCallback = null) {
        // The caller's MsgData is used as is, so InitMsg writes its defaults into that same
        // object: font size, a default button entry and button labels.
        m_msgData = mData;
        InitMsg(fButtonSendClose, closedCallback);
        Open();
    }

    public void AutoPassive(GarbezaUIButton btn) {
        // Same signature as a button callback, so it can be appended to FinishCallback; it closes
        // with the current CloseCompetedCallback.
        Close(CloseCompetedCallback);
    }

    /// <summary>
    /// ボタンアクション
    /// </summary>
    public void BtnAction(GarbezaUIButton btn) {
        // The index comes from the button's GameObject name: "Btn_2" splits into "Btn" and "2",
        // giving index 1. A name without an underscore, a missing action, or a screen manager that
        // is not taking events means nothing runs.
        string[] btnNum = btn.name.Split("_"[0]);
        if (btnNum.Length < 2) {
            return;
        }
        int num = int.Parse(btnNum[1]) - 1;
        if (m_msgData.BtnActs[num] == null || m_msgData.BtnActs[num].Act == null) {
            return;
        }
        if (!Toolbox.Get<GarbezaScreenManager>().IsEnableEventReciver) {
            return;
        }
        m_msgData.BtnActs[num].Act();

        // With Onece the action is cleared after its first run, so later presses of that button do
        // nothing.
        if (m_msgData.BtnActionType == MsBtnActionType.Onece) {
            m_msgData.BtnActs[num].Act = null;
        }
    }

    /// <summary>
    /// メッセージボックスを開く
    /// </summary>
    public void Open(System.Action finishCallback = null) {
        if (m_tweenScale == null) {
            return;
        }

        if (IsOpen) {
            if (finishCallback != null) {
                finishCallback();
            }
            return;
        }

        // The tween is enabled here because Close disables it once the closing animation ends.
        m_tweenScale.enabled = true;

        m_popupState = PopupState.OpenAnimation;

        // The one-shot finish delegate marks the box as Open and then runs the caller's callback
        // when the forward tween ends.
        var ed = new EventDelegate(() => {
            m_popupState = PopupState.Open;
            if (finishCallback != null) {
                finishCallback();
            }
        });
        ed.oneShot = true;
        m_tweenScale.SetOnFinished(ed);
        m_tweenScale.PlayForward();

        PlaySe("PLAY_SE_0006");
    }

    /// <summary>
    /// メッセージボックスを閉じる
    /// </summary>
    public void Close(System.Action finishCallback = null) {
        if (m_tweenScale == null) {
            return;
        }

        if (IsClose) {
            if (finishCallback != null) {
                finishCallback();
            }
            return;
        }

        // The state changes at once, so IsClose is true during the closing animation and a second
        // Close call runs its callback without replaying the tween.
        m_popupState = PopupState.CloseAnimation;

        var ed = new EventDelegate(() => {
            // Cleanup waits until the reverse tween ends, so the shield keeps blocking input until
            // the box has fully shrunk.
            m_shield.gameObject.SetActive(false);
            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);    // 所有者不明なので強制的にタッチイベントを復帰
            m_popupState = PopupState.Close;
            m_tweenScale.enabled = false;
            if (finishCallback != null) {
                finishCallback();
            }
        });
        ed.oneShot = true;
        m_tweenScale.SetOnFinished(ed);
        m_tweenScale.PlayReverse();

        PlaySe("PLAY_SE_0007");
    }

    /// <summary>
    /// SEを再生する
    /// </summary>
    public void PlaySe(string se) {
        // The sound is skipped when no SoundManager is in the Toolbox.
        SoundManager soundManager = Toolbox.Get<SoundManager>();
        if (soundManager != null) {
            soundManager.PlaySe(se, null);
        }
    }
}
