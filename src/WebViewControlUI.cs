/*
 * Drives the full-screen panel that hosts the web view: it fades the panel's UI in, opens the URL
 * once the fade completes, and fades out and reports back when the page or the back button closes
 * it. Awake caches the child widgets and leaves the panel hidden and transparent.
 * UIInitializerWithOpenUrl passes UIDisposer to WebViewClient as the close action, so every close
 * path ends in the same fade-out, which restores input and tap effects and runs the caller's
 * callback once. A maintenance message from the page instead opens a message box whose buttons
 * close the panel or leave the app.
 */
using UnityEngine;

public class WebViewControlUI : MonoBehaviour
{
    private UISprite m_Indicator;

    private UITexture m_BgTexture;

    private UILabel m_TitleLbl;
    private GarbezaUIButton m_backButton;
    /// <summary>
    /// Caller's completion callback, which also carries the appended sound reset; UIDisposer clears
    /// it after one call.
    /// </summary>
    private System.Action<bool> m_CloseFinishCallback;

    /// <summary>
    /// UIの初期化
    /// </summary>
    private void Awake()
    {
        GameObject gameObject = null;
        // A zero-duration tween makes every widget transparent immediately, so the first fade-in
        // starts from alpha 0.
        TweenAlphaChildrenAll(this.gameObject, 0f, 0f);
        this.gameObject.SetActive(false);

        // BG
        var objName = "BGTexture";
        // A child found without the expected component returns early, which leaves every later
        // widget unassigned.
        if (Utility.FindChildNullCheck(base.transform, objName, out gameObject))
        {
            if (!Utility.ComponentNullCheck<UITexture>(gameObject, out m_BgTexture))
            {
                return;
            }
        }

        // TitleLabel
        objName = "ScreenTitleAll/TitleLabel";
        if (Utility.FindChildNullCheck(base.transform, objName, out gameObject))
        {
            if (!Utility.ComponentNullCheck<UILabel>(gameObject, out m_TitleLbl))
            {
                return;
            }
        }

        // 戻るボタン
        objName = "BackButtonAll/UIButton_Back";
        if (Utility.FindChildNullCheck(base.transform, objName, out gameObject))
        {
            if (!Utility.ComponentNullCheck<GarbezaUIButton>(gameObject, out m_backButton))
            {
                return;
            }

            // The click blocks screen input at once; the button's finish callback then starts the
            // close.
            m_backButton.ClickCallback = (GarbezaUIButton a_button) =>
            {
                Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
            };

            m_backButton.FinishCallback = (GarbezaUIButton a_button) =>
            {
                UIDisposer();
            };

            // ダブルタップ禁止
            Utility.DisableMultipleInput(m_backButton);
        }

        // Indicator
        objName = "IndicatorSprite";
        if (Utility.FindChildNullCheck(base.transform, objName, out gameObject))
        {
            if (!Utility.ComponentNullCheck<UISprite>(gameObject, out m_Indicator))
            {
                return;
            }

            m_Indicator.gameObject.SetActive(true);
        }
    }

    private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    private MessageBoxManager MsgBox { get { return Toolbox.Get<MessageBoxManager>(); } }

    /// <summary>
    /// WebView表示の開始
    /// </summary>
    public void UIInitializerWithOpenUrl(string url, string title, System.Action<bool> finishCallback = null)
    {
        // Sound keeps playing while the page is shown; the appended delegate switches this back
        // off when the caller's callback runs on close.
        Toolbox.Get<SoundManager>().NoSuspend = true;
        finishCallback += (isLinkClose) =>
        {
            Toolbox.Get<SoundManager>().NoSuspend = false;
        };

        m_TitleLbl.text = title;
        m_CloseFinishCallback = finishCallback;
        m_Indicator.gameObject.SetActive(true);

        this.gameObject.SetActive(true);
        Toolbox.Get<TapEffectManager>().isValid = false;

        TweenAlpha tweenAlpha = TweenAlphaChildrenAll(this.gameObject, 0.3f, 1f);
        EventDelegate.Set(tweenAlpha.onFinished, () =>
        {
            // The alpha check ensures the URL opens only when the fade-in has really reached full
            // opacity.
            if (m_BgTexture.alpha >= 1f)
            {
                m_backButton.SetEnable(true, true);
                // UIDisposer becomes the web view's close action, so closes from the page and from
                // the back button both end in the same fade-out.
                WebViewClient.OpenUrlWithAction(url, UIDisposer, ErrorPopup, MaintenancePopup);
            }
        });
    }

