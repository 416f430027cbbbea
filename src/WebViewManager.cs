using System;
using UnityEngine;

/// <summary>
/// Pages the game shows in its web view.
/// </summary>
public enum WebPage
{
	Support,
	Help,
	License,
	NewsInfo,
}

/// <summary>
/// Opens web pages in the web view window (WebViewControlUI on the TopGUI panel, which loads the
/// page through WebViewClient). Page URLs are under the web-view root, RequestClient.UrlPathSetting(false).
/// </summary>
public class WebViewManager : IToolboxSingleton
{
	const string ControlPath = "2D/Parts/Common/WebViewControlUI";

	WebViewControlUI m_control;

	GarbezaScreenManager ScreenManager
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	WebViewControlUI Control
	{
		get
		{
			if (m_control == null)
			{
				GameObject go = GarbezaUIUtility.CreateGameObject("WebViewControlUI", ScreenManager.GetPanel(GarbezaScreenManager.Layer.TopGUI), ControlPath);
				ScreenManager.AddObject(GarbezaScreenManager.Layer.TopGUI, go, false);
				m_control = go.GetComponent<WebViewControlUI>();
			}
			return m_control;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	public void OpenWebView(WebPage page, Action<bool> closedCallback = null)
	{
		OpenWebViewWithUrl(GetUrl(page), GetTitle(page), closedCallback);
	}

	/// <summary>
	/// Opens the news page of one notice.
	/// </summary>
	public void OpenNewsInfo(int newsId, Action<bool> closedCallback)
	{
		OpenWebViewWithUrl(GetUrl(WebPage.NewsInfo) + "?id=" + newsId, GetTitle(WebPage.NewsInfo), closedCallback);
	}

	public void OpenWebViewWithUrl(string url, string title, Action<bool> closedCallback)
	{
		Control.UIInitializerWithOpenUrl(url, title, closedCallback);
	}

	public bool IsOpenWebView()
	{
		return m_control != null && m_control.gameObject.activeSelf;
	}

	public void Close()
	{
		if (IsOpenWebView())
		{
			m_control.UIDisposer();
		}
	}

	static string GetUrl(WebPage page)
	{
		return RequestClient.UrlPathSetting(false) + "/" + page.ToString().ToLowerInvariant();
	}

	static string GetTitle(WebPage page)
	{
		switch (page)
		{
			case WebPage.NewsInfo:
				return Toolbox.Get<GarbezaSystemText>().GetText("WebViewTitle_01");
			case WebPage.Help:
				return Toolbox.Get<GarbezaSystemText>().GetText("WebViewTitle_02");
			case WebPage.License:
				return Toolbox.Get<GarbezaSystemText>().GetText("WebViewTitle_04");
			default:
				return Toolbox.Get<GarbezaSystemText>().GetText("WebViewTitle_05");
		}
	}
}
