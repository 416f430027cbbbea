/*
 * Base class for experience displays. A subclass calls InitializeBaseParameter to bind the EXPBar
 * sprite and the EXPNum text, then uses the setters to write formatted experience text and set the
 * bar fill.
 */
using UnityEngine;

public class BaseExpUI : MonoBehaviour
{
	protected UISprite m_expBar;

	protected GarbezaUIText m_expText;

	protected GarbezaSystemText SystemText => Toolbox.Get<GarbezaSystemText>();

	/// <summary>
	/// Returns false at the first missing child or component; any field left null makes the
	/// matching setter below do nothing.
	/// </summary>
	protected bool InitializeBaseParameter()
	{
		GameObject target = null;
		if (!Utility.FindChildNullCheck(base.transform, "EXPBar", out target) || !Utility.ComponentNullCheck(target, out m_expBar))
		{
			return false;
		}
		GameObject target2 = null;
		if (!Utility.FindChildNullCheck(base.transform, "EXPNum", out target2) || !Utility.ComponentNullCheck(target2, out m_expText))
		{
			return false;
		}
		return true;
	}

	protected void SetExpText(int currentExp, int targetExp)
	{
		if (m_expText != null)
		{
			m_expText.Text = string.Format(SystemText.GetText("txt_sys_0011"), currentExp, targetExp);
		}
	}

	protected void SetMaxLvExpText(int currentExp)
	{
		if (m_expText != null)
		{
			m_expText.Text = string.Format(SystemText.GetText("txt_sys_0012"), currentExp);
		}
	}

	protected void SetExpBer(int currentExp, int currentLvExp, int nextLvExp)
	{
		if (m_expBar != null)
		{
			// Fill is the progress within the current level: exp 150 between bounds 100 and 200
			// gives 50/100 = 0.5. Equal bounds divide by zero in float, which gives infinity or
			// NaN rather than throwing.
			m_expBar.fillAmount = (float)(currentExp - currentLvExp) / (float)(nextLvExp - currentLvExp);
		}
	}
}
