/*
 * Adds a trace animation to a treasure-box result icon. Awake finds a sprite player child at a
 * path and a tracer on the base class's m_sprite object. Reset hides the player and binds the
 * tracer to one named part of it. PlayTraceAnimation shows and starts the player once. After that,
 * every Update copies the traced part's position and alpha onto m_sprite, so the icon follows the
 * animation.
 */
using UnityEngine;

public class ResultClearItemUI : ResultTresureUI
{
    //------------------------------
    // 定数
    //------------------------------
    private const string TraceAnimPath = "ItemTraceAnim";
    private const string TracePartsName = "re_005_2";

    //------------------------------
    // メンバ
    //------------------------------
    /// <summary>遷移アニメーション</summary>
    private GarbezaSsSpritePlayer m_traceAnim = null;
    /// <summary>アニメーションのトレーサー</summary>
    private GarbezaSsSpriteTracer m_tracer = null;
    /// <summary>再生中かどうか</summary>
    private bool m_isPlayingTrace = false;

    //------------------------------
    // メソッド
    //------------------------------
    protected override void Awake()
    {
        base.Awake();

        // パスからスクリプト取得
        Utility.FindChildAndComponentNullCheck(gameObject, TraceAnimPath, out m_traceAnim);
        // The tracer is looked up on m_sprite's own object, so it is found only when m_sprite is
        // already non-null at this point.
        if (m_sprite != null)
        {
            Utility.ComponentNullCheck(m_sprite.gameObject, out m_tracer);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Without a sprite or a tracer, only the base update runs.
        if (m_sprite == null || m_tracer == null)
        {
            return;
        }

        // 参照してパラメータ変更
        m_sprite.transform.localPosition = m_tracer.Position;
        m_sprite.alpha = m_tracer.Alpha;
    }

    public override void Reset(int a_rank, float a_moveFrame)
    {
        base.Reset(a_rank, a_moveFrame);

        if (m_traceAnim != null)
        {
            // The player is initialized and then hidden, so nothing shows until PlayTraceAnimation
            // turns it on.
            m_traceAnim.Initialize();
            // アクティブを切る
            m_traceAnim.gameObject.SetActive(false);
            // トレーサーセット
            if (m_tracer != null)
            {
                // Update reads position and alpha from the part named by TracePartsName in the
                // player's sprite.
                m_tracer.SetSprite(m_traceAnim.Sprite, TracePartsName);
            }
        }

        // Clearing the flag lets PlayTraceAnimation start the animation again after a reset.
        m_isPlayingTrace = false;
    }

    /// <summary>
    /// 移動アニメーションを始める
    /// </summary>
    public void PlayTraceAnimation()
    {
        // Repeated calls while the flag is set do nothing, so a running trace is never restarted.
        if (m_isPlayingTrace)
        {
            return;
        }

        if (m_sprite != null)
        {
            m_sprite.gameObject.SetActive(true);
        }

        if (m_traceAnim != null)
        {
            m_traceAnim.gameObject.SetActive(true);
            m_traceAnim.Play(false, null);
        }

        m_isPlayingTrace = true;
    }

    /// <summary>
    /// 演出アニメーションのスキップ
    /// </summary>
    public override void SkipEffectAnimation()
    {
        if (m_traceAnim != null)
        {
            m_sprite.gameObject.SetActive(true);
        }

        if (m_traceAnim != null)
        {
            m_traceAnim.gameObject.SetActive(true);
            m_traceAnim.Play(false, null);
            // The player is started and then jumped to its last frame, so on the next Update the
            // sprite takes the traced part's final position and alpha.
            m_traceAnim.SetFrame(m_traceAnim.GetMaxFrame());
        }

        // Marks the trace as played, so a later PlayTraceAnimation call does not replay it.
        m_isPlayingTrace = true;

        base.SkipEffectAnimation();
    }
}
