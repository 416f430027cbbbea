/*
 * Makes the object holding a GarbezaUIText scroll left after a delay, snap back, and repeat.
 * Update runs a three-state machine: Stop does nothing, Wait counts up to m_startWaitSec, and
 * Scroll moves the object until it has travelled the scroll width. m_scrollAlreadyValue sums every
 * step, so ScrollReset moves the object back by exactly that distance. Play and Stop let callers
 * restart or halt the loop, and m_awakeAutoStart decides whether it begins on its own.
 */
using UnityEngine;

/// <summary>
/// テキストの自動スクロールクラス
/// </summary>
[RequireComponent(typeof(GarbezaUIText))]
public class TextAutoScroll : MonoBehaviour
{
    /// <summary>
    /// Stop is the initial value, so without auto start nothing moves until Play is called.
    /// </summary>
    private enum ScrollState
    {
        Stop = 0,
        Wait,
        Scroll,
    }
    
    /// <summary>
    /// スクロールさせる速度
    /// </summary>
    [SerializeField]
    private float m_scrollSpeed = 150f;
    
    /// <summary>
    /// スクロールさせる横幅
    /// </summary>
    [SerializeField]
    private float m_scrollWidthLength = 1136f;

    /// <summary>
    /// スクロールを開始するまでの待機時間
    /// </summary>
    [SerializeField]
    private float m_startWaitSec = 3f;
    
    /// <summary>
    /// スクロールさせる横幅を自動で設定するかどうか
    /// </summary>
    [SerializeField]
    private bool m_autoAdjustScrollWidth = false;
    
    /// <summary>
    /// スクロールさせる横幅を自動で設定したときの、追加するマージン値
    /// </summary>
    [SerializeField]
    private float m_autoAdjustMargin = 0f;

    /// <summary>
    /// Awake時に自動で開始させるかどうか
    /// </summary>
    [SerializeField]
    private bool m_awakeAutoStart = true;

    /// <summary>
    /// スクロールするまで待機している時間
    /// </summary>
    private float m_waitSec;
    
    /// <summary>
    /// 同じオブジェクトにアタッチされたテキストの参照
    /// </summary>
    private GarbezaUIText m_text;

    /// <summary>
    /// スクロール済み値
    /// </summary>
    private float m_scrollAlreadyValue = 0f;
    
    /// <summary>
    /// スクロールする処理の状態
    /// </summary>
    private ScrollState m_scrollState = ScrollState.Stop;
  
    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // If the text component is missing, m_text stays null and Update returns at once, so the
        // object never scrolls.
        if (Utility.ComponentNullCheck(this.gameObject, out m_text) == false)
        {
            return;
        }

        if (m_awakeAutoStart == true)
        {
            // Auto start enters Wait with m_waitSec at its default of 0.
            m_scrollState = ScrollState.Wait;
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        if (m_text == null)
        {
            return;
        }

        switch (m_scrollState)
        {
            case ScrollState.Wait:
                // With the default of 3 seconds, scrolling starts on the first frame at which the
                // accumulated time reaches 3.
                m_waitSec += Time.deltaTime;
                if (m_waitSec >= m_startWaitSec)
                {
                    m_scrollState = ScrollState.Scroll;
                }
                break;
            case ScrollState.Scroll:
                // In auto mode the distance is the label width plus the margin; otherwise it is
                // the fixed length. At the defaults of 150 per second and 1136, one pass takes
                // about 7.6 seconds.
                float scrollWidthValue = m_autoAdjustScrollWidth == true ? m_text.Label.width + m_autoAdjustMargin : m_scrollWidthLength;
                if (m_scrollAlreadyValue >= scrollWidthValue)
                {
                    // Once the distance is reached, the state returns to Wait and the position is
                    // restored, so the text pauses at its start before the next pass.
                    m_scrollState = ScrollState.Wait;
                    ScrollReset();
                }
                else
                {
                    float scrollValue = m_scrollSpeed * Time.deltaTime;
                    m_scrollAlreadyValue += scrollValue;
                    // Moves left by this frame's step; the same amount is added to the running
                    // total so the reset can undo it.
                    this.transform.localPosition -= new Vector3(scrollValue, 0f);
                }
                break;
        }
    }

    /// <summary>
    /// スクロール処理を再生する
    /// </summary>
    public void Play()
    {
        // Stop restores the position first, so Play always restarts the wait from the original
        // spot.
        Stop();
        m_scrollState = ScrollState.Wait;
        m_waitSec = 0f;
    }

    /// <summary>
    /// スクロール処理を停止する
    /// </summary>
    public void Stop()
    {
        m_scrollState = ScrollState.Stop;
        ScrollReset();
    }

    /// <summary>
    /// スクロール位置をリセットする
    /// </summary>
    private void ScrollReset()
    {
        m_waitSec = 0f;
        // Adds back the summed distance, including any overshoot from the last frame, so the
        // object returns exactly to where scrolling began.
        this.transform.localPosition += new Vector3(m_scrollAlreadyValue, 0f);
        m_scrollAlreadyValue = 0f;
    }
}
