/*
 * Shows fixed chat phrases as buttons in a pop-up window. LayoutButtons keeps a copy of the texts
 * and lays them out at once if the window is active, otherwise OnWindowShown does it just before
 * opening. ApplyButtons creates buttons only beyond those already made, reuses the earlier ones,
 * hides the extras and then repositions the grid. Tapping a button passes it to
 * ChatButtonFinishCallback and closes the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pop-up of fixed chat phrases, one button each. Tapping a phrase calls ChatButtonFinishCallback
/// with its button and closes the box.
/// </summary>
public class GvGChatBox : OpenCloseWindowUI
{
	private const string GridPath = "WindowAll/ButtonGrid";
	private const string ButtonNameFormat = "ChatButton_{0:00}";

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
		InitWindow();
	}

	/// <summary>
	/// 定型文ごとにボタンを並べる (前のボタンは使い回し、余りは隠す)。
	/// 閉じている間は覚えておき、開くときに並べる
	/// </summary>
	public void LayoutButtons(List<string> a_texts)
	{
		// A null list becomes empty, which hides every button on the next layout.
		m_texts = (a_texts != null) ? new List<string>(a_texts) : new List<string>();
		// While the window is inactive, layout waits for OnWindowShown. With no window found,
		// there is nothing to wait for.
		if (m_openClose == null || m_openClose.gameObject.activeInHierarchy)
		{
			ApplyButtons();
		}
	}

	/// <summary>
	/// UI生成: プレハブから parentObj の下に作る
	/// </summary>
	public static GvGChatBox Create(GameObject parentObj, string name = null)
	{
		return CreateWindow<GvGChatBox>(parentObj, name, GameConst.COMMON_RESOURCE_PATH);
	}

	/// <summary>
	/// ウィンドウを表示にしたら、開く前にボタンを並べる
	/// </summary>
	protected override void OnWindowShown()
	{
		ApplyButtons();
	}

	private void ApplyButtons()
	{
		GameObject parent = (m_grid != null) ? m_grid.gameObject : gameObject;

		// Starts at the count already made: with 3 buttons and 5 texts, only ChatButton_04 and
		// ChatButton_05 are created.
		for (int i = m_buttons.Count; i < m_texts.Count; ++i)
		{
			GameObject obj = GarbezaUIUtility.CreateGameObject(string.Format(ButtonNameFormat, i + 1), parent, GameConst.COMMON_RESOURCE_PATH + "GvGChatButton");
			if (obj == null)
			{
				Console.LogError("Miss GvGChatButton Create");
				// The texts after a failed creation get no button.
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
		// Runs after the callback and passes no finish callback.
		Close(null);
	}
}
