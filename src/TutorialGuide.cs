/*
 * Positions a tutorial pointer over a target and plays its show and hide tweens. The SetTarget
 * overloads pick the mode. With a CameraManager, Update projects the target transform or fixed
 * point through WorldToScreen and adds the offset each frame; without one, it copies the target's
 * world position or uses the point as a local position. SetActive(true) activates the object,
 * plays the in tween and then the looping position tween; SetActive(false) stops the loop, plays
 * the out tween and deactivates the object when that finishes.
 */
using UnityEngine;

public class TutorialGuide : MonoBehaviour
{
    private Transform   m_target;
    private Vector3     m_directPoint;
    private CameraManager m_camera;
    private Vector3     m_offset;

    private TweenScale      m_tweenIn;
    private TweenPosition   m_tweenLoop;
    private TweenScale      m_tweenOut;

    /// <summary>
    /// Guards Show and Hide so repeated calls with the same value do nothing.
    /// </summary>
    private bool            m_active;

    public void SetTarget( Transform a_target, CameraManager a_camera, Vector3 a_offset )
    {
        this.m_target = a_target;
        this.m_camera = a_camera;
        this.m_offset = a_offset;
        // Positioned right away, so the pointer is in place before the next Update.
        this.Update3D();
    }
    
    public void SetTarget( Transform a_target, CameraManager a_camera )
    {
        this.SetTarget( a_target, a_camera, Vector3.zero );
    }

    public void SetTarget( Vector3 a_directPoint, CameraManager a_camera )
    {
        this.m_target = null;
        this.m_camera = a_camera;
        this.m_directPoint = a_directPoint;
        this.m_offset = Vector3.zero;
        this.Update3D();
    }

    public void SetTarget( Transform a_target )
    {
        this.m_target = a_target;
        this.m_camera = null;
        this.m_offset = Vector3.zero;
        this.Update2D();
    }

    public void SetTarget( Vector3 a_directPoint )
    {
        this.m_target = null;
        this.m_camera = null;
        this.m_offset = Vector3.zero;
        this.m_directPoint = a_directPoint;
        this.Update2D();
    }

    /// <summary>
    /// Returns the stored point, which the transform overloads leave unchanged, so it reflects the
    /// last point given to a point overload.
    /// </summary>
    public Vector3 GetTargetPosition3D()
    {
        return this.m_directPoint;
    }

    private void Awake()
    {
        // The out tween is the TweenScale on this object; the in tween is the last other
        // TweenScale found on this object or its children.
        Utility.ComponentNullCheckThrough( this.gameObject, out this.m_tweenOut );
        this.m_tweenLoop = this.transform.GetComponentInChildren<TweenPosition>();

        foreach( var tween in this.transform.GetComponentsInChildren<TweenScale>() )
        {
            if( tween == this.m_tweenOut )
            {
                continue;
            }

            this.m_tweenIn = tween;
        }
    }

    private void Update()
    {
        if( this.m_camera != null )
        {
            this.Update3D();
        }
        else
        {
            this.Update2D();
        }
    }

    private void Update3D()
    {
        var position = this.m_target == null ? this.m_directPoint : this.m_target.position;

        this.transform.localPosition = this.m_camera.WorldToScreen( position );
        // The offset is added in local space after projection; an offset of (0, 40, 0) raises the
        // projected y by 40.
        this.transform.localPosition += this.m_offset;
    }

    private void Update2D()
    {
        if( this.m_target == null )
        {
            this.transform.localPosition = this.m_directPoint;
        }
        else
        {
            // The target's world position is copied, then the offset is added locally.
            this.transform.position = this.m_target.position;
        }

        this.transform.localPosition += this.m_offset;
    }

    public void SetActive( bool a_active )
    {
        if( a_active ) this.Show();
        else           this.Hide();
    }

    private void Show()
    {
        if( this.m_active ) return;
        this.gameObject.SetActive( true );
        this.m_active = true;

        if( this.m_tweenOut != null )
        {
            this.m_tweenOut.enabled = false;
        }

        if( this.m_tweenIn != null )
        {
            this.m_tweenIn.SetOnFinished( this.PlayLoop );
            this.m_tweenIn.ResetToBeginning();
            this.m_tweenIn.PlayForward();
        }
        else
        {
            this.PlayLoop();
        }

        // Without an out tween the scale is reset to one; otherwise it takes that tween's from
        // value.
        this.transform.localScale
            = this.m_tweenOut == null ? Vector3.one : this.m_tweenOut.from;
    }

    private void Hide()
    {
        if( !this.m_active ) return;
        this.m_active = false;

        if( this.m_tweenLoop != null )
        {
            // The loop is rewound and stopped, so the out tween starts from the loop's starting
            // position.
            this.m_tweenLoop.ResetToBeginning();
            this.m_tweenLoop.enabled = false;
        }

        if( this.m_tweenOut != null )
        {
            this.m_tweenOut.SetOnFinished( this.End );
            this.m_tweenOut.ResetToBeginning();
            this.m_tweenOut.PlayForward();
        }
        else
        {
            this.End();
        }
    }

    private void PlayLoop()
    {
        if( this.m_tweenLoop == null ) return;
        this.m_tweenLoop.ResetToBeginning();
        this.m_tweenLoop.PlayForward();
    }

    private void End()
    {
        // Deactivation also stops Update, so the pointer no longer follows its target while
        // hidden.
        this.gameObject.SetActive( false );
    }
}
