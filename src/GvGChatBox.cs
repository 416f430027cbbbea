using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pop-up of fixed chat phrases, one button each. Tapping a phrase calls ChatButtonFinishCallback
/// with its button and closes the box.
/// </summary>
public class GvGChatBox : MonoBehaviour
{
	private const string WindowPath = "WindowAll";
	private const string ShieldPath = "Shield";
	private const string GridPath = "WindowAll/ButtonGrid";
	private const string ButtonNameFormat = "ChatButton_{0:00}";

	private CommonOpenClose m_openClose = null;
	private InputShieldUI m_inputShield = null;
	private UIGrid m_grid = null;
	private List<GarbezaUIButton> m_buttons = new List<GarbezaUIButton>();
	private List<string> m_texts = new List<string>();

	/// <summary>
	/// 定型文ボタンが押し終わったとき
	/// </summary>
	public Action<GarbezaUIButton> ChatButtonFinishCallback { private get; set; }

	void Awake()
	{
		Utility.FindChildAndComponentNullCheck(gameObject, GridPath, out m_grid);
		Utility.FindChildAndComponentNullCheck(gameObject, ShieldPath, out m_inputShield);
		if (Utility.FindChildAndComponentNullCheck(gameObject, WindowPath, out m_openClose))
		{
			m_openClose.gameObject.SetActive(false);
		}
		if (m_inputShield != null)
		{
			m_inputShield.SetEnable(false);
		}
	}

	/// <summary>
	/// 定型文ごとにボタンを並べる (前のボタンは使い回し、余りは隠す)。
	/// 閉じている間は覚えておき、開くときに並べる
	/// </summary>
	public void LayoutButtons(List<string> a_texts)
	{
		m_texts = (a_texts != null) ? new List<string>(a_texts) : new List<string>();
		if (m_openClose == null || m_openClose.gameObject.activeInHierarchy)
		{
			ApplyButtons();
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(Action finishCallback)
	{
		if (m_inputShield != null)
		{
			m_inputShield.SetEnable(true);
		}
		if (m_openClose == null)
		{
			if (finishCallback != null) finishCallback();
			return;
		}
		m_openClose.gameObject.SetActive(true);
		ApplyButtons();
		m_openClose.Open(finishCallback);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close(Action finishCallback)
	{
		Action closed = () =>
		{
			if (m_openClose != null)
			{
				m_openClose.gameObject.SetActive(false);
			}
			if (m_inputShield != null)
			{
				m_inputShield.SetEnable(false);
			}
			if (finishCallback != null)
			{
				finishCallback();
			}
		};

		if (m_openClose == null)
		{
			closed();
			return;
		}
		m_openClose.Close(closed);
	}

	/// <summary>
	/// UI生成: プレハブから parentObj の下に作る
	/// </summary>
	public static GvGChatBox Create(GameObject parentObj, string name = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			name = "GvGChatBox";
		}
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.COMMON_RESOURCE_PATH + "GvGChatBox");
		if (obj == null)
		{
			Console.LogError("Miss GvGChatBox Create");
			return null;
		}
		return Utility.SetComponent<GvGChatBox>(obj);
	}

	private void ApplyButtons()
	{
		GameObject parent = (m_grid != null) ? m_grid.gameObject : gameObject;

		for (int i = m_buttons.Count; i < m_texts.Count; ++i)
		{
			GameObject obj = GarbezaUIUtility.CreateGameObject(string.Format(ButtonNameFormat, i + 1), parent, GameConst.COMMON_RESOURCE_PATH + "GvGChatButton");
			if (obj == null)
			{
				Console.LogError("Miss GvGChatButton Create");
				break;
			}
			GarbezaUIButton button = Utility.SetComponent<GarbezaUIButton>(obj);
			button.FinishCallback = OnChatButtonFinish;
			Utility.DisableMultipleInput(button);
			m_buttons.Add(button);
		}

		for (int i = 0; i < m_buttons.Count; ++i)
		{
			bool isUse = i < m_texts.Count;
			m_buttons[i].gameObject.SetActive(isUse);
			if (isUse)
			{
				m_buttons[i].Text = m_texts[i];
			}
		}

		if (m_grid != null)
		{
			m_grid.Reposition();
		}
	}

	private void OnChatButtonFinish(GarbezaUIButton a_button)
	{
		if (ChatButtonFinishCallback != null)
		{
			ChatButtonFinishCallback(a_button);
		}
		Close(null);
	}
}
