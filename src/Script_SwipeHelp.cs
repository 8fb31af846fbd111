/*
 * Swipeable help panel: lays out its child slides side by side and lets a mouse or single-touch
 * drag move them. On release it snaps to a valid slide and moves a dot marker to match. A
 * per-scene PlayerPrefs flag, bound to the panel's toggle, hides the panel on start. Layout runs
 * only once, and re-enabling the panel afterwards only resets its vertical position.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Script_SwipeHelp : MonoBehaviour
{
	private string CurrentSceneName;
	private Transform SlidesParent;
	private Transform DotMarker;
	private float CurrentSlide;
	private float SlideWidth;
	private int SlidesCount;
	private Vector2 LastMouseDown;
	private float LastMouseTime;
	private bool isSwipeInit;
	private Toggle Toggle_NeverShow;
	/// <summary>
	/// Set at the end of InitializeSlides, so later calls return at once.
	/// </summary>
	private bool isInitialized;

	void Start()
	{
		Toggle_NeverShow = GetComponentInChildren<Toggle>();

		Toggle_NeverShow.onValueChanged.AddListener((bool Value) => { SaveToggleStatus(Value); });

		CurrentSceneName = SceneManager.GetActiveScene().name;
		// The key includes the scene name, so each scene remembers its own choice.
		if (!PlayerPrefs.HasKey("NeverShow_" + CurrentSceneName))
			PlayerPrefs.SetInt("NeverShow_" + CurrentSceneName, 0);

		Toggle_NeverShow.isOn = PlayerPrefs.GetInt("NeverShow_" + CurrentSceneName) == 1;
		// Start still runs to the end after deactivation, so the slides are laid out anyway.
		if (Toggle_NeverShow.isOn)
			gameObject.SetActive(false);

		InitializeSlides();
	}

	private void SaveToggleStatus(bool Value)
	{
		if (Value)
			PlayerPrefs.SetInt("NeverShow_" + CurrentSceneName, 1);
		else if (!Value)
			PlayerPrefs.SetInt("NeverShow_" + CurrentSceneName, 0);
	}

	void OnEnable()
	{
		if (isInitialized)
		{
			// On first activation OnEnable runs before Start, while this guard is still false.
			// Later it snaps the local y to 0 instantly, using a time of 0.
			iTween.MoveTo(SlidesParent.gameObject, iTween.Hash("y", 0, "isLocal", true, "time", 0f));
		}
	}

	public void InitializeSlides()
	{
		if (isInitialized)
			return;
		else
		{
			SlidesParent = transform.Find("Slides");
			DotMarker = transform.Find("Dots").Find("Dot_Marker");

			isSwipeInit = false;

			SlidesParent.position = Vector3.zero;
			SlidesParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			CurrentSlide = 1f;
			// Slides' parent is this transform, so the width comes from this object's parent.
			SlideWidth = SlidesParent.parent.parent.GetComponent<RectTransform>().sizeDelta.x;

			SlidesCount = 0;
			foreach (Transform child in SlidesParent)
			{
				// Slide i (counting from 0) sits at i × width, so with a width of 800 the third
				// slide is at 1600.
				child.GetComponent<RectTransform>().anchoredPosition = new Vector2(SlideWidth * SlidesCount, 0);
				SlidesCount++;
			}

			// CurrentSlide is a float but prints as a whole number, so the dots must be named
			// Dot_1 to Dot_N.
			DotMarker.position = DotMarker.transform.parent.Find("Dot_" + CurrentSlide).position;


			SlidesParent.position = Vector3.zero;
			SlidesParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			isInitialized = true;
		}
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			isSwipeInit = true;
			LastMouseDown = Input.mousePosition;
			LastMouseTime = Time.time;
		}

		if (Input.GetMouseButtonUp(0))
		{
			isSwipeInit = false;

			// A release within 0.25 s needs only 50 px, while a slower drag must cross half a
			// slide. Moving right goes to the previous slide.
			if (Time.time - LastMouseTime < .25f)
			{
				if (Input.mousePosition.x - LastMouseDown.x > 50f)
					CurrentSlide -= 1;

				if (Input.mousePosition.x - LastMouseDown.x < -50f)
					CurrentSlide += 1;

			}
			else // Else Time delta is at least .25 sec -> normal swipe
			{
				if (Input.mousePosition.x - LastMouseDown.x > SlideWidth / 2)
					CurrentSlide -= 1;

				if (Input.mousePosition.x - LastMouseDown.x < -SlideWidth / 2)
					CurrentSlide += 1;

			}

			CurrentSlide = Mathf.Clamp(CurrentSlide, 1f, SlidesCount);

			// Example: a width of 800 on slide 3 targets x = -1600, tweened over 0.5 s.
			float newPos = (CurrentSlide - 1) * -SlideWidth;
			iTween.MoveTo(SlidesParent.gameObject, iTween.Hash("x", newPos, "isLocal", true, "time", .5f));

			DotMarker.position = DotMarker.transform.parent.Find("Dot_" + CurrentSlide).position;
		}

		// Skipped during multi-touch, so a pinch does not drag the slides.
		if (isSwipeInit && Input.touchCount <= 1 && Input.GetMouseButton(0))
		{
			//Keep Y position and clamp X position
			float newPosX = (CurrentSlide - 1) * -SlideWidth + (Input.mousePosition.x - LastMouseDown.x);
			// With three 800-wide slides, x stays within -1700..100, allowing 100 px of overshoot
			// at each end.
			newPosX = Mathf.Clamp(newPosX, ((SlidesCount - 1) * -SlideWidth) - 100, 100);
			SlidesParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(newPosX, 0f);
		}
	}
}
