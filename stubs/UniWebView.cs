// Plain stand-in for the UniWebView native web-view plug-in (not the plug-in): it renders no page;
// it keeps whether it is shown, and raises a page error when the host reports one.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public class UniWebView : MonoBehaviour
{
	public delegate void PageErrorReceivedDelegate(UniWebView view, int error, string message);
	public event PageErrorReceivedDelegate OnPageErrorReceived;
	public bool Shown { get; private set; } = true;

	public void Show(bool fade, UniWebViewTransitionEdge edge, float duration, Action completionHandler) => Set(true, completionHandler);

	public void Hide(bool fade, UniWebViewTransitionEdge edge, float duration, Action completionHandler) => Set(false, completionHandler);

	void Set(bool shown, Action completionHandler)
	{
		Shown = shown;
		completionHandler?.Invoke();
	}

	// The host's report of a failed page load.
	public void ReceivePageError(int error, string message) => OnPageErrorReceived?.Invoke(this, error, message);
}
