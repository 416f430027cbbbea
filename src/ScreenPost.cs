/*
 * Drives the mail screen. It runs two list windows built from one PostWindow component: a delivery
 * list fed by scene.GetPost and a storage list fed by scene.GetReceived. It also runs a mail
 * detail window, a received-message window, and the user's ruby and coin UI. Tab buttons switch
 * between the two lists, and showing one list hides the other. Input is gated in two steps:
 * OnClick turns the screen's event receiver off, and EnableEventReceiver turns it back on only
 * when no server request is running. Opening a mail disables the ruby button, and OnUpdate
 * re-enables it once the mail window reports closed.
 */
using UnityEngine;
using System;

public class ScreenPost : GarbezaScreenBase
{
    const string AnchorName			= "AnchorPost";
	const string AnchorFrontName	= "AnchorPostFront";
    const string AnchorUserDataName = "AnchorUserData";
    const string ScalerPath            = "AnchorCenter/UIScaler";
    const string ShieldPath            = "AnchorCenter/UIScaler/Shield";
    const string ShieldRecievePath     = "AnchorCenter/UIScaler/Shield_Recieve";
    const string BackButtonPath        = "AnchorCenter/UIScaler/BackAll/UIButton_Back";
    const string WindowAllPath         = "AnchorCenter/UIScaler/WindowAll";
    const string PostBasePath          = "AnchorCenter/UIScaler/WindowAll/MailAll";
    const string ReceiveBasePath       = "AnchorCenter/UIScaler/WindowAll/ReceiveAll";
    const string RecieveMessagePath    = "AnchorCenter/UIScaler/RecieveMessageAll";
    const string UserAllPath           = "AnchorCenter/UIScaler/UserAll";
    const string UserRubyPath          = "AnchorCenter/UIScaler/UserRubyAll"; 
    const string UserGoldPath          = "AnchorCenter/UIScaler/UserCoinAll";
    const string TabReceiveOffName       = "ReceiveOFFAll";
    const string TabMailTabOffName       = "MailTabOFFAll";
    const string ButtonAllReceiveName = "AllReceiveButton";
    const string ButtonAllDeleteName  = "AllDeleteButton";
    
    
    GarbezaUIButton         m_backButton;
    MailWindow           m_mailWindow;
    PostWindow           m_postWindow;
    PostWindow           m_receiveWindow;
    RecieveMessageWindow m_recieveMessageWindow;
    CommonUserRubyUI     m_userRubyUI;
    CommonUserGoldUI     m_userGoldUI;

    public CommonUserRubyUI userRubyUI { get { return m_userRubyUI; } }
    public CommonUserGoldUI userGoldUI { get { return m_userGoldUI; } }
    
    GarbezaSystemText       m_systemText;
                   /// <summary>
                   /// Looked up from Toolbox on first use and cached after that.
                   /// </summary>
                   GarbezaSystemText systemText {get{ if (m_systemText == null) {m_systemText = Toolbox.Get<GarbezaSystemText>(); } return m_systemText;} }

    MessageBoxManager messageBoxManager { get {return null==m_messageBoxManager? m_messageBoxManager=Toolbox.Get<MessageBoxManager>(): m_messageBoxManager;}}
    MessageBoxManager m_messageBoxManager = null;

    /// <summary>
    /// Resolved again on every access. It yields null when the current scene is not a ScenePost.
    /// </summary>
    static ScenePost scene {
        get { return Toolbox.Get<SceneManager>().CurrentScene as ScenePost; }
    }

