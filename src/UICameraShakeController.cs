/*
 * Shakes the UI camera with values set in the inspector, either at once or after a delay counted
 * in frames. Awake adds a ShakeGameObject to the screen manager's UI camera, and every shake and
 * reset goes through it. A delayed shake stores a delegate that Update calls each frame until
 * enough time has gone by, then fires the shake and clears itself.
 */
using UnityEngine;
/// <summary>
/// UIカメラの揺れを制御します
/// </summary>
public class UICameraShakeController : MonoBehaviour
{
    [SerializeField]
    private  ShakeGameObject.ShakeType  m_type                  = ShakeGameObject.ShakeType.Random; // カメラの揺らし方
    [SerializeField]
    private  float                      m_intensity             = 1f;   // カメラ揺れの強度
    [SerializeField]
    private  float                      m_attenuation           = 1f;   // カメラ揺れの減衰率
    /// <summary>
    /// Counted as frames at 30 per second when turned into a wait time, not as rendered frames.
    /// </summary>
    [SerializeField]
    private  int                        m_cameraShakeWaitFrame;  // カメラ揺れを遅延
    [SerializeField]
    private  bool                       m_isAutoDelete;         // 自動で死亡させる

    GarbezaScreenManager                   ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }
    ShakeGameObject                     m_cameraShaker;
    System.Action                       m_cameraShakeTimingWaitState;

    void Awake()
    {
        UICamera                        work = ScreenManager.UICamera;
        if ( work == null )
        {
            Console.LogError( "UICamera null Error" );
            return;
        }
        // Without a UI camera the shaker stays null, and the shake and reset methods then do
        // nothing.
        m_cameraShaker = work.gameObject.SetComponent<ShakeGameObject>();
    }
    
    void Update()
    {
        // The delegate is set only by WaitShakeUICamera and clears itself once the shake fires.
        if ( m_cameraShakeTimingWaitState != null )
        {
            m_cameraShakeTimingWaitState();
        }
    }

    #region public メソッド
    /// <summary>
    /// UIカメラを揺れるメソッド
    /// </summary>
    public void ShakeUICamera()
    {
        if ( m_cameraShaker != null )
        {
            m_cameraShaker.Shake( m_type, m_intensity, m_attenuation, m_isAutoDelete );
        }
    }

    /// <summary>
    /// UIカメラを指定したフレーム数だけ待ってに揺れるメソッド
    /// </summary>
    public void WaitShakeUICamera()
    {
        SetShakeTimingWaitState();
    }

    /// <summary>
    /// UIカメラ位置リセット
    /// </summary>
    public void ResetUICameraPosition()
    {
        if ( m_cameraShaker == null )
        {
            return;
        }
        // Passes removal to the shaker; this component keeps its reference to it.
        m_cameraShaker.Delete();
    }
    #endregion

    #region private メソッド
    /// <summary>
    /// 指定したフレーム分待つ処理をセットする
    /// </summary>
    void SetShakeTimingWaitState()
    {
        float                           deltaTime = 0;
        // For example, 15 frames wait 0.5 seconds of accumulated TimeManager time, whatever the
        // real frame rate is.
        float                           waitTime  = m_cameraShakeWaitFrame / 30f;
        // The closure keeps its own elapsed time, so calling WaitShakeUICamera again replaces it
        // and restarts the wait from zero.
        m_cameraShakeTimingWaitState   = delegate()
        {
            deltaTime += Toolbox.Get<TimeManager>().Dt();
            if ( deltaTime >= waitTime )
            {
                if ( m_cameraShaker == null )
                {
                    Console.LogError( "cameraShaker null", true );
                    return;
                }
                m_cameraShaker.Shake( m_type, m_intensity, m_attenuation, m_isAutoDelete );
                // Cleared after firing so each wait produces exactly one shake.
                m_cameraShakeTimingWaitState = null;
            }
        };
    }
    #endregion
}
