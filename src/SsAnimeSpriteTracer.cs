/*
 * Drives a UISprite from an SS sprite animation. Awake attaches a GarbezaSsSpritePlayer and a
 * GarbezaSsSpriteTracer to the same object, and Play, In and Out point the tracer at a named part
 * and start the player. While the player runs, Update copies the tracer's position, rotation,
 * scale and alpha onto the sprite. When Play or Out finishes, the last traced pose is applied, the
 * current screen object is sent OnFinish plus this object's name, the transform is reset, and
 * FinishCallback or InOutCallback runs; In only notifies and calls back. The sprite properties
 * forward to the UISprite, and their setters ignore a missing sprite.
 */
using UnityEngine;
using System;

public class SsAnimeSpriteTracer : MonoBehaviour
{
    UISprite m_sprite;
   
    GarbezaSsSpritePlayer m_animation;
    GarbezaSsSpriteTracer m_tracer;

    public string SpriteName
    {
        get { return m_sprite.spriteName; }
        set
        {
            if(m_sprite != null)
            {
                m_sprite.spriteName = value;
            }
        }
    }

    public UIBasicSprite.Type SpriteType
    {
        get { return m_sprite.type; }
        set
        {
            if(m_sprite != null)
            {
                m_sprite.type = value;
            }
        }
    }

    public int Width
    {
        get { return m_sprite.width; }
        set
        {
            if(m_sprite != null)
            {
                m_sprite.width = value;
            }
        }
    }

    public int Height
    {
        get { return m_sprite.height; }
        set
        {
            if(m_sprite != null)
            {
                m_sprite.height = value;
            }
        }
    }

    public Vector2 Dimensions
    {
        get { return new Vector2((float)(m_sprite.width), (float)(m_sprite.height)); }
        // Components are truncated to int, so (12.7, 8.9) sets 12 by 8.
        set {
            int w = (int)value.x;
            int h = (int)value.y;
            if(m_sprite != null)
            {
                m_sprite.SetDimensions(w, h);
            }
        }
    }
    
    public Color Color
    {
        get { return m_sprite.color; }
        set
        {
            if(m_sprite != null)
            {
                m_sprite.color = value;
            }
        }
    }

    public void SetAnimeType(GarbezaSsSpritePlayer.PlayType type){
        if(m_animation != null){
            m_animation.Type = type;
        }
    }

    public void SetInLoopOut(int _In, int _Loop, int _Out){
        if (m_animation != null){
            m_animation.InFrame = _In;
            m_animation.LoopFrame = _Loop;
            m_animation.OutFrame = _Out;
        }
    }

    public SsAnimation AnimationAsset
    {
        get { return m_animation.Animation; }
        set
        {
            if(m_animation != null)
            {
                m_animation.SetAnimation(value);
                // The fourth part resource is used only when the list has more than three entries;
                // otherwise the tracer keeps its current part.
                if (m_tracer != null && m_animation.Sprite.PartResList.Length > 3)
                {
                    m_tracer.SetSprite(m_animation.Sprite, m_animation.Sprite.PartResList[3].Name);
                }
            }
        }
    }
    public UISprite Sprite { get { return m_sprite; } }


    public Action<SsAnimeSpriteTracer> FinishCallback { get; set; }
    public Action<bool, SsAnimeSpriteTracer> InOutCallback { get; set; }

    /// <summary>
    /// Gates Play, In, Loop, Out and SetTracerParameter.
    /// </summary>
    bool m_isEnableAnimation = true;

    private GarbezaScreenManager Manager{ get{ return Toolbox.Get< GarbezaScreenManager >(); } }

    /// <summary>
    /// An optional per-frame action run by Update; Reset clears both.
    /// </summary>
    Action State    { get; set; }
    Action OldState { get; set; }

