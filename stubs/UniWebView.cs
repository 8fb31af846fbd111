// Plain stand-in for the UniWebView native web-view plug-in (not the plug-in): it renders no page;
// it keeps whether it is shown, and raises a page error when the host reports one.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
	public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
	public event PageErrorReceivedDelegate OnPageErrorReceived;
	public bool Shown { get; private set; } = true;

	public bool Show(bool fade, UniWebViewTransitionEdge edge, float duration, Action completionHandler) => Set(true, completionHandler);

	public bool Hide(bool fade, UniWebViewTransitionEdge edge, float duration, Action completionHandler) => Set(false, completionHandler);

	bool Set(bool shown, Action completionHandler)
	{
		Shown = shown;
		completionHandler?.Invoke();
		return true;
	}

	// The host's report of a failed page load.
	public void ReceivePageError(int errorCode, string errorMessage) => OnPageErrorReceived?.Invoke(this, errorCode, errorMessage);
}
