/*
 * Checks the atlas menu: home buttons and the back key, the help panel with its slides and
 * never-show setting, the quality toggle, and the camera's one-finger orbit, pinch zoom and
 * two-finger pan. These tests use the inherited OpenAtlas, so help is open unless a test presses
 * Button_CloseHelp first.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Session
{
	[Theory]
	[InlineData("press Button_Home")]
	[InlineData("press Button_LogoHome")]
	[InlineData("key Escape")]
	public void HomeButtonsAndTheBackKeyGoHome(string command)
	{
		// In the atlas every one of these returns home; none quits the app.
		OpenAtlas(command);
		Assert.Equal("scene loaded: Home", Lines[^1]);
		Assert.False(Player.Quit);
	}

	[Fact]
	public void HelpShowsAtStartPagesAndHonoursNeverShowAtTheNextLoad()
	{
		OpenAtlas();
		Assert.True(Active("HelpPanel"));
		// Help slides are one canvas width wide, so Page takes that width from the canvas.
		var width = Get<RectTransform>("UI_Canvas").sizeDelta.x;
		Run("drag 900 500 1100 500");
		Page(1, width); // a flick before the first slide
		Run("drag 1500 500 900 500");
		Page(1, width); // slow, under half a slide
		Run("drag 1500 500 700 500");
		Page(2, width); // slow, past half a slide
		Assert.Equal(new Vector3(0, 1, -60), Get<Transform>("OrbitCamera").position); // the help takes the touches
		Run("tap 960 627", "wait 0.5");
		// A tap while help is open selects no bone.
		Assert.Equal("", Get<UnityEngine.UI.Text>("FullDescriptionTitle").text);
		Run("drag 900 500 1000 500");
		Page(1, width); // a flick back
		Run("drag 1000 500 900 500", "drag 1000 500 900 500", "drag 1000 500 900 500");
		Page(3, width); // flicks, the last past the last slide

		Run("press Button_CloseHelp", "tap 960 627");
		Assert.False(Active("HelpPanel"));
		Assert.Equal("Frontal Bone", Get<UnityEngine.UI.Text>("FullDescriptionTitle").text);
		// The never-show flag is saved under a key ending in the scene name, so the home scene's
		// flag stays unset.
		Run("press Button_ShowHelp", "press Toggle_NeverShow");
		Assert.True(Active("HelpPanel"));
		Assert.Equal(1, PlayerPrefs.GetInt("NeverShow_3DSkullAtlas"));
		Assert.False(PlayerPrefs.HasKey("NeverShow_Home"));

		// On the next atlas load the saved flag keeps help closed and its toggle on.
		Run("press Button_Home", "press Button_Start");
		Assert.False(Active("HelpPanel"));
		Assert.True(Get<UnityEngine.UI.Toggle>("Toggle_NeverShow").isOn);
	}

	[Fact]
	public void QualityShowsTheLoaderSetsAndSavesTheLevelAndTheNextLoadRestoresIt()
	{
		// The loader shows at once; after 0.1 s the quality level and the saved preference are
		// both 1, and by 0.6 s the loader is gone.
		OpenAtlas("press Toggle_Quality");
		Assert.True(Active("LoaderCanvas(Clone)"));
		Run("wait 0.1");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(1, PlayerPrefs.GetInt("GraphicQuality"));
		Run("wait 0.5");
		Assert.False(Active("LoaderCanvas(Clone)"));

		// Going home and back restores level 1 from the preference; turning the toggle off saves
		// 0.
		Run("key Escape", "press Button_Start");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.True(Get<UnityEngine.UI.Toggle>("Toggle_Quality").isOn);
		Run("press Toggle_Quality", "wait 0.2");
		Assert.Equal(0, PlayerPrefs.GetInt("GraphicQuality"));
	}

	[Fact]
	public void OneFingerOrbitsWithInertiaWithinTheVerticalLimits()
	{
		OpenAtlas("press Button_CloseHelp", "drag 900 500 1100 500");
		var controls = Get<Script_CameraControls>("SkullAtlas");
		var camera = Get<Transform>("OrbitCamera");
		float turned = controls.RotAmount.x;
		Assert.True(turned > 0);
		Run("wait 1");
		Assert.True(controls.RotAmount.x > turned); // it coasts on
		// CamSpeed is read from the class itself and has reached 0 by now.
		Assert.Equal(0f, Script_CameraControls.CamSpeed);
		var still = camera.position;
		Run("wait 0.5");
		Assert.Equal(still, camera.position); // and stops
		Assert.True(camera.position.x < 0);

		// Two long downward drags drive the vertical angle to its 90 limit, leaving the camera at
		// y -59.
		Run("drag 900 100 900 1000", "drag 900 100 900 1000", "wait 1");
		Assert.Equal(90f, controls.RotAmount.y);
		Assert.Equal(-59f, camera.position.y, 3); // right below the head

		Run("press Toggle_ModesPanel", "wait 1", "drag 600 100 400 100", "tap 960 100"); // the view starts at 422 px
		var caught = controls.RotAmount;
		Run("wait 1");
		Assert.Equal(caught, controls.RotAmount); // a touch on the view stops the coast, though the last one lifted off it
	}

	[Fact]
	public void PinchZoomsWithinFov5To25()
	{
		// Spreading the fingers narrows the field of view, which stays within 5..25 both ways.
		OpenAtlas("press Button_CloseHelp", "pinch 960 540 100 400");
		var camera = Get<Camera>("OrbitCamera");
		Assert.InRange(camera.fieldOfView, 5.1f, 24.9f);
		Run("pinch 960 540 100 900");
		Assert.Equal(5f, camera.fieldOfView);
		Run("pinch 960 540 900 100", "pinch 960 540 900 100");
		Assert.Equal(25f, camera.fieldOfView);
	}

	[Fact]
	public void TwoFingersMovingTogetherPan()
	{
		// Two fingers moving together shift the pan dummy sideways and leave the zoom at 25.
		OpenAtlas("press Button_CloseHelp", "pan 960 540 200 0");
		var pan = Get<Transform>("CameraPanDummy");
		float moved = pan.localPosition.x;
		Assert.True(moved < -1);
		Assert.Equal(0f, pan.localPosition.y, 3);
		Assert.Equal(25f, Get<Camera>("OrbitCamera").fieldOfView);
		Run("press Button_ResetView", "wait 1.5");
		Assert.Equal(Vector3.zero, pan.localPosition);
		// After zooming in, the same pan moves less, yet still at least 0.5 to the left.
		Run("pinch 960 540 100 400", "pan 960 540 200 0");
		Assert.InRange(pan.localPosition.x, moved + 0.5f, -0.5f); // zoomed in, it pans less
	}
}
