// Stand-in for the UniWebView in-app browser plug-in: shows nothing; Load reports the page loaded (with success) on a later frame, Show/Hide finish after their duration; url, insets and visibility are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}

public enum UniWebViewTransitionEdge
{
	None,
}

public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

// A message sent by a page as a "uniwebview://path?key=value&..." url.
public class UniWebViewMessage
{
	public string rawMessage;
	public string path;
	public Dictionary<string, string> args = new Dictionary<string, string>();
}

public static class UniWebViewHelper
{
	public static int screenHeight
	{
		get { return Screen.height; }
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadBeginDelegate OnLoadBegin;
	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool isShowing;

	public void CleanCache()
	{
	}

	// Starts loading url: OnLoadBegin now, OnLoadComplete(success) on the next frame.
	public void Load()
	{
		if (InsetsForScreenOreitation != null)
		{
			insets = InsetsForScreenOreitation(this, UniWebViewOrientation.LandScape);
		}
		StartCoroutine(LoadRoutine(url));
	}

	public void Reload()
	{
		StartCoroutine(LoadRoutine(url));
	}

	// The stand-in keeps no page history.
	public bool CanGoBack()
	{
		return false;
	}

	public bool CanGoForward()
	{
		return false;
	}

	public void GoBack()
	{
	}

	public void GoForward()
	{
	}

	public void Show(bool fade, UniWebViewTransitionEdge edge, float duration, Action finishAction)
	{
		isShowing = true;
		StartCoroutine(FinishAfter(duration, finishAction));
	}

	public void Hide(bool fade, UniWebViewTransitionEdge edge, float duration, Action finishAction)
	{
		isShowing = false;
		StartCoroutine(FinishAfter(duration, finishAction));
	}

	// No script runs; the finished event reports an empty result on the next frame.
	public void EvaluatingJavaScript(string javaScript)
	{
		StartCoroutine(EvalRoutine());
	}

	private IEnumerator LoadRoutine(string loadingUrl)
	{
		if (OnLoadBegin != null)
		{
			OnLoadBegin(this, loadingUrl);
		}
		yield return null;
		if (OnLoadComplete != null)
		{
			OnLoadComplete(this, true, string.Empty);
		}
	}

	private IEnumerator EvalRoutine()
	{
		yield return null;
		if (OnEvalJavaScriptFinished != null)
		{
			OnEvalJavaScriptFinished(this, string.Empty);
		}
	}

	private IEnumerator FinishAfter(float duration, Action finishAction)
	{
		if (duration > 0f)
		{
			yield return new WaitForSeconds(duration);
		}
		else
		{
			yield return null;
		}
		if (finishAction != null)
		{
			finishAction();
		}
	}
}
