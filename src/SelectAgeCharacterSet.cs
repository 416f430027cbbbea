using UnityEngine;

/// <summary>
/// キャラクター単位のセット.
/// </summary>
public class SelectAgeCharacterSet : MonoBehaviour {
    private const string NamePath = "CharacterNameAll/Name";
    private const string TextPath = "TextAll/Text";

    private TweenPosition m_tween;
    private UISprite m_name;
    private GarbezaUIText m_text;
    private bool m_isReady = false;

    /// <summary>
    /// Gets or sets the gender.
    /// </summary>
    /// <value>The gender.</value>
    public GenderType gender { private get; set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="SelectAgeCharacterSet"/> is finished.
    /// </summary>
    /// <value><c>true</c> if is finished; otherwise, <c>false</c>.</value>
    public bool isFinished { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="SelectAgeCharacterSet"/> is ready.
    /// </summary>
    /// <value><c>true</c> if is ready; otherwise, <c>false</c>.</value>
    public bool isReady
    {
        get
        {
            return m_isReady;
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Starts as finished so the front parts can open before any tween has run.
        isFinished = true;
        Utility.ComponentNullCheck(gameObject, out m_tween);
        Utility.FindChildAndComponentNullCheck(gameObject, NamePath, out m_name);
        Utility.FindChildAndComponentNullCheck(gameObject, TextPath, out m_text);
        m_isReady = true;
    }

    /// <summary>
    /// Open the specified a_age.
    /// </summary>
    /// <param name="a_age">A age.</param>
    public void Open(AgeType a_age)
    {
        if (m_name != null)
        {
            m_name.spriteName = GetNameFile(gender, a_age);
        }

        if (m_text != null)
        {
            m_text.SystemID = GetTextId(gender, a_age);
            m_text.UpdateParam(false);
        }

        if (m_tween != null)
        {
            // isFinished stays true when there is no tween, so a missing tween never blocks the
            // front parts.
            isFinished = false;
            m_tween.PlayForward();
            // The finish handler is set after PlayForward so isFinished goes back to true when
            // this run of the tween ends.
            m_tween.SetOnFinished(() =>
                {
                    isFinished = true;
                });
        }
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        if (m_tween != null)
        {
            isFinished = false;
            m_tween.PlayReverse();
            m_tween.SetOnFinished(() =>
                {
                    isFinished = true;
                });
        }
    }

    /// <summary>
    /// Gets the name file.
    /// </summary>
    /// <returns>The name file.</returns>
    /// <param name="a_gender">A gender.</param>
    /// <param name="a_age">A age.</param>
    private static string GetNameFile(GenderType a_gender, AgeType a_age)
    {
        // Example: a female character with Past gives "cha_f_002_n"; {1:000} pads the number to
        // three digits.
        return string.Format("cha_{0}_{1:000}_n", GetGenderCharacter(a_gender), GetAgeNumber(a_age));
    }

    /// <summary>
    /// テキストIDを取得します.
    /// </summary>
    /// <returns>The text identifier.</returns>
    /// <param name="a_gender">A gender.</param>
    /// <param name="a_age">A age.</param>
    private static string GetTextId(GenderType a_gender, AgeType a_age)
    {
        // Female adds 0 and male 3, then the age offset, then 7. Example: male with Future gives
        // 3+2+7 = 12, "Start_SelectAge012".
        return string.Format("Start_SelectAge{0:000}", GetGenderTextNumber(a_gender) + GetAgeTextNumber(a_age) + 7);
    }

    /// <summary>
    /// Gets the gender character.
    /// </summary>
    /// <returns>The gender character.</returns>
    /// <param name="a_gender">A gender.</param>
    private static char GetGenderCharacter(GenderType a_gender)
    {
        return (a_gender == GenderType.Female) ? 'f' : 'm';
    }

    /// <summary>
    /// Gets the gender of the text number.
    /// </summary>
    /// <returns>The gender text number.</returns>
    /// <param name="a_gender">A gender.</param>
    private static int GetGenderTextNumber(GenderType a_gender)
    {
        return (a_gender == GenderType.Female) ? 0 : 3;
    }

    /// <summary>
    /// Gets the age number.
    /// </summary>
    /// <returns>The age number.</returns>
    /// <param name="a_age">A age.</param>
    private static int GetAgeNumber(AgeType a_age)
    {
        switch (a_age)
        {
            case AgeType.Present:
                return 1;

            case AgeType.Past:
                return 2;

            case AgeType.Future:
                return 3;

            // Unlisted ages map to 0 here and to 0 in the text number, where 0 is also Past's
            // number.
            default:
                return 0;
        }
    }

    /// <summary>
    /// Gets the age text number.
    /// </summary>
    /// <returns>The age text number.</returns>
    /// <param name="a_age">A age.</param>
    private static int GetAgeTextNumber(AgeType a_age)
    {
        switch (a_age)
        {
            case AgeType.Present:
                return 1;

            case AgeType.Past:
                return 0;

            case AgeType.Future:
                return 2;

            default:
                return 0;
        }
    }
}
