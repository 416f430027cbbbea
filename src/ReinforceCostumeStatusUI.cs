/*
 * Shows a costume's HP, defense and grade before and after reinforcement side by side. It reads
 * StaticGameVarbs.SelectItem as the before item and StaticGameVarbs.EnhancedItem as the after
 * item. Awake finds the eight widgets, and Initialize fills them only if every lookup succeeded.
 */
using UnityEngine;

public class ReinforceCostumeStatusUI : MonoBehaviour
{
    private class StatusUI
    {
        public GarbezaUIText   m_hpText;
        public GarbezaUIText   m_defenseText;
        public GarbezaUIText   m_gradeText;
        public UISprite     m_gradeMaxSprite;
    }

    private bool        m_isCanInitialize;
    private StatusUI    m_beforeStatusUI    = new StatusUI();
    private StatusUI    m_afterStatusUI     = new StatusUI();

    void Awake ()
    {
        // The path names must match the hierarchy exactly, including the full-width last character
        // of each "Nuｍ" segment.
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "HPAll/HPBeforeAll/Nuｍ", out m_beforeStatusUI.m_hpText))     { return; }
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "HPAll/HPAfterAll/Nuｍ", out m_afterStatusUI.m_hpText))      { return; }

        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "DefenseAll/DefenseBeforeAll/Nuｍ", out m_beforeStatusUI.m_defenseText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "DefenseAll/DefenseAfterAll/Nuｍ", out m_afterStatusUI.m_defenseText)) { return; }

        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "GradeAll/GradeBeforeAll/Nuｍ", out m_beforeStatusUI.m_gradeText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "GradeAll/GradeBeforeAll/MAX", out m_beforeStatusUI.m_gradeMaxSprite)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "GradeAll/GradeAfterAll/Nuｍ", out m_afterStatusUI.m_gradeText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "GradeAll/GradeAfterAll/MAX", out m_afterStatusUI.m_gradeMaxSprite)) { return; }

        m_isCanInitialize = true;
    }

    public void Initialize()
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Start Initialize " );
            return;
        }

        CostumeData beforeCostume = StaticGameVarbs.SelectItem.Costume;
        CostumeData afterCostume = StaticGameVarbs.EnhancedItem.Costume;

        m_beforeStatusUI.m_hpText.Text = string.Format("{0}", beforeCostume.FixHp());
        m_afterStatusUI.m_hpText.Text = string.Format("{0}", afterCostume.FixHp());
        // Only the after values get a comparison colour. The before values keep their prefab
        // colour.
        Utility.SetStatusTextColor(beforeCostume.FixHp(), afterCostume.FixHp(), m_afterStatusUI.m_hpText);

        m_beforeStatusUI.m_defenseText.Text = string.Format("{0}", beforeCostume.FixDefense());
        m_afterStatusUI.m_defenseText.Text = string.Format("{0}", afterCostume.FixDefense());
        Utility.SetStatusTextColor(beforeCostume.FixDefense(), afterCostume.FixDefense(), m_afterStatusUI.m_defenseText);

        // The before grade passes no base, so below max it is shown white. The after grade is
        // coloured against the before costume.
        SetGrade(beforeCostume, m_beforeStatusUI);
        SetGrade(afterCostume, m_afterStatusUI, beforeCostume);
    }

    private void SetGrade(CostumeData costumeData, StatusUI ui, CostumeData baseCostume = null)
    {
        // Luck is capped at MaxLuck before display. Example: Luck 60 with MaxLuck 50 shows "50" in
        // the max colour, and Luck 105 with MaxLuck 100 shows the MAX sprite.
        int costumeLuck = Mathf.Min(costumeData.Luck, costumeData.MaxLuck);

        if (costumeLuck >= 100)
        {
            ui.m_gradeMaxSprite.enabled = true;
            ui.m_gradeText.Text = string.Empty;
        }
        else
        {
            ui.m_gradeMaxSprite.enabled = false;
            ui.m_gradeText.Text = string.Format("{0}", costumeLuck);
            if (costumeLuck >= costumeData.MaxLuck)
            {
                ui.m_gradeText.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
            else if (baseCostume == null)
            {
                ui.m_gradeText.TextColor = Color.white;
            }
            else
            {
                // Compares the base costume's raw Luck with this costume's capped value.
                Utility.SetStatusTextColor(baseCostume.Luck, costumeLuck, ui.m_gradeText);
            }
        }
    }
}
