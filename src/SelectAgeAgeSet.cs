using UnityEngine;

/// <summary>
/// 年代ごとのセット.
/// </summary>
public class SelectAgeAgeSet : MonoBehaviour {
    private const string Texture01Path = "2DPlayer_01";
    private const string Texture02Path = "2DPlayer_02";
    private const string Locater01Path = "3DPlayer_01";
    private const string Locater02Path = "3DPlayer_02";
    private const string IndicatorPath = "/IndicatorSprite";

    /// <summary>
    /// Two slots each; an index of 2 or more returns null from the getters, while a negative index
    /// throws.
    /// </summary>
    private GameObject[] m_locater = new GameObject[2];
    private UITexture[] m_texture = new UITexture[2];

    /// <summary>
    /// Gets or sets the age.
    /// </summary>
    /// <value>The age.</value>
    public AgeType age { private get; set; }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Children not found leave their slot null.
        Utility.FindChildAndComponentNullCheck(gameObject, Texture01Path, out m_texture[0]);
        Utility.FindChildAndComponentNullCheck(gameObject, Texture02Path, out m_texture[1]);
        Utility.FindChildNullCheck(transform, Locater01Path, out m_locater[0]);
        Utility.FindChildNullCheck(transform, Locater02Path, out m_locater[1]);
    }

    /// <summary>
    /// Gets the locater.
    /// </summary>
    /// <returns>The locater.</returns>
    /// <param name="a_index">A index.</param>
    public GameObject GetLocater(int a_index)
    {
        // Only the upper bound is checked.
        if (m_locater.Length <= a_index)
        {
            return null;
        }

        return m_locater[a_index];
    }

    /// <summary>
    /// Gets the texture.
    /// </summary>
    /// <returns>The texture.</returns>
    /// <param name="a_index">A index.</param>
    public UITexture GetTexture(int a_index)
    {
        if (m_texture.Length <= a_index)
        {
            return null;
        }

        return m_texture[a_index];
    }

    /// <summary>
    /// Hides the indicator.
    /// </summary>
    public void HideIndicator()
    {
        GameObject t_gameObject;

        // Each indicator is looked up again on every call rather than cached, and is hidden only
        // if found.
        if (Utility.FindChildNullCheck(transform, Locater01Path + IndicatorPath, out t_gameObject))
        {
            t_gameObject.SetActive(false);
        }

        if (Utility.FindChildNullCheck(transform, Locater02Path + IndicatorPath, out t_gameObject))
        {
            t_gameObject.SetActive(false);
        }
    }
}
