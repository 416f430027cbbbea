/*
 * Drives a confirmation window that converts a held evolution material into the next size up of
 * the same category, and lets the user pick how many conversions to make. Awake resolves the child
 * objects and sets the readiness flag. Initialize must then build the two material views and wire
 * the up and down buttons, before SetEvolutionMaterialItem fills the views in. Open and Close show
 * and hide the window behind an input shield. The count m_numOfConversion is shared by button
 * taps, the long-tap repeat in Update and DisplayUpdateNumOfConversion, which redraws the texts
 * and enables each button against stock and capacity limits.
 */
using UnityEngine;

/// <summary>
/// 素材変換し確認するwindowUI.
/// </summary>
public class EvolutionItemConversionCheckWindowUI : MonoBehaviour
{
    /// <summary>
    /// ロングタップの状態.
    /// </summary>
    private enum LongTapState
    {
        /// <summary>
        /// No button is being held past the long-tap threshold, so Update does nothing.
        /// </summary>
        Release,    // 未入力
        /// <summary>
        /// The up button owns the long tap, and Update repeatedly increments the count.
        /// </summary>
        UpPress,    // 数量増入力
        /// <summary>
        /// The down button owns the long tap, and Update repeatedly decrements the count.
        /// </summary>
        DownPress    // 数量減入力
    }

    /// <summary>
    /// 表示状態.
    /// </summary>
    protected enum PopupState
    {
        Close,
        CloseAnimation,
        Open,
        OpenAnimation,
        NumOfState,
    }

    /// <summary>
    /// ロングタップの最大間隔.
    /// </summary>
    const float LongTapLongestInterval = 0.1f;

    /// <summary>
    /// ロングタップの最小間隔.
    /// </summary>
    const float LongTapShortestInterval = 0.05f;

    /// <summary>
    /// ロングタップ補間時間
    /// </summary>
    const float LongTapIntervalCorrectionTime = 1f;

    /// <summary>
    /// 補間曲線パラメータ
    /// </summary>
    const float CurveParam = 3;

    /// <summary>
    /// OpenClose
    /// </summary>
    private CommonOpenClose m_opneClose;

    /// <summary>
    /// はいボタン
    /// </summary>
    private GarbezaUIButton m_yesButton;

    /// <summary>
    /// いいえボタン
    /// </summary>
    private GarbezaUIButton m_noButton;

    /// <summary>
    /// 変換前アイテム.
    /// </summary>
    private EvoMaterialData m_beforeItem;

    /// <summary>
    /// 変換後アイテム.
    /// </summary>
    private EvoMaterialData m_afterItem;

    /// <summary>
    /// 変換前アイテムの親ゲームオブジェクト.
    /// </summary>
    private GameObject m_goBeforeItemParent;

    /// <summary>
    /// 変換前アイテムUI.
    /// </summary>
    private EvolutionMaterialItemUI m_beforeItemUI;

    /// <summary>
    /// 変換後アイテムの親ゲームオブジェクト.
    /// </summary>
    private GameObject m_goAfterItemParent;

    /// <summary>
    /// 変換後アイテムUI.
    /// </summary>
    private EvolutionMaterialItemUI m_afterItemUI;

    /// <summary>
    /// 変換アイテム数UIテキスト.
    /// </summary>
    private GarbezaUIText m_numOfCostText;

    /// <summary>
    /// 今回の変換アイテム数.
    /// </summary>
    private int m_numOfConversion;

    /// <summary>
    /// 変換数増ボタン
    /// </summary>
    private GarbezaUIButton m_conversionUpButton;

    /// <summary>
    /// 変換数減ボタン
    /// </summary>
    private GarbezaUIButton m_conversionDownButton;

    /// <summary>
    /// 変換数UIテキスト.
    /// </summary>
    private GarbezaUIText m_numOfConversionText;

    /// <summary>
    /// 変換数増ボタン.
    /// </summary>
    private bool m_isUpButtonPress;

    /// <summary>
    /// 変換数減ボタン.
    /// </summary>
    private bool m_isDownButtonPress;

    /// <summary>
    /// 長押しの状態.
    /// </summary>
    private LongTapState m_longTapState;

    /// <summary>
    /// ロングタップの経過時間計測.
    /// </summary>
    private float m_longTapCountTime;

    /// <summary>
    /// ロングタップの経過時間合計.
    /// </summary>
    private float m_longTapTotalTime;

