/*
 * Drives one character's panel on the result screen. Awake caches the child widgets and Reset
 * hides the effect sprites. PlayerStatusUpdate fills in the name, level and EXP, then starts a
 * LevelUpNumAnimation whose level-up and finish callbacks switch on the result level, the arrow
 * and the level-up and skill sprites. The caller then polls UpdateExpAnimation each frame until it
 * returns true, and can call PlayerLevelUpSkipAnim to jump the count to its end.
 * resultCharacterData must be set before PlayerStatusUpdate, and CharaSkillCheck reads both that
 * data and the running counter to pick which skill sequence follows the level-up sprite.
 */
using UnityEngine;
using System;

public class ResultCharacterLevelUpUI : MonoBehaviour
{
	private const string SkillGetAnimationPath			  = "SkillGetAnimation";
	private const string SkillGrowthAnimationPath		  = "SkillGrowthAnimation";
	private const string LevelUpAnimationPath					= "LvUPAnimation";
	private const string CharacterAllPath			  = "CharaAll";
	private const string CharacterIconPath			  = CharacterAllPath + "/Icon";
	private const string CharacterFrontAnimationPath	  = CharacterAllPath + "/FrontAnimation";
	private const string CharacterBackAnimationPath		  = CharacterAllPath + "/BackAnimation";
	private const string ParamaterAllPath			  = "PrmAll";
	private const string LevelAllPath					= ParamaterAllPath + "/LevelAll";
	private const string LevelNumberPath				 = LevelAllPath + "/LvNum";
	private const string LevelUpNumberPath				 = LevelAllPath + "/LvUPNum";
	private const string ArrowPath						 = LevelAllPath + "/UISprite";
	private const string ExpAllPath				  = ParamaterAllPath + "/EXPAll";
	private const string GagePath						= ExpAllPath + "/Gage";
	private const string ExpNumberPath					= ExpAllPath + "/EXPNum";
	private const string GetExpNumberPath			  = "EXPAll/EXP";
	private const string SortieMarkPath		  = "SortieMarkAnimation";
	private const string CharacterNamePath			  = "CharNameAll/Name";

	/// <summary>
	/// Which skill sprites follow the level-up sprite. The two combined values give the order in
	/// which the kinds were first met while scanning levels upward.
	/// </summary>
	enum GET_SKILL_TYPE
	{
		NONE,
		GET,
		GETANDGROWTH,
		GROWTH,
		GROWTHANDGET,
	}
	
	private ResultCharaData m_resultCharacterData			   = null;

	private LevelUpNumAnimation levelUpNumberAnimation = null;

	private GarbezaSsSpritePlayer	m_skillAnimation			= null;
	private GarbezaSsSpritePlayer	 m_skillGrowthAnimation	  = null;
	private GarbezaSsSpritePlayer	 m_levelAnimation			= null;
	private UITexture			  m_characterIcon			= null;
	private GarbezaSsSpritePlayer	 m_frontAnimation			= null;
	private GarbezaSsSpritePlayer	 m_backAnimation			= null;
	private GarbezaUIText			 m_levelText				= null;
	private GarbezaUIText			  m_resultLevelText			= null;
	private UISprite			   m_arrow					= null;
	private UISprite			m_expGage					= null;
	private GarbezaUIText				m_expText					= null;
	private GarbezaUIText			 m_getExpText				= null;
	private GarbezaUIText			 m_nameText					= null;

	/// <summary>
	/// True once the level-up callback at the final level has chained a skill sequence onto
	/// m_levelAnimation's finish. PlayerLevelUpSkipAnim reads it so it does not replace that
	/// handler with a second one.
	/// </summary>
	private bool				   m_isInFinishCallback		= false;

	private GarbezaSsSpritePlayer m_sortieMark					= null;

	public ResultCharaData resultCharacterData
	{
		get { return m_resultCharacterData; }
		set { m_resultCharacterData = value; }
	}
	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

