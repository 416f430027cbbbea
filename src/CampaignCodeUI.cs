/*
 * Drives a modal panel where the player types or pastes a campaign code and sends it to the
 * server. Awake finds the shield, the window and the buttons by child path and wires their
 * callbacks. UIInitializer then fades the shield in and opens the window, and UIDisposer closes
 * both and runs the closed callback that UIInitializer stored. Typed or pasted text goes through
 * InputTextChecker, which trims it with CodeFormatter, shows it or a gray placeholder, and enables
 * the send button only for real input. Sending stores the code in StaticGameVarbs and posts a
 * request, and ResponsedCodeSend shows the result and closes the panel on success.
 */
using System;
using UnityEngine;

/// <summary>
/// キャンペーンコード入力UIクラス.
/// </summary>
public class CampaignCodeUI : MonoBehaviour
{
    /// <summary>
    /// Animates the window open and closed; its IsClose state decides whether UIDisposer does
    /// anything.
    /// </summary>
    private CommonOpenClose m_TwOpneClose = null;

    /// <summary>
    /// Background sprite whose active state serves as the open flag checked by UIInitializer; it is
    /// deactivated only once the close animation ends.
    /// </summary>
    private UISprite m_Shield = null;

    /// <summary>
    /// Close button outside the window; it stays hidden until the open animation completes and is
    /// hidden again after closing.
    /// </summary>
    private GarbezaUIButton m_CloseBtn = null;

    /// <summary>
    /// Its label holds either the entered code or the placeholder text, so the label is the only
    /// place the input is kept.
    /// </summary>
    private GarbezaUIButton m_InputCodeBtn = null;

    private GarbezaUIButton m_SendCodeBtn = null;

    private KeyboardController m_KeyboardCtrl = null;

    /// <summary>
    /// Set by UIInitializer and run once the close animation finishes.
    /// </summary>
    private Action m_ClosedAction = null;

