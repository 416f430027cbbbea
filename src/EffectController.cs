/*
 * Keeps a particle effect at a fixed offset from an optional target, counts its playing time, and
 * stops it when it leaves view unless noErase is set. When its lifetime ends, it returns the
 * effect under the effect root and deactivates it.
 */
using UnityEngine;

// エフェクト制御用
// エフェクトのルートに添付

public class EffectController : ParticleController
{
    public EffectController()
    {
    }

    protected override void Awake()
    {
        InitializedCallback = () =>
        {
            // Once initialization reports back, FinishEffect is scheduled at LifeTime.
            AddCallback(LifeTime, FinishEffect);
        };
        base.Awake();
    }

    private Vector3 m_relativePosition = Vector3.zero; // 親->子供
    protected Transform m_target = null;

    private static Transform defaultParent { get { return EffectManager.instance.root; } }

    private void ResetParent()
    {
        transform.parent = defaultParent;
    }

    private bool m_noErase;
    public bool noErase { set { m_noErase = value; } }

    protected override void Update()
    {
        UpdatePosition();

        playingTime += Toolbox.Get<TimeManager>().Dt();

        base.Update();
    }

    void OnBecameVisible()
    {
        // Coming into view leaves the effect playing. Going out of view stops it, unless noErase
        // is set.
        if (m_noErase == true)
        {
            return;
        }

        // 見えるようになったとき
    }

    void OnBecameInvisible()
    {
        if (m_noErase == true)
        {
            return;
        }

        // 見えなくなったとき
        Stop();
    }

    private void UpdatePosition()
    {
        // Local position is reset to the offset each frame before the target's world position is
        // added, so the offset never accumulates.
        transform.localPosition = m_relativePosition;
        TargetPosition();
    }

    protected virtual void TargetPosition()
    {
        if (m_target == null)
        {
            return;
        }

        transform.position += m_target.position;
    }

    public void SetTarget(Vector3 a_relativePosition, Transform a_target)
    {
        m_relativePosition = a_relativePosition;
        m_target = a_target;
        UpdatePosition();
    }

    public int index { get; set; }
    public bool isLoop { get; set; }
    public float playingTime { get; private set; }

    public void SetLayer(int a_layer)
    {
        foreach (Transform tr in GetComponentsInChildren<Transform>())
        {
            tr.gameObject.layer = a_layer;
        }
    }

    private void FinishEffect()
    {
        // Reparenting before deactivating moves the effect back under the root. playingTime starts
        // again from zero.
        ResetParent();
        gameObject.SetActive(false);
        playingTime = 0;
    }
}
