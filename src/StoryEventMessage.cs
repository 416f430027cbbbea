/*
 * Fades one UI text's alpha between two values over a set time, advancing by the story screen's DT
 * so that fast mode speeds the fade up. PlayMessageText starts a fade from the current alpha,
 * Update steps it each frame, and the finish callback fires once when the fade ends.
 */
using UnityEngine;

public class StoryEventMessage : MonoBehaviour
{
    public StoryEventUI StoryEvent { get; set; }

    private const float CurveParam = 3f;

    private GarbezaUIText m_text;

    private float m_currentTime;  // 経過時間
    private float m_targetTime;   // 目標時間

    private float m_startAlpha;  // 開始Alpha値
    private float m_targetAlpha;  // 目的Alpha値

    private System.Action m_finishCallback;

    private void Start()
    {

        m_text = gameObject.GetComponent<GarbezaUIText>();

        m_currentTime = 0f;
        m_targetTime = 0f;
        m_startAlpha = 0f;
        m_targetAlpha = 0f;
    }

    private void Update()
    {
        // A target time of zero means no fade is running. A fade started with a time of zero or
        // less is therefore never stepped, and its callback never runs.
        if (m_targetTime > 0f)
        {
            m_currentTime += StoryEvent.DT;
            // Clamped so that the final step lands exactly on the target alpha.
            if (m_currentTime >= m_targetTime)
            {
                m_currentTime = m_targetTime;
            }

            UpdateAlpha();

            if (m_currentTime >= m_targetTime)
            {
                m_targetTime = 0f;
                if (m_finishCallback != null)
                {
                    // The callback is taken out of the field, and m_targetTime is already reset,
                    // before it is called. A callback that starts a new fade therefore keeps that
                    // fade and its new callback.
                    System.Action callback = m_finishCallback;
                    m_finishCallback = null;
                    callback();
                }
            }
        }
    }

    /// <summary>
    /// 文字列設定.
    /// </summary>
    /// <param name="textId"></param>
    public void SetMessageText( string textId )
    {
        m_text.SystemID = textId;
        if (string.IsNullOrEmpty(textId))
        {
            m_text.Text = string.Empty;
        }

        // New text starts fully transparent, ready for a fade-in.
        m_text.TextColor = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// 文字列の透明度のセット.
    /// </summary>
    /// <param name="alpha"></param>
    public void SetMessageAlpha(float alpha)
    {
        m_text.TextColor = new Color(1f, 1f, 1f, alpha);
        // Cancels a running fade, dropping its callback without calling it.
        m_targetTime = 0f;
        m_finishCallback = null;
    }

    /// <summary>
    /// メッセージ表示演出開始.
    /// </summary>
    /// <param name="alpha"></param>
    /// <param name="time"></param>
    /// <param name="finishCallback"></param>
    public void PlayMessageText(float alpha, float time, System.Action finishCallback)
    {
        m_currentTime = 0f;
        m_targetTime = time;
        // Starts from the current alpha, so a fade that interrupts another continues from where
        // the first one stopped.
        m_startAlpha = m_text.TextColor.a;
        m_targetAlpha = alpha;
        m_finishCallback = finishCallback;
    }

    /// <summary>
    /// 透明度の更新.
    /// </summary>
    private void UpdateAlpha()
    {
        // Progress is elapsed time over total time, from 0 to 1; for example, 0.25 seconds into a
        // 0.5 second fade gives 0.5.
        float alpha = Utility.QuadraticCurveInv(m_startAlpha, m_targetAlpha, m_currentTime / m_targetTime, CurveParam);
        m_text.TextColor = new Color(1f, 1f, 1f, alpha);
    }
}
