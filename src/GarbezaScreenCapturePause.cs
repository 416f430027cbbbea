/*
 * Toggles game pause with P and, while paused, steps forward one frame with F by setting
 * Time.timeScale. A frame-forward request leaves one Update at full speed as TopForwarding. The
 * next Update turns it back into Pause. Destroying the component restores normal speed.
 */
using UnityEngine;

public class GarbezaScreenCapturePause : MonoBehaviour {
    private enum PauseMode { Play, Pause , TopForwarding};
    private PauseMode m_pause;

    void OnDestroy()
    {
        Time.timeScale = 1.0f;
    }
    void Update() {

        if (m_pause == PauseMode.TopForwarding) {
            m_pause = PauseMode.Pause;
        }

        // 自動処理で呼び出される場合あり
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (m_pause == PauseMode.Play) {
                m_pause = PauseMode.Pause;
            } else {
                m_pause = PauseMode.Play;
            }

        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            if (m_pause == PauseMode.Pause) {
                m_pause = PauseMode.TopForwarding;
            }
        }

        // ポーズ処理
        if (m_pause == PauseMode.Pause) {
            Time.timeScale = 0f;
        } else {
            Time.timeScale = 1f;
        }
    }
}
