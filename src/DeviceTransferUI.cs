/*
 * Drives a modal window with three sub-views: a start view, a view that shows an issued transfer
 * code, and a view where a code is typed or pasted and sent to the server. Awake finds each child
 * widget by path, wires the button callbacks and leaves the window scaled to zero. UIInitializer
 * opens the window and UIDisposer closes it, both through one shared TweenScale. Buttons that post
 * a server request turn off the screen manager's event receiver in their click callback, and
 * ResponsedCodeIssue, ResponsedDeviceMove or ShowChangeView turn it back on. The code itself lives
 * in StaticGameVarbs.deviceMoveCode: it is written before the DeviceMove request and read when an
 * issued code is shown or copied.
 */
using System;

using UnityEngine;

public class DeviceTransferUI : MonoBehaviour
{
    /// <summary>
    /// Each value is also the index into m_SubView and, plus one, the number in the child name
    /// Screen{n}All; Max serves only as the count, which is 3.
    /// </summary>
    private enum ViewType { Def = 0 ,CodeIssue,DeviceMove,Max }
    /// <summary>
    /// ShowChangeView reads this to know which view to hide, and it updates the field only after
    /// starting the tweens.
    /// </summary>
    private ViewType m_NowViewType = ViewType.Def;

    private GameObject[] m_SubView = new GameObject[(int)ViewType.Max];
    /// <summary>
    /// Open and close share this tween: PlayForward opens, PlayReverse closes, and its onFinished
    /// handler is swapped between the two cases.
    /// </summary>
    private TweenScale m_WindowTweenScale = null;
    private GameObject m_Window = null;
    private UISprite m_Shield = null;
    private GarbezaUIButton m_CloseBtn  = null;

    private UILabel m_CodeText = null;
    private UILabel m_CodeDescriptionText = null;
    private UILabel m_CopyAnnounceLabel = null;
    private GarbezaUIButton m_ReNewBtn = null;
    private GarbezaUIButton m_InputCodeBtn = null;
    private GarbezaUIButton m_SendCodeBtn = null;

    private KeyboardController m_KeyboardCtrl = null;

