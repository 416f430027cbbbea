/*
 * Runs the player-name entry screen. On creation it finds UI objects by path under a front anchor,
 * hides the shield and age-selection groups, sets the header title and greys out the header
 * button. Tapping the name label toggles entry: starting clears the placeholder, disables the
 * confirm button and opens the touch keyboard, and OnUpdate polls the keyboard until it is done.
 * Finishing takes the keyboard text with BBCode removed, passes it through StringConverter.Check,
 * and then either restores the placeholder or enables the confirm button. Confirming hands the
 * name to the current SceneInputName unless the placeholder is still shown.
 */
using UnityEngine;

/// <summary>
/// 名前入力スクリーンクラス.
/// </summary>
public class ScreenInputName : GarbezaScreenBase
{
    #region variable.

    // アンカーパスを定義.
    private const string AnchorFrontName = "AnchorSelectAgeFront";

    // ScalerPathを定義.
    private const string ScalerPath = "AnchorCenter/UIScaler";

    // ShieldPathを定義.
    private const string ShieldPath = "AnchorCenter/UIScaler/Shield";

    // SelectAgePathを定義.
    private const string SelectAgePath = "AnchorCenter/UIScaler/SelectAgeAll";

    // GlobalMenuButtonPathを定義.
    private const string GlobalMenuButtonPath = "AnchorCenter/UIScaler/ScreenTitleAll/GlobalMenuButtonAll/UIButton";

    // GlobalMenuButtonSpritePathを定義.
    private const string GlobalMenuButtonSpritePath = "AnchorCenter/UIScaler/ScreenTitleAll/GlobalMenuButtonAll/UIButton/Root/UISprite";

    // GlobalMenuTitlePathを定義.
    private const string GlobalMenuTitlePath = "AnchorCenter/UIScaler/ScreenTitleAll/TitleLabel";

    // NameWindowPathを定義.
    private const string NameWindowPath = "AnchorCenter/UIScaler/NameEntryAll";

    // NameInputLabelPathを定義.
    private const string NameInputLabelPath = "AnchorCenter/UIScaler/NameEntryAll/InputWindowAll/NameSpace/Root/Label";

    // NameConfirmButtonPathを定義.
    private const string NameConfirmButtonPath = "AnchorCenter/UIScaler/NameEntryAll/ConfirmButton";

    // SystemIDを定義.
    private const string NameEntryTitleId = "Start_NameEntry001";

    // SystemIDを定義.
    private const string NameEntryDefaultId = "Start_NameEntry003";

    /// <summary>
    /// m_title
    /// </summary>
    private GarbezaUIText m_title = null;

    /// <summary>
    /// m_nameConfirmButton
    /// </summary>
    private GarbezaUIButton m_nameConfirmButton = null;

    /// <summary>
    /// m_nameInputLabel
    /// </summary>
    private GarbezaUIText m_nameInputLabel = null;

    /// <summary>
    /// m_nameWindow
    /// </summary>
    private TweenScale m_nameWindow = null;

    /// <summary>
    /// m_isInput
    /// </summary>
    private bool m_isInput = false;

    #endregion

    #region Scene Property.

    /// <summary>
    /// 名前入力シーン.
    /// </summary>
    private SceneInputName scene
    {
        get
        {
            // The cast uses as, so this yields null whenever the current scene is not a
            // SceneInputName.
            return Toolbox.Get<SceneManager>().CurrentScene as SceneInputName;
        }
    }

    #endregion

    #region Screen Text Property.

    /// <summary>
    /// 入力テキスト.
    /// </summary>
    private string inputText
    {
        get
        {
            // Reads and writes the label text directly, so m_nameInputLabel must have been found
            // in OnCreate before this is used.
            return m_nameInputLabel.Text;
        }

        set
        {
            m_nameInputLabel.Text = value;
        }
    }

    #endregion
    #region Screen.

#region Screen State Function.
#region Create.

    /// <summary>
    /// 生成実行.
    /// </summary>
    protected override void OnCreate()
    {
        // AnchorFrontを探索.
        GameObject anchor = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorFrontName);

        // ヘッダー要素を生成.
        OnCreateGlobal(anchor);

        // 姓 名前要素を生成.
        OnCreateNameEntry(anchor);
    }

#endregion

#region Initialize

    /// <summary>
    /// 初期化実行.
    /// </summary>
    protected override bool OnInitialize()
    {
        // Starts the label in the grey placeholder style, and keeps the confirm button disabled
        // until an entry finishes with non-empty text.
        m_nameInputLabel.TextColor = Color.gray;
        m_nameInputLabel.UpdateParam();

        SetEnableNameConfirmButton(false);

        return true;
    }

