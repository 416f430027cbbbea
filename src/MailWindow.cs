/*
 * Popup that shows a single mail. Start finds its child widgets by path and wires the close and
 * delete buttons. SetMail fills in the texts, picks the button layout by receive state, rebuilds
 * the item icon and marks the mail read through the scene. Open plays the scale tween forward and
 * shows the shield. Close plays the tween in reverse, and Closed then sets isClosed and runs a
 * one-shot closed action. Each button handler re-enables the scene's event receiver and then hands
 * the work to the scene.
 */
using System;

using UnityEngine;

public class MailWindow : ScenePostObject
{
	const string TitlePath			= "SubjectAll/Title";
	const string CloseButtonPath	= "CloseAll/CloseButton";
	const string AlreadyReceivePath	= "ItemAll/AlreadyReceive";
	const string ItemNamePath		= "ItemAll/ItemName_Number";
	const string ScrollViewPath		= "BodyAll/ScrollAll/ScrollView";
	const string TextPath			= "BodyAll/ScrollAll/ScrollView/Text";
	const string DatePath			= "Date";
	const string OkButtonPath		= "ReceiveButton";
	const string DeleteButtonPath	= "DeleteButton";
	const string LockButtonPath		= "LockAll/LockButton";
	const string LockIconPath		= "LockAll/LockButton/Root/LockIcon";
	const string ScrollBarBasePath	= "BodyAll/ScrollAll/ScrollBar";
	const string ScrollStartPath	= "BodyAll/ScrollAll/ScrollBar/start";
	const string ScrollEndPath		= "BodyAll/ScrollAll/ScrollBar/end";
	const string ItemIconPositionPath	= "ItemAll/Item_M_Position";

	/// <summary>
	/// Text IDs assigned to the OK button's SystemID, chosen by receive state and gift item.
	/// </summary>
	const string ReceiveTextId		= "Mail010";
	const string OkTextId			= "Mail011";
	const string NoNameTextId		= "Mail024";

	/// <summary>
	/// Lock icon sprites; UpdateLockIcon picks one of these by protected state.
	/// </summary>
	const string UnLockedIconName	= "icon_lock_03";
	const string LockedIconName		= "icon_lock_01";

	/// <summary>
	/// Button base sprites; UpdateLockIcon picks one of these by protected state.
	/// </summary>
	const string UnLockedButtonName	= "b_button_base";
	const string LockedButtonName	= "other_0022";

	const string OpenSound			= "Play_se_0006";
	const string CloseSound			= "Play_se_0007";

	MailData	m_mail;

	public bool isClosed { get { return m_isClosed; } }

	/// <summary>
	/// Stays true until Open succeeds; Closed sets it back when the reverse tween finishes.
	/// </summary>
	bool		m_isClosed = true;

	TweenScale	m_scale;

	GarbezaUIText	m_title;							// タイトル

	GarbezaUIText	m_alreadyReceive;					// 受け取り済み

	GarbezaUIText	m_itemName;							// アイテム名

	UIScrollView	m_scrollView;					// 文章戸外

	GarbezaUIText		m_text;							// 文章

	GarbezaUIText		m_date;							// 日付

	GarbezaUIButton	m_okButton;						// OKボタン

	GarbezaUIButton	m_deleteButton;					// 削除ボタン

	GarbezaUIButton	m_lockButton;					// ロックボタン

	UISprite		m_lockIcon;						// ロックアイコン

	GameObject		m_shield;						// シールド

	UISprite		m_scrollStart;					// スクロール巣タート

	UISprite		m_scrollEnd;					// スクロールエンド

	/// <summary>
	/// Runs at the start of Close(true), before the tween plays.
	/// </summary>
	Action			m_closeAction;					// 閉じるときのアクション

	GameObject		m_itemIconPosition;				// アイコンの位置

	GameObject		m_icon;							// アイコン

