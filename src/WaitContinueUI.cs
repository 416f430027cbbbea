/*
 * Runs a "waiting for connection" overlay that is built from a prefab by the static factory. Awake
 * finds an open/close animator child, the title and message label objects inside it, and a shield
 * object, which it hides. Open shows the object, starts a coroutine that fills in the texts one
 * frame later, and plays the open animation. Close plays the close animation, then runs the
 * caller's callback and hides the object. The title and message strings are looked up in the
 * system text table on first use and cached.
 */
using System;
using System.Collections;

using UnityEngine;

public class WaitContinueUI : MonoBehaviour
{
    #region Member
    private CommonOpenClose m_TwOpneClose = null;
    private GarbezaUIText m_Title = null;
    private UILabel    m_TitleLabel = null;
    private GarbezaUIText m_Message = null;
    private UILabel    m_MessageLabel = null;
    private GameObject m_Shield = null;

    private string m_TitleString = null;
    private string m_MessageString = null;
    #endregion // Member
    #region Property
    private GarbezaSystemText SystemText { get { return Toolbox.Get <GarbezaSystemText>(); } }
    private string TitleString { get
        {
            // The lookup repeats on each read while the cached value is null or empty, so an empty
            // table entry is fetched again every time.
            if ( string.IsNullOrEmpty( m_TitleString ) )
            {
                m_TitleString = SystemText.GetText( "MultiConfirm03" );
            }
            return m_TitleString;
        }
    }
    private string MessageString { get
        {
            if ( string.IsNullOrEmpty( m_MessageString ) )
            {
                m_MessageString = SystemText.GetText( "MultiConfirm04" );
            }
            return m_MessageString;
        }
    }
    #endregion // Property
	#region MonoBehaviour method
    void Awake()
    {
        const string PATH_BASE = "WaitingAll";
        GameObject standard_object = null;
        if ( Utility.FindChildNullCheck( this.transform, PATH_BASE, out standard_object ) )
        {
            if ( !Utility.ComponentNullCheck( standard_object, out m_TwOpneClose ) )
            {
                return ;
            }
        }

        {
            const string PATH_TITLE = "TitleAll/Title";
            // The title and message paths are resolved under the open/close object, not this
            // transform, so that object must be found first.
            if ( Utility.FindChildNullCheck( this.m_TwOpneClose.transform, PATH_TITLE, out standard_object ) )
            {
                // The same child must carry both a GarbezaUIText and a UILabel for both fields to
                // be set.
                if ( !Utility.ComponentNullCheck( standard_object, out m_Title ) )
                {
                    return ;
                }

                if ( !Utility.ComponentNullCheck( standard_object, out m_TitleLabel ) )
                {
                    return ;
                }
            }
        }

        {
            const string PATH_MESSAGE = "ContentsAll/Text";
            if ( Utility.FindChildNullCheck( this.m_TwOpneClose.transform, PATH_MESSAGE, out standard_object ) )
            {
                if ( !Utility.ComponentNullCheck( standard_object, out m_Message ) )
                {
                    return ;
                }

                if ( !Utility.ComponentNullCheck( standard_object, out m_MessageLabel ) )
                {
                    return ;
                }
            }
        }

        {
            const string PATH_SHIELD = "Shield";
            if ( !Utility.FindChildNullCheck( this.transform, PATH_SHIELD, out this.m_Shield ) )
            {
                return;
            }
            // The shield starts hidden, and no code in this class turns it on again.
            this.m_Shield.SetActive( false );
        }
    }
	#endregion // MonoBehaviour method
    #region public method
    public static WaitContinueUI CreateAndComponentReference( GameObject parent )
    {
        // マルチ接続待機画面
        const string PREFAB_NAME = "MultiConnectWaitAll";
        string path = "2D/Parts/Common/" + PREFAB_NAME;
        WaitContinueUI re_component = null;
        // The prefab is created under the given parent using the path built above.
        GameObject create_object = GarbezaUIUtility.CreateGameObject( PREFAB_NAME, parent, path );
        if ( create_object == null )
        {
            Console.LogError( "Missing MultiConnectWaitUI Create.", true );
            return null;
        }
        re_component = Utility.SetComponent<WaitContinueUI>( create_object );

        return re_component;
    }

    public void Open( Action finishCallback = null )
    {
        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive object.
        this.SetActive( true );
        this.StartCoroutine( this.SetTextCoroutine() );
        m_TwOpneClose.Open( finishCallback );
    }

    public void Close( Action finishCallback = null )
    {
        m_TwOpneClose.Close( () =>
        {
            // The callback runs before the object is deactivated, so it still sees the overlay as
            // active.
            if ( finishCallback != null )
            {
                finishCallback();
            }
            this.SetActive( false );
        } );
    }
	#endregion // public method
    #region privata method
    /// <summary>
    /// Passing true shows the object, despite the parameter's name.
    /// </summary>
    public void SetActive( bool IsHide )
    {
        this.gameObject.SetActive( IsHide );
    }

    IEnumerator SetTextCoroutine( )
    {
        // This waits one frame before changing the labels.
        yield return 0;

        this.m_MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        this.m_MessageLabel.alignment = NGUIText.Alignment.Center;
        // Only world-space x is set to 0, which centres the label horizontally while keeping its y
        // and z.
        this.m_MessageLabel.gameObject.transform.position = new Vector3 (0, this.m_MessageLabel.gameObject.transform.position.y, this.m_MessageLabel.gameObject.transform.position.z);

        this.m_TitleLabel.text = TitleString;
        this.m_MessageLabel.text = MessageString;
    }
	#endregion // privata method
}
