/*
 * Builds and maintains a scrollable list of mail entries. Each MailData becomes a prefab instance
 * under the grid, with a PostContent component that holds the mail and its click action. Start
 * looks up the optional child widgets, and SetTab and SetMainButton route their buttons through
 * the scene's click handler. SetMails rebuilds the list and decides whether the previous button is
 * usable. Registering delegates with the first SetMails overload lets ResetMails rebuild later and
 * flag a scroll adjustment, which Update performs on the next frame. Update also copies the scroll
 * bar's alpha onto its end caps and, after SetNeedTime(true), refreshes each entry's displayed
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PostWindow : ScenePostObject
{
    /// <summary>
    /// Queried by ResetMails; its result is passed as the a_isPrev argument of SetMails.
    /// </summary>
    public delegate bool IsValied();

    /// <summary>
    /// Supplies a fresh set of mails each time ResetMails runs.
    /// </summary>
    public delegate IEnumerable<MailData> MailSource();

    private const string PrefabPath = "2D/Parts/ScrollMenu/PostScroll_Org";
    private const string ButtonPath = "MailButton";

    private const string TabAllPath      = "TabAll";
    private const string BaseAllPath     = "BaseAll";
    private const string ScrollVeiwPath  = "BaseAll/ScrollAll/ScrollView";
    private const string GridPath        = "BaseAll/ScrollAll/ScrollView/Grid";
    private const string PrevButtonPath  = "BaseAll/PrevButton";
    private const string ScrollBarBasePath  = "BaseAll/ScrollAll/ScrollBar";
    private const string ScrollStartPath  = "BaseAll/ScrollAll/ScrollBar/start";
    private const string ScrollEndPath    = "BaseAll/ScrollAll/ScrollBar/end";
    /// <summary>
    /// The warning text sits inside the grid, so DestroyMails and UpdateTime skip any grid child
    /// whose name contains Warning.
    /// </summary>
    private const string WarningPath     = "BaseAll/ScrollAll/ScrollView/Grid/Warning/Text";

    private GarbezaUIButton    m_tab;
    private GarbezaUIButton    m_mainButton;
    private GarbezaUIButton    m_prevButton;
    private UIScrollView    m_scrollView;
    private UISprite        m_scrollStart;
    private UISprite        m_scrollEnd;
    private UIGrid          m_grid;
    private GarbezaUIText      m_warning;
    private MailSource      m_mailSource;
    private Action<MailData>    m_mailAction;
    private IsValied            m_isPrev;
    /// <summary>
    /// Set to UpdatePosition by ResetMails and back to Wait by UpdatePosition, so the scroll
    /// adjustment runs once per reset.
    /// </summary>
    private Status              m_status;
    /// <summary>
    /// False until the first UpdatePosition pass, which does a full ResetPosition instead of the
    /// scroll view's UpdatePosition.
    /// </summary>
    private bool                m_isFirstReset;
    private bool                m_needTime;

    /// <summary>
    /// Time of the last UpdateTime refresh; it is null after DestroyMails, so rebuilt entries get
    /// their time refreshed on the next update.
    /// </summary>
    private DateTime?           m_lastTime;

    private enum Status
    {
        Wait,
        UpdatePosition,
    }

    public bool isFirstReset { get { return this.m_isFirstReset; } }

    private void Start()
    {
        GameObject obj;

        // Each lookup is optional: a missing child or component leaves its field null.
        if( this.transform.FindChildNullCheck( ScrollVeiwPath, out obj ) &&
            obj.ComponentNullCheck( out this.m_scrollView ) ) { /* nop */ }

        if( this.transform.FindChildNullCheck( GridPath, out obj ) &&
            obj.ComponentNullCheck( out this.m_grid ) ) { /* nop */ }

        if( this.transform.FindChildNullCheck( ScrollStartPath, out obj ) &&
            obj.ComponentNullCheck( out this.m_scrollStart ) ) { /* nop */ }

        if( this.transform.FindChildNullCheck( ScrollEndPath, out obj ) &&
            obj.ComponentNullCheck( out this.m_scrollEnd ) ) { /* nop */ }

        if( this.transform.FindChildNullCheckThrough( PrevButtonPath, out obj ) &&
            obj.ComponentNullCheck( out this.m_prevButton ) )
        {
            this.m_prevButton.ClickCallback = scene.OnClick;
            this.m_prevButton.FinishCallback = this.OnPrevButton;
            // Starts disabled; SetMails enables it once it has worked out whether older mails can
            // be requested.
            this.m_prevButton.SetEnable( false, isChangeColor: true );
        }

        if( this.transform.FindChildNullCheck( WarningPath, out obj ) &&
            obj.ComponentNullCheck( out this.m_warning ) ) { /* nop */ }

        this.transform.localScale = Vector3.one;
    }
    
    private void Update()
    {
        if( this.m_needTime ) { this.UpdateTime(); }
        this.UpdateScrollBar();

        switch( this.m_status )
        {
            case Status.UpdatePosition:
                this.UpdatePosition();
                break;
        }
    }

    public void SetTab( string a_tabName, Action<GarbezaUIButton> a_callback )
    {
        GameObject obj;

        // a_tabName names a child under TabAll; if it is not found, no callback is attached.
        if( this.transform.FindChildNullCheck( TabAllPath + "/" + a_tabName, out obj ) &&
            obj.ComponentNullCheck( out this.m_tab ) )
        {
            this.m_tab.ClickCallback = scene.OnClick;
            this.m_tab.FinishCallback = a_callback;
        }
    }

    public void SetMainButton( string a_button, Action<GarbezaUIButton> a_action )
    {
        GameObject obj;
        
        if( this.transform.FindChildNullCheck( BaseAllPath + "/" + a_button, out obj ) &&
            obj.ComponentNullCheck( out this.m_mainButton ) )
        {
            this.m_mainButton.ClickCallback = scene.OnClick;
            this.m_mainButton.FinishCallback = a_action;
        }
    }

    public void SetMails( MailSource a_mailSource, Action<MailData> a_action, IsValied a_isPrev )
    {
        // Only stored here; nothing is built until ResetMails calls these delegates.
        this.m_mailSource = a_mailSource;
        this.m_mailAction = a_action;
        this.m_isPrev     = a_isPrev;
    }

    public void SetMails( IEnumerable<MailData> a_mails, Action<MailData> a_action, bool a_isPrev = false )
    {
        // Without a grid or scroll view nothing is destroyed or built, and the previous button
        // keeps its state.
        if( this.m_grid == null ) return;
        if( this.m_scrollView == null ) return;

        // Read once so every entry in this batch is aged against the same instant.
        var now = DateTime.Now;

        this.DestroyMails();

        bool isEnable = false;

        foreach( var mail in a_mails )
        {
            DateTime time;

            // When parsing fails, time is left as DateTime.MinValue, which gives a very large age.
            DateTime.TryParse( mail.DeliveryDate, out time );
            
            var diff = now.Subtract( time );

            // The name is the age in whole seconds, zero-padded to ten digits: a mail delivered
            // 90.4 seconds ago becomes mail0000000090.
            var obj = GarbezaUIUtility.CreateGameObject(
                string.Format( "mail{0:0000000000}", diff.TotalSeconds ),
                this.m_grid.gameObject, PrefabPath
            );

            GameObject button;

            if( obj.transform.FindChildNullCheck( ButtonPath, out button ) )
            {
                var content = button.AddComponent<PostContent>();
                content.Initialize( mail, a_action );
                this.m_grid.AddChild( obj.transform );

                // The main button is enabled only when at least one entry was actually added.
                isEnable = true;
            }
        }

        if( this.m_mainButton != null )
        {
            this.m_mainButton.SetEnable( isEnable, isChangeColor: true );
        }

        this.m_grid.Reposition();
        // One is subtracted for the Warning child that DestroyMails leaves in the grid.
        scene.RecivedShowCount = this.m_grid.GetChildList().Count - 1;

        var removedCount = StaticGameVarbs.SendRemoveIdList != null
            ? StaticGameVarbs.SendRemoveIdList.Count
            : 0;

        // The a_isPrev argument is replaced here. The button is usable when fewer mails are shown
        // than ReceivedEnd or RecivedDataCount, and shown plus removed ids is still below
        // ReceivedEnd. Example: 20 shown, ReceivedEnd 50 and 5 removed gives 20 < 50 and 25 < 50,
        // so true; with 30 removed, 50 < 50 fails.
        a_isPrev = (
            scene.RecivedShowCount < StaticGameVarbs.MyPostData.ReceivedEnd ||
            scene.RecivedShowCount < scene.RecivedDataCount
        ) && scene.RecivedShowCount + removedCount < StaticGameVarbs.MyPostData.ReceivedEnd;

        // With at most one child, no mail sits next to the Warning child, so the view is snapped
        // back to its start.
        if( this.m_grid.GetChildList().Count < 2 )
        {
            this.m_scrollView.ResetPosition();
        }

        if( this.m_prevButton != null )
        {
            this.m_prevButton.SetEnable( a_isPrev, isChangeColor: true );
        }
    }

    public void ResetMails()
    {
        // The delegate overload of SetMails must have been called first; the scroll adjustment
        // waits for the next Update.
        this.SetMails( this.m_mailSource(), this.m_mailAction, this.m_isPrev() );
        this.m_status = Status.UpdatePosition;
    }

    public void SetWarning( int a_mailBoxSize, int a_limit )
    {
        if( this.m_warning == null ) return;

        // The widget's current text serves as the format template: {0} receives the mailbox size
        // and {1} the limit.
        this.m_warning.Text = string.Format( this.m_warning.Text, a_mailBoxSize, a_limit );
        this.m_warning.SystemID = "default";
    }

    public void SetWarning( int a_mailBoxSize, int a_limit, int a_next )
    {
        this.SetWarning( a_mailBoxSize, a_limit );
        if( this.m_prevButton == null ) return;
        // The previous button's label is a template as well, with {0} receiving a_next.
        this.m_prevButton.Text = string.Format( this.m_prevButton.Text, a_next );
        this.m_prevButton.SystemID = "default";
    }

    public void SetNeedTime( bool a_needTime )
    {
        this.m_needTime = a_needTime;
    }

    private void OnPrevButton( GarbezaUIButton a_button )
    {
        scene.RequestPrevMails();
        scene.EnableEventReceiver();
    }

    private void UpdateScrollBar()
    {
        if( this.m_scrollStart == null ) return;
        if( this.m_scrollEnd == null ) return;

        // The caps take the scroll bar background's alpha so they fade in and out with the bar.
        this.m_scrollStart.alpha = m_scrollView.verticalScrollBar.backgroundWidget.alpha;
        this.m_scrollEnd.alpha = m_scrollView.verticalScrollBar.backgroundWidget.alpha;
    }


    private void UpdatePosition()
    {
        // Reset to Wait first, so this runs once per ResetMails.
        this.m_status = Status.Wait;
        
        // The first pass snaps the view to its start; later passes call UpdatePosition instead, so
        // a rebuild does not snap back.
        if( !this.m_isFirstReset )
        {
            this.ResetPosition();
            this.m_isFirstReset = true;
            return;
        }

        if( this.m_scrollView == null ) return;
        this.m_scrollView.UpdatePosition();
    }

    private void ResetPosition()
    {
        if( this.m_scrollView == null ) return;
        this.m_scrollView.ResetPosition();
    }

    private void DestroyMails()
    {
        this.m_lastTime = null;

        if( this.m_grid == null ) return;
        foreach( var child in this.m_grid.GetChildList() )
        {
            if( child.name.Contains( "Warning" ) )
            {
                continue;
            }

            // Destroy only takes effect at the end of the frame, so detaching first keeps the
            // Reposition below from laying out dying entries.
            child.transform.parent = null;
            Destroy( child.gameObject );
        }

        m_grid.Reposition();
    }


    private void UpdateTime()
    {
        var now = DateTime.Now;
        // Throttled by m_lastTime; a null value, as after DestroyMails, refreshes immediately.
        if( this.m_lastTime != null ) 
        {
            var diff = now.Subtract( this.m_lastTime.Value );
            if( diff.Minutes < 1 ) return;
        }

        this.m_lastTime = now;
        foreach( var child in this.m_grid.GetChildList() )
        {
            if( child.name.Contains( "Warning" ) )
            {
                continue;
            }

            PostContent content;
            // Entries without a PostContent under MailButton are skipped.
            if( !child.gameObject.FindChildAndComponentNullCheck( ButtonPath, out content ) )
            {
                continue;
            }

            content.TimeUpdate();
        }
    }

}