	/// <summary>
	/// Runs after the closing tween finishes, then is cleared.
	/// </summary>
	Action			m_closedAction;					// 閉じ終られたときのアクション

	void Start()
	{
		// The scale tween drives opening and closing; without it, Open and Close return false and
		// do nothing visual.
		Utility.ComponentNullCheck<TweenScale>(gameObject, out m_scale);

		GameObject			findObj;
		GarbezaUIButton		btn;

		if (Utility.FindChildNullCheck(transform, CloseButtonPath, out findObj))
		{
			if (Utility.ComponentNullCheck<GarbezaUIButton>(findObj, out btn))
			{
				btn.FinishCallback = OnCloseButton;
			}
		}
		if (Utility.FindChildNullCheck(transform, DeleteButtonPath, out findObj))
		{
			if (Utility.ComponentNullCheck<GarbezaUIButton>(findObj, out m_deleteButton))
			{
				m_deleteButton.FinishCallback = OnDeleteButton;
			}
		}

		if (Utility.FindChildNullCheck(transform, TitlePath, out findObj))
		    Utility.ComponentNullCheck<GarbezaUIText>(findObj, out m_title);
		if (Utility.FindChildNullCheck(transform, AlreadyReceivePath, out findObj))
		    Utility.ComponentNullCheck<GarbezaUIText>(findObj, out m_alreadyReceive);

		if (Utility.FindChildNullCheck(transform, ItemNamePath, out findObj))
			Utility.ComponentNullCheck<GarbezaUIText>(findObj, out m_itemName);

		if (Utility.FindChildNullCheck(transform, ScrollViewPath, out findObj))
			Utility.ComponentNullCheck<UIScrollView>(findObj, out m_scrollView);

		if (Utility.FindChildNullCheck(transform, TextPath, out findObj))
		    Utility.ComponentNullCheck<GarbezaUIText>(findObj, out m_text);
		if (Utility.FindChildNullCheck(transform, DatePath, out findObj))
		    Utility.ComponentNullCheck<GarbezaUIText>(findObj, out m_date);

		if (Utility.FindChildNullCheck(transform, OkButtonPath, out findObj))
			Utility.ComponentNullCheck<GarbezaUIButton>(findObj, out m_okButton);
		if (Utility.FindChildNullCheck(transform, LockButtonPath, out findObj))
		    Utility.ComponentNullCheck<GarbezaUIButton>(findObj, out m_lockButton);
		if (Utility.FindChildNullCheck(transform, LockIconPath, out findObj))
			Utility.ComponentNullCheck<UISprite>(findObj, out m_lockIcon);

		if (Utility.FindChildNullCheck(transform, ScrollStartPath, out findObj))
			Utility.ComponentNullCheck<UISprite>(findObj, out m_scrollStart);
		if (Utility.FindChildNullCheck(transform, ScrollEndPath, out findObj))
			Utility.ComponentNullCheck<UISprite>(findObj, out m_scrollEnd);

		Utility.FindChildNullCheck(transform, ItemIconPositionPath, out m_itemIconPosition);
	}

	void Update()
	{
		UpdateScrollBar();
	}

	public void SetShield(GameObject a_shield)
	{
		m_shield = a_shield;
		// The shield starts hidden and is shown only while the window is open.
		a_shield.SetActive(false);
	}

