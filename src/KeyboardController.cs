/*
 * Wraps Unity's TouchScreenKeyboard for one text entry at a time. An Open method stores a done
 * callback and an optional hidden callback, marks the keyboard visible and keeps SoundManager from
 * suspending. Each frame, Update hands the finished text to the done callback once, and it runs
 * the hidden callback once when the keyboard is no longer shown. Close does the same cleanup on
 * demand and is also wired to the suspend responder.
 */
using UnityEngine;

public class KeyboardController : MonoBehaviour 
{
    SuspendResumeResponder m_SuspendResumeProc = null;

    /// <summary>
    /// True while a keyboard instance is held or the visible flag is still set.
    /// </summary>
    bool IsActive { get { return m_Keyboard != null || m_IsVisible; } }
    TouchScreenKeyboard m_Keyboard = null;
    System.Action<string> m_DoneAct = null;
    System.Action m_UnvisibleAct = null;
    bool m_IsRemoveBBCode = false;
    bool m_IsVisible = false;

    void Awake()
    {
        // The first action given to the responder closes the keyboard; the other two are null.
        m_SuspendResumeProc = Utility.SetComponent < SuspendResumeResponder >(gameObject);
        m_SuspendResumeProc.SetAction
        (
            () => { Close(); }, null, null
        );
    }

	void Update() 
    {
        KeyboardUpdateState();
	}
    
    /// <summary>
    /// The callbacks must be set before Open, because Open appends the sound reset to the hidden
    /// callback.
    /// </summary>
    public void OpenKeyTypeDefault(string text, bool isRemoveBBCode, System.Action<string> doneAction, System.Action unvisibleAct=null)
    {
        m_DoneAct = doneAction;
        m_UnvisibleAct = unvisibleAct;
        m_IsRemoveBBCode= isRemoveBBCode;
        Open(text, TouchScreenKeyboardType.Default);
    }
    public void OpenKeyTypeNumber(string text, bool isRemoveBBCode, System.Action<string> doneAction, System.Action unvisibleAct=null)
    {
        m_DoneAct = doneAction;
        m_UnvisibleAct = unvisibleAct;
        m_IsRemoveBBCode= isRemoveBBCode;
        Open(text, TouchScreenKeyboardType.NumberPad);
    }

    /// <summary>
    /// Deactivates the keyboard and runs the hidden callback only if the visible flag was set, then
    /// clears it so it runs once.
    /// </summary>
    public void Close()
    {
        if(m_Keyboard != null)
        {
            m_Keyboard.active = false;
            m_Keyboard = null;
        }
        if (m_IsVisible == true)
        {
            m_IsVisible = false;
            if (m_UnvisibleAct != null)
            {
                m_UnvisibleAct();
                m_UnvisibleAct = null;
            }
        }
    }

    void Open(string text, TouchScreenKeyboardType type)
    {
        m_IsVisible = true;
        Toolbox.Get<SoundManager>().NoSuspend = true;
        // Appending with += keeps the caller's action first and resets NoSuspend after it, on
        // whichever path hides the keyboard.
        m_UnvisibleAct+= ()=>
        {
            Toolbox.Get<SoundManager>().NoSuspend = false;
        };
        m_Keyboard = UnityEngine.TouchScreenKeyboard.Open(text, 
                                                          type);
    }
    void KeyboardUpdateState()
    {
        if (m_Keyboard != null 
            && m_Keyboard.done == true)
        {
            string returnText = m_Keyboard.text;
            if(m_IsRemoveBBCode == true)
            {
                returnText = returnText.RemoveBBCode();
            }

            // A null result becomes an empty string, so the done callback never receives null.
            if(string.IsNullOrEmpty(returnText) == true)
            {
                returnText = string.Empty;
            }

            if (m_DoneAct != null)
            {
                m_DoneAct(returnText);
                // Cleared after the call so the same entry is never delivered twice.
                m_DoneAct = null;
            }

            m_Keyboard = null;
        }        

        // This also covers a keyboard dismissed without finishing, which still resets the sound
        // flag through the hidden callback.
        if (TouchScreenKeyboard.visible == false
            && m_IsVisible == true)
        {
            m_IsVisible = false;
            if (m_UnvisibleAct != null)
            {
                m_UnvisibleAct();
                m_UnvisibleAct = null;
            }
        }
    }
}
