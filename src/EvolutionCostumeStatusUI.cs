/*
 * Fills a before/after comparison of a costume's HP, defense, ability and grade for an evolution
 * screen. Awake finds every label, icon and sprite under the CostumeStatus hierarchy and stores
 * them in two StatusUI holders, one per column. It marks the component ready only when all lookups
 * succeed. Initialize must run after Awake. It reads the selected costume and the optional
 * evolution target from StaticGameVarbs and writes each stat to both columns through SetAbilityUI
 * and SetGradeUI, blanking the after column when there is no target.
 */
using UnityEngine;

public class EvolutionCostumeStatusUI : MonoBehaviour
{
	//----------------------------------------------------
	// 定数定義
	//----------------------------------------------------
	private const int MaxGrade = 100;


	//----------------------------------------------------
	// メンバ変数
	//----------------------------------------------------
	private bool m_isCanInitialize = false;
	/// <summary>
	/// Widgets for the column showing the currently selected costume; they stay null until Awake
	/// finds them.
	/// </summary>
	private StatusUI m_beforeStatusUI = new StatusUI();
	private StatusUI m_afterStatusUI = new StatusUI();
	/// <summary>
	/// Groups the widgets of one column so SetAbilityUI and SetGradeUI can fill either side with
	/// the same code.
	/// </summary>
	private class StatusUI
	{
		public GarbezaUIText	m_hpText		= null;
		public GarbezaUIText	m_defenseText	= null;
		public GarbezaUIText	m_abilityText	= null;
		public UITexture	m_abilityIcon	= null;
		public GarbezaUIText	m_gradeText		= null;
		public GarbezaUIText	m_gradeSlash	= null;
		public GarbezaUIText	m_gradeMaxText	= null;
		public UISprite		m_gradeMaxSprite= null;
	}


	//----------------------------------------------------
	// 外部からのメソッド
	//----------------------------------------------------
	private void Awake()
	{
		// Reused as the parent of each stat group. Any failed lookup returns early and leaves
		// m_isCanInitialize false, so Initialize refuses to run.
		GameObject go = null;

		if( !Utility.FindChildNullCheck(transform, "CostumeStatus/HPAll", out go)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "HPBefore", out m_beforeStatusUI.m_hpText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "HPAfter", out m_afterStatusUI.m_hpText)) return;