    /// <summary>
    /// ロングタップのインターバル秒数延長事の変数.
    /// </summary>
    private float m_longTapInterval = LongTapLongestInterval;

    /// <summary>
    /// 入力シールドUI.
    /// </summary>
    private InputShieldUI m_shield;

    /// <summary>
    /// 初期化処理に入る事が可能か.
    /// </summary>
    private bool m_isCanInitialize;

    /// <summary>
    /// OpenCloseプロパティ.
    /// </summary>
    public CommonOpenClose OpenClose { get { return m_opneClose; } }

    /// <summary>
    /// 入力シールドプロパティ.
    /// </summary>
    private bool ShieldEnable
    {
        get
        {
            // The shield is optional because Awake tolerates its absence, so a missing shield
            // reads as disabled and writes to it are ignored.
            if (m_shield != null)
            {
                return m_shield.ShieldEnable;
            }

            return false;
        }
        set
        {
            if (m_shield != null)
            {
                m_shield.SetEnable(value);
            }
        }
    }

    /// <summary>
    /// はいボタンプロパティ.
    /// </summary>
    public GarbezaUIButton YesButton { get { return m_yesButton; } }

    /// <summary>
    /// いいえボタンプロパティ.
    /// </summary>
    public GarbezaUIButton NoButton { get { return m_noButton; } }

    /// <summary>
    /// 選択したアイテム(変換前のアイテム).
    /// </summary>
    public EvoMaterialData SelectItem { get { return m_beforeItem; } }

    /// <summary>
    /// 変換したアイテム(変換後のアイテム).
    /// </summary>
    public EvoMaterialData AfterItem { get { return m_afterItem; } }

    /// <summary>
    /// 変換したアイテム数.
    /// </summary>
    public int NumOfConversion { get { return m_numOfConversion; } }

    /// <summary>
    /// SystemText管理クラスアクセス.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // OpenCloseComponent取得
        if (!Utility.FindChildAndComponentNullCheck<CommonOpenClose>(gameObject, "CheckWindowAll", out m_opneClose))
        {
            return;
        }

