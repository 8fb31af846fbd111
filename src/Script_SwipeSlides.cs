/*
 * Swipe carousel: InitializeSlides spaces the child slides one Slides-width apart and resets to
 * slide 1. Update turns drags into snapping slide changes and keeps a dot marker on the current
 * slide.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Script_SwipeSlides : MonoBehaviour
{
	private Transform SlidesParent;
	private Transform DotMarker;
	private float CurrentSlide;
	private float SlideWidth;
	private int SlidesCount;
	private Vector2 LastMouseDown;
	private float LastMouseTime;
	private bool isSwipeInit;

	void Start()
	{
		InitializeSlides();
	}

	/// <summary>
	/// Public and unguarded, so any call lays the slides out again and returns to the first slide.
	/// </summary>
	public void InitializeSlides()
	{
		SlidesParent = transform.Find("Slides");
		DotMarker = transform.Find("Dots").Find("Dot_Marker");

		isSwipeInit = false;

		SlidesParent.position = Vector3.zero;
		SlidesParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		CurrentSlide = 1f;
		// Uses the Slides rect's own width, so slides are spaced by exactly that width.
		SlideWidth = SlidesParent.GetComponent<RectTransform>().rect.width;

		SlidesCount = 0;
		foreach (Transform child in SlidesParent)
		{
			child.GetComponent<RectTransform>().anchoredPosition = new Vector2(SlideWidth * SlidesCount, 0);
			SlidesCount++;
		}

		// Dots must be named Dot_1 to Dot_N, because the float slide number prints without
		// decimals.
		DotMarker.position = DotMarker.transform.parent.Find("Dot_" + CurrentSlide).position;


		SlidesParent.position = Vector3.zero;
		SlidesParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			isSwipeInit = true;
			LastMouseDown =  Input.mousePosition;
			LastMouseTime = Time.time;
		}

		if (Input.GetMouseButtonUp(0))
		{
			isSwipeInit = false;

			// A release within 0.25 s switches slides after 50 px, while a slower drag needs half
			// a slide width. Moving right goes back one slide.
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

			// Keeps the index within 1..SlidesCount, so a swipe past either end snaps back.
			CurrentSlide = Mathf.Clamp(CurrentSlide, 1f, SlidesCount);

			// Example: slide 2 with 600-wide slides targets x = -600.
			float newPos = (CurrentSlide - 1) * -SlideWidth;
			iTween.MoveTo(SlidesParent.gameObject, iTween.Hash("x", newPos, "isLocal",true,"time", .5f));

			DotMarker.position = DotMarker.transform.parent.Find("Dot_" + CurrentSlide).position;
		}

		// Skipped during multi-touch, so a pinch does not drag the slides.
		if (isSwipeInit && Input.touchCount <= 1 && Input.GetMouseButton(0))
		{
			//Keep Y position and clamp X position
			float newPosX = (CurrentSlide - 1) * -SlideWidth + (Input.mousePosition.x - LastMouseDown.x);
			// Lets the strip overshoot by 100 px past the first and last slides.
			newPosX = Mathf.Clamp(newPosX, ((SlidesCount - 1) * -SlideWidth) - 100, 100);
			SlidesParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(newPosX, 0f);
		}
	}
}
