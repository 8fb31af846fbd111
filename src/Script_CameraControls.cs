/*
 * Touch orbit camera: one finger rotates a pivot with inertia, two fingers change the field of
 * view and move a second pan pivot, and iTween calls animate resets. Update first decides whether
 * the touch belongs to the UI and caches the touches and how closely their directions agree. It
 * then runs each enabled feature, and all of them read those cached values. Rotation delta and
 * speed are static, so every instance shares one inertia state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Script_CameraControls : MonoBehaviour
{
	[Header("General Properties")]
	public Camera OrbitCamera;
	public Vector2 ReferenceResolution;
	private bool isOverUI;
	private Touch touchZero;
	private Touch touchOne;
	private float TouchDirection;
	/// <summary>
	/// Reference resolution divided by screen size, so on a screen twice the reference width a drag
	/// counts half as many pixels.
	/// </summary>
	private Vector2 ScreenScale;

	[Header("Camera Rotation Properties")]
	public bool CanRotate;
	[HideInInspector] public Vector2 RotAmount = Vector2.zero;
	public float MaxY = 85f;
	public float MinY = -85f;
	public float MaxX = Mathf.Infinity;
	public float MinX = Mathf.NegativeInfinity;
	public Transform CameraRotDummy;
	public static float CamSpeed = 1f;
	private static Vector2 RotDelta = Vector2.zero;
	[HideInInspector] public Vector3 DefaultDummyPos;
	[HideInInspector] public Vector3 NewDummyPos;
	[HideInInspector] public bool isRotating;

	[Header("Camera Zoom Properties")]
	public bool CanZoom;
	public float FOVNormal = 25f;
	public float FOVZoomed = 5f;
	public float ZoomSpeed = .25f;
	[HideInInspector] public float ActualZoomLevel;
	[HideInInspector] public float OriginalCameraDistance;

	[Header("Camera Panning Properties")]
	public bool CanPan;
	public Transform CameraPanDummy;

	void Start()
	{
		DefaultDummyPos = CameraRotDummy.transform.position;
		OriginalCameraDistance = OrbitCamera.transform.localPosition.z;

		ScreenScale = new Vector2(ReferenceResolution.x / Screen.width, ReferenceResolution.y / Screen.height);
	}

	void Update()
	{
		// A touch over a UI element (pointer 0) or outside the camera viewport is ignored, except
		// when the selected object is tagged Label.
		isOverUI = false;

		if (Input.touchCount > 0)
		{
			if (EventSystem.current.IsPointerOverGameObject(0))
				isOverUI = true;

			if (!OrbitCamera.pixelRect.Contains(Input.GetTouch(0).position))
				isOverUI = true;

			if (isOverUI && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag == "Label")
				isOverUI = false;
		}

		// This is 0 at FOVZoomed and 1 at FOVNormal, so with the defaults a 15° field of view
		// gives 0.5.
		ActualZoomLevel = (OrbitCamera.fieldOfView - FOVZoomed) / (FOVNormal - FOVZoomed);

		if (Input.touchCount > 0 )
			touchZero = Input.GetTouch(0);

		if (Input.touchCount == 2)
			touchOne = Input.GetTouch(1);

		//States the direction of the touches
		if (Input.touchCount == 2)
		{
			// The dot product of the normalized move directions is 1 when the fingers move the
			// same way and -1 when they move opposite ways, which zoom uses to tell a pinch from a
			// two-finger drag.
			Vector2 Direction_TouchZero = touchZero.deltaPosition.normalized;
			Vector2 Direction_TouchOne = touchOne.deltaPosition.normalized;
			TouchDirection = Vector2.Dot(Direction_TouchZero, Direction_TouchOne);
		}

		if (OrbitCamera.enabled && CanRotate)
			UpdateCameraOrbit();

		if (OrbitCamera.enabled && CanZoom)
			UpdateCameraZoom();

		if (OrbitCamera.enabled && CanPan)
			UpdateCameraPan();
	}

	private void UpdateCameraOrbit()
	{
		// A live single-finger drag sets a new delta and restarts speed at 1. Otherwise the last
		// delta keeps applying at a decaying speed, giving a glide after release.
		if (!isOverUI && Input.touchCount == 1 && touchZero.phase != TouchPhase.Ended)
		{
			// The net factor is 1.5 × 0.2 = 0.3 degrees per reference pixel.
			RotDelta = Vector2.Scale(touchZero.deltaPosition, ScreenScale) * 1.5f;
			RotDelta *= .2f;
			CamSpeed = 1f;
		}

		RotAmount += RotDelta * CamSpeed;
		RotAmount = new Vector2(
			Mathf.Clamp(RotAmount.x, MinX, MaxX),
			Mathf.Clamp(RotAmount.y, MinY, MaxY)
		);

		// Vertical drag becomes pitch (negated) and horizontal drag becomes yaw.
		Quaternion Direction = Quaternion.Euler(-RotAmount.y, RotAmount.x, 0f);

		isRotating = Direction != CameraRotDummy.rotation;

		CameraRotDummy.transform.rotation = Direction;

		// Speed falls to 0.8^n after n frames and snaps to 0 once it drops below 0.01, which takes
		// 21 frames.
		CamSpeed *= .8f;
		if (CamSpeed < .01f)
			CamSpeed = 0f;
	}

	private void UpdateCameraZoom()
	{
		// Only moves whose directions disagree (dot product below 0.5) count as a pinch. Example:
		// fingers going from 300 to 280 apart give 20 × 0.2 × 0.25 = 1 degree wider at scale 1,
		// and spreading the fingers narrows the view.
		if (!isOverUI && Input.touchCount == 2 && TouchDirection < .5f)
		{
			Vector2 Touch0_PrePos = touchZero.position - touchZero.deltaPosition;
			Vector2 Touch1_PrePos = touchOne.position - touchOne.deltaPosition;

			float PreTouchDelta = (Touch0_PrePos - Touch1_PrePos).magnitude;
			float TouchDelta = (touchZero.position - touchOne.position).magnitude;
			float ZoomDeltaPos = PreTouchDelta - TouchDelta;

			ZoomDeltaPos *= .2f;

			OrbitCamera.fieldOfView += ZoomDeltaPos * ZoomSpeed * ScreenScale.x;
			OrbitCamera.fieldOfView = Mathf.Clamp(OrbitCamera.fieldOfView, FOVZoomed, FOVNormal);
		}
	}

	private void UpdateCameraPan()
	{
		if (!isOverUI && Input.touchCount == 2)
		{
			Vector2 Touch0_PrePos = touchZero.position - touchZero.deltaPosition;
			Vector2 Touch1_PrePos = touchOne.position - touchOne.deltaPosition;
			Vector2 PinchCurrentPos = (touchZero.position + touchOne.position) / 2;
			Vector2 PinchPrePos = (Touch0_PrePos + Touch1_PrePos) / 2;
			Vector2 DeltaPos = PinchCurrentPos - PinchPrePos;

			// This is 4 while the camera stays at its starting distance. At scale 1 the midpoint
			// move is then multiplied by 5 when fully zoomed out and by 1 when fully zoomed in,
			// before the 0.2 and frame-time factors.
			float PanDelta = 4f * (OrbitCamera.transform.localPosition.z / OriginalCameraDistance);

			DeltaPos += DeltaPos * PanDelta * ActualZoomLevel * ScreenScale.x;
			DeltaPos *= .2f;

			// Moves the pan pivot opposite to the finger midpoint, in its own local axes. This
			// runs whenever two touches are down, so a pinch can also pan.
			CameraPanDummy.transform.Translate(new Vector3(-DeltaPos.x, -DeltaPos.y, 0f) * Time.deltaTime, Space.Self);
		}
	}

	public void SetCameraDummyPos()
	{
		// The caller must set NewDummyPos before this runs, and the pivot moves there over one
		// second.
		iTween.MoveTo(CameraRotDummy.gameObject, iTween.Hash("position", NewDummyPos, "time", 1f));
	}

	public void ZoomOut()
	{
		// iTween calls UpdateFOV by name on every step, so that method must keep its name and stay
		// on this object.
		iTween.ValueTo(gameObject, iTween.Hash("from", OrbitCamera.fieldOfView, "to", FOVNormal, "easeType", "easeOutExpo", "time", 1f, "onupdate", "UpdateFOV"));
		ResetCameraPan();
	}

	public void ResetCameraPan()
	{
		iTween.MoveTo(CameraPanDummy.gameObject, iTween.Hash("position", Vector3.zero, "isLocal", true, "time", 1f));
	}

	private void UpdateFOV(float Value)
	{
		OrbitCamera.fieldOfView = Value;
	}
}
