/*
 * Panel for one selectable character. Awake reads the slot number from the object's name, sets up
 * the name plate and the level/rarity sub-window, and binds the stat texts, icons and indicator
 * objects. UpdatePrmDisplay fills everything from a CharaStatusData and hides the attention text;
 * ResetPrmDisplay blanks it all and shows the attention text again. The small setters toggle
 * single parts and log an error when their target was never found.
 */
using System;
using UnityEngine;

public class SelectCharaUI : MonoBehaviour
{
	private NamePlateUI m_nameUI;

	private GarbezaUIText m_hpNum;

	private GarbezaUIText m_gradeNum;

	private UISprite m_gradeMaxSprite;

	private GarbezaUIText m_attackNum;

	private GarbezaUIText m_weaponAttackType;

	private GarbezaUIText m_defenceNum;

	private UITexture m_abilityIcon;

	private GarbezaUIText m_skillName;

	private CharaLevelRarityUI m_levelRarityUI;

	private GarbezaUIText m_attention;

	private GameObject m_indicatorObj;

	private GameObject m_DifficultyDarkObjs;

	private GarbezaUIText m_NotSelectText;

	private GameObject m_selectSortieObj;

	protected GarbezaSystemText sysText => Toolbox.Get<GarbezaSystemText>();

	private void Awake()
	{
		GameObject target = null;
		if (!Utility.FindChildNullCheck(base.gameObject.transform, "NamePlateAll", out target))
		{
			return;
		}
		m_nameUI = Utility.SetComponent<NamePlateUI>(target);
		// The object name must be two parts around one underscore, such as X_2, which gives slot
		// 2. int.Parse throws if the second part is not a number.
		string[] array = base.gameObject.name.Split('_');
		if (array.Length != 2)
		{
			Console.LogError("Select Chara Split Error");
			return;
		}
		int num = int.Parse(array[1]);
		m_nameUI.NumberIndex = num;
		m_nameUI.SetNumberUI(num);
		if (!Utility.FindChildNullCheck(base.gameObject.transform, "SubWindow", out target))
		{
			return;
		}
		m_levelRarityUI = Utility.SetComponent<CharaLevelRarityUI>(target);
		// Stops at the first missing child or component, leaving every later field null. The
		// setters that check for null then log instead of acting, while UpdatePrmDisplay and
		// ResetPrmDisplay do not check and rely on all of these fields.
		if (!Utility.FindChildAndComponentNullCheck(base.gameObject, "Attention", out m_attention) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/HPAll/HPNum", out m_hpNum) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/GradeAll/GradeNum", out m_gradeNum) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/GradeAll/GradeMax", out m_gradeMaxSprite) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/AttackAll/AttackNum", out m_attackNum) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/AttackTypeAll/AttackTypeLb", out m_weaponAttackType) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/DefenceAll/DefenceNum", out m_defenceNum) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/AbilityAll/AbilityIcon", out m_abilityIcon) || !Utility.FindChildAndComponentNullCheck(base.gameObject, "TextAll/SkillAll/SkillName", out m_skillName) || !Utility.FindChildNullCheck(base.gameObject.transform, "IndicatorSprite", out m_indicatorObj) || !Utility.FindChildNullCheck(base.gameObject.transform, "SelectAll", out m_selectSortieObj))
		{
			return;
		}
		// DarkAll is optional; when it is present, its TextAll/Text label is bound for
		// SetNotSelectText.
		Utility.FindChildNullCheckThrough(base.gameObject.transform, "DarkAll", out m_DifficultyDarkObjs);
		// Attention starts hidden unless DarkAll exists but lacks its text label.
		if (!(m_DifficultyDarkObjs != null) || Utility.FindChildAndComponentNullCheck(m_DifficultyDarkObjs, "TextAll/Text", out m_NotSelectText))
		{
			m_attention.gameObject.SetActive(value: false);
		}
	}

	public void SetGradeMaxSpriteEnable(bool tf)
	{
		if (m_gradeMaxSprite == null)
		{
			Console.LogError("SetGradeMaxSpriteEnable null Error");
		}
		else
		{
			m_gradeMaxSprite.enabled = tf;
		}
	}

	public void SetIndicatorObjActive(bool tf)
	{
		if (m_indicatorObj == null)
		{
			Console.LogError("SetIndicatorObjActive null Error");
		}
		else
		{
			m_indicatorObj.SetActive(tf);
		}
	}

	public void SetSelectSortieObjActive(bool tf)
	{
		if (m_selectSortieObj == null)
		{
			Console.LogError("SetSelectSortieObjActive null Error");
		}
		else
		{
			m_selectSortieObj.SetActive(tf);
		}
	}

	/// <summary>
	/// Unlike the setters above, a missing DarkAll is silently ignored, since Awake treats it as
	/// optional.
	/// </summary>
	public void SetDifficultyDarkObjsActive(bool tf)
	{
		if (!(m_DifficultyDarkObjs == null))
		{
			m_DifficultyDarkObjs.SetActive(tf);
		}
	}

	public void SetNotSelectText(string text)
	{
		if (!(m_NotSelectText == null))
		{
			m_NotSelectText.Text = text;
		}
	}

	public bool GetIndicatorObjActiveInHierarchy()
	{
		if (m_indicatorObj == null)
		{
			Console.LogError("GetIndicatorObjActiveInHierarchy null Error");
			return false;
		}
		return m_indicatorObj.activeInHierarchy;
	}

	public void SetAttentionActive(bool tf)
	{
		if (m_attention == null)
		{
			Console.LogError("SetAttentionActive null Error");
		}
		else
		{
			m_attention.gameObject.SetActive(tf);
		}
	}

	public bool GetAttentionObjActiveInHierarchy()
	{
		if (m_attention == null)
		{
			Console.LogError("SetAttentionActive null Error");
			return false;
		}
		return m_attention.gameObject.activeInHierarchy;
	}

	public void SetAttentionText(string text)
	{
		if (m_attention == null)
		{
			Console.LogError("SetAttentionActive null Error");
		}
		else
		{
			m_attention.Text = text;
		}
	}

	public void UpdatePrmDisplay(CharaStatusData data)
	{
		m_hpNum.Text = data.Chara.NowHp.ToString();
		m_attackNum.Text = data.Chara.NowAttack.ToString();
		m_weaponAttackType.Text = WeaponData.GetAttackType(data.Weapon.AttackType);
		m_defenceNum.Text = data.Chara.NowDefense.ToString();
		m_skillName.Text = data.Skill.Name;
		m_nameUI.UpdatePrmDisplay(data.Chara.Name);
		// A grade of 200 or more shows the max sprite in place of the number.
		if (data.Grade >= 200)
		{
			m_gradeMaxSprite.enabled = true;
			m_gradeNum.Text = string.Empty;
		}
		else
		{
			m_gradeMaxSprite.enabled = false;
			m_gradeNum.Text = $"{data.Grade}";
			// Below 200, the number turns LEVEL_MAX_COLOR once it reaches the weapon's MaxLuck
			// plus the costume's MaxLuck. With 50 and 40, grade 95 is coloured and grade 80 stays
			// white.
			if (data.Grade >= data.Weapon.MaxLuck + data.Costume.MaxLuck)
			{
				m_gradeNum.TextColor = GameConst.LEVEL_MAX_COLOR;
			}
			else
			{
				m_gradeNum.TextColor = Color.white;
			}
		}
		// An empty icon name clears the texture; otherwise the texture is read from
		// IconCacheLoader.AllCacheDict under that name.
		if (!string.IsNullOrEmpty(data.Costume.Ability.IconName))
		{
			m_abilityIcon.mainTexture = IconCacheLoader.AllCacheDict[data.Costume.Ability.IconName];
		}
		else
		{
			m_abilityIcon.mainTexture = null;
		}
		m_levelRarityUI.SetLevel(data.Chara.Level);
		m_levelRarityUI.SetWeaponRarity(data.Weapon.Rarity, data.Weapon.EvoRank);
		m_levelRarityUI.SetCostumeRarity(data.Costume.Rarity, data.Costume.EvoRank);
		// Attention is hidden once real data is shown, and ResetPrmDisplay shows it again.
		m_attention.gameObject.SetActive(value: false);
	}

	public void ResetPrmDisplay()
	{
		string text = string.Empty;
		m_nameUI.ResetPrmDisplay();
		m_hpNum.Text = text;
		m_attackNum.Text = text;
		m_weaponAttackType.Text = text;
		m_defenceNum.Text = text;
		m_skillName.Text = text;
		m_abilityIcon.mainTexture = null;
		m_gradeMaxSprite.enabled = false;
		m_gradeNum.gameObject.gameObject.SetActive(value: true);
		m_gradeNum.Text = text;
		// Zero level and zero rarities make CharaLevelRarityUI blank those labels.
		m_levelRarityUI.SetLevel(0);
		m_levelRarityUI.SetWeaponRarity(0, 0);
		m_levelRarityUI.SetCostumeRarity(0, 0);
		m_attention.gameObject.SetActive(value: true);
	}
}
