/*
 * Shows download progress as a percentage label, a count text and a bar whose width follows the
 * percentage, while an overlay sprite cycles through four frames. Awake records the bar's full
 * width, and SetPercent scales the bar from that width. SetProgressPercent rebuilds the texts and
 * the bar only on the first call or when either count changes.
 */
using System;
using UnityEngine;

public class DownloadProgressBarUI : MonoBehaviour
{
    private UISprite        m_bar;
    private UISprite        m_animationBar;
    private float           m_maxBarWidth;    
    private GarbezaUIText      m_progressNumText;
    private GarbezaUIText      m_explainText;
    private static readonly    string[]    AnimationSpriteNameArray = new string[] { "anime_002", "anime_003", "anime_004", "anime_005" };
    /// <summary>
    /// About 0.066 s per frame, so the four frames repeat roughly every quarter second.
    /// </summary>
    public float       AnimationInterval    = 66 / 1000.0f;
    private int             m_animIndex         = 0;
    private float           m_elapsedTime       = 0f;
    private bool            m_isInitialize;
    private bool            m_isFirstTime       = true;
    private ulong           m_currentCount;
    private ulong           m_numOfCount;
    GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
    void Awake()
    {
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "Bar", out m_bar)
            || !Utility.FindChildAndComponentNullCheck(gameObject, "AnimationBar", out m_animationBar)
            || !Utility.FindChildAndComponentNullCheck(gameObject, "PercentageNum", out m_progressNumText)
            || !Utility.FindChildAndComponentNullCheck(gameObject, "ExplainText", out m_explainText))
            return;

        m_maxBarWidth   = m_bar.width;

        m_isInitialize  = true;
    }

    void Update()
    {
        if(m_animationBar != null)
        {
            m_elapsedTime += Time.deltaTime;
            if(m_elapsedTime >= AnimationInterval)
            {
                // Subtracting the interval rather than zeroing the timer carries any overshoot
                // into the next frame's timing.
                m_elapsedTime -= AnimationInterval;
                m_animIndex++;
                if(m_animIndex >= AnimationSpriteNameArray.Length)
                {
                    m_animIndex = 0;
                }
                m_animationBar.spriteName = AnimationSpriteNameArray[m_animIndex];
            }
        }
    }

    public void SetProgressPercent(ulong currentCount, ulong numOfCount, bool isDownloadFormServer)
    {
        if(!m_isInitialize) { Console.LogError("Not Initialize"); return; }

        // Counts past the total are clamped, so the percentage tops out at 100.
        if(currentCount > numOfCount)
        {
            currentCount = numOfCount;
        }

        if(m_isFirstTime || currentCount != m_currentCount || numOfCount != m_numOfCount)
        {
            // The integer percent truncates; for example, 30 of 120 gives 25, and 1 of 3 gives 33.
            int percent = (int)((currentCount * 100) / ((double)numOfCount));
            m_progressNumText.Text = string.Format( SystemText.GetText("txt_download_0011"), percent);
            SetPercent(percent);

			if(isDownloadFormServer) 
			{
				m_explainText.Text = string.Format( SystemText.GetText("txt_download_0012"), currentCount, numOfCount);
			}
			else
			{
				m_explainText.Text = string.Format( SystemText.GetText("txt_download_0013"), currentCount, numOfCount);
			}
			

            m_currentCount = currentCount;
            m_numOfCount = numOfCount;
        }
    
        m_isFirstTime = false;
    }

    private void SetPercent(int percent)
    {
        // At 0% both bars are hidden rather than drawn at zero width.
        if (percent > 0)
        {
            m_bar.gameObject.SetActive(true);
            m_animationBar.gameObject.SetActive(true);

            float   per         = 0.0f;
            per                 = (float)percent / 100f;
            per                 = Mathf.Clamp01(per);
            
            int     barWidth    = (int)((m_maxBarWidth) * per);

            // Below the sprite's minimum width, the bar is drawn at minimum width and shrunk on X
            // instead. For example, a full width of 400 at 1% gives 4; with minWidth 20, the X
            // scale is 0.2 and the width is 20.
            if (barWidth >= m_bar.minWidth)
            {
                m_bar.transform.localScale = Vector3.one;
            }
            else
            {
                m_bar.transform.localScale = new Vector3((float)barWidth / m_bar.minWidth, 1f);
                barWidth = m_bar.minWidth;
            }

            m_bar.width = barWidth;
            m_animationBar.fillAmount = per;
        }
        else
        {
            m_bar.gameObject.SetActive(false);
            m_animationBar.gameObject.SetActive(false);
        }
    }
}
