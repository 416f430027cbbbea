/*
 * Plays the age tag and the two character panels as one animated group, opening them for a chosen
 * age and closing them again. Open and Close only reserve a change. Update applies the reservation
 * once the tag tween and both character sets report finished and both sets are ready. Which
 * reservation runs depends on m_status: Close runs a pending open, and Open runs a pending close.
 * Opening with a different age while open first reserves a close, so the group animates shut and
 * then opens again for the new age.
 */
using UnityEngine;

/// <summary>
/// タグパーツ.
/// </summary>
public class SelectAgeFrontParts : MonoBehaviour {
    private const string AgeBasePath = "ConfirmButton/Root/AgePartsAll";
    private const string AgePath = "ConfirmButton/Root/AgePartsAll/Age";
    private const string WomanPath = "WomanAll";
    private const string ManPath = "ManAll";

    private TweenScale m_ageBase;
    private UISprite m_ageSprite;

    private SelectAgeCharacterSet m_womanSet;
    private SelectAgeCharacterSet m_manSet;
    
    private Status m_status;
    private bool m_closingReserve = false;
    private bool m_openingReserve = false;

    /// <summary>
    /// Age used for the next open; it starts as Another, which GetAgeFile sends to its default
    /// case.
    /// </summary>
    private AgeType m_reservedAge = AgeType.Another;

    /// <summary>
    /// 演出が終わったかどうか.
    /// </summary>
    /// <value>演出が終わったかどうか.</value>
    private bool isFinished { get; set; }

    /// <summary>
    /// 準備が整ったかどうか.
    /// </summary>
    /// <value>準備が整ったかどうか.</value>
    private bool isReady
    {
        get
        {
            // False until both character sets are found and have run their own Start, so nothing
            // animates before their parts exist.
            if (m_womanSet == null)
            {
                return false;
            }

            if (m_manSet == null)
            {
                return false;
            }

            return m_womanSet.isReady && m_manSet.isReady;
        }
    }

    /// <summary>
    /// 起動時に一度呼ばれます.
    /// </summary>
    private void Start()
    {
        isFinished = true;
        m_status = Status.Close;
        Utility.FindChildAndComponentNullCheck(gameObject, AgeBasePath, out m_ageBase);
        Utility.FindChildAndComponentNullCheck(gameObject, AgePath, out m_ageSprite);

        if (Utility.FindChildAndComponentNullCheck(gameObject, WomanPath, out m_womanSet))
        {
            m_womanSet.gender = GenderType.Female;
        }

        if (Utility.FindChildAndComponentNullCheck(gameObject, ManPath, out m_manSet))
        {
            m_manSet.gender = GenderType.Male;
        }
    }

    /// <summary>
    /// 更新毎に呼び出されます.
    /// </summary>
    private void Update()
    {
        UpdateReserve();
    }

    /// <summary>
    /// 開きます.
    /// </summary>
    /// <param name="a_age">Age.</param>
    public void Open(AgeType a_age)
    {
        if (m_status == Status.Open)
        {
            // Reopening with the age already shown is ignored.
            if (m_reservedAge == a_age)
            {
                return;
            }

            // A different age reserves a close first; the open reservation set below then runs
            // after that close has played.
            Close();
        }

        m_openingReserve = true;
        m_reservedAge = a_age;
    }

    /// <summary>
    /// 閉じます.
    /// </summary>
    public void Close()
    {
        // A close requested while still closed is dropped, even if an open is pending, so that
        // open still plays.
        if (m_status == Status.Close)
        {
            return;
        }
        
        m_closingReserve = true;
    }

    /// <summary>
    /// 状態に応じた予約があれば更新します.
    /// </summary>
    private void UpdateReserve()
    {
        // The next step runs only once all three animations have finished.
        if (!IsFinished())
        {
            return;
        }

        switch (m_status)
        {
            case Status.Close:
                UpdateOpen(m_reservedAge);
                break;

            case Status.Open:
                UpdateClose();
                break;
        }
    }

    /// <summary>
    /// 開く予約状態を更新または開始します.
    /// </summary>
    /// <param name="a_age">Age.</param>
    private void UpdateOpen(AgeType a_age)
    {
        if (!isReady)
        {
            return;
        }

        if (!m_openingReserve)
        {
            return;
        }

        if (m_ageSprite != null)
        {
            m_ageSprite.spriteName = GetAgeFile(a_age);
        }

        if (m_ageBase != null)
        {
            // isFinished is cleared before the tween starts and set again by its finish callback,
            // which holds back the next reservation until then.
            isFinished = false;
            m_ageBase.PlayForward();
            m_ageBase.SetOnFinished(() => 
                { 
                    isFinished = true; 
                });
        }

        if (m_womanSet != null)
        {
            m_womanSet.Open(a_age);
        }

        if (m_manSet != null)
        {
            m_manSet.Open(a_age);
        }

        // Status flips at once, so the next reservation applied is the opposite one.
        m_openingReserve = false;
        m_status = Status.Open;
    }

    /// <summary>
    /// 閉じる予約状態を更新または終了します.
    /// </summary>
    private void UpdateClose()
    {
        if (!isReady)
        {
            return;
        }

        if (!m_closingReserve)
        {
            return;
        }
        
        if (m_ageBase != null)
        {
            isFinished = false;
            m_ageBase.PlayReverse();
            m_ageBase.SetOnFinished(() => 
                { 
                    isFinished = true; 
                });
        }

        if (m_womanSet != null)
        {
            m_womanSet.Close();
        }

        if (m_manSet != null)
        {
            m_manSet.Close();
        }
        
        m_closingReserve = false;
        m_status = Status.Close;
    }

    /// <summary>
    /// 演出が終わったかどうかを取得します.
    /// </summary>
    /// <returns></returns>
    private bool IsFinished()
    {
        // Sets that were not found are left out, so only found sets can turn the result false.
        bool t_flag = isFinished;

        if (m_womanSet != null)
        {
            t_flag &= m_womanSet.isFinished;
        }

        if (m_manSet != null)
        {
            t_flag &= m_manSet.isFinished;
        }

        return t_flag;
    }

    /// <summary>
    /// 年代情報を取得します.
    /// </summary>
    /// <returns>The age file.</returns>
    /// <param name="a_age">A age.</param>
    private static string GetAgeFile(AgeType a_age)
    {
        switch (a_age)
        {
            case AgeType.Present:
                return "other_013";

            case AgeType.Past:
                return "other_014";

            case AgeType.Future:
                return "other_015";

            default:
                return "other_013";
        }
    }

    /// <summary>
    /// 状態.
    /// </summary>
    private enum Status
    {
        Close,
        Open,
    }
}
