/*
 * Fills a before/after comparison of attack and grade for the weapon being reinforced, reading
 * StaticGameVarbs.SelectItem as the before value and StaticGameVarbs.EnhancedItem as the after
 * value. Awake looks up the six widgets and marks the component ready only if all of them are
 * found. Initialize then writes both columns and colours the after values by their change from the
 * before values.
 */
using UnityEngine;

//! インベントリ内のキャラステータスUI
public class ReinforceWeaponStatusUI : MonoBehaviour
{
    bool m_isCanInitialize = false;

    StatusUI m_beforeStatusUI = new StatusUI();
    StatusUI m_afterStatusUI = new StatusUI();

    class StatusUI
    {
        public GarbezaUIText m_attackText;
        public GarbezaUIText m_gradeText;
        public UISprite m_gradeMaxSprite;
    }

    void Awake()
    {
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "AttackAll/AttackBeforeAll/Nuｍ", out m_beforeStatusUI.m_attackText)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "AttackAll/AttackAfterAll/Nuｍ", out m_afterStatusUI.m_attackText)) return;

        if (!Utility.FindChildAndComponentNullCheck(gameObject, "GradeAll/GradeBeforeAll/Nuｍ", out m_beforeStatusUI.m_gradeText)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "GradeAll/GradeBeforeAll/MAX", out m_beforeStatusUI.m_gradeMaxSprite)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "GradeAll/GradeAfterAll/Nuｍ", out m_afterStatusUI.m_gradeText)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "GradeAll/GradeAfterAll/MAX", out m_afterStatusUI.m_gradeMaxSprite)) return;

        m_isCanInitialize = true;
    }

    public void Initialize()
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        WeaponData bef = StaticGameVarbs.SelectItem.Weapon;
        WeaponData af = StaticGameVarbs.EnhancedItem.Weapon;

        m_beforeStatusUI.m_attackText.Text = string.Format("{0}", bef.FixAttack());
        m_afterStatusUI.m_attackText.Text = string.Format("{0}", af.FixAttack());

        // Only the after attack is coloured, according to its change from the before attack.
        Utility.SetStatusTextColor(bef.FixAttack(), af.FixAttack(), m_afterStatusUI.m_attackText);

        SetGrade(bef, m_beforeStatusUI);
        // Passing bef as the base weapon makes the after grade coloured by its change, while the
        // before column gets no base weapon.
        SetGrade(af, m_afterStatusUI, bef);
    }

    void SetGrade(WeaponData weaponData, StatusUI ui, WeaponData baseWeapon = null)
    {
        // Luck is clamped to MaxLuck before display; for example, Luck 90 with MaxLuck 70 shows 70
        // in the max colour.
        int grade = Mathf.Min(weaponData.Luck, weaponData.MaxLuck);
        
        if (grade >= 100)
        {
            ui.m_gradeMaxSprite.enabled = true;
            ui.m_gradeText.Text = string.Empty;
        }
        else
        {
            ui.m_gradeMaxSprite.enabled = false;
            ui.m_gradeText.Text = string.Format("{0}", grade);

            // At the cap the max colour wins; otherwise the before column is reset to white, and
            // the after column is coloured against the before weapon's unclamped Luck.
            if (grade >= weaponData.MaxLuck)
            {
                ui.m_gradeText.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
            else if (baseWeapon == null)
            {
                ui.m_gradeText.TextColor = Color.white;
            }
            else
            {
                Utility.SetStatusTextColor(baseWeapon.Luck, grade, ui.m_gradeText);
            }
        }
    }
}
