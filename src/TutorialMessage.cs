/*
 * Shows a tutorial text box by setting its text's SystemID and playing a scale tween forward to
 * show or backward to hide; the text and tween components are looked up on first use.
 */
using UnityEngine;

public class TutorialMessage : MonoBehaviour
{
    private TweenScale  m_tweenScale;
    private GarbezaUIText  m_text;
    private bool        m_active;

    public void SetTextAndActive( string a_systemId )
    {
        this.SetText( a_systemId );
        this.SetActive( true );
    }

    public void SetText( string a_systemId )
    {
        if( this.m_text == null )
        {
            this.m_text = this.transform.GetComponentInChildren<GarbezaUIText>();
            if( this.m_text == null ) return;
        }

        this.m_text.SystemID = a_systemId;
    }

    public void SetActive( bool a_active )
    {
        if( this.m_active == a_active ) return;
        // Without a TweenScale the call returns before m_active changes, so a later call can
        // retry.
        if( this.m_tweenScale == null && !Utility.ComponentNullCheck( this.gameObject, out this.m_tweenScale ) ) return;

        this.m_active = a_active;

        if( a_active ) this.m_tweenScale.PlayForward();
        else           this.m_tweenScale.PlayReverse();
    }
}