	/// <summary>
	/// Resolves each widget by its child path under this object. Only Reset and SetCharaIcon check
	/// these fields for null; the other methods use them directly, so the prefab needs every path.
	/// </summary>
	void Awake()
	{
		Utility.FindChildAndComponentNullCheck(gameObject, SkillGetAnimationPath,		  out m_skillAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, SkillGrowthAnimationPath,	   out m_skillGrowthAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, LevelUpAnimationPath,		   out m_levelAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, CharacterIconPath,			  out m_characterIcon);
		Utility.FindChildAndComponentNullCheck(gameObject, CharacterFrontAnimationPath,	out m_frontAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, CharacterBackAnimationPath,	 out m_backAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, LevelNumberPath,				out m_levelText);
		Utility.FindChildAndComponentNullCheck(gameObject, LevelUpNumberPath,			  out m_resultLevelText);
		Utility.FindChildAndComponentNullCheck(gameObject, ArrowPath,					  out m_arrow);
		Utility.FindChildAndComponentNullCheck(gameObject, GagePath,					   out m_expGage);
		Utility.FindChildAndComponentNullCheck(gameObject, ExpNumberPath,				  out m_expText);
		Utility.FindChildAndComponentNullCheck(gameObject, GetExpNumberPath,			   out m_getExpText);
		Utility.FindChildAndComponentNullCheck(gameObject, SortieMarkPath,		out m_sortieMark);
		Utility.FindChildAndComponentNullCheck(gameObject, CharacterNamePath,			   out m_nameText);
	}

	/// <summary>
	/// Stops and hides every effect sprite, the result level and the arrow, so a reused panel
	/// starts from its pre-level-up look. Texts, icon and gauge are left for PlayerStatusUpdate to
	/// overwrite.
	/// </summary>
	public void Reset()
	{
		if(null != m_skillAnimation)
		{
			m_skillAnimation.Stop();
			m_skillAnimation.gameObject.SetActive(false);
		}
		if(null != m_skillGrowthAnimation)
		{
			m_skillGrowthAnimation.Stop();
			m_skillGrowthAnimation.gameObject.SetActive(false);
		}
		if(null != m_levelAnimation)
		{
			m_levelAnimation.Stop();
			m_levelAnimation.gameObject.SetActive(false);
		}
		if(null != m_frontAnimation)
		{
			m_frontAnimation.Stop();
			m_frontAnimation.gameObject.SetActive(false);
		}
		if(null != m_backAnimation)
		{
			m_backAnimation.Stop();
			m_backAnimation.gameObject.SetActive(false);
		}
		if(null != m_resultLevelText)
		{
			m_resultLevelText.gameObject.SetActive(false);
		}
		if(null != m_arrow)
		{
			m_arrow.gameObject.SetActive(false);
		}

		m_isInFinishCallback = false;
	}

	/// <summary>
	/// Looks up the icon texture in the shared cache by the character's IconName. If any piece is
	/// missing it returns early and leaves the icon as it was, without hiding it.
	/// </summary>
	public void SetCharaIcon()
	{
		if (StaticGameVarbs.CharaIconTexCache == null)
		{
			return;
		}
		if (m_resultCharacterData == null)
		{
			return;
		}
		if (m_characterIcon == null)
		{
			return;
		}

		string iconName = m_resultCharacterData.IconName;

		if ( !StaticGameVarbs.CharaIconTexCache.ContainsKey( iconName ) )
		{
			return;
		}

		m_characterIcon.mainTexture = StaticGameVarbs.CharaIconTexCache[ iconName ];
		m_characterIcon.gameObject.SetActive ( true );
	}

