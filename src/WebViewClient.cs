/*
 * Wraps a single UniWebView behind static methods: a lazily found or created singleton owns the
 * view as a child object and routes its load, close, inset and message events. OpenUrlWithAction
 * stores the URL and the close, error and maintenance callbacks, and then loads the page. Close
 * hides the view, runs the close callback once, and then destroys and rebuilds the view. Messages
 * sent from the page either navigate, close, request an in-app jump through LinkCommander, or
 * carry an encoded maintenance payload. The m_IsHide flag, shared by Close, OnLoadComplete and the
 * maintenance message, keeps a view from being shown again or closed twice while a hide is in
 * progress.
 */
using System.Text;
using UnityEngine;

public class WebViewClient : MonoBehaviour
{
    /// <summary>
    /// The child UniWebView; ReInitialize replaces it, so references to it must not be held across
    /// a Close.
    /// </summary>
    private UniWebView m_WebViewObject;
    private UniWebViewEdgeInsets m_EdgeInsets;
    /// <summary>
    /// Receives true when a close was triggered by an in-app jump message and false otherwise; it
    /// is cleared after a single call.
    /// </summary>
    private System.Action<bool> m_CloseAction;
    private System.Action<string> m_ErrorAction;
    private System.Action<string> m_MainteAction;
    /// <summary>
    /// Last URL passed to OpenUrlWithAction; ReOpenUrl falls back to it when given an empty URL.
    /// </summary>
    private string m_Url = string.Empty;
    private bool m_IsHide;

    private static WebViewClient mInstance = null;