		if( !Utility.FindChildNullCheck(transform, "CostumeStatus/DefenseAll", out go)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "DefenseBefore", out m_beforeStatusUI.m_defenseText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "DefenseAfter", out m_afterStatusUI.m_defenseText)) return;

		if( !Utility.FindChildNullCheck(transform, "CostumeStatus/AbilityAll", out go)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "AbilityIconBefore", out m_beforeStatusUI.m_abilityIcon)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "AbilityIconAfter", out m_afterStatusUI.m_abilityIcon)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "AbilityBefore", out m_beforeStatusUI.m_abilityText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "AbilityAfter", out m_afterStatusUI.m_abilityText)) return;

		// Both columns' grade widgets sit under one parent, so go is looked up once and searched
		// eight times.
		if( !Utility.FindChildNullCheck(transform, "CostumeStatus/Grade", out go)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "GradeBefore", out m_beforeStatusUI.m_gradeText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "SlashBefore", out m_beforeStatusUI.m_gradeSlash)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "GradeMaxValueBefore", out m_beforeStatusUI.m_gradeMaxText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "MaxBefore", out m_beforeStatusUI.m_gradeMaxSprite)) return;

		if( !Utility.FindChildAndComponentNullCheck(go, "GradeAfter", out m_afterStatusUI.m_gradeText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "SlashAfter", out m_afterStatusUI.m_gradeSlash)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "GradeMaxValueAfter", out m_afterStatusUI.m_gradeMaxText)) return;
		if( !Utility.FindChildAndComponentNullCheck(go, "MaxAfter", out m_afterStatusUI.m_gradeMaxSprite)) return;

		// Reached only when every lookup above succeeded.
		m_isCanInitialize = true;
	}

	public void Initialize()
	{
		// Guards against a failed Awake, where some widget fields are still null.
		if( !m_isCanInitialize)
		{
			Console.LogError("Not Start Initialize ", true);
			return;
		}

		// The selected costume is dereferenced below without a null check, so SelectItem must
		// carry a costume; the evolution target may be absent.
		CostumeData beforeCostumeData = StaticGameVarbs.SelectItem.Costume;
		CostumeData afterCostumeData = (StaticGameVarbs.EvolutionItem != null ? StaticGameVarbs.EvolutionItem.Costume : null);

		// HPのセット
		int beforeHp	= beforeCostumeData.FixHp();
		m_beforeStatusUI.m_hpText.Text = string.Format( "{0}", beforeHp);
	
		if( afterCostumeData != null)
		{
			int afterHp = afterCostumeData.FixHp();
			m_afterStatusUI.m_hpText.Text = string.Format( "{0}", afterHp);
			// Hands both values to the helper so it can colour the after HP against the before HP.
			Utility.SetStatusTextColor<int>( beforeHp, afterHp, m_afterStatusUI.m_hpText);
		}
		else
		{
			m_afterStatusUI.m_hpText.Text = string.Empty;
		}

		// Defenseのセット
		int beforeDefense	= beforeCostumeData.FixDefense();
		m_beforeStatusUI.m_defenseText.Text = string.Format( "{0}", beforeDefense);
		if( afterCostumeData != null)
		{
			int afterDefense = afterCostumeData.FixDefense();
			m_afterStatusUI.m_defenseText.Text = string.Format( "{0}", afterDefense);
			Utility.SetStatusTextColor<int>( beforeDefense, afterDefense, m_afterStatusUI.m_defenseText);
		}
		else
		{
			m_afterStatusUI.m_defenseText.Text = string.Empty;
		}

		// 特技のセット
		SetAbilityUI( beforeCostumeData, m_beforeStatusUI);
		if( afterCostumeData != null)
		{
			SetAbilityUI( afterCostumeData, m_afterStatusUI);
		}
		else
		{
			m_afterStatusUI.m_abilityText.Text = string.Empty;
			m_afterStatusUI.m_abilityIcon.mainTexture = null;
		}

		// Gradeのセットと色付け
		SetGradeUI( beforeCostumeData.Luck, beforeCostumeData.MaxLuck, false, m_beforeStatusUI);
		if( afterCostumeData != null)
		{
			// Highlights the after cap when evolution raises it; e.g. MaxLuck 20 before and 30
			// after gives true, and the cap text turns STATUS_UP_COLOR.
			bool isGradeMaxLimitUp = afterCostumeData.MaxLuck > beforeCostumeData.MaxLuck;
			SetGradeUI( afterCostumeData.Luck, afterCostumeData.MaxLuck, isGradeMaxLimitUp, m_afterStatusUI);
		}
		else
		{
			// With no target, grade 0 and cap 0 take the normal branch: both texts read 0, and
			// since 0 >= 0 the grade is coloured LEVEL_MAX_COLOR.
			SetGradeUI( 0, 0, false, m_afterStatusUI);
		}
	}

	private void SetGradeUI( int grade, int gradeMax, bool isGradeMaxLimitUp, StatusUI ui)
	{
		// At or above MaxGrade the texts are only faded to alpha 0, not rewritten, so they keep
		// whatever values they last held.
		if( grade >= MaxGrade)
		{
			ui.m_gradeMaxSprite.enabled = true;
			ui.m_gradeText.TextAlpha = 0f;
			ui.m_gradeSlash.TextAlpha = 0f;
			ui.m_gradeMaxText.TextAlpha = 0f;
		}
		else
		{
			ui.m_gradeMaxSprite.enabled = false;
			ui.m_gradeText.TextAlpha = 1f;
			ui.m_gradeSlash.TextAlpha = 1f;
			ui.m_gradeMaxText.TextAlpha = 1f;
			ui.m_gradeMaxText.Text = string.Format( "{0}", gradeMax);
			ui.m_gradeMaxText.TextColor = ( isGradeMaxLimitUp ? GameConst.STATUS_UP_COLOR : Color.white);
			// Reaching the costume's own cap colours the value; e.g. grade 45 with cap 45 uses
			// LEVEL_MAX_COLOR, while grade 30 with cap 45 stays white.
			if( grade >= gradeMax)
			{
				ui.m_gradeText.Text = string.Format( "{0}", grade);
				ui.m_gradeText.TextColor = GameConst.LEVEL_MAX_COLOR;
			}
			else
			{
				ui.m_gradeText.Text = string.Format( "{0}", grade);
				ui.m_gradeText.TextColor = Color.white;
			}
		}
	}

	private void SetAbilityUI( CostumeData costumeData, StatusUI ui)
	{
		string abilityIconname = costumeData.Ability.IconName;

		if( !string.IsNullOrEmpty( abilityIconname))
		{
			Texture2D texture = null;
			// Icons come only from the preloaded IconCacheLoader cache. On a miss the error is
			// logged and the icon keeps its previous texture.
			if( IconCacheLoader.AllCacheDict.TryGetValue( abilityIconname, out texture))
			{		
				ui.m_abilityIcon.mainTexture = texture;
			}
			else
			{
				Console.LogError("Not IconCacheLoader.AllCacheDict key = " + abilityIconname, true);
			}
		}
		else
		{
			ui.m_abilityIcon.mainTexture = null;
		}

		// The ability name is written whatever happened to the icon.
		ui.m_abilityText.Text = costumeData.Ability.Name;
	}
}
