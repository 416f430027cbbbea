/*
 * Drives a button that returns the player to the home screen. A click turns off the screen
 * manager's event receiver. When the press finishes, either an UpdateHome request is posted with
 * this object's callbacks handed to the current scene, or, if IsSendDone is false,
 * CheckFinishCallback runs so a caller can act first. Start disables the button while a chance
 * time is set outside the chance time scene.
 */
using System;
using UnityEngine;

/// <summary>
/// ホーム画面に戻る処理
/// </summary>
public class CommonHomeUI : MonoBehaviour
{
    private GarbezaUIButton m_HomeBtn = null;

    private UISprite m_buttonSprite = null;

    public Action CheckFinishCallback;

    public Action FinishCallback;

    public Action ErrorFinishCallback;

    /// <summary>
    /// While true, the button posts the request directly. While false, the request is left to
    /// whoever CheckFinishCallback calls, for example through SendDoneButton.
    /// </summary>
    public bool IsSendDone = true;

    private void Awake()
    {
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "UIButton", out m_HomeBtn)) { return; }
        if (!Utility.FindChildAndComponentNullCheck<UISprite>(m_HomeBtn.gameObject, "Root/UISprite", out m_buttonSprite)) { return; }

        m_HomeBtn.ClickCallback = delegate(GarbezaUIButton button)
        {
            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
        };
        
        m_HomeBtn.FinishCallback = delegate(GarbezaUIButton button)
        {
            if (IsSendDone)
            {
                SendDoneButton();
            }
            else
            {
                if (CheckFinishCallback != null)
                {
                    CheckFinishCallback();
                }
            }
        };
    }

    private void Start()
    {
        if (StaticGameVarbs.ChanceTime != null)
        {
            if (Toolbox.Get<SceneManager>().CurrentScene.name != "SceneChanceTime")
            {
                SetEnable(false);
            }
        }
    }

    public void SendDoneButton()
    {
        // The callbacks are stored on the scene before the request is posted.
        Toolbox.Get<SceneManager>().CurrentScene.BackHomeFinishCallback = FinishCallback;
        Toolbox.Get<SceneManager>().CurrentScene.ErrorBackHomeFinishCallback = ErrorFinishCallback;
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, string.Empty);
    }

    public void SetEnable(bool isEnable)
    {
        if (m_HomeBtn != null && m_buttonSprite != null)
        {
            m_HomeBtn.SetEnable(isEnable);
            // Tints the sprite with the button's disable color, so the disabled state is visible.
            m_buttonSprite.color = isEnable ? Color.white : m_HomeBtn.DisableColor;
        }
    }
}
