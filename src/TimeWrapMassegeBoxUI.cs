/*
 * Confirmation box with yes and no buttons that wraps a CommonOpenClose child. Awake finds the
 * text fields and buttons under "MessageBox1". Open and Close pass their finish callbacks through
 * to that child. SetParameter fills the title with the age label chosen from the quest's Age, and
 * fills in the stamina figures and the quest title.
 */
using System;
using UnityEngine;

public class TimeWrapMassegeBoxUI : MonoBehaviour
{
	//やるかやらないか.
	public GarbezaUIButton		NoBtn	{ get; private set; }	//やらない
	public GarbezaUIButton		YesBtn	{ get; private set; }	//やる

	private CommonOpenClose		m_twOpneClose;	//オープンクローズ.
	private GarbezaUIText			m_title;		//題
	private GarbezaUIText			m_detailText1;	//内容
	private GarbezaUIText			m_detailText2;	//内容
	private GarbezaUIText			m_numStamina; // スタミナ数
	private GarbezaUIText			m_questTitle; // クエストタイトル

	public GarbezaSystemText sysText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	/// <summary>
	/// Lookups run in order and stop at the first failure, so later fields, including both buttons,
	/// stay null.
	/// </summary>
	protected virtual void Awake()
	{
		GarbezaUIButton _continueObj = null;

		if(false == Utility.FindChildAndComponentNullCheck<CommonOpenClose>(gameObject, "MessageBox1", out m_twOpneClose))
		{
			return;
		}

		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
			m_twOpneClose.gameObject, "TitleAll/TitleText", out m_title))
		{
			return;
		}
		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
			m_twOpneClose.gameObject, "Text1", out m_detailText1))
		{
			return;
		}
		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
			m_twOpneClose.gameObject, "Text2", out m_detailText2))
		{
			return;
		}
		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
			m_twOpneClose.gameObject, "QuestAll/Num", out m_numStamina))
		{
			return;
		}
		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
			m_twOpneClose.gameObject, "QuestAll/Text", out m_questTitle))
		{
			return;
		}

		//いいえ.
		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(
			m_twOpneClose.gameObject, "Btn1", out _continueObj))
		{
			return;
		}
		// The same local variable is reused for both buttons and is copied out after each lookup.
		NoBtn = _continueObj;
		//はい.
		if(false == Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(
			m_twOpneClose.gameObject, "Btn2", out _continueObj))
		{
			return;
		}
		YesBtn = _continueObj;
	}

	public void Open(Action finishCallback = null)
	{
		if(m_twOpneClose == null)
		{
			// The error is only logged; the call below still goes ahead.
			Console.LogError("TimeWrapMassegeBoxUI Open Error", true);
		}
		m_twOpneClose.Open(finishCallback);
	}

	public void Close(Action finishCallback = null)
	{
		if(m_twOpneClose == null)
		{
			Console.LogError("TimeWrapMassegeBoxUI Close Error", true);
		}
		m_twOpneClose.Close(finishCallback);
	}

	public void SetParameter(QuestData qData)
	{
		string _aTypeStr = string.Empty;
		// Each of the four ages selects its own system-text key; any other value leaves the label
		// empty.
		switch (qData.Age)
		{
			case AgeType.Another:
				_aTypeStr = sysText.GetText("UserDetail_021"); break;
			case AgeType.Future:
				_aTypeStr = sysText.GetText("UserDetail_015"); break;
			case AgeType.Present:
				_aTypeStr = sysText.GetText("UserDetail_014"); break;
			case AgeType.Past:
				_aTypeStr = sysText.GetText("UserDetail_013"); break;
		}

		// The age label fills the placeholder in the formatted title text.
		m_title.Text = string.Format(sysText.GetText("StageSelect_07"), _aTypeStr);
		// The stamina difference comes from StageMaster, not from the quest; the quest supplies
		// only its title and stamina cost.
		m_detailText1.Text = string.Format(sysText.GetText("StageSelect_08"), StageMaster.AgeDiffCost);        
		m_questTitle.Text = qData.Title;
		m_numStamina.Text = qData.StaminaCost.ToString() ;
	}
}