    /// <summary>
    /// WebView消去
    /// </summary>
    public void UIDisposer(bool isLinkClose = false)
    {
        m_backButton.SetEnable(false, true);

        // 破棄する際にUniWebViewを先行Closeである程度処理を済ませて置かないと、
        // 余計な状態（UniWebViewのhideしていない状態）でweb-viewをぶっ壊してしまうので
        // UniWebViewの次へ : ボタンを連打された場合 > OnReceivedMessage Closeを呼ばれる > Close誘発
        WebViewClient.Close();

        // Set replaces any handler still attached from the fade-in, and oneShot removes this one
        // after it runs.
        TweenAlpha tweenAlpha = TweenAlphaChildrenAll(this.gameObject, 0.3f, 0f);
        EventDelegate e = EventDelegate.Set(tweenAlpha.onFinished, () =>
        {
            if (m_BgTexture.alpha <= 0.0f)
            {
                this.gameObject.SetActive(false);
                Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
                Toolbox.Get<TapEffectManager>().isValid = true;

                // 子のWebViewを破棄する前に、終了アクションを実行する。。。
                if (m_CloseFinishCallback != null)
                {
                    m_CloseFinishCallback(isLinkClose);
                    m_CloseFinishCallback = null;
                }
            }
        });

        e.oneShot = true;
    }

    /// <summary>
    /// 子の一括Tween
    /// </summary>
    private TweenAlpha TweenAlphaChildrenAll(GameObject parent, float duration, float alpha)
    {
        TweenAlpha tweenAlpha = null;

        // テクスチャ
        var uiTextures = parent.GetComponentsInChildren<UITexture>();
        foreach (var t in uiTextures)
        {
            tweenAlpha = TweenAlpha.Begin(t.gameObject, duration, alpha);
            tweenAlpha.method = UITweener.Method.EaseOut;
        }

        // スプライト
        var uiSprites = parent.GetComponentsInChildren<UISprite>();
        foreach (var s in uiSprites)
        {
            tweenAlpha = TweenAlpha.Begin(s.gameObject, duration, alpha);
            tweenAlpha.method = UITweener.Method.EaseOut;
        }

        // ラベル
        var uiLabels = parent.GetComponentsInChildren<UILabel>();
        foreach (var l in uiLabels)
        {
            tweenAlpha = TweenAlpha.Begin(l.gameObject, duration, alpha);
            tweenAlpha.method = UITweener.Method.EaseOut;
        }

        return tweenAlpha;
    }

    private void ErrorPopup(string errorString)
    {
    }

    /// <summary>
    /// Hides the loading indicator, then shows the JSON message. By default the box has one button
    /// that closes the panel and allows retry; a non-empty outSideUrl replaces this with two
    /// buttons, one opening the stored link and one quitting the app, and turns retry off.
    /// </summary>
    private void MaintenancePopup(string jsonString)
    {
        m_Indicator.gameObject.SetActive(false);

        JsonNode data = JsonNode.Parse(jsonString);
        string message = data["message"].Get<string>();

        bool canRetry = true;
        string title = SystemText.GetText("txt_maintenance");
        string message1 = string.Format("{0}", message);
        string[] text = new string[] { SystemText.GetText("txt_sys_0014") };
        System.Action[] finishAction = new System.Action[] { () => UIDisposer() };

        // 外部リンクが在る場合にだけ上書きして別で実行
        if (data["outSideUrl"].Get<object>() != null)
        {
            string outSideUrl = data["outSideUrl"].Get<string>();

            if (!string.IsNullOrEmpty(outSideUrl))
            {
                // 処理 = 保護変数へ一旦保存
                StaticGameVarbs.OutsideUrl = outSideUrl;

                canRetry = false;
                text = new string[] { SystemText.GetText("txt_sys_0021"), SystemText.GetText("txt_app_quit") };
                finishAction = new System.Action[] { Toolbox.Get<ServerConnectManager>().OutSideLinkURL, Toolbox.Get<ServerConnectManager>().AppQuit };
            }
        }

        Toolbox.Get<MessageBoxManager>().SetActive(title, message1, 22, text, finishAction, canRetry, null, MessageBoxManager.MsBtnActionType.Always);
    }

    //  再読み込み
    private void RetryRequest()
    {
        // An empty string makes ReOpenUrl reload the last URL opened.
        WebViewClient.ReOpenUrl(string.Empty);
    }
}
