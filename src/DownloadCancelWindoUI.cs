/*
 * Wraps a CommonOpenClose on the same object and exposes stop and continue buttons that Awake
 * finds by child name. Open and Close pass their callback on to CommonOpenClose, but only after
 * Awake has found all three components; otherwise they log an error and return.
 */
using System;
using UnityEngine;

public class DownloadCancelWindoUI : MonoBehaviour
{
    private CommonOpenClose m_openClose;
    private GarbezaUIButton    m_stopButton;
    private GarbezaUIButton    m_continueButton;
    private bool            m_isInitialize;

    public GarbezaUIButton StopButton
    {
        get{ return m_stopButton;}
    }

    public GarbezaUIButton ContinueButton
    {
        get{ return m_continueButton;}
    }

    void Awake()
    {
        if (!Utility.ComponentNullCheck<CommonOpenClose>(gameObject, out m_openClose))
        {
            return;
        }

        if(    !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "StopButton",      out m_stopButton)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "ContinueButton",  out m_continueButton)
        )
        {
            return;
        }
        
        // Set only when all three lookups succeed.
        m_isInitialize  = true;
    }

    public void Open(Action finishCallback = null)
    {
        if(!m_isInitialize) { Console.LogError("Not Initialize"); return; }
        m_openClose.Open(finishCallback);
    }

    public void Close(Action finishCallback = null)
    {
        if(!m_isInitialize) { Console.LogError("Not Initialize"); return; }
        m_openClose.Close(finishCallback);
    }
}