        // はいボタンComponent取得
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "CheckWindowAll/YesButton", out m_yesButton))
        {
            return;
        }

        // いいえボタンComponent取得
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "CheckWindowAll/NoButton", out m_noButton))
        {
            return;
        }

        // 変換前ItemUI取得
        if (!Utility.FindChildNullCheck(transform, "CheckWindowAll/BeforeItemAll", out m_goBeforeItemParent))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goBeforeItemParent, "CostAll/Number", out m_numOfCostText))
        {
            return;
        }

        // 変換後ItemUI取得
        if (!Utility.FindChildNullCheck(transform, "CheckWindowAll/AfterItemAll", out m_goAfterItemParent))
        {
            return;
        }
        // NeedAll holds the count controls: the up button, the down button and the number text.
        GameObject goNeedAll = null;
        if (!Utility.FindChildNullCheck(m_goAfterItemParent.transform, "NeedAll", out goNeedAll))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(goNeedAll, "UpButton", out m_conversionUpButton)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(goNeedAll, "DownButton", out m_conversionDownButton)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(goNeedAll, "Number", out m_numOfConversionText))
        {
            return;
        }

        // 入力シールドComponent取得
        if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(gameObject, "Shield", out m_shield))
        {
            // A missing shield is only logged and does not stop setup, so ShieldEnable turns into
            // a no-op.
            Console.LogError("The path has been changed");
        }

        // Set only when every child lookup in Awake but the optional shield's succeeded; all
        // public methods refuse to run while it is false.
        m_isCanInitialize = true;
    }

    /// <summary>
    /// Updateを行います
    /// </summary>
    private void Update()
    {
        // This runs only while a long tap owns the count; plain taps are handled by the buttons'
        // FinishCallback instead.
        if (m_longTapState != LongTapState.Release)
        {
            // ロングタップ継続時間計測
            m_longTapCountTime += Time.deltaTime;
            // The total hold time drives the acceleration, while the count time measures the gap
            // since the last step; the total is clamped to one second, so rate runs from 0 to 1.
            m_longTapTotalTime += Time.deltaTime;

            // 継続時間の間隔制限
            m_longTapTotalTime = Mathf.Min(m_longTapTotalTime, LongTapIntervalCorrectionTime);

            // 経過時間の割合
            float rate = m_longTapTotalTime / LongTapIntervalCorrectionTime;

            // ロングタップのインターバル時間の設定( 最大間隔 ~ 最小間隔)
            m_longTapInterval = Utility.QuadraticCurve(LongTapLongestInterval, LongTapShortestInterval, rate, CurveParam);

            // ロングタップの間隔経過
            if (m_longTapCountTime >= m_longTapInterval)
            {
                // Any time past the interval is discarded, so each step waits a full interval from
                // here. Example: after holding for 0.5 s, rate is 0.5 and the interval lies
                // between 0.1 and 0.05 seconds, shaped by the curve with parameter 3. After 1 s
                // the total is clamped and the interval stops changing.
                m_longTapCountTime = 0;
                if (m_longTapState == LongTapState.UpPress)
                {
                    // 変換数増ボタン
                    ++m_numOfConversion;
                }
                else
                {
                    // 変換数減ボタン
                    --m_numOfConversion;
                }
                // Update does not check the limits itself; DisplayUpdateNumOfConversion disables
                // the button and drops the state to Release once a limit is reached, which ends
                // the repeat.
                DisplayUpdateNumOfConversion();
            }
        }
    }

    #region Public Method

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Initialize()
    {
        // Awake's lookups must have succeeded, because every child used below comes from them.
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // 変換前アイテムUI初期化
        m_beforeItemUI = EvolutionMaterialItemUI.Create(m_goBeforeItemParent);
        // Each call creates a new view under each parent found in Awake.
        m_beforeItemUI.Initialize();

        // 変換後アイテムUI初期化
        m_afterItemUI = EvolutionMaterialItemUI.Create(m_goAfterItemParent);
        m_afterItemUI.Initialize();

        // 変換数増ボタン
        m_conversionUpButton.FinishCallback = (button) =>
        {
            // A plain tap changes the count by one and redraws, which also re-evaluates the enable
            // state of both buttons.
            ++m_numOfConversion;
            DisplayUpdateNumOfConversion();
        };
        Utility.DisableMultipleInput(m_conversionUpButton);
        m_conversionUpButton.LongTapCallback = (button) =>
        {
            // Entering a long tap restarts both timers, so the acceleration starts over for this
            // hold.
            m_longTapState = LongTapState.UpPress;
            m_longTapCountTime = 0;
            m_longTapTotalTime = 0;
        };
        m_conversionUpButton.PressCallback = (button, isPress) =>
        {
            m_isUpButtonPress = isPress;
            if (!isPress)
            {
                // Releasing this button ends the long tap unless the other button is still held
                // and the current long tap is not this button's, so letting go of one button does
                // not cancel a repeat driven by the other.
                if (!m_isDownButtonPress || m_longTapState == LongTapState.UpPress)
                {
                    m_longTapState = LongTapState.Release;
                }
            }
        };

        // 変換数減ボタン
        m_conversionDownButton.FinishCallback = (button) =>
        {
            --m_numOfConversion;
            DisplayUpdateNumOfConversion();
        };
        Utility.DisableMultipleInput(m_conversionDownButton);
        m_conversionDownButton.LongTapCallback = (button) =>
        {
            m_longTapState = LongTapState.DownPress;
            m_longTapCountTime = 0;
            m_longTapTotalTime = 0;
        };
        m_conversionDownButton.PressCallback = (button, isPress) =>
        {
            m_isDownButtonPress = isPress;
            if (!isPress)
            {
                // The same release rule as the up button, with the roles swapped.
                if (!m_isUpButtonPress || m_longTapState == LongTapState.DownPress)
                {
                    m_longTapState = LongTapState.Release;
                }
            }
        };

        // ウィンドウ入力シールドを非表示にしておく
        ShieldEnable = false;
    }

    /// <summary>
    /// 進化素材情報をセットアップ
    /// </summary>
    /// <param name="materialItem">進化素材データ</param>
    public void SetEvolutionMaterialItem(EvoMaterialData materialItem)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // 引数チェック
        if (materialItem == null)
        {
            Console.LogError("EvoMaterialItem null");
            return;
        }

        // Both references are cleared first, so a failed lookup below leaves m_afterItem null
        // rather than the item from the previous call.
        m_beforeItem = null;
        m_afterItem = null;

        m_beforeItem = materialItem;
        // The before view shows UpConvNum, the amount one conversion consumes, in place of the
        // carried count, and its icon is made unclickable.
        m_beforeItemUI.SetEvolutionMaterial(m_beforeItem, m_beforeItem.UpConvNum);
        m_beforeItemUI.IsColliderEnable = false;
        var allMaterialsData = EvoMaterialsMaster.GetAllEvoMaterialsData();
        // Scans the master data for an item of the same category exactly one size step up; if
        // several match, the last one iterated wins.
        foreach (var item in allMaterialsData.Values)
        {
            if (m_beforeItem.Category == item.Category
                && (int)m_beforeItem.Size + 1 == (int)item.Size)
            {
                // 変換後のアイテム
                m_afterItem = item;
            }
        }
        // With no match the method stops before the after view, the count and the texts are
        // refreshed, so they keep their previous values.
        if (m_afterItem == null)
        {
            Console.LogError("Not Found Conversion After EvoMaterialItem");
            return;
        }
        // The after view shows a quantity of one, without the flash effect.
        m_afterItemUI.SetEvolutionMaterial(m_afterItem, 1, false);
        m_afterItemUI.IsColliderEnable = false;

        // 変換数を初期化
        m_numOfConversion = 1;

        // Because the count starts at one, this redraw leaves the down button disabled.
        DisplayUpdateNumOfConversion();
    }

    /// <summary>
    /// Openを行います
    /// </summary>
    /// <param name="finishCallback">終了時コールバック.</param>
    public void Open(System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }
        // Press flags and long-tap state are reset, so a hold left over from an earlier session
        // cannot resume repeating.
        m_isUpButtonPress = false;
        m_isDownButtonPress = false;
        m_longTapState = LongTapState.Release;

        // The shield goes up before the open animation starts and stays up while the window is
        // shown.
        ShieldEnable = true;
        m_opneClose.Open(() =>
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    /// <summary>
    /// Closeを行います
    /// </summary>
    /// <param name="finishCallback">終了時コールバック.</param>
    virtual public void Close(System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }
        m_isUpButtonPress = false;
        m_isDownButtonPress = false;
        m_longTapState = LongTapState.Release;

        // The shield is lowered only after the close animation finishes, so input stays blocked
        // throughout it.
        m_opneClose.Close(() =>
        {
            ShieldEnable = false;
            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    #endregion Public Method

    #region Private Method

    /// <summary>
    /// UIに変換数を反映
    /// </summary>
    private void DisplayUpdateNumOfConversion()
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }
        m_numOfConversionText.Text = string.Format("{0}", m_numOfConversion);

        // The cost is UpConvNum times the count, shown against CarryNum. Example: UpConvNum 5 and
        // count 3 give 15 used out of the carried stock.
        int usingItemNum = m_beforeItem.UpConvNum * m_numOfConversion;
        m_numOfCostText.Text = string.Format(SystemText.GetText("txt_evolution_item_0009"), usingItemNum, m_beforeItem.CarryNum);
        // Down is allowed only above one, so tapping cannot take the count below one; reaching one
        // also ends a long tap on the down button.
        if (m_numOfConversion > 1)
        {
            m_conversionDownButton.SetEnable(true, true);
        }
        else
        {
            m_conversionDownButton.SetEnable(false, true);
            if (m_longTapState == LongTapState.DownPress)
            {
                m_longTapState = LongTapState.Release;
                m_isDownButtonPress = false;
            }
        }

        // 変換数増ボタンが入力可能か判定
        bool isUpButtonEnable = false;
        // Up is allowed when the carried next-size item from the before view is absent, or its
        // CarryNum plus the count is below EvoMatCapacity, and the stock also covers one more
        // UpConvNum. Example: UpConvNum 5, CarryNum 17, count 3 gives 15 + 5 = 20, which exceeds
        // 17, so up is disabled.
        if (m_beforeItemUI.ConversionEvolutionMaterial == null
            || m_beforeItemUI.ConversionEvolutionMaterial.CarryNum + m_numOfConversion < StaticGameVarbs.ServiceStatus.EvoMatCapacity)
        {
            if (usingItemNum + m_beforeItem.UpConvNum <= m_beforeItem.CarryNum)
            {
                isUpButtonEnable = true;
            }
        }
        m_conversionUpButton.SetEnable(isUpButtonEnable, true);
        // Hitting the upper limit during a long tap stops it and clears the press flag, so the
        // press callback's release rule sees the button as not held.
        if (!isUpButtonEnable && m_longTapState == LongTapState.UpPress)
        {
            m_longTapState = LongTapState.Release;
            m_isUpButtonPress = false;
        }
    }

    #endregion Private Method
}
