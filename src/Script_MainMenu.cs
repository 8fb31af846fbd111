/*
 * Main scene menu: wires the home and help buttons, restores and saves the graphics quality choice
 * in PlayerPrefs, and opens the help panel on start. A quality switch runs as a coroutine behind a
 * short-lived loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Script_MainMenu : Script_Base
{
	[Header("UI Elements")]
	public Button Button_Home;
	public Button Button_LogoHome;
	public GameObject HelpPanel;
	public Button Button_ShowHelp;
	public Button Button_CloseHelp;
	public Toggle Toggle_Quality;

	void Start()
	{
		Button_ShowHelp.onClick.AddListener(() => { ToggleHelpPanel(true); });
		Button_CloseHelp.onClick.AddListener(() => { ToggleHelpPanel(false); });

		Button_Home.onClick.AddListener(() => { SceneManager.LoadScene("Home"); });
		Button_LogoHome.onClick.AddListener(() => { SceneManager.LoadScene("Home"); });

		Toggle_Quality.onValueChanged.AddListener((bool Value) => { StartCoroutine(SetQuality(Value)); });

		// The first run stores 0, and the toggle then mirrors the stored level: it is on for any
		// nonzero value.
		if (!PlayerPrefs.HasKey("GraphicQuality"))
			PlayerPrefs.SetInt ("GraphicQuality", 0);

		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicQuality"), true);
		// The listener is already attached, so if this assignment changes the toggle it fires and
		// reruns SetQuality.
		Toggle_Quality.isOn = PlayerPrefs.GetInt("GraphicQuality") != 0;

		// The panel's Script_SwipeHelp deactivates it again if never-show was saved for this
		// scene.
		HelpPanel.SetActive(true);
	}

	void Update()
	{
		if (Application.platform != RuntimePlatform.WebGLPlayer && Input.GetKeyDown(KeyCode.Escape))
		{
			SceneManager.LoadScene("Home");
		}
	}

	private void ToggleHelpPanel(bool Value)
	{
		HelpPanel.SetActive(Value);

		if (Value)
			HelpPanel.GetComponentInChildren<Script_SwipeHelp>().InitializeSlides();
	}

	private IEnumerator SetQuality(bool Value)
	{
		//Load loading screen
		GameObject LoaderPrefab = Resources.Load("LoaderCanvas") as GameObject;
		GameObject LoadingScreen = Instantiate(LoaderPrefab, Vector3.zero, Quaternion.identity);
		// The loading screen is destroyed after 0.5 s, however long the switch takes.
		Destroy(LoadingScreen, .5f);

		// Waiting 0.1 s first lets the loading screen render before the quality change.
		yield return new WaitForSeconds(.1f);

		if (Value)
			QualitySettings.SetQualityLevel(1, true);
		else if (!Value)
			QualitySettings.SetQualityLevel(0, true);

		// Saves the level actually applied, read back from QualitySettings.
		PlayerPrefs.SetInt("GraphicQuality", QualitySettings.GetQualityLevel());
	}
}
