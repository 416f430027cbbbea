/*
 * Turns a touch or drag on a horizontal bar into a value between Min and Max. Awake records the
 * bar's full width and the bar's screen-space x offset. Both input parts then call
 * UpdateBarWidthScale, which turns the touch x into a 0 to 1 fraction. The fraction resizes the
 * bar sprite, moves the switch to the bar's end and fires ChangedValueCallback; Current maps it to
 * and from the Min to Max range.
 */
using UnityEngine;
using System;


public class OptionSlideBarUI : MonoBehaviour 
{
    private float m_min;
    private float m_max = 100.0f;

    private float m_widthScale = 1.0f;

    private int m_barWidth;

    private InputPartsUI m_input;

    private GameObject m_goSwitch;
    private InputPartsUI m_switchInput;

    private UISprite m_barSprite;

    private float m_shiftTouchPositionX;

    private SoundManager m_soundManager;

    private bool m_isInitialize;        //!< 初期化フラグ

    /// <summary>
    /// クリック時のコールバック
    /// </summary>
    public Action<OptionSlideBarUI, bool> PressCallback
    {
        private get;
        set;
    }

    /// <summary>
    /// 値が変化したときのコールバック
    /// </summary>
    public Action<OptionSlideBarUI> ChangedValueCallback
    {
        private get;
        set;
    }

    /// <summary>
    /// 最大値
    /// </summary>
    public float Max
    {
        get
        {
            return m_max;
        }

        set
        {
            // Max never drops below Min and Min never rises above Max, so one can cut the other
            // short: with Min 10, setting Max to 5 leaves 10.
            m_max = Mathf.Max(value, Min);
        }
    }

    /// <summary>
    /// 最小値
    /// </summary>
    public float Min
    {
        get
        {
            return m_min;
        }

        set
        {
            m_min = Mathf.Min(value, Max);
        }
    }

    /// <summary>
    /// 現在の値
    /// </summary>
    public float Current
    {
        get
        {
            float range = Max - Min;

            // Example: Min 0, Max 100 and a scale of 0.25 give 25.
            return (BarWidthScale * range) + Min;
        }

        set
        {
            float current = Mathf.Clamp(value, Min, Max);

            float range = Max - Min;
           
            // Example: Min 20 and Max 60 with value 50 give (50 - 20) / 40 = 0.75.
            BarWidthScale = (current - Min) / range;
        }
    }

    /// <summary>
    /// バーの横幅倍率（0.0f ~ 1.0f）
    /// </summary>
    private float BarWidthScale
    {
        get
        {
            return m_widthScale;
        }

        set
        {
            // Before Awake has finished, assignments are ignored and the scale stays 1.0.
            if(m_isInitialize)
            {
                // 最大値内に収める
                m_widthScale = Mathf.Clamp(value, 0.0f, 1.0f);

                var width = (int)(m_barWidth * m_widthScale);
                m_barSprite.width = width;

                // スイッチのパラパラを防ぐためにsetにしない。
                var position = m_goSwitch.transform.localPosition;
                // Example: a 400-wide bar at 0.75 becomes 300 wide and the switch moves to x 300,
                // the end of the bar.
                position.x = width;
                m_goSwitch.transform.localPosition = position;

                // Fires on every assignment, even when the value is unchanged.
                if(ChangedValueCallback != null)
                {
                    ChangedValueCallback(this);
                }
            }
        }
    }


    private SoundManager SoundMgr
    {
        get
        {
            if(m_soundManager == null)
            {
                m_soundManager = Toolbox.Get<SoundManager>();
            }

            return m_soundManager;
        }
    }
    #region MonoBehaviour

    private void Awake()
    {
        if(!Utility.FindChildAndComponentNullCheck<UISprite>(gameObject, "Bar", out m_barSprite) 
            || !Utility.ComponentNullCheck<InputPartsUI>(gameObject, out m_switchInput) 
            || !Utility.FindChildNullCheck(transform, "Switch", out m_goSwitch) 
            || !Utility.ComponentNullCheck<InputPartsUI>(m_goSwitch, out m_input))
        {
            return;
        }
        
        // The sprite's width at Awake is taken as the full 100 percent width.
        m_barWidth = m_barSprite.width;

        var scaler = GetComponentInParent<GarbezaUIScaler>();
        if(scaler == null)
        {
            Console.LogError("Not Found GetComponentInParent<GarbezaUIScaler>()");
            return;
        }

        // スケーラー 〜 ルートまでの座標を加算
        for(var current = transform.parent; current != scaler.transform; current = current.parent)
        {
            // Sums the local x of every ancestor below the scaler, scaled by ResolutionRateX, so
            // touch x can be measured from this slider's origin.
            m_shiftTouchPositionX += current.localPosition.x * GarbezaUIResolution.ResolutionRateX;
        }
        // 自身の座標を加算
        m_shiftTouchPositionX += transform.localPosition.x * GarbezaUIResolution.ResolutionRateX;

        // スタジオサイズに合わせた位置に移動
        m_shiftTouchPositionX += (GarbezaUIResolution.BaseSize.x / 2.0f) * GarbezaUIResolution.ResolutionRateX;

        InitializeInputParts(m_input);
        InitializeInputParts(m_switchInput);

        m_isInitialize = true;
    }

    #endregion

    #region private メソッド

    private void InitializeInputParts(InputPartsUI inputParts)
    {        
       // The slider object and its Switch child share these handlers, so touching either sets the
       // value from the touch position; a press plays a sound only on the down event.
       inputParts.PressCallback = (input, isDown) =>
       {
           if(isDown)
           {
               PlaySe("Play_se_0003");
           }

           if(PressCallback != null)
           {
               PressCallback(this, isDown);
           }

           UpdateBarWidthScale();
       };

       inputParts.DragCallback = (input, delta) =>
       {
           PlaySe("Play_se_0003");
           UpdateBarWidthScale();
       };
    }

    private void UpdateBarWidthScale()
    {
        if(m_isInitialize)
        {
            if(UICamera.currentTouch == null)
            {
                return;
            }

            // Example: offset 100, touch x 250, bar width 300, ResolutionRateX 0.5 and scale 1
            // give 150 / 150 = 1.0; the setter clamps results outside 0 to 1.
            float touchPosition = UICamera.currentTouch.pos.x - m_shiftTouchPositionX;

            float width = m_barWidth;
            width *= GarbezaUIResolution.ResolutionRateX;
            width *= transform.localScale.x;

            BarWidthScale = touchPosition / width;
        }
    }

    private void PlaySe(string seId)
    {
        SoundMgr.PlaySe(seId, null);
    }

    #endregion
}
