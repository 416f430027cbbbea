/*
 * Each frame, redraws the stamina gauge, the "now/max" label and the recovery-time label from
 * StaticGameVarbs. Awake binds the three child widgets, and Update delegates to UpdateShowStamina.
 */
using UnityEngine;


/// <summary>
/// スタミナ
/// </summary>
public class CommonUserStaminaUI : MonoBehaviour {

    //スタミナ--------------------
    UISprite    m_StaminaSp;
    GarbezaUIText  m_StaminaLbl;
    GarbezaUIText  m_StaminaTimeLbl;
    //----------------------------

    /// <summary>
    /// スクリーンマネージャ
    /// </summary>
    protected GarbezaScreenManager ScreenManager
    {
        get
        {
            return Toolbox.Get<GarbezaScreenManager>();
        }
    }

    /// <summary>
    /// 文章管理データベースオブジェクト取得.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get
        {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    void Awake()
    {
        GameObject go = null;

        //スタミナ数値
        go = null;
        // If a child is missing, the lookup is skipped quietly; if a child exists but lacks the
        // component, Awake returns and the remaining lookups are not made.
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Num", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out m_StaminaLbl) == false)
            {
                return;
            }
        }
        //スタミナ回復時間
        go = null;
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Time", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out m_StaminaTimeLbl) == false)
            {
                return;
            }
        }
        //スタミナゲージ
        go = null;
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Gage", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out m_StaminaSp) == false)
            {
                return;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateShowStamina();
    }

    /// <summary>
    /// スタミナ更新
    /// </summary>
    void UpdateShowStamina()
    {
        // Nothing is drawn until MyStamina is set, because the recovery text below reads from it.
        if (StaticGameVarbs.MyStamina == null)
        {
            return;
        }

        //スタミナ
        int maxStamina = StaticGameVarbs.PlayerUserStatus.MaxStamina;
        int nowStamina = StaticGameVarbs.PlayerUserStatus.NowStamina;
        // Fill is the plain ratio: 30 of 60 gives 0.5, and stamina above the maximum gives a value
        // over 1.
        m_StaminaSp.fillAmount = (float)nowStamina / (float)maxStamina;
        
        if (nowStamina > maxStamina)
        {
            // Overflow stamina is wrapped in color markup, so 65 of 60 renders "[ffff00]65[-]/60"
            // with the first number in yellow.
            m_StaminaLbl.Text = string.Format("[ffff00]{0}[-]/{1}", nowStamina, maxStamina);
        }
        else
        {
            m_StaminaLbl.Text = string.Format("{0}/{1}", nowStamina, maxStamina);
        }

        //スタミナ時間
        if (nowStamina < maxStamina)
        {
            // Below the maximum, the label shows a prefix text followed by the countdown in white;
            // at or above the maximum it shows a full-stamina text in GameConst.STAMINA_MAX_COLOR.
            m_StaminaTimeLbl.Text = string.Format("{0} {1}", SystemText.GetText("StageSelect_14"), StaticGameVarbs.MyStamina.StaminaTimeText);
            m_StaminaTimeLbl.TextColor = Color.white;
        }
        else
        {
            m_StaminaTimeLbl.Text = SystemText.GetText("UserDetail_016");
            m_StaminaTimeLbl.TextColor = GameConst.STAMINA_MAX_COLOR;
        }
    }

}
