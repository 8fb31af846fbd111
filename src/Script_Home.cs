/*
 * Home screen controller: wires buttons to scene loads, external links and the authors and
 * bibliography panels, and keeps those panels in step with an embedded web view. A page error from
 * the web view sets isConnected to false. After that, closing a panel no longer shows the web view
 * again. Reloading the Home scene recreates this component and resets that state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Script_Home : Script_Base
{
	[Header("UI Elements")]
	public Button Button_Start;
	public Button Button_FullText;
	public Button Button_OpenBibliography;
	public Button Button_CloseBibliography;
	public Button Button_OpenAuthors;
	public Button Button_CloseAuthors;
	public Button Button_TorroNor;
	public Button Button_WebViewHome;
	public GameObject Panel_Authors;
	public GameObject Panel_Bibliography;
	public GameObject Text_ConnError;
	public UniWebView Webview;
	/// <summary>
	/// Only HideWebView clears this, and a scene reload starts it at true again.
	/// </summary>
	private bool isConnected = true;

	void Start()
	{
		Panel_Authors.SetActive(false);
		Panel_Bibliography.SetActive(false);
		Text_ConnError.SetActive(false);

		Button_Start.onClick.AddListener(() => { LoadMainScene(); });
		Button_FullText.onClick.AddListener(() => { Application.OpenURL("http://www.torronor.example/applinks/skullatlas"); });
		Button_OpenBibliography.onClick.AddListener(() => { SetBibliography(true); });
		Button_CloseBibliography.onClick.AddListener(() => { SetBibliography(false); });
		Button_OpenAuthors.onClick.AddListener(() => { SetAuthors(true); });
		Button_CloseAuthors.onClick.AddListener(() => { SetAuthors(false); });
		Button_TorroNor.onClick.AddListener(() => { Application.OpenURL("http://www.torronor.example"); });
		Button_WebViewHome.onClick.AddListener(() => { ResetWebViewHome(); });

		Webview.OnPageErrorReceived += (UniWebView view, int error, string message) =>{ HideWebView(); };
	}

	private void SetBibliography(bool Value)
	{
		Panel_Bibliography.SetActive(Value);

		// Opening the panel hides the web view. Closing it shows the web view again only if no
		// page error has occurred.
		if (Value)
			Webview.Hide(false, UniWebViewTransitionEdge.None, .4f, null);

		if (isConnected && !Value)
			Webview.Show(false, UniWebViewTransitionEdge.None, .4f, null);
	}

	private void SetAuthors(bool Value)
	{
		// Same pattern as SetBibliography, applied to the authors panel.
		Panel_Authors.SetActive(Value);

		if (Value)
			Webview.Hide(false, UniWebViewTransitionEdge.None, .4f, null);

		if (isConnected && !Value)
			Webview.Show(false, UniWebViewTransitionEdge.None, .4f, null);
	}

	void Update()
	{
		// Escape quits the app except in WebGL builds.
		if (Application.platform != RuntimePlatform.WebGLPlayer && Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	void LoadMainScene()
	{
		Webview.Hide(false, UniWebViewTransitionEdge.None, .4f, null);

		// Loads the prefab named LoaderCanvas from Resources. If it is missing, the cast gives
		// null and Instantiate throws.
		GameObject LoaderPrefab = Resources.Load("LoaderCanvas") as GameObject;
		Instantiate(LoaderPrefab, Vector3.zero, Quaternion.identity);

		SceneManager.LoadScene("3DSkullAtlas");
	}

	void ResetWebViewHome()
	{
		// Reloading Home rebuilds the whole screen, including isConnected.
		SceneManager.LoadScene("Home");
	}

	void HideWebView()
	{
		isConnected = false;
		Text_ConnError.SetActive(true);
		Webview.Hide(false, UniWebViewTransitionEdge.None, .4f, null);
	}
}