    protected override void OnCreate()
    {
        var anchor      = ScreenManager.GetGameObject(AnchorName);
        var frontAnchor = ScreenManager.GetGameObject(AnchorFrontName);
        
        // The click handler stops input straight away, and the finish handler pops the scene.
        if (Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(anchor, BackButtonPath, out m_backButton)) {
            m_backButton.ClickCallback  = OnClick;
            m_backButton.FinishCallback = (a_button) => { scene.PopScene(); };
            Utility.DisableMultipleInput(m_backButton);
        }
        
        GameObject go;
        // メール詳細
        if (Utility.FindChildNullCheck(frontAnchor.transform, WindowAllPath, out go)) {
            m_mailWindow = go.AddComponent<MailWindow>();
            if (Utility.FindChildNullCheck(frontAnchor.transform, ShieldPath, out go)) {
                m_mailWindow.SetShield(go);
            }
        }
        
        // 届いたメッセージ
        if (Utility.FindChildNullCheck(frontAnchor.transform, RecieveMessagePath, out go)) {
            m_recieveMessageWindow = go.AddComponent<RecieveMessageWindow>();
            if (Utility.FindChildNullCheck(frontAnchor.transform, ShieldRecievePath, out go)) {
                m_recieveMessageWindow.SetShield(go);
            }
        }
        
        // 配達箱
        if (Utility.FindChildNullCheck(anchor.transform, PostBasePath, out go)) {
            // The delivery list's tab switches to the storage list, and its main button receives
            // everything at once. It gets the scene's list getter, a selection handler and the
            // scene's previous-page check, and it is the only list told to show time.
            m_postWindow = go.AddComponent<PostWindow>();
            m_postWindow.SetTab(TabReceiveOffName, ShowReceiveBase);
            m_postWindow.SetMainButton(ButtonAllReceiveName, OnCollectivelyReceiveButton);
            m_postWindow.SetMails(scene.GetPost, SelectMailPost, scene.IsPrevPost);
            m_postWindow.SetNeedTime(true);
        }
        
        // 保管箱
        if (Utility.FindChildNullCheck(anchor.transform, ReceiveBasePath, out go)) {
            // The storage list mirrors the delivery list. Its tab switches back and its main
            // button asks for bulk deletion, with time display off.
            m_receiveWindow = go.AddComponent<PostWindow>();
            m_receiveWindow.SetTab(TabMailTabOffName, ShowPostBase);
            m_receiveWindow.SetMainButton(ButtonAllDeleteName, OnBulkDeleteButton);
            m_receiveWindow.SetMails(scene.GetReceived, SelectMailReceived, scene.IsPrevReceived);
            m_receiveWindow.SetNeedTime(false);
        }

        var userAnchor = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorUserDataName);
        if( userAnchor == null )
        {
            // Without the user-data anchor, the ruby and coin UI fields stay null.
            return;
        }
        userAnchor.SetActive( true );
        // The whole user block is hidden, and only the ruby and coin parts are fetched from it.
        if(Utility.FindChildNullCheck(userAnchor.transform, UserAllPath, out go))
        {
            go.SetActive(false);
        }
        Utility.FindChildAndComponentNullCheck<CommonUserRubyUI>(userAnchor, UserRubyPath, out m_userRubyUI);
        Utility.FindChildAndComponentNullCheck<CommonUserGoldUI>(userAnchor, UserGoldPath, out m_userGoldUI);
    }

    // アイコンを読み込んだかどうか。
    protected override bool OnInitialize() {
        // Reports ready only once the scene's icons are loaded and both list windows report
        // isFirstReset.
        return (scene.IsIconLoaded()
			&& m_postWindow.isFirstReset
			&& m_receiveWindow.isFirstReset
		);
    }

    protected override bool OnStart() {

        // Resumes the fade, re-opens input and starts on the delivery list.
        ScreenMaskFade.FadeResume(FadeType.NoneSelected);
        
        ScreenManager.SetEventReceiver(true);

        ShowPostBase();
        
        return true;
    }

    bool m_isRubyButtonEnable = true;

    protected override void OnUpdate()
    {
        // m_isRubyButtonEnable is false only between DisableRubyButton and the next
        // EnableRubyButton. This polling re-enables the button after the mail detail window
        // closes.
        if ((m_isRubyButtonEnable == false) && (m_mailWindow.isClosed == true))
        {
            EnableRubyButton();
        }
    }

    protected override bool OnStop()
    {
        // Restores the ruby button so leaving with a mail open does not keep it disabled.
        EnableRubyButton();

        return true;
    }

    protected override bool OnTerminate()
    {
        return true;
    }

    /// <summary>
    /// Passed to the mail window as its refresh callback, so acting on a mail reloads the list it
    /// came from.
    /// </summary>
    public void UpdatePost() {
        if (m_postWindow == null) {
            return;
        }
        m_postWindow.ResetMails();
    }

    public void UpdateReceived() {
        if (m_receiveWindow == null) {
            return;
        }
        m_receiveWindow.ResetMails();
    }

    /// <summary>
    /// Does nothing when the window is absent, so closedCallback is then never invoked.
    /// </summary>
    public void DisplayRecieveMessage(string a_text, Action closedCallback = null) {
        if (m_recieveMessageWindow == null) {
            return;
        }
        m_recieveMessageWindow.SetMessage(a_text);
        m_recieveMessageWindow.Open(closedCallback);
    }

    public void FirstReset()
    {
        ShowPost();
        ShowReceived();
    }

    /// <summary>
    /// The scene is notified before the delivery list reloads, so the reload reflects the
    /// collective receive.
    /// </summary>
    void OnCollectivelyReceiveButton(GarbezaUIButton a_button = null) {
        
        // シーンに通知し、
        scene.CollectivelyReceive();
        
        //  自分も更新。
        UpdatePost();

        EnableEventReceiver();

    }

    void OnBulkDeleteButton(GarbezaUIButton a_button = null)
    {
        BulkDeleteMessageBox();
    }

    /// <summary>
    /// Each tab handler shows one list, hides the other and then re-enables input.
    /// </summary>
    void ShowPostBase(GarbezaUIButton a_button = null) {
        ShowPost();
        HideReceived();
        
        EnableEventReceiver();
    }
    
    void ShowReceiveBase(GarbezaUIButton a_button = null) {
        ShowReceived();
        HidePost();
        
        EnableEventReceiver();
    }
    
    void SelectMailPost(MailData a_mail) {
        // Input is re-enabled before the null check, so it returns even when no detail window
        // exists.
        EnableEventReceiver();
        
        if (m_mailWindow == null) {
            return;
        }
        // The second argument picks which list is refreshed when the detail window reports a
        // change.
        m_mailWindow.SetMail(a_mail, UpdatePost);

        DisableRubyButton();

        m_mailWindow.Open();
    }
    
    void SelectMailReceived(MailData a_mail) {
        EnableEventReceiver();
        
        if (m_mailWindow == null) {
            return;
        }
        m_mailWindow.SetMail(a_mail, UpdateReceived);

        DisableRubyButton();

        m_mailWindow.Open();
    }

    public void OnClick(GarbezaUIButton a_button = null) {
        // 重複クリックを防ぐために入力の受け付けを停止します。
        ScreenManager.SetEventReceiver(false);
    }

    public void EnableEventReceiver() {
        // 通信中でなければ入力の受け付けを再開します。
        if (Toolbox.Get<ServerConnectManager>().IsRequestConnecting() == false) {
            ScreenManager.SetEventReceiver(true);
        }
    }

    public void EnableRubyButton()
    {
        m_userRubyUI.SetButtonEnable(true);
        m_isRubyButtonEnable = true;
    }

    public void DisableRubyButton()
    {
        m_userRubyUI.SetButtonEnable(false);
        m_isRubyButtonEnable = false;
    }

    /// <summary>
    /// 一括削除ぽっぷあっぷ
    /// </summary>
    public void BulkDeleteMessageBox()
    {
        // No popup is shown while the tutorial is at the SelectAge step.
        if (Tutorial.progress == Tutorial.Progress.SelectAge)
        {
            return;
        }
        MessageBoxManager.MsgData msg = new MessageBoxManager.MsgData();
        // Counts only the non-null entries of the received list. For example, a list with 5
        // entries, one of them null, puts 4 into the formatted text.
        int cnt = 0;
        foreach (var DelMail in scene.GetReceived())
        {
            if (DelMail == null)
            {
                continue;
            }
            ++cnt;
        }

        msg.TitleText   =  systemText.GetText("Mail004");
        msg.Text        = string.Format( systemText.GetText("Mail027"),
            										   cnt);
        msg.FontSize    = 22;
        msg.BtnActs     = new MessageBoxManager.BtnActData[2];
        msg.BtnActs[0]  = new MessageBoxManager.BtnActData();
        msg.BtnActs[0].BtnName   = systemText.GetText("Mail016");
        msg.BtnActs[0].SpriteName  = "button_pnk";
        // The first button performs the bulk delete through the scene and then reopens input. The
        // second button only has a name and sprite, with no action.
        msg.BtnActs[0].Act       = ()=>{ 
            scene.BulkDelete(); 
            EnableEventReceiver();
        };
        msg.BtnActs[1]          = new MessageBoxManager.BtnActData();
        msg.BtnActs[1].BtnName  = systemText.GetText("txt_sys_0016");
        msg.BtnActs[1].SpriteName = "button_gry";
        
        messageBoxManager.SetActive( msg );
        // Input reopens right after the box is shown, not when a button is pressed.
        EnableEventReceiver();
    }


    void ShowPost()
    {
        if (m_postWindow == null)
        {
            return;
        }
        // The warning is refreshed from the current mail capacity, unreceived limit and received
        // count before the list reloads and becomes visible.
        m_postWindow.SetWarning( StaticGameVarbs.MyPostData.MailCapacity, StaticGameVarbs.MyPostData.UnreceiveLimit, StaticGameVarbs.MyPostData.ResponsedReceiveCnt );
        UpdatePost();
        m_postWindow.gameObject.SetActive(true);
    }
    
    void HidePost()
    {
        if (m_postWindow == null)
        {
            return;
        }
        m_postWindow.gameObject.SetActive(false);
    }
    
    void ShowReceived()
    {
        if (m_receiveWindow == null)
        {
            return;
        }
        m_receiveWindow.SetWarning( StaticGameVarbs.MyPostData.MailCapacity, StaticGameVarbs.MyPostData.UnreceiveLimit, StaticGameVarbs.MyPostData.ResponsedReceiveCnt );	
        UpdateReceived();
        m_receiveWindow.gameObject.SetActive(true);
    }
    
    void HideReceived()
    {
        if (m_receiveWindow == null)
        {
            return;
        }
        m_receiveWindow.gameObject.SetActive(false);
    }
}
