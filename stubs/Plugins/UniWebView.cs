// Stand-in for the UniWebView plug-in (a native web view): no browser; it keeps the URL it loads and raises the events the game waits for (load complete after the next frame, finish actions of Show/Hide).
using System;
using System.Collections;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
	None = 0,
	Top,
	Left,
	Bottom,
	Right
}

/// <summary>Insets of the web view from the screen edges, in points.</summary>
public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

/// <summary>A "uniwebview://" message sent by the page. Pages are never run here, so none is raised.</summary>
public struct UniWebViewMessage
{
}

public static class UniWebViewHelper
{
	public static int screenHeight { get { return Screen.height; } }
	public static int screenWidth { get { return Screen.width; } }
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	/// <summary>The URL to load (kept as given).</summary>
	public string url;
	public bool backButtonEnable = true;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

	// The URL last loaded.
	string currentUrl;

	/// <summary>Loads url: the page counts as loaded on the next frame, when OnLoadComplete is raised with success.</summary>
	public void Load()
	{
		currentUrl = url;
		if (isActiveAndEnabled)
		{
			StartCoroutine(LoadCompleteNextFrame(url));
		}
		else
		{
			RaiseLoadComplete(url);
		}
	}

	IEnumerator LoadCompleteNextFrame(string loadedUrl)
	{
		yield return null;
		RaiseLoadComplete(loadedUrl);
	}

	void RaiseLoadComplete(string loadedUrl)
	{
		// A newer Load replaced this one.
		if (loadedUrl != currentUrl) return;
		if (OnLoadComplete != null) OnLoadComplete(this, true, null);
	}

	public void CleanCache()
	{
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		if (finishAction != null) finishAction();
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		if (finishAction != null) finishAction();
	}
}
