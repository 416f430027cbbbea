/*
 * Shows a scrolling text message in a popup that opens and closes with a scale tween. Start finds
 * the tween on this object, plus the OK button, scroll view, scroll-bar caps and text below it.
 * SetMessage fills the text, Open plays the tween forward with a shield object and a sound, and
 * the OK button closes it again. A callback given to Open is run once by Close, after the reverse
 * tween has started.
 */
using System;
using UnityEngine;

    public class RecieveMessageWindow : ScenePostObject
    {
        private const string ScrollViewPath  = "ScrollAll/ScrollView";
        private const string ScrollStartPath  = "ScrollAll/ScrollBar/start";
        private const string ScrollEndPath    = "ScrollAll/ScrollBar/end";
        private const string TextPath        = "ScrollAll/ScrollView/MessageText";
        private const string OkButtonPath    = "OKButton";
        private const string OpenSound       = "Play_se_0006";
        private const string CloseSound      = "Play_se_0007";

        private TweenScale      m_scale;
        private UIScrollView    m_scrollView;
        private UISprite        m_scrollStart;
        private UISprite        m_scrollEnd;
        private GarbezaUIText      m_text;
        private GameObject      m_shield;
        /// <summary>
        /// Set by Open and consumed by Close.
        /// </summary>
        private Action          m_closedAction;

        private void Start()
        {
            // A missing TweenScale makes Open return false and Close skip the animation.
            Utility.ComponentNullCheck( this.gameObject, out this.m_scale );

            GameObject obj;
            GarbezaUIButton button;

            if( this.transform.FindChildNullCheck( OkButtonPath, out obj ) &&
                obj.ComponentNullCheck( out button ) )
            {
                // Close is private, so this button is the only way to close the popup.
                button.ClickCallback = scene.OnClick;
                button.FinishCallback = this.OnCloseButton;
            }

            if( this.transform.FindChildNullCheck( ScrollViewPath, out obj ) )
            {
                obj.ComponentNullCheck( out this.m_scrollView );
            }
            
            if( this.transform.FindChildNullCheck( ScrollStartPath, out obj ) &&
                obj.ComponentNullCheck( out this.m_scrollStart ) ) { /* nop */ }

            if( this.transform.FindChildNullCheck( ScrollEndPath, out obj ) &&
                obj.ComponentNullCheck( out this.m_scrollEnd ) ) { /* nop */ }

            if( this.transform.FindChildNullCheck( TextPath, out obj ) )
            {
                obj.ComponentNullCheck( out this.m_text );
            }

         }
        
        private void Update()
        {
            this.UpdateScrollBar();
        }
    
        public void SetShield( GameObject a_shield )
        {
            this.m_shield = a_shield;
            // The shield stays hidden until Open shows it; Close hides it again.
            a_shield.SetActive( false );
        }


        public void SetMessage( string a_text )
        {
            if( this.m_text != null )
            {
                this.m_text.Text = a_text;
            }

            if( this.m_scrollView != null )
            {
                // Scrolls back to the top so a new message starts at its beginning.
                this.m_scrollView.ResetPosition();
            }
        }


        public bool Open( Action closedCallback = null )
        {
            // The callback is stored before the tween check, so even when Open returns false a
            // later Close still runs it.
            this.m_closedAction = closedCallback;

            if( this.m_scale == null ) return false;
            this.m_scale.PlayForward();

            if( this.m_shield != null )
            {
                this.m_shield.SetActive( true );
            }
            
            if( this.m_scrollView != null )
            {
                this.m_scrollView.ResetPosition();
            }

            Toolbox.Get<SoundManager>().PlaySe( OpenSound );
            return true;
        }

        private bool Close()
        {
            // The callback is cleared before its one call so it cannot fire again on a second
            // close, and it runs last.
            Action closedAction = this.m_closedAction;
            this.m_closedAction = null;

            // Without a tween only the callback runs; the shield and sound are left untouched.
            if( this.m_scale == null )
            {
                if( closedAction != null ) closedAction();
                return false;
            }
            this.m_scale.PlayReverse();

            if( this.m_shield != null )
            {
                this.m_shield.SetActive( false );
            }
            
            Toolbox.Get<SoundManager>().PlaySe( CloseSound );
            if( closedAction != null ) closedAction();
            return true;
        }

        private void OnCloseButton( GarbezaUIButton a_button )
        {
            // Scene input is re-enabled before the close animation starts.
            scene.EnableEventReceiver();
            this.Close();
        }

        private void UpdateScrollBar()
        {
            if( this.m_scrollStart == null ) return;
            if( this.m_scrollEnd == null ) return;

            // The caps take the scroll bar background's alpha each frame so they fade with it.
            this.m_scrollStart.alpha = m_scrollView.verticalScrollBar.backgroundWidget.alpha;
            this.m_scrollEnd.alpha = m_scrollView.verticalScrollBar.backgroundWidget.alpha;
        }
    }