    /// <summary>Gets the system text.</summary>
    /// <value>The system text.</value>
    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    /// <summary>初期化処理.</summary>
    private void Awake()
    {
        // The keyboard controller is attached before any lookup, so it exists even when a later
        // lookup returns early.
        m_KeyboardCtrl = Utility.SetComponent<KeyboardController>(this.gameObject);

        string name;
        GameObject childObject;

        name = "Shield";
		if (Utility.FindChildNullCheck(this.transform, name, out childObject))
		{
            if (!Utility.ComponentNullCheck<UISprite>(childObject, out m_Shield))
            {
                return;
            }

            // A zero duration sets the shield alpha to 0 at once, so the later fade in starts from
            // transparent.
            TweenAlpha.Begin(m_Shield.gameObject, 0.0f, 0.0f);
            childObject.SetActive(false);
        }

        name = "InputClose";
        if (Utility.FindChildNullCheck(this.transform, name, out childObject))
        {
            if (!Utility.ComponentNullCheck<GarbezaUIButton>(childObject, out m_CloseBtn))
            {
                return;
            }

            m_CloseBtn.gameObject.SetActive(false);
            // Both close buttons route through UIDisposer, which does nothing once the window
            // reports closed.
            m_CloseBtn.FinishCallback = button => this.UIDisposer();
        }

        name = "WindowAll";
		if ((Utility.FindChildNullCheck(this.transform, name, out childObject) == true) && ((Utility.ComponentNullCheck<CommonOpenClose>(childObject, out m_TwOpneClose) == false)))
        {
            return;
        }

        name = "inputCodeAll";
        GameObject inputObject;
        if (Utility.FindChildNullCheck(m_TwOpneClose.transform, name, out inputObject))
        {
            name = string.Format("BaseAll/{0}", "CloseButton");
            GarbezaUIButton closeButton = null;
            if (Utility.FindChildNullCheck(inputObject.transform, name, out childObject))
            {
                if (!Utility.ComponentNullCheck<GarbezaUIButton>(childObject, out closeButton))
                {
                    return;
                }

                closeButton.FinishCallback = button => this.UIDisposer();
            }

            name = "BaseAll/InputCode";
            if (Utility.FindChildNullCheck(inputObject.transform, name, out childObject))
            {
                if (!Utility.ComponentNullCheck<GarbezaUIButton>(childObject, out m_InputCodeBtn))
                {
                    return;
                }

                m_InputCodeBtn.FinishCallback = this.OnFinishEditCodeButton;
            }

            name = "BaseAll/PasteButton";
            if (Utility.FindChildNullCheck(inputObject.transform, name, out childObject))
            {
                if (!Utility.ComponentNullCheck<GarbezaUIButton>(childObject, out closeButton))
                {
                    return;
                }

                // The paste button reads the clipboard through the native plugin, passing the
                // current scene object's name, and sends the result through the same checks as
                // typed text.
                closeButton.FinishCallback = button =>
                {
                    this.SetCatchMessage(NativeUnityPlugin.GetClipboardValue(Toolbox.Get<SceneManager>().CurrentSceneObject.name));
                };
            }

            name = "BaseAll/ConfirmButton";
            if (Utility.FindChildNullCheck(inputObject.transform, name, out childObject))
            {
                if (!Utility.ComponentNullCheck<GarbezaUIButton>(childObject, out m_SendCodeBtn))
                {
                    return;
                }

                // Pressing send switches off screen input so no further taps arrive while the
                // request is pending; input comes back through the result message box, or in the
                // disabled branch below.
                m_SendCodeBtn.ClickCallback = button =>
                {
                    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
                };

                m_SendCodeBtn.FinishCallback = button =>
                {
                    // Only an enabled button sends: the label text is stored in StaticGameVarbs
                    // and the request itself carries an empty string. A disabled button is greyed
                    // again and input is restored, undoing the ClickCallback.
                    if (button.enabled)
                    {
                        StaticGameVarbs.InputCampaignCode = m_InputCodeBtn.Label.Text;
                        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.SendCampaignCode, string.Empty);
                    }
                    else
                    {
                        this.SetButtonEnabled(button, false);
                        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
                    }
                };
            }
        }

    }

    /// <summary>Creates the specified parent.</summary>
    /// <param name="parent">The parent.</param>
    /// <param name="objName">Name of the object.</param>
    public static CampaignCodeUI Create(GameObject parent, string objName = "CampaignCode")
    {
        // Returns null after logging when the prefab object cannot be created; otherwise the
        // component is attached to the new object.
        var objPrefab = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Common/CampaignCode");
        if (objPrefab == null)
        {
            Console.LogError("AnchorCampaignCode Not Found.");
            return null;
        }

        CampaignCodeUI ui = Utility.SetComponent<CampaignCodeUI>(objPrefab);
        return ui;
    }

    /// <summary>UIの初期化処理.</summary>
    public void UIInitializer(Action closedCallback = null)
    {
        m_ClosedAction = closedCallback;

        // The closed callback is replaced first, but the rest runs only while the shield is
        // inactive, so a second call while the panel is open or still closing does nothing more.
        if (!this.m_Shield.gameObject.activeSelf)
        {
            this.m_Shield.gameObject.SetActive(true);
            // Fades the shield to alpha 0.7 over 0.3 seconds.
            TweenAlpha.Begin(this.m_Shield.gameObject, 0.3f, 0.7f);

            m_TwOpneClose.Open(() =>
                {
                    m_CloseBtn.gameObject.SetActive(true);
                });

            if (m_InputCodeBtn != null)
            {
                // Send starts disabled when the label is empty or shows only the placeholder; a
                // code left in the label from an earlier opening leaves the button as it was.
                if (string.IsNullOrEmpty(m_InputCodeBtn.Label.Text) || m_InputCodeBtn.Label.Text == SystemText.GetText("DeviceTransfer_007"))
                {
                    this.SetButtonEnabled(m_SendCodeBtn, false);
                }
            }
        }
    }

    /// <summary>UIのDisposer.</summary>
    public void UIDisposer()
    {
        // Skipped when the window already reports closed.
        if (!m_TwOpneClose.IsClose)
        {
            m_KeyboardCtrl.Close();

            if (m_Shield.gameObject.activeSelf)
            {
                // The shield fades out while the window closes; the shield object itself is
                // deactivated only in the completion callback below.
                TweenAlpha.Begin(this.m_Shield.gameObject, 0.3f, 0.0f);
            }

            m_TwOpneClose.Close(() =>
                {
                    m_Shield.gameObject.SetActive(false);
                    m_CloseBtn.gameObject.SetActive(false);

                    if (m_ClosedAction != null)
                    {
                        m_ClosedAction();
                    }
                });
        }
    }

    /// <summary>コード送信の返信が来ました.</summary>
    /// <param name="isSuccess">成功かとうか.</param>
    /// <param name="message">受信したメッセージ.</param>
    public void ResponsedCodeSend(bool isSuccess, string message)
    {
        // On success the single button's callback closes the panel. On failure the callbacks stay
        // null so the panel stays open for another try. In both cases screen input is re-enabled
        // through the final callback given to the message box.
        string title = SystemText.GetText("Menu022");
        string[] buttonNames = { SystemText.GetText("txt_sys_0001") };
        Action[] callbacks = null;
        if (isSuccess)
        {
            callbacks = new Action[] { UIDisposer };
        }

        Toolbox.Get<MessageBoxManager>().SetActive(title, message, buttonNames, callbacks, () => Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true));
    }

    /// <summary>Codes the formatter.</summary>
    /// <param name="text">The text.</param>
    /// <returns>整理後の文字列</returns>
    private string CodeFormatter(string text)
    {
        // Null or empty input yields an empty string, which InputTextChecker treats as no code.
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // Line breaks are removed first and the result is then cut to at most 64 characters; for
        // example AB, a CR LF pair, then CD becomes ABCD, and a 70-character paste keeps its first
        // 64.
        text = text.Replace("\n", string.Empty).Replace("\r", string.Empty);

        int textLength = text.Length;
        if (textLength >= 64)
        {
            textLength = 64;
        }

        return text.Substring(0, textLength);
    }

    /// <summary>Inputs the text checker.</summary>
    /// <param name="inputText">The input text.</param>
    private void InputTextChecker(string inputText)
    {
        // Without an input button there is no label to update, so the text is dropped.
        if (m_InputCodeBtn == null)
        {
            return;
        }

        inputText = CodeFormatter(inputText);

        Console.LogWarning(string.Format("inputText=\"{0}\"", inputText));

        // Text equal to the placeholder counts as empty input, so pasting the placeholder cannot
        // enable send.
        if (string.IsNullOrEmpty(inputText) || inputText == SystemText.GetText("DeviceTransfer_007"))
        {
            m_InputCodeBtn.Label.Text = SystemText.GetText("DeviceTransfer_007");
            m_InputCodeBtn.Label.TextColor = Color.gray;
            this.SetButtonEnabled(m_SendCodeBtn, false);
        }
        else
        {
            m_InputCodeBtn.Label.Text = inputText;
            m_InputCodeBtn.Label.TextColor = Color.white;
            this.SetButtonEnabled(m_SendCodeBtn, true);
        }
    }

    /// <summary>SetCatchMessageをセットします.</summary>
    /// <param name="message">キャッチしたメッセージ.</param>
    public void SetCatchMessage(string message)
    {
        this.InputTextChecker(message);
    }

    /// <summary>OnFinishEditCodeButton.</summary>
    /// <param name="btn">TouchButton.</param>
    private void OnFinishEditCodeButton(GarbezaUIButton btn)
    {
        // The placeholder is swapped for an empty string so the keyboard opens blank; the
        // keyboard's result then goes through InputTextChecker.
        string inputText = m_InputCodeBtn.Label.Text;

        if (inputText == SystemText.GetText("DeviceTransfer_007"))
        {
            inputText = string.Empty;
        }

        m_KeyboardCtrl.OpenKeyTypeDefault(inputText, true, (text) =>
            {
                this.InputTextChecker(text);
            });
    }

    private void SetButtonEnabled(GarbezaUIButton button, bool enabled)
    {
        // Null buttons are ignored, because a lookup that found no child leaves its field null.
        // The label colour follows the state: white when enabled, gray when disabled.
        if (button != null)
        {
            button.SetEnable(enabled);
            button.Label.TextColor = enabled ? Color.white : Color.gray;
            button.IsEnableSE = enabled;
        }
    }
}