    #region MonoBehaviour method
    protected virtual void Awake()
    {
        // The components are added only while m_sprite is unset, and the player's own rendering is
        // switched off with SetVisible(false).
        if(m_sprite == null)
        {
            m_sprite = base.gameObject.GetComponent<UISprite>();
            m_animation = base.gameObject.AddComponent<GarbezaSsSpritePlayer>();
            m_animation.Initialize();
            m_animation.SetVisible(false);
            m_tracer = base.gameObject.AddComponent<GarbezaSsSpriteTracer>();
        }
        // Reset also stops the player and returns the sprite to position zero, no rotation and
        // unit scale.
        Reset();
    } 

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        // The pose is copied only while playing, so a stopped animation leaves the last applied
        // pose in place.
        if(m_animation.IsPlaying){
            SetTracerParameter();
        }
        if(State != null) State();
    }

    #endregion

    #region public method
    /// <summary>
    /// Called by Awake and by the Play and Out completion handlers; alpha is not restored here.
    /// </summary>
    public void Reset()
    {
        State       = null;
        OldState    = null;

        if(m_animation != null){
            m_animation.Stop();
        }

        if(m_sprite != null)
        {
            m_sprite.transform.localPosition = Vector3.zero;
            m_sprite.transform.localRotation = Quaternion.identity;
            m_sprite.transform.localScale    = Vector3.one;
        }
    }

    public void Stop(){
        if(m_animation != null){
            m_animation.Stop();
        }
    }

    public void Play( string AnimetionName )
    {
        if(m_isEnableAnimation){
            // Rewinds to frame 0 and selects the traced part before playback starts.
            m_animation.SetFrame( 0.0f );
            m_tracer.SetSprite( m_animation.Sprite, AnimetionName );
            m_animation.Play( false, () =>
            {
                // The final traced pose is applied before the notification so receivers see it;
                // Reset then clears it before FinishCallback runs.
                SetTracerParameter();

                if( Manager != null )
                {
                    var screenObject = Manager.CurrentScreenObject;

                    if( screenObject != null )
                    {
                        // DontRequireReceiver lets screens without a matching handler ignore the
                        // message; for an object named Arrow the method called is OnFinishArrow.
                        screenObject.SendMessage(
                            "OnFinish" + base.name,
                            SendMessageOptions.DontRequireReceiver
                        );
                    }
                }

                Reset();

                if( this.FinishCallback != null )
                {
                    this.FinishCallback( this );
                }
            });
        }
    }

    public void In( string AnimetionName )
    {
        if(m_isEnableAnimation){
            m_animation.SetFrame( 0.0f );
            m_tracer.SetSprite( m_animation.Sprite, AnimetionName );
            // Unlike Play and Out, this handler neither applies the pose nor resets, so the sprite
            // keeps its current pose for a following Loop.
            m_animation.In( () =>
            {
                if( Manager != null )
                {
                    var screenObject = Manager.CurrentScreenObject;

                    if( screenObject != null )
                    {
                        screenObject.SendMessage(
                            "OnFinish" + base.name,
                            SendMessageOptions.DontRequireReceiver
                        );
                    }
                }

                if( this.InOutCallback != null )
                {
                    this.InOutCallback( true, this );
                }
            });
        }
    }

    public void Loop( string AnimetionName )
    {
        if(m_isEnableAnimation){
            // The tracer keeps the part chosen by the previous In or Play call.
            m_animation.Loop();
        }
    }

    public void Out( string AnimetionName )
    {
        if(m_isEnableAnimation){
            // Out also reuses the previously selected part; when it finishes, it resets and
            // reports false to InOutCallback.
            m_animation.Out( () =>
            {
                SetTracerParameter();

                if( Manager != null )
                {
                    var screenObject = Manager.CurrentScreenObject;

                    if( screenObject != null )
                    {
                        screenObject.SendMessage(
                            "OnFinish" + base.name,
                            SendMessageOptions.DontRequireReceiver
                        );
                    }
                }

                Reset();

                if( this.InOutCallback != null )
                {
                    this.InOutCallback( false, this );
                }
            });
        }
    }
    #endregion

    void SetTracerParameter()
    {
        if(m_isEnableAnimation && m_sprite != null){
            // A tracer still at its identity pose leaves the sprite alone, so alpha is copied only
            // when position, rotation or scale differs.
            if( m_tracer.Position != Vector3.zero ||
                m_tracer.RotationQuaternion != Quaternion.identity ||
                m_tracer.Scale != Vector3.one )
            {
                m_sprite.transform.localPosition     = m_tracer.Position;
                m_sprite.transform.localRotation     = m_tracer.RotationQuaternion;
                m_sprite.transform.localScale        = m_tracer.Scale;
                m_sprite.alpha                       = m_tracer.Alpha;
            }
        }
    }
}
