/*
 * Turns Unity's OnApplicationPause notifications into pause and resume callbacks, firing each only
 * when the tracked pause flag changes. On Awake it clears its state and callbacks, then registers
 * itself with Toolbox. Callers attach handlers through the Add and Remove methods, and
 * SetPauseStatus changes the flag without calling anything.
 */
using UnityEngine;

public class MobileSuspend : IToolboxSingleton {

    private bool m_isPause = false;

    private System.Action PauseCallback { get; set; }
    private System.Action ResumeCallback { get; set; }

    protected override void Awake() {
        base.Awake();
        m_isPause = false;

        Clear();
        Toolbox.Set(this);
    }

    public void AddPauseCallback(System.Action callback) {
        // Combining with a null list just returns the new handler. Adding the same handler twice
        // makes it run twice.
        PauseCallback = (System.Action)System.Delegate.Combine(PauseCallback, callback);
    }

    public void RemovePauseCallback(System.Action callback) {
        // Removes the last matching registration, and removing an absent handler leaves the list
        // unchanged.
        PauseCallback = (System.Action)System.Delegate.Remove(PauseCallback, callback);
    }

    public void AddResumeCallback(System.Action callback) {
        ResumeCallback = (System.Action)System.Delegate.Combine(ResumeCallback, callback);
    }

    public void RemoveResumeCallback(System.Action callback) {
        ResumeCallback = (System.Action)System.Delegate.Remove(ResumeCallback, callback);
    }

    public void Clear() {
        m_isPause = false;
        PauseCallback = null;
        ResumeCallback = null;
    }

    /// <summary>
    /// For example, setting true here means the next system pause fires no PauseCallback, while a
    /// later resume still fires ResumeCallback.
    /// </summary>
    public void SetPauseStatus(bool isPause) {
        m_isPause = isPause;
    }

    //=========================================================================
    // OnApplicationPause
    //=========================================================================
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if ( m_isPause == false )
            {
                m_isPause = pauseStatus;
                if ( PauseCallback != null ) {
                    PauseCallback();
                }
            }
        }
        else
        {
            if (m_isPause)
            {
                m_isPause = pauseStatus;
                if ( ResumeCallback != null ) {
                    ResumeCallback();
                }
            }
        }
    }
}