	/// <summary>
	/// TargetExpList holds EXP thresholds. Entries 0 and 1 bracket BaseExp at OldLv, the last two
	/// bracket LastExp at the final level, and a list of length n means n-2 level-ups. Example:
	/// OldLv 5 with {100,150,220,300} gives ResultLevel 7; BaseExp 120 gives a start fill of
	/// (120-100)/(150-100)=0.4, and LastExp 250 gives an end fill of (250-220)/(300-220)=0.375.
	/// </summary>
	public void PlayerStatusUpdate()
	{
		// An empty slot shows the placeholder level and EXP texts, blanks the name and gained EXP,
		// and stops the sortie mark.
		if(null == m_resultCharacterData)
		{
			m_nameText.Text = string.Empty;
			m_getExpText.Text = string.Empty;

			m_levelText.Text = SystemText.GetText("txt_result_010");
			m_expText.Text = SystemText.GetText("txt_result_011");
			m_sortieMark.Stop();
			return;
		}

		if (m_resultCharacterData.IsBattleMember )
		{
			m_sortieMark.Play(false, null);
		}
		else
		{
			m_sortieMark.Stop();
		}

		// Fewer than two thresholds cannot bracket any EXP value, so the panel stops here with the
		// name and levels not yet written.
		if(m_resultCharacterData.TargetExpList.Length < 2)
		{
			Console.LogError("UserId = " + m_resultCharacterData.User.UserID +
				"\nCharaName = " + m_resultCharacterData.Name +
				"\ntargetExpList Error !!", true);
			return;
		}

		m_nameText.Text = resultCharacterData.Name;

		int Level = m_resultCharacterData.OldLv;
		int ResultLevel = m_resultCharacterData.OldLv + m_resultCharacterData.TargetExpList.Length - 2;

		m_levelText.Text = Level.ToString();
		m_resultLevelText.Text = ResultLevel.ToString();
		// Hidden until the level-up callback or the finish callback shows it.
		m_resultLevelText.gameObject.SetActive(false);

		// Gained EXP is LastExp minus BaseExp, formatted into a system text.
		m_getExpText.Text = string.Format(SystemText.GetText("txt_result_009"), GetExp());

		int ExpBase = m_resultCharacterData.BaseExp;
		int ExpLast = m_resultCharacterData.LastExp;
		int ExpBaseNextBase = m_resultCharacterData.TargetExpList[0];
		int ExpBaseNext = m_resultCharacterData.TargetExpList[1];
		int ExpLastNextBase = m_resultCharacterData.TargetExpList[m_resultCharacterData.TargetExpList.Length - 2];
		int ExpLastNext = m_resultCharacterData.TargetExpList[m_resultCharacterData.TargetExpList.Length - 1];

		// 検証
		if (m_resultCharacterData.TargetExpList.Length < 2)
		{
			Console.LogWarning("UserId = " + m_resultCharacterData.User.UserID +
				"\nCharaName = " + m_resultCharacterData.Name +
				"m_resultCharacterData.TargetExpList.Length Errer !!!!", true);
			return;
		}
		// The bracket checks apply only when the final level is below CapMaxLv. When the count
		// ends at the cap, BaseExp and LastExp may fall outside their brackets.
		if (m_resultCharacterData.CapMaxLv != m_resultCharacterData.OldLv + m_resultCharacterData.TargetExpList.Length - 2)
		{
			if ((ExpBase < ExpBaseNextBase) || (ExpBase > ExpBaseNext))
			{
				Console.LogWarning("UserId = " + m_resultCharacterData.User.UserID +
					"\nCharaName = " + m_resultCharacterData.Name +
					"\nExpBase < ExpNextBase || ExpBase > ExpNext BaseExp Out of Range!!", true);
				return;
			}
			if ((ExpLast < ExpLastNextBase) || (ExpLast > ExpLastNext))
			{
				Console.LogWarning("UserId = " + m_resultCharacterData.User.UserID +
					"\nCharaName = " + m_resultCharacterData.Name +
					"\nExpLast < ExpLastNextBase || ExpLast > ExpLastNext LastExp Out of Range !!", true);
				return;
			}
		}

		// A character already at the cap gets a full gauge and the cap text, and no counter is
		// created for it.
		if(m_resultCharacterData.OldLv == m_resultCharacterData.CapMaxLv)
		{
			m_levelText.Text = Level.ToString();
			m_expText.Text = string.Format(SystemText.GetText("txt_sys_0012"), ExpBase);
			m_expGage.fillAmount = 1f;
			return;
		}

		LevelUpNumAnimation expData = new LevelUpNumAnimation();
		expData.NowLevel = Level;
		expData.OldLevel = Level;
		expData.MaxLevel = ResultLevel;
		expData.EndExpPrm = (float)(ExpLast - ExpLastNextBase) / (float)(ExpLastNext - ExpLastNextBase);
		expData.TargetExpList = m_resultCharacterData.TargetExpList;
		expData.NowExpPrm = (float)(ExpBase - ExpBaseNextBase) / (float)(ExpBaseNext - ExpBaseNextBase);
		expData.LastExp = ExpLast;
		expData.CapMaxLevel = m_resultCharacterData.CapMaxLv;

		// Called by the counter with its current state. It empties the gauge, shows the reached
		// level and the arrow, and swaps the skill sprite for the level-up sprite. Only at the
		// last level (NowLevel == MaxLevel) can a skill sequence be chained; otherwise the
		// level-up sprite plays between InFrame and LoopFrame.
		expData.LevelUpCallback = (LevelUpNumAnimation a_expData) =>
		{
			m_expGage.fillAmount = 0f;

			m_resultLevelText.Text = a_expData.NowLevel.ToString();
			m_resultLevelText.gameObject.SetActive(true);

			m_skillAnimation.gameObject.SetActive(false);
			m_levelAnimation.gameObject.SetActive(true);
			m_arrow.gameObject.SetActive(true);

			if (a_expData.NowLevel == a_expData.MaxLevel)
			{
				GET_SKILL_TYPE skillFlag = CharaSkillCheck();

				switch (skillFlag)
				{
				case GET_SKILL_TYPE.GET:
					m_levelAnimation.Play(false, () => { SkillAnimation(); });
					break;
				case GET_SKILL_TYPE.GROWTH:
					m_levelAnimation.Play(false, () => { SkillGrowthAnimation(); });
					break;
				case GET_SKILL_TYPE.GROWTHANDGET:
					m_levelAnimation.Play(false, () => { SkillGrowthAnimation(() => { m_skillGrowthAnimation.gameObject.SetActive(false); SkillAnimation(); }); });
					break;
				case GET_SKILL_TYPE.GETANDGROWTH:
					m_levelAnimation.Play(false, () => { SkillAnimation(() => { m_skillAnimation.gameObject.SetActive(false); SkillGrowthAnimation(); }); });
					break;
				}
				// When a skill sequence is chained, the flag tells PlayerLevelUpSkipAnim that the
				// level-up sprite already has its finish handler, and the plain loop below is
				// skipped.
				if(GET_SKILL_TYPE.NONE != skillFlag)
				{
					m_isInFinishCallback = true;
					PlaySe("Play_se_0103");
					return;
				}
			}

			m_isInFinishCallback = false;
			m_levelAnimation.Play(m_levelAnimation.InFrame, m_levelAnimation.LoopFrame, false);
			PlaySe("Play_se_0103");
		};

		// Sets the final gauge and EXP text. At or above the cap these are replaced by the cap
		// text and a full gauge. The result level and arrow appear only if at least one level was
		// gained.
		expData.FinishCallback = (LevelUpNumAnimation a_expData) =>
		{
			m_expGage.fillAmount = a_expData.EndExpPrm;
			m_expText.Text = a_expData.LastExp.ToString() + "/" + a_expData.NextExp.ToString();

			if (a_expData.NowLevel >= m_resultCharacterData.CapMaxLv)
			{
				m_expText.Text = string.Format(SystemText.GetText("txt_sys_0012"), a_expData.LastExp);
				m_expGage.fillAmount = 1f;
			}

			m_resultLevelText.Text = ResultLevel.ToString();
			if (ResultLevel != Level)
			{
				m_resultLevelText.gameObject.SetActive(true);
				m_arrow.gameObject.SetActive(true);
			}
		};

		// The starting level, EXP and fill written after Play are what the panel shows until the
		// first UpdateExpAnimation step.
		expData.Play();

		// Stored so UpdateExpAnimation, PlayerLevelUpSkipAnim and CharaSkillCheck can read the
		// counter's progress.
		levelUpNumberAnimation = expData;

		m_levelText.Text = Level.ToString();
		m_expText.Text = ExpBase.ToString() + "/" + ExpBaseNext.ToString();
		m_expGage.fillAmount = expData.NowExpPrm;
	}