#endregion

#region Start.

    /// <summary>
    /// 開始実行.
    /// </summary>
    protected override bool OnStart()
    {
        return true;
    }

#endregion

#region Update.

    /// <summary>
    /// 更新実行.
    /// </summary>
    protected override void OnUpdate()
    {
        // Polls the touch keyboard each frame, because finishing by keyboard is detected here
        // rather than by a callback.
        UpdateKeyBoard();
    }

#endregion

#region Stop.

    /// <summary>
    /// 停止実行.
    /// </summary>
    protected override bool OnStop()
    {
        return true;
    }

#endregion

#region Terminate.

    /// <summary>
    /// 消去実行.
    /// </summary>
    protected override bool OnTerminate()
    {
        return true;
    }

#endregion
#endregion

    /// <summary>
    /// ヘッダー情報を作成する.
    /// </summary>
    /// <param name="a_anchor">アンカー</param>
    private void OnCreateGlobal(GameObject a_anchor)
    {
        GameObject child = null;

        // Each lookup is skipped when its path is not found, and child is reused as the out target
        // for every lookup.
        if (Utility.FindChildNullCheck(a_anchor.transform, ShieldPath, out child))
        {
            child.SetActive(false);
        }

        if (Utility.FindChildNullCheck(a_anchor.transform, SelectAgePath, out child))
        {
            child.SetActive(false);
        }

        if (Utility.FindChildNullCheck(a_anchor.transform, GlobalMenuTitlePath, out child))
        {
            if (Utility.ComponentNullCheck(child, out m_title))
            {
                m_title.SystemID = NameEntryTitleId;

                m_title.UpdateParam();
            }
        }

        GarbezaUIButton headerButton = null;

        // Topに戻るボタン.
        if (Utility.FindChildNullCheck(a_anchor.transform, GlobalMenuButtonPath, out child))
        {
            // ボタンを無効化する.
            if (Utility.ComponentNullCheck(child, out headerButton))
            {
                // The header button is disabled here and its sprite is greyed below, so it looks
                // as inactive as it is.
                headerButton.SetEnable(false);
            }
        }

        // ヘッダーボタンのスプライト.
        UISprite headerButtonSprite = null;

        // リセットするボタンの色.
        if (Utility.FindChildNullCheck(a_anchor.transform, GlobalMenuButtonSpritePath, out child))
        {
            if (Utility.ComponentNullCheck(child, out headerButtonSprite))
            {
                headerButtonSprite.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// 名前入力ウィンドウを開く.
    /// </summary>
    public void OpenNameEntry()
    {
        // Playing the scale tween forward opens the window, and CloseNameEntry plays the same
        // tween in reverse.
        m_nameWindow.PlayForward();
    }

    /// <summary>
    /// 名前入力ウィンドウを閉じる.
    /// </summary>
    public void CloseNameEntry()
    {
        m_nameWindow.PlayReverse();
    }

    /// <summary>
    /// 名前入力要素を作成する.
    /// </summary>
    /// <param name="a_anchor">アンカー</param>
    private void OnCreateNameEntry(GameObject a_anchor)
    {
        GameObject child = null;
        if(Utility.FindChildNullCheck(a_anchor.transform, NameWindowPath, out child))
        {
            // The result is ignored, so m_nameWindow stays null if the object or component is
            // absent, and the open and close methods need it present.
            Utility.ComponentNullCheck(child, out m_nameWindow);
        }

        // 表示名
        if (Utility.FindChildNullCheck(a_anchor.transform, NameInputLabelPath, out child))
        {
            if (Utility.ComponentNullCheck(child, out m_nameInputLabel))
            {
                // The click handler is added at runtime, and its ClickCallback routes label taps
                // to NameInputLabelAction.
                var clickCallback = child.AddComponent<InputPartsUI>();
                clickCallback.ClickCallback = NameInputLabelAction;
            }
        }

        // 確定ボタン.
        if (Utility.FindChildNullCheck(a_anchor.transform, NameConfirmButtonPath, out child))
        {
            if (Utility.ComponentNullCheck(child, out m_nameConfirmButton))
            {
                m_nameConfirmButton.FinishCallback = FinishNameConfirmButton;
            }
        }
    }
    
    /// <summary>
    /// 入力ラベルのクリック処理.
    /// </summary>
    private void NameInputLabelAction(InputPartsUI a_parts)
    {

        // Taps toggle entry. For example, the first tap finds m_isInput false and starts entry,
        // and a second tap finds it true and finishes entry.
        if (m_isInput)
        {
            FinishNameEntry();
        }
        else
        {
            StartNameEntry();
        }
    }

    /// <summary>
    /// 入力を確定.
    /// </summary>
    /// <param name="btn"></param>
    private void FinishNameConfirmButton(GarbezaUIButton btn)
    {
        // Finishing first means the latest keyboard text is cleaned, and an empty result restores
        // the default SystemID before the check below.
        FinishNameEntry();

        // A SystemID equal to NameEntryDefaultId means the placeholder is shown, so there is no
        // name to pass on.
        if (m_nameInputLabel.SystemID == NameEntryDefaultId)
        {
            // 入力名前が存在しないのでセットミスがない状態
            return;
        }

        string name = inputText;

        scene.FinishNameConfirmButton(name);
    }

    /// <summary>
    /// 入力を確定.
    /// </summary>
    private void FinishNameEntry()
    {
        // m_TouchKeyBoard is never cleared, so a later finish, such as from the confirm button,
        // reads the last keyboard's text again.
        CloseKeyBoard();

        // An empty result from the check is treated as no usable name.
        inputText = StringConverter.Check(inputText);

        // 文字変換済み
        if(inputText == string.Empty)
        {
            // Puts the placeholder back in grey. The confirm button stays disabled because
            // StartNameEntry disabled it.
            m_nameInputLabel.SystemID = NameEntryDefaultId;
            m_nameInputLabel.TextColor = Color.gray;
            m_nameInputLabel.UpdateParam();
        }
        else
        {
            SetEnableNameConfirmButton(true);
        }

        // Clearing this makes the next label tap start a new entry.
        m_isInput = false;
    }

    /// <summary>
    /// 入力を開始.
    /// </summary>
    private void StartNameEntry()
    {
        // m_isInput drives the label toggle, while isInput drives keyboard polling. Both are set
        // during start and cleared during finish.
        m_isInput = true;

        SetEnableNameConfirmButton(false);

        // The placeholder is cleared only while it is shown, so an existing name is kept and
        // becomes the keyboard's initial text.
        if(m_nameInputLabel.SystemID == NameEntryDefaultId)
        {
            // Any SystemID other than NameEntryDefaultId marks the label as holding user text.
            m_nameInputLabel.SystemID = "default";
            m_nameInputLabel.TextColor = Color.white;
            m_nameInputLabel.UpdateParam();

            inputText = string.Empty;
        }

        // The keyboard opens with the current label text, and its placeholder is the system text
        // for NameEntryDefaultId.
        OpenKeyBoard();
    }

    /// <summary>
    /// SetEnableNameConfirmButton.
    /// </summary>
    /// <param name="a_value"></param>
    private void SetEnableNameConfirmButton(bool a_value)
    {
        // Enabled state and label colour change together: white when enabled and grey when
        // disabled.
        m_nameConfirmButton.SetEnable(a_value);
        m_nameConfirmButton.Label.TextColor = a_value ? Color.white : Color.gray;
        m_nameConfirmButton.Label.UpdateParam();
    }

    #region KeyBoard Function

    /// <summary>
    /// m_TouchKeyBoard.
    /// </summary>
    private TouchScreenKeyboard m_TouchKeyBoard = null;

    /// <summary>
    /// isInput.
    /// </summary>
    private bool isInput = false;

    /// <summary>
    /// 更新を実行する.
    /// </summary>
    private void UpdateKeyBoard()
    {
        // Polling runs only after OpenKeyBoard has set isInput.
        if (!isInput)
        {
            return;
        }

        if(m_TouchKeyBoard == null)
        {
            return;
        }

        // 入力中.
        if (!m_TouchKeyBoard.done)
        {

            // The keyboard is still open, so it is checked again next frame.
            return;
        }

        // Unity sets done when the keyboard closes, including on cancel, so entry finishes with
        // the current text. isInput is cleared in CloseKeyBoard, so this runs once per opening.
        FinishNameEntry();
    }

    /// <summary>
    /// 入力を開始する.
    /// </summary>
    private void OpenKeyBoard()
    {
        // タッチキーボードを開始.
        m_TouchKeyBoard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.Default
                                                , false, false, false, false,
                                                Toolbox.Get<GarbezaSystemText>().GetText(NameEntryDefaultId));


        // 入力を監視.
        isInput = true;
    }

    /// <summary>
    /// 入力を閉じる.
    /// </summary>
    private void CloseKeyBoard()
    {
        // BBCodeを除去.
        inputText = m_TouchKeyBoard.text.RemoveBBCode();

        // 入力終了.
        isInput = false;
    }
#endregion
}
#endregion
