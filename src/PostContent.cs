/*
 * Builds and refreshes one mail row in the post list. Initialize stores the mail and wires the
 * row's button to the inherited scene's click handler and to a callback that receives the mail. It
 * then finds child objects by fixed paths and fills in the title, time, item text and item icon.
 * After that, Update syncs the "new" marker with the unread state and the lock icon with the
 * protected flag every frame, so changes to the same MailData appear without re-initialising.
 * TimeUpdate is public so the time text can be refreshed from outside.
 */
using System;
using UnityEngine;

public class PostContent :ScenePostObject
{
	/// <summary>
	/// These paths are relative to the row; any child that is not found is simply left out of the
	/// display.
	/// </summary>
	private const string NewPath		= "Root/New";
	private const string LockPath		= "Root/LockIcon";
	private const string TitlePath		= "Root/TitleAll/TitleText";
	private const string TimePath		= "Root/TimeAll/TimeText";
	private const string ItemNamePath	= "Root/ItemDetailAll/ItenName_Number";
	private const string ItemIconPositionPath = "Root/ItemDetailAll/IconPosition";

	private MailData	m_mail;
	private GarbezaUIText	m_time;
	private GameObject	m_new;
	private GameObject	m_lock;

	//------------------------------
	private void Update()
	{
		NewUpdate();
		LockUpdate();
	}
	//------------------------------
	private void NewUpdate()
	{
		// Update can run before Initialize; the null guard covers that because m_new is set only
		// there.
		if(m_new == null) { return; }

		m_new.SetActive(m_mail.ReadState == MailData.State.Unread);
	}
	//------------------------------
	private void LockUpdate()
	{
		if(m_lock == null) { return; }

		m_lock.SetActive(m_mail.Protected);
	}
	//------------------------------
	public void TimeUpdate()
	{
		if (m_time == null) { return; }
		// Received mail keeps its current text; Initialize also hides the time object for it.
		if (m_mail.ReadState == MailData.State.Received) { return; }

		m_time.SystemID = "default";
		m_time.Text		= m_mail.dateIndicateString;//-- 受取前時間
	}
	//------------------------------
	public void Initialize(MailData a_mail, Action<MailData> a_action)
	{
		m_mail = a_mail;

		GarbezaUIButton button;
		if(Utility.ComponentNullCheck(gameObject,out button))
		{
			button.ClickCallback	= scene.OnClick;
			// The lambda captures a_mail, so the callback receives this row's mail whichever
			// button argument is passed.
			button.FinishCallback	= (a_button) => {a_action(a_mail);};
		}

		//-------------
		Utility.FindChildNullCheck(transform, NewPath, out m_new);
		NewUpdate();
		//-------------
		Utility.FindChildNullCheck(transform, LockPath, out m_lock);
		LockUpdate();
		//-------------------------- Text
		{
			//-- TITLE
			GameObject inObject;
			GarbezaUIText text;
			if(Utility.FindChildNullCheck(transform, TitlePath, out inObject)&&
			   Utility.ComponentNullCheck(inObject,out text))
			{
				text.Text = a_mail.Title;
			}
		}
		{
			//-- TIME
			GameObject inObject;
			if (Utility.FindChildNullCheck(transform, TimePath, out inObject))
			{
				// m_time stays null if the component is missing, and TimeUpdate then returns
				// without writing.
				Utility.ComponentNullCheck(inObject, out m_time);
				TimeUpdate();
				if (m_mail.ReadState == MailData.State.Received) { m_time.gameObject.SetActive(false); }
			}
		}
		{
			//-- ITEM NAME
			GameObject inObject;
			GarbezaUIText text;
			if (Utility.FindChildNullCheck(transform, ItemNamePath, out inObject)&&
				Utility.ComponentNullCheck(inObject, out text))
			{
				text.SystemID	= "default";
				text.Text		= a_mail.itemNameAndNumberString;//-- アイテム名
			}
		}
		//-------------------------- Icon
		{
			GameObject inObject;
			if(Utility.FindChildNullCheck(transform, ItemIconPositionPath, out inObject))//-- アイテムアイコンの表示位置
			{
				// The icon is built at the position object, using this row's mail.
				ScenePost.MakeIcon(inObject,a_mail);
			}
		}
	}
}