	/// <summary>
	/// Returns true when there is no counter or it has stopped. Otherwise it advances one step with
	/// PrmUpdate, redraws the gauge and "now/next" text (or the cap text with a full gauge), and
	/// returns false, so the caller polls until true.
	/// </summary>
	public bool UpdateExpAnimation()
	{
		if(null == levelUpNumberAnimation)
		{
			return true;
		}

		if(!levelUpNumberAnimation.IsPlaying())
		{
			return true;
		}

		levelUpNumberAnimation.PrmUpdate();
		m_expGage.fillAmount = levelUpNumberAnimation.NowExpPrm;
		if (levelUpNumberAnimation.NowLevel >= m_resultCharacterData.CapMaxLv)
		{
			m_expText.Text = string.Format(SystemText.GetText("txt_sys_0012"), levelUpNumberAnimation.LastExp);
			m_expGage.fillAmount = 1f;
		}
		else
		{
			m_expText.Text = levelUpNumberAnimation.NowExp.ToString() + "/" + levelUpNumberAnimation.NextExp;
		}

		return false;
	}

	/// <summary>
	/// Reports false while a non-looping level-up sprite or either skill sprite is playing. A
	/// level-up sprite that has reached its loop counts as finished.
	/// </summary>
	public bool IsEndLevelUpAnimation()
	{
		bool isPlaying = true;
		if((!m_levelAnimation.IsLoop && m_levelAnimation.IsPlaying) || m_skillAnimation.IsPlaying || m_skillGrowthAnimation.IsPlaying == isPlaying)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Jumps the counter to its end with PrmSkipUpdate, then returns if no level was gained. If a
	/// non-looping level-up sprite is playing, its finish handler is replaced unless one is already
	/// chained. If it is looping, it plays out straight into the skill sequence. If nothing is
	/// playing, the level-up sprite starts with the skill chain or the plain loop.
	/// </summary>
	public void PlayerLevelUpSkipAnim()
	{
		if(null == m_resultCharacterData)
		{
			return;
		}
		if(null == levelUpNumberAnimation)
		{
			return;
		}

		levelUpNumberAnimation.PrmSkipUpdate();
		if (m_resultCharacterData.OldLv == levelUpNumberAnimation.NowLevel)
		{
			return;
		}

		if (m_levelAnimation.IsPlaying)
		{
			if(!m_levelAnimation.IsLoop)
			{
				if(!m_isInFinishCallback)
				{
					// The handler reruns CharaSkillCheck when the sprite ends. With NONE it does
					// nothing, so the sprite just stops.
					m_levelAnimation.Sprite.AnimationFinished = delegate( SsSprite sprite )
					{
						switch(CharaSkillCheck())
						{
						case GET_SKILL_TYPE.GET:
							m_levelAnimation.Out(() => { SkillAnimation(); });
							break;
						case GET_SKILL_TYPE.GROWTH:
							m_levelAnimation.Out(() => { SkillGrowthAnimation(); });
							break;
						case GET_SKILL_TYPE.GROWTHANDGET:
							m_levelAnimation.Out(() => { SkillGrowthAnimation(() => { m_skillGrowthAnimation.gameObject.SetActive(false); SkillAnimation(); }); });
							break;
						case GET_SKILL_TYPE.GETANDGROWTH:
							m_levelAnimation.Out(() => { SkillAnimation(() => { m_skillAnimation.gameObject.SetActive(false); SkillGrowthAnimation(); }); });
							break;
						}
					};
				}
			}
			else
			{
				// With NONE, no case matches and the level-up loop keeps running.
				switch(CharaSkillCheck())
				{
				case GET_SKILL_TYPE.GET:
					m_levelAnimation.Out(() => { SkillAnimation(); });
					break;
				case GET_SKILL_TYPE.GROWTH:
					m_levelAnimation.Out(() => { SkillGrowthAnimation(); });
					break;
				case GET_SKILL_TYPE.GROWTHANDGET:
					m_levelAnimation.Out(() => { SkillGrowthAnimation(() => { m_skillGrowthAnimation.gameObject.SetActive(false); SkillAnimation(); }); });
					break;
				case GET_SKILL_TYPE.GETANDGROWTH:
					m_levelAnimation.Out(() => { SkillAnimation(() => { m_skillAnimation.gameObject.SetActive(false); SkillGrowthAnimation(); }); });
					break;
				}
			}
		}
		else if (!m_skillAnimation.IsPlaying && !m_skillGrowthAnimation.IsPlaying)
		{
			PlaySe("Play_se_0103");
			switch(CharaSkillCheck())
			{
			case GET_SKILL_TYPE.GET:
				m_levelAnimation.Play(false, () => { SkillAnimation(); });
				break;
			case GET_SKILL_TYPE.GROWTH:
				m_levelAnimation.Play(false, () => { SkillGrowthAnimation(); });
				break;
			case GET_SKILL_TYPE.GROWTHANDGET:
				m_levelAnimation.Play(false, () => { SkillGrowthAnimation(() => { m_skillGrowthAnimation.gameObject.SetActive(false); SkillAnimation(); }); });
				break;
			case GET_SKILL_TYPE.GETANDGROWTH:
				m_levelAnimation.Play(false, () => { SkillAnimation(() => { m_skillAnimation.gameObject.SetActive(false); SkillGrowthAnimation(); }); });
				break;
			default:
				m_levelAnimation.Play(m_levelAnimation.InFrame, m_levelAnimation.LoopFrame, false);
				break;
			}
		}

		// The level-up sprite is made visible in every branch that passes the level check, even
		// when it was not restarted.
		m_levelAnimation.gameObject.SetActive(true);
	}

	/// <summary>
	/// EXP gained in the battle, or 0 with no character data.
	/// </summary>
	private int GetExp()
	{
		if(null == m_resultCharacterData)
		{
			return 0;
		}
		return m_resultCharacterData.LastExp - m_resultCharacterData.BaseExp;
	}

	/// <summary>
	/// Scans levels OldLv through the counter's NowLevel inclusive, keyed by the level as a string.
	/// Example: OldLv 5, NowLevel 7 and {"6":Upgrade,"7":New} sets GROWTH at 6, then returns
	/// GROWTHANDGET at 7. Repeats of one kind keep a single flag, and unknown learning types are
	/// logged and ignored.
	/// </summary>
	private GET_SKILL_TYPE CharaSkillCheck()
	{
		if(null == m_resultCharacterData)
		{
			return GET_SKILL_TYPE.NONE;
		}

		if(null == levelUpNumberAnimation)
		{
			return GET_SKILL_TYPE.NONE;
		}

		GET_SKILL_TYPE flag = GET_SKILL_TYPE.NONE;

		for(int i = m_resultCharacterData.OldLv ; i < levelUpNumberAnimation.NowLevel + 1 ; ++i)
		{
			if(null == m_resultCharacterData.LearningSkillIds)
			{
				continue;
			}

			string key = i.ToString();
			if(m_resultCharacterData.LearningSkillIds.ContainsKey(key))
			{
				SkillData.LearningType learningType = m_resultCharacterData.LearningSkillIds[key];
				switch(learningType)
				{
				case SkillData.LearningType.New:
					if(flag == GET_SKILL_TYPE.GROWTH)
					{
						return GET_SKILL_TYPE.GROWTHANDGET;
					}
					flag = GET_SKILL_TYPE.GET;
					break;
				case SkillData.LearningType.Upgrade:
					if(flag == GET_SKILL_TYPE.GET)
					{
						return GET_SKILL_TYPE.GETANDGROWTH;
					}
					flag = GET_SKILL_TYPE.GROWTH;
					break;
				default:
					Console.LogError("Not learningType!!", true);
					break;
				}
			}
		}

		return flag;
	}
	/// <summary>
	/// Replaces the level-up sprite with the skill-get sprite and runs finishcallback when it ends,
	/// which is how the combined sequences chain. The front and back sprites play once and hide
	/// themselves.
	/// </summary>
	private void SkillAnimation(Action finishcallback = null)
	{
		m_levelAnimation.gameObject.SetActive(false);
		m_skillAnimation.gameObject.SetActive(true);

		m_skillAnimation.Play(false, () => { if(null != finishcallback) { finishcallback(); } });

		m_frontAnimation.gameObject.SetActive(true);
		m_frontAnimation.Play(false, () => { m_frontAnimation.gameObject.SetActive(false); });

		m_backAnimation.gameObject.SetActive(true);
		m_backAnimation.Play(false, () => { m_backAnimation.gameObject.SetActive(false); });
	}
	/// <summary>
	/// Same flow as SkillAnimation, but with the skill-growth sprite.
	/// </summary>
	private void SkillGrowthAnimation(Action finishcallback = null)
	{
		m_levelAnimation.gameObject.SetActive(false);
		m_skillGrowthAnimation.gameObject.SetActive(true);
		
		m_skillGrowthAnimation.Play(false, () => { if(null != finishcallback) { finishcallback(); } });

		m_frontAnimation.gameObject.SetActive(true);
		m_frontAnimation.Play(false, () => { m_frontAnimation.gameObject.SetActive(false); });

		m_backAnimation.gameObject.SetActive(true);
		m_backAnimation.Play(false, () => { m_backAnimation.gameObject.SetActive(false); });
	}

	/// <summary>
	/// Plays a sound effect through the SoundManager registered in Toolbox.
	/// </summary>
	private void PlaySe(string seId)
	{
		Toolbox.Get<SoundManager>().PlaySe(seId);
	}

}
