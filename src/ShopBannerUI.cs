/*
 * Fades a banner texture in and out using a TweenAlpha on the same object. Awake caches the tween
 * and the UITexture and marks the component usable only when both are present; FadeIn and FadeOut
 * do nothing otherwise. Alpha and Color pass straight through to the texture.
 */
using System;
using UnityEngine;

/// <summary>
/// ショップイベント告知時のUIクラス.
/// </summary>
public class ShopBannerUI : MonoBehaviour
{
    #region private member

    /// <summary>記憶管理用.</summary>
    private TweenAlpha m_tweenAlpha = null;

    /// <summary>記憶管理用.</summary>
    private UITexture m_texture = null;

    /// <summary>初期化が成功したフラグ.</summary>
    private bool m_isCanInitialize = false;

    #endregion

    #region public method

    /// <summary>Alpha値の取得or設定を行う.</summary>
    /// <value>Alpha値.</value>
    public float Alpha
    {
        get
        {
            // Without a texture the getter reports 0 and the setter is ignored.
            if (m_texture != null)
            {
                return m_texture.alpha;
            }
            else
            {
                return 0.0f;
            }
        }

        set
        {
            if (m_texture != null)
            {
                m_texture.alpha = value;
            }
        }
    }

    /// <summary>UITextureのカラー値を取得or設定を行う.</summary>
    /// <value>カラー値.</value>
    public Color Color
    {
        get
        {
            // Black is returned when no texture was found, and setting is ignored.
            if (m_texture != null)
            {
                return m_texture.color;
            }
            else
            {
                return Color.black;
            }
        }

        set
        {
            if (m_texture != null)
            {
                m_texture.color = value;
            }
        }
    }

    #endregion

    #region private method

    /// <summary>初期化処理.</summary>
    private void Awake()
    {
        // If either lookup fails, Awake returns before the flag is set, so both fade methods stay
        // inert.
        if (!Utility.ComponentNullCheck<TweenAlpha>(this.gameObject, out this.m_tweenAlpha))
        {
            return;
        }

        if (!Utility.ComponentNullCheck<UITexture>(this.gameObject, out this.m_texture))
        {
            return;
        }

        this.m_isCanInitialize = true;
    }

    /// <summary>
    /// UIを表示する関数.
    /// </summary>
    /// <param name="finishCallback">アニメーション完了時に呼ばれる関数.</param>
    public void FadeIn(Action finishCallback = null)
    {
        if (!this.m_isCanInitialize)
        {
            return;
        }

        // The finished handler is set before playing so the callback fires when this fade ends; a
        // null callback is skipped inside the wrapper.
        this.m_tweenAlpha.SetOnFinished(() =>
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            });

        // The tween is enabled explicitly in case it was left disabled; PlayForward then runs it
        // toward its end value.
        this.m_tweenAlpha.enabled = true;
        this.m_tweenAlpha.PlayForward();
    }

    /// <summary>
    /// UIを非表示にする関数.
    /// </summary>
    /// <param name="finishCallback">アニメーション完了時に呼ばれる関数.</param>
    public void FadeOut(Action finishCallback = null)
    {
        if (!this.m_isCanInitialize)
        {
            return;
        }

        this.m_tweenAlpha.SetOnFinished(() =>
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            });

        this.m_tweenAlpha.enabled = true;
        // PlayReverse runs the same tween back toward its start value, so FadeOut mirrors the
        // alpha range of FadeIn.
        this.m_tweenAlpha.PlayReverse();
    }
    #endregion
}
