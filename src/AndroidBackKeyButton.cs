/*
 * Makes the Android back key act as a tap on the button attached to the same object. Each frame on
 * Android it watches for a released Escape key. When the scene, screen, connection and fade states
 * all allow input and nothing covers the button, the button's own click callback runs, then its
 * finish callback.
 */
using UnityEngine;

public class AndroidBackKeyButton : MonoBehaviour
{
    private GarbezaUIButton m_targetButton;

    private GarbezaScreenManager m_screenManager;

    private SceneManager m_sceneManager;

    private ServerConnectManager m_serverConnectManager;

    private void Awake()
    {
        Utility.ComponentNullCheck(base.gameObject, out m_targetButton);
        m_screenManager = Toolbox.Get<GarbezaScreenManager>();
        m_sceneManager = Toolbox.Get<SceneManager>();
        m_serverConnectManager = Toolbox.Get<ServerConnectManager>();
    }

    private void Update()
    {
        // Unity reports the Android back key as KeyCode.Escape, and GetKeyUp fires once, on
        // release.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
            ClickBackKey();
        }
    }

    private void ClickBackKey()
    {
        if (m_sceneManager.IsStable && m_screenManager.IsStable && m_screenManager.IsEnableEventReciver && !m_serverConnectManager.IsRequestConnecting()
            && !ScreenMaskFade.IsFading())
        {
            // If a ray from the button toward negative z hits any collider, something lies over
            // the button and the press is dropped.
            if (m_targetButton != null && m_targetButton.IsEnableBtn && !Physics.Raycast(m_targetButton.transform.position, Vector3.back, out var _))
            {
                if (m_targetButton.ClickCallback != null)
                {
                    m_targetButton.ClickCallback(m_targetButton);
                }
                if (m_targetButton.FinishCallback != null)
                {
                    m_targetButton.FinishCallback(m_targetButton);
                }
            }
        }
    }
}