    /// <summary>
    /// Looked up from Toolbox on each access rather than cached.
    /// </summary>
    GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    void Awake()
    {
        // UIDisposer closes this keyboard whenever the window shuts.
        m_KeyboardCtrl = Utility.SetComponent<KeyboardController>(this.gameObject);

        GameObject obj = null;
        // If any component lookup below fails, Awake returns at once, so every field that would
        // have been set after that point stays null.
        if (Utility.FindChildNullCheck(transform, "WindowAll", out m_Window))
        {
            if (!Utility.ComponentNullCheck<TweenScale>(m_Window, out m_WindowTweenScale))
            {
                return;
            }
            // The window starts fully shrunk so that UIInitializer's PlayForward grows it into
            // view.
            m_Window.transform.localScale = Vector3.zero;                                  
        }

        if (Utility.FindChildNullCheck(transform, "Shield", out obj))
        {
            if (!Utility.ComponentNullCheck<UISprite>(obj, out m_Shield))
            {
                return;
            }
            // A zero-duration tween sets the shield's alpha to 0 immediately, so the later fade to
            // 0.7 starts from clear.
            TweenAlpha.Begin(m_Shield.gameObject, 0, 0);
            m_Shield.gameObject.SetActive(false);
        }
        
        //Base    
        if (Utility.FindChildNullCheck(transform, "InputClose", out obj))
        {
            if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out m_CloseBtn))
            {
                return;
            }
            // Stays hidden until the open animation reaches full size; see the onFinished handler
            // in UIInitializer.
            m_CloseBtn.gameObject.SetActive(false);
            m_CloseBtn.FinishCallback = delegate(GarbezaUIButton button)
            {
                UIDisposer();
            };
        }

        for (int i = 0; i < (int)ViewType.Max; i++)
        {
 
            // Sub-view i is looked up under the window as Screen{i+1}All; for example, i = 1
            // (CodeIssue) looks for Screen2All.
            if (Utility.FindChildNullCheck(m_Window.transform, string.Format("Screen{0}All", i + 1), out m_SubView[i]))
            {
                GarbezaUIButton btn = null;

                // Each sub-view's own close button closes the whole window, not only that view.
                if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/CloseButton"), out obj))
                {
                    if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out btn))
                    {
                        return;
                    }
                    
                    btn.FinishCallback = delegate(GarbezaUIButton button)
                    {
                        UIDisposer();
                    };
                }

                // All three views are activated here. CodeIssue and DeviceMove are then shrunk to
                // zero below, which leaves Def as the only visible view.
                m_SubView[i].gameObject.SetActive(true);

                switch ((ViewType)i)
                {
                    case ViewType.Def:
                        {                          
                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/IssueButton"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out btn))
                                {
                                    return;
                                }
                                // Blocking input on press keeps further taps out until a response
                                // or a view change turns the receiver back on.
                                btn.ClickCallback = delegate(GarbezaUIButton btton)
                                {
                                    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);                                    
                                };
                                btn.FinishCallback = delegate(GarbezaUIButton button)
                                {                                  
                                    // A first-time user gets a message box instead of a
                                    // CodeIssueCheck request.
                                    if (PlayerPreference.FirstUser)
                                    {
                                        string messageTitle = SystemText.GetText("DeviceTransfer_001");
                                        string messageText = SystemText.GetText("DeviceTransfer_013");
                                        Toolbox.Get<MessageBoxManager>().SetActive(messageTitle, messageText
                                            , MessageBoxManager.TextSizeMin
                                            , null
                                            , null
                                            , true
                                            , null
                                            , MessageBoxManager.MsBtnActionType.Always);

                                    }
                                    else
                                    {
                                        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.CodeIssueCheck, string.Empty);
                                    }                                    
                                };
                            }

                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/TransferButton"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out btn))
                                {
                                    return;
                                }
                                btn.ClickCallback = delegate(GarbezaUIButton btton)
                                {
                                    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
                                };
                                btn.FinishCallback = delegate(GarbezaUIButton button)
                                {
                                    // ShowChangeView turns the event receiver back on after the
                                    // click callback turned it off.
                                    ShowChangeView(ViewType.DeviceMove);
                                };
                            }
                        }
                        break;
                    case ViewType.CodeIssue:
                        {
                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/Code"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<UILabel>(obj, out m_CodeText))
                                {
                                    return;
                                }
                            }

                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/Text"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<UILabel>(obj, out m_CodeDescriptionText))
                                {
                                    return;
                                }
                            }
                           
                            if (Utility.FindChildNullCheck(m_SubView[i].transform, "BaseAll/CopyButton", out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out btn))
                                {
                                    return;
                                }
                                btn.FinishCallback = delegate(GarbezaUIButton button)
                                {
                                    // Copies the code last stored in StaticGameVarbs, which is the
                                    // same value ResponsedCodeIssue displays.
                                    NativeUnityPlugin.SetClipboardValue(StaticGameVarbs.deviceMoveCode);
                                    m_CopyAnnounceLabel.gameObject.SetActive(true);                                   
                                    // A previous copy may have left the label part-way through its
                                    // fade, so alpha is reset to 1 before the fade restarts.
                                    if(m_CopyAnnounceLabel.alpha < 1)
                                    {
                                        m_CopyAnnounceLabel.alpha = 1;
                                    }                                   
                                    // The label stays fully visible for the 2-second delay, then
                                    // fades to 0 over 2 seconds with ease-out.
                                    TweenAlpha tween = TweenAlpha.Begin(m_CopyAnnounceLabel.gameObject, 2, 0);
                                    tween.delay = 2.0f;
                                    tween.method = UITweener.Method.EaseOut;
                                };
                            }

                            if (Utility.FindChildNullCheck(m_SubView[i].transform, "BaseAll/CopyLabel", out obj))
                            {
                                if (!Utility.ComponentNullCheck<UILabel>(obj, out m_CopyAnnounceLabel))
                                {
                                    return;
                                }
                                m_CopyAnnounceLabel.gameObject.SetActive(false);
                            }

                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/NewButton"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out m_ReNewBtn))
                                {
                                    return;
                                }
                                m_ReNewBtn.ClickCallback = delegate(GarbezaUIButton btton)
                                {
                                    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
                                    
                                };
                                m_ReNewBtn.FinishCallback = delegate(GarbezaUIButton button) 
                                {
                                    // The shared flag lets only one reissue request through. The
                                    // first press sets the flag to 1 and posts CodeIssue. Later
                                    // presses only disable the button and restore the input that
                                    // the click callback blocked.
                                    if (StaticGameVarbs.deviceMoveNewClear == 0)
                                    {
                                        StaticGameVarbs.deviceMoveNewClear = 1;
                                        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.CodeIssue, string.Empty);
                                        
                                        SetButtonEnabled(button, false);
                                        
                                    }
                                    else
                                    {
                                        SetButtonEnabled(button, false);

                                        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
                                    }
                                };
                            }
        
                            // A zero-duration tween shrinks the view at once, so it stays hidden
                            // until ShowChangeView grows it.
                            TweenScale.Begin(m_SubView[i], 0, Vector3.zero);

                        }
                        break;
                    case ViewType.DeviceMove:
                        {
                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/InputCode"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out m_InputCodeBtn))
                                {
                                    return;
                                }
                                // Tapping the code field opens the keyboard through
                                // SendFinishEditCodeButton.
                                m_InputCodeBtn.FinishCallback = SendFinishEditCodeButton;
                            }
                           
                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/PasteButton"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out btn))
                                {
                                    return;
                                }
                                btn.FinishCallback = delegate(GarbezaUIButton button)
                                {
                                    // Pasted text goes through the same formatting and checks as
                                    // typed text. The current scene object's name is passed to the
                                    // clipboard read.
                                    SetCatchMessage(NativeUnityPlugin.GetClipboardValue(Toolbox.Get<SceneManager>().CurrentSceneObject.name));
                                };
                            }

                            if (Utility.FindChildNullCheck(m_SubView[i].transform, string.Format("BaseAll/ConfirmButton"), out obj))
                            {
                                if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out m_SendCodeBtn))
                                {
                                    return;
                                }
                                m_SendCodeBtn.ClickCallback = delegate(GarbezaUIButton btton)
                                {
                                    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
                                };
                                m_SendCodeBtn.FinishCallback = delegate(GarbezaUIButton button)
                                {
                                    // The disabled branch must re-enable the event receiver
                                    // itself, because ClickCallback has already turned it off and
                                    // no request is sent that would answer.
                                    if (button.enabled)
                                    {
                                        // The entered code, with BBCode tags stripped, is stored
                                        // in StaticGameVarbs before posting, because the request
                                        // itself carries only an empty string.
                                        StaticGameVarbs.deviceMoveCode = m_InputCodeBtn.Label.Text.RemoveBBCode();
										Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.DeviceMove, string.Empty);
                                    }
                                    else
                                    {
                                        SetButtonEnabled(button, false);
                                        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
                                    }
                                };
                            }
                
                            TweenScale.Begin(m_SubView[i], 0, Vector3.zero);

                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Resets to the start view without animation when another view was left open. The window then
    /// opens only if the shield is hidden, so a call while the window is already open does nothing
    /// more.
    /// </summary>
    public void UIInitializer()
    {
        if (m_NowViewType != ViewType.Def)
        {
            ShowChangeView(ViewType.Def, false);
        }
        if (!m_Shield.gameObject.activeSelf)
        {
            m_Shield.gameObject.SetActive(true);  
            // The shield fades to 0.7 alpha over 0.3 s while the window scales up.
            TweenAlpha.Begin(m_Shield.gameObject, 0.3f, 0.7f);           
            m_WindowTweenScale.PlayForward();
            // EventDelegate.Set replaces any earlier handler, including DisposedComplete from a
            // previous close. The scale check shows the close button only when a forward play has
            // ended at full size.
            EventDelegate.Set(m_WindowTweenScale.onFinished, delegate()
            {
                if (m_Window.transform.localScale == Vector3.one)
                {
					m_CloseBtn.gameObject.SetActive(true);
                }
            });

            SoundManager sm = Toolbox.Get<SoundManager>();
            sm.PlaySe("PLAY_SE_0006", gameObject);
        }
    }

    /// <summary>
    /// When the shield is already hidden, only the keyboard is closed.
    /// </summary>
    public void UIDisposer()
    {
        m_KeyboardCtrl.Close();
        if (m_Shield.gameObject.activeSelf)
        {
            TweenAlpha.Begin(m_Shield.gameObject, 0.3f, 0);
            m_WindowTweenScale.PlayReverse();
            // The shared tween's finish handler is swapped to DisposedComplete, which hides the
            // shield and close button once the window is back at zero scale.
            EventDelegate.Set(m_WindowTweenScale.onFinished, DisposedComplete);

            SoundManager sm = Toolbox.Get<SoundManager>();
            sm.PlaySe("PLAY_SE_0007", gameObject);
        }
    }

    /// <summary>
    /// Applies text from outside, such as the paste button, to the code field through the same
    /// checks as typed input.
    /// </summary>
    public void SetCatchMessage(string message)
    {
        InputTextChecker(message);        
    }

    /// <summary>
    /// Shows the issued code from StaticGameVarbs and moves to the CodeIssue view, re-enabling the
    /// input that the issue or reissue button blocked.
    /// </summary>
    public void ResponsedCodeIssue()
    {
        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);

        // The description is two texts separated by four line breaks, with deviceMoveDate after
        // the second text and a space.
        string description = string.Format("{0}\n\n\n\n{1} {2}", SystemText.GetText("DeviceTransfer_010"), SystemText.GetText("DeviceTransfer_011"), StaticGameVarbs.deviceMoveDate);
        // NGUI markup shows the code in bold red; for example, code ABC becomes
        // [ff0000][b]ABC[/b][-].
        m_CodeText.text = string.Format("[ff0000][b]{0}[/b][-]", StaticGameVarbs.deviceMoveCode);
        m_CodeDescriptionText.text = description;

        ShowChangeView(ViewType.CodeIssue);
    }

    public void ResponsedDeviceMove()
    {
        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);

        string title = SystemText.GetText("DeviceTransfer_001");
        string text = SystemText.GetText("DeviceTransfer_014");

        // The message box's button action resets the application through DoneDeviceTransfer.
        System.Action[] delegated = { delegate { DoneDeviceTransfer(); } };
        Toolbox.Get<MessageBoxManager>().SetActive(title, text, MessageBoxManager.TextSizeMin, null, delegated, true, null, MessageBoxManager.MsBtnActionType.Always);

        Console.Log(string.Format("WoSID:{0} UserID:{1}", PlayerPreference.WoSID, PlayerPreference.UserId));
    }
   
    private void DisposedComplete()
    {
        // Hides the shield and close button only when the window has reached zero scale, so a
        // finish event from a forward play leaves them visible.
        if (m_Window.transform.localScale == Vector3.zero)
        {
            m_Shield.gameObject.SetActive(false);
            m_CloseBtn.gameObject.SetActive(false);
        }
    }

    private void DoneDeviceTransfer()
    {
		StaticGameVarbs.AppReset();
    }

    /// <summary>
    /// Removes every \n and \r and keeps at most the first 64 characters, and null or empty input
    /// gives an empty string. For example, a 70-character paste with one line break has 69
    /// characters left after stripping, and only the first 64 are kept.
    /// </summary>
    private string CodeFormatter(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        text = text.Replace("\n", string.Empty);
        text = text.Replace("\r", string.Empty);

        int cnt = text.Length;
        if (cnt >= 64)
        {
            cnt = 64;
        }
        return text.Substring(0, cnt);                
    }

    private void InputTextChecker(string inputText)
    {
        // Returns without any change when the DeviceMove input button was not found in Awake.
        if(m_InputCodeBtn == null)
        {
            return;
        }
        inputText = CodeFormatter(inputText);
        Console.LogWarning(string.Format("inputText length={0}", inputText.Length));
        // Empty input, or input equal to the text under key DeviceTransfer_007, shows that text in
        // gray and disables sending. Anything else is shown in white and enables the confirm
        // button.
        if (string.IsNullOrEmpty(inputText) || inputText == SystemText.GetText("DeviceTransfer_007"))
        {           
            m_InputCodeBtn.Label.Text = SystemText.GetText("DeviceTransfer_007");
            m_InputCodeBtn.Label.TextColor = Color.gray;
            SetButtonEnabled(m_SendCodeBtn, false);
        }
        else
        {         
            m_InputCodeBtn.Label.Text = inputText;
            m_InputCodeBtn.Label.TextColor = Color.white;                      
            SetButtonEnabled(m_SendCodeBtn, true);
        }
        
    }
    
    /// <summary>
    /// The DeviceTransfer_007 text is not handed to the keyboard as starting text, so editing
    /// begins from empty; the keyboard's result goes through InputTextChecker.
    /// </summary>
    private void SendFinishEditCodeButton(GarbezaUIButton btn)
    {
        string prevText = m_InputCodeBtn.Label.Text;
        if(prevText == SystemText.GetText("DeviceTransfer_007"))
        {
            prevText = string.Empty;
        }
		m_KeyboardCtrl.OpenKeyTypeDefault(prevText, true, delegate(string inputText)
		{
			InputTextChecker(inputText);
		});
    }

    /// <summary>
    /// Accepts null, so callers can pass buttons that Awake did not find. The label color and the
    /// button sound follow the enabled state.
    /// </summary>
    private void SetButtonEnabled(GarbezaUIButton button, bool enabled)
    {
        if (button != null)
        {
            button.SetEnable(enabled);
            button.Label.TextColor = (enabled?Color.white:Color.gray);
            button.IsEnableSE = enabled;
        }
    }

    private void ShowChangeView(ViewType changeType, bool fAnimaited = true)
    {
        // Re-enables the event receiver on each call, undoing the block set by the button that led
        // here.
        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
        float duration = 0.0f;
        // With fAnimaited false, every tween below runs with zero duration and no sound plays.
        if (fAnimaited)
        {
            duration = 0.3f;
            SoundManager sm = Toolbox.Get<SoundManager>();
            sm.PlaySe("PLAY_SE_0006", gameObject);
        }

        // The old view fades and shrinks while the new view fades in and grows, all over the same
        // duration. These lines index with the old m_NowViewType, so it must be updated only
        // afterwards.
        TweenAlphaChildrenAll(m_SubView[(int)m_NowViewType], duration, 0.0f);
        TweenScale.Begin(m_SubView[(int)m_NowViewType], duration, Vector3.zero);
        TweenAlphaChildrenAll(m_SubView[(int)changeType], duration, 1.0f);
        TweenScale.Begin(m_SubView[(int)changeType], duration, Vector3.one);      

        m_NowViewType = changeType;

        if(changeType == ViewType.CodeIssue)
        {
            // Hides any copy notice left over from an earlier visit.
            m_CopyAnnounceLabel.gameObject.SetActive(false);
        }

        if (changeType == ViewType.DeviceMove)
        {
            if(m_InputCodeBtn != null)
            {
                // Keeps the confirm button disabled while nothing real has been entered yet.
                if (string.IsNullOrEmpty(m_InputCodeBtn.Label.Text) || m_InputCodeBtn.Label.Text == SystemText.GetText("DeviceTransfer_007"))
                {
                    SetButtonEnabled(m_SendCodeBtn, false);
                }
            }
        }
    }

    /// <summary>
    /// Tweens every UISprite and UILabel found under parent, including parent itself.
    /// GetComponentsInChildren skips inactive objects by default, so hidden widgets keep their
    /// alpha.
    /// </summary>
    private void TweenAlphaChildrenAll(GameObject parent, float duration, float alpha)
    {
        TweenAlpha tween = null;

        UISprite[] ucSprites = parent.GetComponentsInChildren<UISprite>();
        foreach (UISprite ucc in ucSprites)
        {
            tween = TweenAlpha.Begin(ucc.gameObject, duration, alpha);
            tween.method = UITweener.Method.EaseOut;
        }

        UILabel[] ucTexts = parent.GetComponentsInChildren<UILabel>();
        foreach (UILabel ut in ucTexts)
        {
            tween = TweenAlpha.Begin(ut.gameObject, duration, alpha);
            tween.method = UITweener.Method.EaseOut;
        }
    }

}