	public void SetMail(MailData a_mail, Action a_closeAction)
	{
		m_mail = a_mail;

		if (m_title != null)
		{
			m_title.Text = a_mail.Title;
		}
		if (m_alreadyReceive != null)
		{
			m_alreadyReceive.gameObject.SetActive(a_mail.isAlreadyReceive);
		}
		if (m_itemName != null)
		{
			m_itemName.SystemID = "default";
			m_itemName.Text = a_mail.itemNameAndNumberString;
			// An empty item string is replaced by the system text for "no name".
			if (m_itemName.Text == string.Empty)
			{
				m_itemName.Text = Toolbox.Get<GarbezaSystemText>().GetText(NoNameTextId);
			}
			m_itemName.UpdateParam(false);
		}

		if (m_text != null)
		    m_text.Text = a_mail.Detail;
		if (m_date != null)
		    m_date.Text = a_mail.receivedDateString;

		// An unreceived mail gets an OK button that receives it, labelled with the receive text
		// when there is a gift item and the OK text otherwise. Delete and lock are hidden. A
		// received mail gets an OK button that just closes, plus the delete and lock buttons.
		if (m_mail.ReadState != MailData.State.Received)
		{ // メール未受領
			if (m_okButton != null)
			{
				m_okButton.ClickCallback	= scene.OnClick;
				m_okButton.FinishCallback	= OnReceiveButton;
				m_okButton.SystemID			= m_mail.GiftItem != null ? ReceiveTextId : OkTextId;
			}

			if (m_deleteButton != null)
			{
				m_deleteButton.gameObject.SetActive(false);
			}
			if (m_lockButton != null)
			{
				m_lockButton.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{ // メール受領
			if (m_okButton != null)
			{
				m_okButton.ClickCallback	= scene.OnClick;
				m_okButton.FinishCallback	= OnCloseButton;
				m_okButton.SystemID			= OkTextId;
			}

			if (m_deleteButton != null)
			{
				m_deleteButton.gameObject.SetActive(true);
				m_deleteButton.ClickCallback= scene.OnClick;
				// Delete is enabled only for an unprotected mail.
				m_deleteButton.SetEnable(!m_mail.Protected, true);
			}

			if (m_lockButton != null)
			{
				m_lockButton.transform.parent.gameObject.SetActive(true);
				m_lockButton.ClickCallback	= scene.OnClick;
				m_lockButton.FinishCallback	= OnLockButton;
				UpdateLockIcon(a_mail.Protected);
			}
		}
                
		if (m_scrollView != null)
		{
			m_scrollView.ResetPosition();
		}

		// The previous icon is destroyed first, so a reused window never holds more than one item
		// icon.
		if (m_icon != null)
		{
			GameObject.Destroy(m_icon);
			m_icon = null;
		}
		if (m_itemIconPosition != null)
		{
			m_icon = ScenePost.MakeIcon(m_itemIconPosition, a_mail);
		}

		m_closeAction = a_closeAction;

		// The mail is marked read at the end, after the display is filled in.
		scene.ToRead(m_mail);
	}

	public bool Open()
	{
		if (m_scale == null)
		{
			return false;
		}

		// Clearing the finished callbacks keeps a Closed callback left by an earlier Close from
		// firing when the open tween ends.
		m_scale.onFinished.Clear();
		m_scale.PlayForward();

		if (m_shield != null)
		{
			m_shield.SetActive(true);
		}
		if (m_scrollView != null)
		{
			m_scrollView.ResetPosition();
		}

		Toolbox.Get<SoundManager>().PlaySe(OpenSound, null);

		m_isClosed = false;

		return true;
	}

	public void	Close()
	{
		Close(true);
	}

	public void SetclosedAction(Action a_action)
	{
		m_closedAction = a_action;
	}

	public void PlayAnimationGold(GarbezaScreenManager a_screenManager, CommonUserGoldUI a_goldUI, Action a_action)
	{
		a_screenManager.SetEventReceiver(false);
		// The animation counts up from the value before the gift. For example, Gold 1500 with
		// AddGold 300 animates from 1200 by 300. Input is off until the completion callback
		// re-enables it, and only then does a_action run.
		int goldOld = StaticGameVarbs.PlayerUserStatus.Gold - StaticGameVarbs.PlayerUserStatus.AddGold;
		a_goldUI.PlayAnimation(goldOld, StaticGameVarbs.PlayerUserStatus.AddGold, m_itemIconPosition.transform,
				() =>
				{
					a_screenManager.SetEventReceiver(true);
					if (a_action != null)
					{
						a_action();
					}
				}
			);
	}

	public void PlayAnimationRuby(GarbezaScreenManager a_screenManager, CommonUserRubyUI a_rubyUI, Action a_action)
	{
		a_screenManager.SetEventReceiver(false);
		// Same as the gold animation: Ruby 50 with AddRuby 10 animates from 40 by 10.
		int rubyOld = StaticGameVarbs.PlayerUserStatus.Ruby - StaticGameVarbs.PlayerUserStatus.AddRuby;
		a_rubyUI.PlayAnimation(rubyOld, StaticGameVarbs.PlayerUserStatus.AddRuby, m_itemIconPosition.transform,
				() =>
				{
					a_screenManager.SetEventReceiver(true);
					if (a_action != null)
					{
						a_action();
					}
				}
			);
	}

	// 閉じる(a_isActionが真なら閉じるときのアクションを実行)
	bool	Close(bool a_isAction)
	{
		// The close action runs even when there is no scale tween.
		if (a_isAction && m_closeAction != null)
		{
			m_closeAction();
		}

		if (m_scale == null)
		{
			return false;
		}

		// Closed runs when the reverse tween finishes.
		m_scale.SetOnFinished(Closed);
		m_scale.PlayReverse();

		if (m_shield != null)
		{
			m_shield.SetActive(false);
		}

		Toolbox.Get<SoundManager>().PlaySe(CloseSound, null);

		return true;
	}

	// アイコンの変更
	void UpdateLockIcon(bool a_isLock)
	{
		if (m_lockButton == null)
		{
			return;
		}
		m_lockButton.SpriteName = a_isLock ? LockedButtonName : UnLockedButtonName;

		if (m_lockIcon == null)
		{
			return;
		}
		m_lockIcon.spriteName = a_isLock ? LockedIconName : UnLockedIconName;
	}

    // ロックボタン が押された
    void    OnLockButton(GarbezaUIButton a_button)
    {
		scene.EnableEventReceiver();

		// The toggle goes by the mail's current protected flag. The icon and the delete button are
		// updated here directly.
		if (m_mail.Protected)
		{
			scene.Unlock(m_mail);
			UpdateLockIcon(false);
			if (m_deleteButton != null)
			{
				m_deleteButton.SetEnable(true, true);
			}
		}
		else
		{
			scene.Lock(m_mail);
			UpdateLockIcon(true);
			if (m_deleteButton != null)
			{
				m_deleteButton.SetEnable(false, true);
			}
		}
    }	// OnLockButton

    // 戻るボタン が押された
    void    OnCloseButton(GarbezaUIButton a_button)
    {
		scene.EnableEventReceiver();

		// The close button passes false, so m_closeAction does not run.
		Close(false);
    }	// OnCloseButton

    // Receiveボタン が押された
    void    OnReceiveButton(GarbezaUIButton a_button)
    {
		scene.EnableEventReceiver();

		scene.Receive(m_mail, this);
    }	// OnReceiveButton

	// 削除ボタン が押された
	void OnDeleteButton(GarbezaUIButton a_button)
	{
		scene.EnableEventReceiver();

		scene.Delete(m_mail);

		// After a delete, the close action does run.
		Close(true);
	}

	// スクロールバーのα値をStart、Endのα値に変更
	void UpdateScrollBar()
	{
		if (m_scrollStart == null)
		{
			return;
		}
		if (m_scrollEnd == null)
		{
			return;
		}
		// Both caps copy the scrollbar background's alpha every frame, so they fade in and out
		// with it.
		m_scrollStart.alpha = m_scrollView.verticalScrollBar.backgroundWidget.alpha;
		m_scrollEnd.alpha = m_scrollView.verticalScrollBar.backgroundWidget.alpha;
	}

	// 閉じられた
	void Closed()
	{
		m_isClosed = true;

		if (m_closedAction != null)
		{
			m_closedAction();
			// Cleared so that each action set by SetclosedAction runs only once.
			m_closedAction = null;
		}
	}
}
