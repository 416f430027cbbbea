using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the managers that own a front window (FrontGUI panel, with a list of buttons) and a
/// top window (TopGUI panel, Yes/No): making, finding, showing and hiding the two windows, their
/// buttons and labels, and filling the front window's list. Each manager registers itself.
/// </summary>
public abstract class FrontTopWindowManager : IToolboxSingleton
{
	readonly string m_frontWindowName;
	readonly string m_frontWindowPath;
	readonly string m_topWindowName;
	readonly string m_topWindowPath;
	readonly List<GameObject> m_listObjects = new List<GameObject>();
	Action m_hideFinishCallback;

	protected FrontTopWindowManager(string frontWindowName, string frontWindowPath, string topWindowName, string topWindowPath)
	{
		m_frontWindowName = frontWindowName;
		m_frontWindowPath = frontWindowPath;
		m_topWindowName = topWindowName;
		m_topWindowPath = topWindowPath;
	}

	protected GarbezaScreenManager ScreenManager
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	protected ServerConnectManager ServerConnect
	{
		get { return Toolbox.Get<ServerConnectManager>(); }
	}

	protected GameObject FrontWindow
	{
		get { return ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, m_frontWindowName); }
	}

	protected GameObject TopWindow
	{
		get { return ScreenManager.GetGameObject(GarbezaScreenManager.Layer.TopGUI, m_topWindowName); }
	}

	/// <summary>
	/// Makes the front window (hidden) with its close button; the list is made anew when shown.
	/// </summary>
	protected void MakeFrontWindow(Action onClose)
	{
		GameObject window = MakeWindow(GarbezaScreenManager.Layer.FrontGUI, m_frontWindowName, m_frontWindowPath);
		SetButton(window, "UIButton_Close", onClose);
		m_listObjects.Clear();
	}

	/// <summary>
	/// Makes the top window (hidden) with its Yes and No buttons.
	/// </summary>
	protected void MakeTopWindow(Action onYes, Action onNo)
	{
		GameObject window = MakeWindow(GarbezaScreenManager.Layer.TopGUI, m_topWindowName, m_topWindowPath);
		SetButton(window, "UIButton_Yes", onYes);
		SetButton(window, "UIButton_No", onNo);
	}

	/// <summary>
	/// Shows or hides the front window; a shown window takes taps (the button that opened it may have turned input off).
	/// </summary>
	protected void SetFrontWindowActive(bool active)
	{
		SetWindowActive(FrontWindow, active);
		if (active)
		{
			ScreenManager.SetEventReceiver(true);
		}
	}

	protected void SetTopWindowActive(bool active)
	{
		SetWindowActive(TopWindow, active);
	}

	/// <summary>
	/// Closes both windows; a frame later (when the window is gone, so a callback set right after
	/// this call is the one that runs) runs once the callback set by SetHideFinishCallback.
	/// </summary>
	public void Hide()
	{
		SetTopWindowActive(false);
		SetFrontWindowActive(false);
		StartCoroutine(HideFinish());
	}

	IEnumerator HideFinish()
	{
		yield return null;
		OnHideFinish();
		Action callback = m_hideFinishCallback;
		m_hideFinishCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Runs a frame after Hide, before the hide finish callback.
	/// </summary>
	protected virtual void OnHideFinish()
	{
	}

	public void SetHideFinishCallback(Action callback)
	{
		m_hideFinishCallback = callback;
	}

	/// <summary>
	/// Shows one list button of the front window (child buttonPath + 1, 2, ...) for each item, labelled by
	/// text, and hides the rest; a tapped button selects its index. False when there is no window
	/// or no list.
	/// </summary>
	protected bool ShowList<T>(string buttonPath, List<T> items, Action<int> select, Func<T, string> text)
	{
		GameObject window = FrontWindow;
		if (window == null || items == null)
		{
			return false;
		}
		for (int i = 0; i < items.Count; i++)
		{
			if (i == m_listObjects.Count)
			{
				int index = i;
				GarbezaUIButton button = SetButton(window, buttonPath + (i + 1), () => select(index));
				m_listObjects.Add(button.gameObject);
			}
			SetLabel(m_listObjects[i], "Label", text(items[i]));
			m_listObjects[i].SetActive(true);
		}
		for (int i = items.Count; i < m_listObjects.Count; i++)
		{
			m_listObjects[i].SetActive(false);
		}
		return true;
	}

	protected static void SetLabel(GameObject parent, string path, string text)
	{
		parent.transform.Find(path).gameObject.GetComponent<UILabel>().text = text;
	}

	GameObject MakeWindow(GarbezaScreenManager.Layer layer, string name, string path)
	{
		GameObject window = GarbezaUIUtility.CreateGameObject(name, ScreenManager.GetPanel(layer), path);
		ScreenManager.AddObject(layer, window, false);
		window.SetActive(false);
		return window;
	}

	static void SetWindowActive(GameObject window, bool active)
	{
		if (window != null)
		{
			window.SetActive(active);
		}
	}

	static GarbezaUIButton SetButton(GameObject window, string path, Action action)
	{
		GarbezaUIButton button = window.transform.Find(path).gameObject.GetComponent<GarbezaUIButton>();
		button.FinishCallback = (GarbezaUIButton b) => action();
		return button;
	}
}
