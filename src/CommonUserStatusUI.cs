/*
 * Fills the user tab's shared header with the player's name, era icon, level, experience gauge and
 * rank medal. Awake binds the child widgets, and the public ShowUpdateUserData redraws them from
 * StaticGameVarbs.PlayerUserStatus whenever it is called. Redrawing does nothing until Awake has
 * completed and the status has been loaded.
 */
using UnityEngine;

/// <summary>
/// ユーザータブの共通UI.
/// </summary>
public class CommonUserStatusUI : MonoBehaviour
{
    // ゲーム画面マネージャ取得処理
    protected GarbezaScreenManager ScreenManager
    {
        get
        {
            return Toolbox.Get<GarbezaScreenManager>();
        }
    }

    /// <summary>
    /// レベルボタン
    /// </summary>
    public GarbezaUIButton LevelBtn { get; private set; }
    //Ｓｐｒｉｔｅ------------------------------------------------- 
    UISprite    m_ExpSp;      //経験値ゲージ
    UISprite    m_MyAgeSp;    //自分の時代区分
    //-------------------------------------------------------------

    //テキスト----------------------------------------------------
    UILabel     m_NameLbl;        //名らべる
    //-------------------------------------------------------------
    ClassRankIconUI m_RankIcon; //ランクアイコン
    /// <summary>
    /// Set at the end of Awake; an early return on a child without its component leaves it false.
    /// </summary>
    private bool m_isCanInitialize = false; //初期化可能かどうか

    void Awake()
    {
        GameObject go = null;

        // レベルボタン取得用
        GarbezaUIButton level = null;

        //ユーザ名
        go = null;
        // A missing child is skipped without stopping Awake, but a child found without the
        // component ends Awake before the flag is set.
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Name", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out m_NameLbl) == false)
            {
                return;
            }
        }

        //時代アイコン
        go = null;
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Age", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out m_MyAgeSp) == false)
            {
                return;
            }
        }

        //レベル
        go = null;
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Rank", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out level) == false)
            {
                return;
            }
            // Exposed publicly so other code can use the level button.
            LevelBtn = level;
        }

        //経験値ゲージ
        go = null;
        if (Utility.FindChildNullCheck(this.gameObject.transform, "ExpAll/Gage", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out m_ExpSp) == false)
            {
                return;
            }
        }

        //ランクアイコン
        go = null;
        if (Utility.FindChildNullCheck(this.gameObject.transform, "ClasssRankAll", out go) == true)
        {
            // The rank icon widget is created under the ClasssRankAll child, and its object is
            // kept for SetClassRankData.
            m_RankIcon = ClassRankIconUI.CreateUI(go, null);
        }
        
        // Reached even when optional children were absent, because the lookups above return only
        // when a component is missing.
        m_isCanInitialize = true;
    }

    /// <summary>
    /// ユーザーステータスUIを更新
    /// </summary>
    public void ShowUpdateUserData()
    {
        // ユーザーステータスUIを更新できる状態では無い時、
        // また、プレイヤーユーザーステータスデータが取得できていない時、
        // 本処理を抜ける
        if (StaticGameVarbs.PlayerUserStatus == null
            || m_isCanInitialize == false)
        {
            // Both conditions are checked before any field is touched.
            return;
        }

        //ユーザー名表示
        ShowUpdateUserName();

        //自分の時代
        int Year = (int)StaticGameVarbs.PlayerUserStatus.MyAge;
        // MyAge is cast to int and zero-padded to two digits, so 3 selects the sprite
        // "userdata_era_03".
        m_MyAgeSp.spriteName = string.Format("userdata_era_{0:D2}", Year);

        //レベルセット
        LevelBtn.Text = StaticGameVarbs.PlayerUserStatus.Level.ToString();

        //経験値ゲージ
        int prevExp = StaticGameVarbs.PlayerUserStatus.PrevExp;
        // Progress is measured from the previous level threshold: PrevExp 100, NowExp 150 and
        // TargetExp 300 give 50 / 200 = 0.25 fill.
        int nowExp  = StaticGameVarbs.PlayerUserStatus.NowExp - prevExp;
        int targetExp = StaticGameVarbs.PlayerUserStatus.TargetExp - prevExp;
        // When the span is zero or negative, the gauge keeps its previous fill and no division by
        // zero occurs.
        if (0 < targetExp)
        {
            m_ExpSp.fillAmount = (float)nowExp / (float)targetExp;
        }
        // メダル
        m_RankIcon.SetClassRankData(StaticGameVarbs.PlayerUserStatus.MyBpRank);
    }

    /// <summary>
    /// ユーザー名を更新
    /// </summary>
    public void ShowUpdateUserName()
    {
        // Reads the status without a null check; ShowUpdateUserData calls it only after its own
        // null check.
        m_NameLbl.text = StaticGameVarbs.PlayerUserStatus.Name;
    }
}