    protected GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }

    /// <summary>
    /// Every static method goes through this getter. When no instance exists, the getter first
    /// searches the scene and then creates a new GameObject, and AddComponent runs Awake, which
    /// performs the initialization.
    /// </summary>
    private static WebViewClient instance
    {
        get
        {
            if (mInstance == null)
            {
                //既にステージ中に存在しているか探してみる(エディター向け)
                mInstance = FindObjectOfType(typeof(WebViewClient)) as WebViewClient;

                if (mInstance == null)
                {
                    mInstance = new GameObject("WebViewClient").AddComponent<WebViewClient>();
                }
            }

            return mInstance;
        }
    }

    /// <summary>
    /// Only the first instance registers itself and builds the web view; later instances are left
    /// uninitialized.
    /// </summary>
    private void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            instance.Initializer();
        }
    }

    /// <summary>
    /// Creates the view, parents it under this object, clears its cache, wires every event handler,
    /// and resets the hide flag so that Close can run again.
    /// </summary>
    private void Initializer()
    {
        instance.m_WebViewObject = new GameObject("UniWebView").AddComponent<UniWebView>();
        GarbezaUIUtility.SetChild(instance.m_WebViewObject.gameObject, mInstance.gameObject);

        //cacheクリアしないと圧死してクラッシュ
        instance.m_WebViewObject.CleanCache();

        instance.m_WebViewObject.OnReceivedMessage += OnReceivedMessage;
        instance.m_WebViewObject.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
        instance.m_WebViewObject.OnLoadBegin += OnLoadBegin;
        instance.m_WebViewObject.OnLoadComplete += OnLoadComplete;
        instance.m_WebViewObject.OnWebViewShouldClose += OnWebViewShouldClose;
        instance.m_WebViewObject.InsetsForScreenOreitation += InsetsForScreenOreitation;

        instance.m_IsHide = false;
    }

    /// <summary>
    /// Called at the end of every Close; destroying and rebuilding gives the next OpenUrlWithAction
    /// a new view with no page history.
    /// </summary>
    public void ReInitialize()
    {
        Destroy(instance.m_WebViewObject.gameObject);
        instance.m_WebViewObject = null;
        this.Initializer();
    }

    public static void OpenUrlWithAction(string openUrl, System.Action<bool> closeAction, System.Action<string> errorAction, System.Action<string> mainteAction)
    {
        Console.LogWarning("UniWebView: OpenUrlWithAction = " + openUrl, true);

        instance.m_Url = openUrl;
        instance.m_WebViewObject.url = openUrl;

        // The callbacks are stored after Load is called; the page's load events arrive through the
        // event system, so they are in place before OnLoadComplete runs.
        instance.m_WebViewObject.Load();
        instance.m_CloseAction = closeAction;
        instance.m_ErrorAction = errorAction;
        instance.m_MainteAction = mainteAction;
        instance.m_IsHide = false;
    }

    /// <summary>
    /// An empty or null url reloads the last opened URL.
    /// </summary>
    public static void ReOpenUrl(string url = "")
    {
        string launchUrl = url;
        if (string.IsNullOrEmpty(launchUrl))
        {
            launchUrl = instance.m_Url;
        }

        Console.LogWarning("UniWebView: ReOpenUrl = " + launchUrl, true);

        instance.m_WebViewObject.url = launchUrl;
        instance.m_WebViewObject.Load();
        instance.m_IsHide = false;
    }

    /// <summary>
    /// m_IsHide guards against a second Close while hiding. Once the hide finishes, the close action
    /// runs when one is set, then the view is rebuilt.
    /// </summary>
    public static void Close(bool isLinkClose = false)
    {
        // 重複Hide対策
        if (!instance.m_IsHide)
        {
            instance.m_IsHide = true;

            // Hide is instantaneous (0 seconds, no edge). A nested Close from inside the close
            // action is ignored because m_IsHide stays true until ReInitialize resets it.
            instance.m_WebViewObject.Hide(false, UniWebViewTransitionEdge.None, 0.0f, () =>
            {
                if (instance.m_CloseAction != null)
                {
                    instance.m_CloseAction(isLinkClose);
                    // アクションを破棄
                    instance.m_CloseAction = null;
                }

                // 一度 Destroy して再生成する
                instance.ReInitialize();
            });
        }
    }

    /// <summary>
    /// WebView表示サイズを16:9基準の画面アスペクトに合わせて調整
    /// </summary>
    /// <param name="webView">uniwebview</param>
    /// <param name="orientation">方向</param>
    /// <returns>エッジサイズ値</returns>
    private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        float targetAspect = 16.0f / 9.0f;
        float windowAspect = (float)Screen.width / (float)Screen.height;

        // アスペクト比の倍率を割り出す
        float scaleHeight = windowAspect / targetAspect;

        // 画面サイズ取得     
        float screenHeight = UniWebViewHelper.screenHeight;

        // 上部余白の画面高さに対する割合
        float webHeight = 0.15f;

        int insetTop = Mathf.RoundToInt(screenHeight * webHeight);
        int insetBottom = 0;

        // 16:9より縦長の画面では上下の黒帯を考慮する
        if (scaleHeight < 1)
        {
            // The 16:9 content height that fits the screen; the top margin is then taken as 15% of
            // that height rather than of the full screen.
            float expandHeight = screenHeight * scaleHeight;
            webHeight = expandHeight * webHeight;

            // 上下黒帯を割り出す
            float gapHeight = (screenHeight - expandHeight) / 2;

            insetTop = Mathf.RoundToInt(gapHeight + webHeight);
            insetBottom = Mathf.RoundToInt(gapHeight);
        }

        Console.Log(string.Format("windowAspect={0} / targetAspect={1} = scaleHeight={2}", windowAspect, targetAspect, scaleHeight), true);
        Console.Log(string.Format("screenHeight={0}, insetTop={1}, insetBottom={2}", screenHeight, insetTop, insetBottom), true);

        if (orientation == UniWebViewOrientation.LandScape)
        {
            m_EdgeInsets = new UniWebViewEdgeInsets(insetTop, 0, insetBottom, 0);
            return m_EdgeInsets;
        }

        // Portrait gets no new calculation and returns the insets stored by the last landscape
        // call.
        Console.LogWarning("Not Support: UniWebViewOrientation.Portrait.", true);
        return m_EdgeInsets;
    }

    private void OnLoadBegin(UniWebView webView, string loadingUrl)
    {
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        // Input is re-enabled on every load result; the jump and maintenance messages are what
        // turn it off.
        ScreenManager.SetEventReceiver(true);

        //  テキスト選択と長押しメニューを無効化
        webView.EvaluatingJavaScript("document.documentElement.style.webkitUserSelect='none';");
        webView.EvaluatingJavaScript("document.documentElement.style.webkitTouchCallout='none';");

        if (success)
        {
            // 重複Hide対策            
            if (!instance.m_IsHide)
            {
                // A Close or maintenance message can arrive during the 0.1 second show transition,
                // so the completion handler checks the flag again and hides if it is set.
                webView.Show(true, UniWebViewTransitionEdge.None, 0.1f, () =>
                {
                    // 表示完了時点でHide済みなら隠す
                    if (instance.m_IsHide)
                    {
                        instance.m_WebViewObject.Hide(false, UniWebViewTransitionEdge.None, 0.0f, null);
                    }
                });
            }
        }
        else
        {
            // A failed load hides without rebuilding and without running the close action; only
            // the error callback is informed.
            instance.m_WebViewObject.Hide(false, UniWebViewTransitionEdge.None, 0.0f, () =>
            {
                if (instance.m_ErrorAction != null)
                {
                    instance.m_ErrorAction(errorMessage);
                }
            });
        }
    }

    /// <summary>
    /// Returning false declines the library's own close; Close hides and rebuilds the view and runs
    /// the close action instead.
    /// </summary>
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        // Closeボタン同様
        Close();

        return false;
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        Console.Log(string.Format("Raw={0}, Path={1}", message.rawMessage, message.path), true);

        // Unknown paths fall through the switch and are ignored.
        switch (message.path)
        {
            case "back":
                {
                    if (webView.CanGoBack())
                    {
                        webView.GoBack();
                    }
                }
                break;

            case "forward":
                {
                    if (webView.CanGoForward())
                    {
                        webView.GoForward();
                    }
                }
                break;

            case "reload":
                {
                    webView.Reload();
                }
                break;

            case "close":
                {
                    // Close takes its default false, so the close action reports an ordinary close
                    // rather than a link jump.
                    Close();
                    //Close側に置くのはbadだった
                    ScreenManager.SetEventReceiver(true);
                }
                break;

            case "jumpQuest":
                {
                    ScreenManager.SetEventReceiver(false);
                    // Each jump case blocks input, queues a scene jump with the page's id
                    // argument, and closes with true so that the close action can tell the close
                    // came from a link.
                    LinkCommander.SetLinkAction(LinkActionType.inAppJumpScene, "QuestList", message.args["id"], string.Empty);
                    Close(true);
                }
                break;

            case "jumpEvent":
                {
                    ScreenManager.SetEventReceiver(false);
                    LinkCommander.SetLinkAction(LinkActionType.inAppJumpScene, "EventList", message.args["id"], string.Empty);
                    Close(true);
                }
                break;

            case "jumpGacha":
                {
                    ScreenManager.SetEventReceiver(false);
                    LinkCommander.SetLinkAction(LinkActionType.inAppJumpScene, "Gacha", message.args["id"], string.Empty);
                    Close(true);
                }
                break;

            case "jumpShop":
                {
                    ScreenManager.SetEventReceiver(false);
                    // Shop and Ruby ignore page arguments and always pass the id 0.
                    LinkCommander.SetLinkAction(LinkActionType.inAppJumpScene, "Shop", "0", string.Empty);
                    Close(true);
                }
                break;

            case "jumpRuby":
                {
                    ScreenManager.SetEventReceiver(false);
                    LinkCommander.SetLinkAction(LinkActionType.inAppJumpScene, "Ruby", "0", string.Empty);
                    Close(true);
                }
                break;

            case "jumpSupport":
                {
                    ScreenManager.SetEventReceiver(false);
                    LinkCommander.SetLinkAction(LinkActionType.inAppCommand, "Support", "0", string.Empty);
                    Close(true);
                }
                break;

            // The external link is queued, but the web view stays open and input is left
            // unchanged.
            case "jumpOutUrl":
                {
                    LinkCommander.SetLinkAction(LinkActionType.outAppUrl, message.args["url"], "0", string.Empty);
                }
                break;

            case "maintenance":
                {
                    ScreenManager.SetEventReceiver(false);

                    // The query goes through two decoding steps: the URL-safe Base64 text is first
                    // converted by Encryptor, then standard Base64 decoding gives UTF-8 JSON,
                    // which is handed to the maintenance action.
                    string base64String = Encryptor.SafeUrlBase64Decoding(message.args["query"], true);

                    byte[] bytes = System.Convert.FromBase64String(base64String);
                    string jsonString = Encoding.UTF8.GetString(bytes);

                    // ここでもやっておく(WV)
                    instance.m_IsHide = true;
                    // Setting the flag first stops a pending show transition from showing the view
                    // again, and it also makes later Close calls do nothing until the view is
                    // reinitialized.
                    instance.m_WebViewObject.Hide(false, UniWebViewTransitionEdge.None, 0.0f, null);

                    if (instance.m_MainteAction != null)
                    {
                        instance.m_MainteAction(jsonString);
                    }
                }

                break;
        }
    }

    private void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
    }
}
