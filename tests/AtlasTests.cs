/*
 * Drives the skull atlas scene through scripted commands (taps, drags, pinches, slider moves,
 * button presses and waits) and checks the camera, labels, description panels, materials and mode
 * panels that result. Each test opens the atlas through OpenAtlas and continues with Run, reading
 * objects by name through the shared Get and Active helpers. Screen coordinates assume a 1920 by
 * 1080 screen over a canvas of 1365.333 by 768 units, so one canvas unit is 1.40625 pixels, and
 * many expected values are built from that ratio.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AtlasTests : Session
{
	/// <summary>
	/// Looked up on every access, so each assertion sees the object as the scene holds it at that
	/// moment.
	/// </summary>
	Camera Camera => Get<Camera>("OrbitCamera");
	Script_CameraControls Controls => Get<Script_CameraControls>("SkullAtlas");
	static string Text(string name) => Get<Text>(name).text;
	/// <summary>
	/// Names of the label buttons now under UILabelsRoot, in child order. The tests compare whole
	/// arrays, so order matters, and an empty array means no labels are showing.
	/// </summary>
	static string[] Buttons => Enumerable.Range(0, Get<Transform>("UILabelsRoot").childCount).Select(i => Get<Transform>("UILabelsRoot").GetChild(i).name).ToArray();

	/// <summary>
	/// Hides the inherited OpenAtlas so every test here starts with the help panel closed;
	/// otherwise the help would take the touches and taps would select nothing.
	/// </summary>
	new void OpenAtlas(params string[] then) => base.OpenAtlas(then.Prepend("press Button_CloseHelp").ToArray());

	[Fact]
	public void BoneLabelsSitOverTheirBonesAndHideWhenCoveredSlicedOrOffScreen()
	{
		OpenAtlas();
		// The bone set shows exactly these five label buttons, in this order.
		Assert.Equal(new[] { "FrontalBone", "ParietalBoneLeft", "ParietalBoneRight", "OccipitalBone", "Mandible" }.Select(b => $"Button_{b}_Label"), Buttons);
		var label = Get<RectTransform>("Button_FrontalBone_Label");
		// Projects the label's 3D anchor to pixels so the UI position can be checked against it.
		var screen = Camera.WorldToScreenPoint(Get<Transform>("FrontalBone_Label").position);
		// A text label stands 70 units out from its anchor, away from the lines' origin below the head.
		Assert.Equal(screen.x * 1365.333f / 1920, label.anchoredPosition.x, 1);
		// Pixels scale to canvas units by 768/1080, the same ratio as 1365.333/1920 across; a
		// pixel y of 540, for example, lands at 384 before the 70-unit lift.
		Assert.Equal(screen.y * 768f / 1080 + 70, label.anchoredPosition.y, 1);
		// The leader line is as long as that 70-unit offset.
		Assert.Equal(70f, ((RectTransform)label.Find("Line")).sizeDelta.x, 3);
		Assert.True(Active("Button_FrontalBone_Label"));
		Assert.False(Active("Button_OccipitalBone_Label")); // the frontal bone is in front of it

		// The slice slider sets the near clip plane directly, so 58 cuts away the nearer frontal
		// bone while the parietal labels stay visible.
		Run("slide Slider_Slice 58");
		Assert.Equal(58f, Camera.nearClipPlane);
		Assert.False(Active("Button_FrontalBone_Label")); // sliced away
		Assert.True(Active("Button_ParietalBoneLeft_Label"));

		// Back at a shallow slice, this pinch zooms in until the mandible's label leaves the
		// screen.
		Run("slide Slider_Slice 5", "pinch 960 540 100 900");
		Assert.False(Active("Button_Mandible_Label")); // off screen
		Assert.True(Active("Button_FrontalBone_Label"));

		// Pressing a bone label opens its full description, just as tapping the bone does.
		Run("press Button_FrontalBone_Label");
		Assert.Equal("Frontal Bone", Text("FullDescriptionTitle"));
	}

	[Fact]
	public void TappingABoneSelectsItAndCloseUndoesIt()
	{
		// Selecting a bone also closes the modes panel, which is checked below.
		OpenAtlas("press Toggle_ModesPanel", "wait 1", "tap 1171 627", "wait 1"); // the open panel narrows the view
		Assert.Equal("Frontal Bone", Text("FullDescriptionTitle"));
		Assert.False(Get<Toggle>("Toggle_ModesPanel").isOn);
		Assert.StartsWith("The frontal bone forms the forehead", Text("FullDescriptionText"));
		var highlighter = Get<MeshFilter>("SelectionHighlighter");
		// The highlighter shares the selected bone's mesh instance and is parented under that
		// bone.
		Assert.Same(Get<MeshFilter>("FrontalBone").mesh, highlighter.mesh);
		Assert.Equal("FrontalBone", highlighter.transform.parent.name);
		// The description panel is 400 canvas units, 562.5 pixels, wide, so the camera keeps 1 -
		// 562.5/1920, about 0.707, of the width, and the panel's left edge sits at 1920 - 562.5 =
		// 1357.5.
		Assert.Equal(1 - 400 / 1920f * 1.40625f, Camera.rect.width, 4);
		Assert.Equal(1357.5f, Get<Transform>("FullDescriptionPanel").position.x, 1);

		Run("tap 960 100", "wait 1"); // nothing there: the selection stays
		Assert.Equal("Frontal Bone", Text("FullDescriptionTitle"));
		// Closing clears the highlighter mesh, gives the camera the full screen back and moves the
		// panel out to x = 1920.
		Run("press Button_CloseFullDescription", "wait 1");
		Assert.Null(highlighter.mesh);
		Assert.Equal(new Rect(0, 0, 1, 1), Camera.rect);
		Assert.Equal(1920f, Get<Transform>("FullDescriptionPanel").position.x);

		Run("tap 1145 627", "wait 0.1"); // the left parietal bone: "Left" is dropped for the lookup
		Assert.Equal("Parietal Bone", Text("FullDescriptionTitle"));
		Assert.StartsWith("The paired parietal bones", Text("FullDescriptionText"));
	}

	[Fact]
	public void LabelSetsShowTheirLabelsAndTexts()
	{
		// The explode slider is moved first so the test can see the craniometric set reset it to
		// zero and lock it.
		OpenAtlas("slide Slider_Explode 0.6", "press Toggle_ModesPanel", "press Toggle_CraniometricLabels", "wait 0.1");
		Assert.Equal(new[] { "Button_Nasion", "Button_Bregma", "Button_Gnathion" }, Buttons);
		var explode = Get<Slider>("Slider_Explode");
		Assert.False(explode.interactable);
		Assert.Equal(0f, Get<Animation>("HeadModel")["Explode"].time);
		Assert.Equal("(REACTIVATE BONES LABELS)", Text("Text_Explode"));
		Run("press Button_Nasion");
		// Simple descriptions put the name in a size-24 rich-text tag on the first line, then the
		// text after a newline.
		Assert.Equal("<size=24>Nasion</size>\nThe midline point where the frontonasal suture crosses the median plane.", Text("SimpleDescriptionText"));
		Assert.False(Get<Toggle>("Toggle_ModesPanel").isOn);
		Assert.False(Active("Image_ActiveLabelMarker")); // text labels get no marker

		Run("press Toggle_GeneralLabels", "wait 0.1", "press Button_Orbit");
		Assert.StartsWith("<size=24>Orbit</size>\nThe bony cavity", Text("SimpleDescriptionText"));
		Assert.Equal(2, Get<Transform>("Button_Orbit").childCount); // a text label with its line

		Run("press Toggle_SuturesLabels", "wait 0.1", "press Button_CoronalSuture_BIS", "wait 0.5");
		Assert.StartsWith("<size=24>Coronal Suture</size>\nThe suture between the frontal bone", Text("SimpleDescriptionText"));
		Assert.True(Active("Image_ActiveLabelMarker"));
		// The marker moves onto the pressed dot label; dots have no children, unlike text labels
		// with their line.
		Assert.Equal(Get<Transform>("Button_CoronalSuture_BIS").position, Get<Transform>("Image_ActiveLabelMarker").position);
		Assert.Equal(0, Get<Transform>("Button_CoronalSuture_BIS").childCount); // a dot

		// Returning to bone labels unlocks the explode slider and restores its caption.
		Run("press Toggle_BonesLabels", "wait 0.1");
		Assert.True(explode.interactable);
		Assert.Equal("EXPLODE BONES", Text("Text_Explode"));
	}

	[Fact]
	public void DetailedViewIsolatesTheBoneWithItsOwnLabelsAndOffRestoresAll()
	{
		// The tap at 960,300 selects the mandible, whose description is checked below, and
		// detailed view then isolates it.
		OpenAtlas("tap 960 300", "wait 0.5", "press Toggle_DetailedView", "wait 1.5");
		var bones = new[] { "FrontalBone", "ParietalBoneLeft", "ParietalBoneRight", "OccipitalBone" };
		// Both renderer and collider must be off, so the other bones are neither drawn nor
		// tappable.
		Assert.All(bones, b => Assert.False(Get<MeshRenderer>(b).enabled || Get<MeshCollider>(b).enabled));
		Assert.True(Get<MeshRenderer>("Mandible").enabled);
		// The camera moves in to -6 * 2.8 = -16.8 from its usual -60, and the pivot goes to the
		// mandible's bounds centre.
		Assert.Equal(-6 * 2.8f, Camera.transform.localPosition.z, 3);
		Assert.Equal(Get<MeshRenderer>("Mandible").bounds.center, Get<Transform>("CameraRotDummy").position);
		// Detailed view shows a longer text for the isolated bone and locks the modes panel
		// toggle.
		Assert.StartsWith("The mandible has a horseshoe-shaped body", Text("FullDescriptionText"));
		Assert.False(Get<Toggle>("Toggle_ModesPanel").interactable);
		// The label list becomes the bone's own landmarks.
		Assert.Equal(new[] { "Button_Mandible_MentalProtuberance", "Button_Mandible_MentalForamen" }, Buttons);
		Run("press Button_Mandible_MentalForamen");
		Assert.StartsWith("<size=24>Mental Foramen</size>\nAn opening on the outer surface", Text("SimpleDescriptionText"));
		Run("tap 960 627", "wait 0.5"); // taps select nothing while isolated
		Assert.Equal("Mandible", Text("FullDescriptionTitle"));

		// Turning detailed view off re-enables every bone, returns the camera to -60 and the pivot
		// to (0, 1, 0), and restores the short text and the bone labels.
		Run("press Toggle_DetailedView", "wait 1.5");
		Assert.All(bones, b => Assert.True(Get<MeshRenderer>(b).enabled && Get<MeshCollider>(b).enabled));
		Assert.Equal(-60f, Camera.transform.localPosition.z, 3);
		Assert.Equal(new Vector3(0, 1, 0), Get<Transform>("CameraRotDummy").position);
		Assert.StartsWith("The mandible, or lower jaw", Text("FullDescriptionText"));
		Assert.Contains("Button_Mandible_Label", Buttons);
	}

	[Fact]
	public void FadeAreasHideAndColours()
	{
		OpenAtlas("tap 960 627");
		var renderer = Get<MeshRenderer>("FrontalBone");
		// The renderer's own material instance is kept to prove that unfading puts the very same
		// instance back.
		var own = renderer.material;
		Run("press Toggle_FadeObject");
		Assert.Equal("FadeMaterial", renderer.sharedMaterial.name);
		Run("press Toggle_FadeObject");
		Assert.Same(own, renderer.material);

		// Showing areas sets the selected bone's _AreaAmount to 0.15.
		Run("press Toggle_Colors", "press Toggle_ShowAreas");
		Assert.Equal(.15f, own.GetFloat("_AreaAmount"));
		Assert.False(Get<Toggle>("Toggle_Colors").isOn); // areas turn colours off
		// Colours reach every bone, not only the selected one, through _MainPower = 1.
		Run("press Toggle_Colors");
		Assert.All(new[] { "FrontalBone", "OccipitalBone", "Mandible" }, b => Assert.Equal(1f, Get<MeshRenderer>(b).material.GetFloat("_MainPower")));

		// Hiding deactivates the bone and keeps its bone-list toggle in step.
		Run("press Toggle_HideObject");
		Assert.False(Active("FrontalBone"));
		Assert.False(Get<Toggle>("Toggle_FrontalBone").isOn);
		Run("press Toggle_HideObject");
		Assert.True(Active("FrontalBone"));

		// Leaves the frontal bone faded and selects the left parietal bone, to check that the fade
		// and area toggles start fresh for a new selection.
		Run("press Toggle_FadeObject", "wait 1", "press Button_CloseFullDescription", "wait 1", "tap 1145 627");
		Assert.Equal("Parietal Bone", Text("FullDescriptionTitle"));
		Assert.False(Get<Toggle>("Toggle_FadeObject").isOn); // the new bone is neither faded
		Assert.False(Get<Toggle>("Toggle_ShowAreas").isOn); // nor highlighted
		Run("press Toggle_FadeObject");
		Assert.Equal("FadeMaterial", Get<MeshRenderer>("ParietalBoneLeft").sharedMaterial.name); // so one press fades it
	}

	[Fact]
	public void BoneListShowsAndHidesBonesWithTheirLabels()
	{
		OpenAtlas("press Toggle_Mandible", "wait 0.1");
		Assert.False(Active("Mandible"));
		Assert.DoesNotContain("Button_Mandible_Label", Buttons);
		Assert.Equal("Parietal Bone Left", Get<Toggle>("Toggle_ParietalBoneLeft").GetComponentInChildren<Text>().text);

		// The mandible is already hidden; hiding all the rest also drops the selection highlight.
		Run("tap 960 627", "press Toggle_ShowAreas", "press Toggle_ModesPanel", "press Button_HideAllObjects", "wait 0.1");
		Assert.All(new[] { "FrontalBone", "ParietalBoneLeft", "ParietalBoneRight", "OccipitalBone" }, b => Assert.False(Active(b)));
		Assert.Empty(Buttons);
		// Either no highlighter mesh or one with an empty name passes.
		Assert.Equal("", Get<MeshFilter>("SelectionHighlighter").mesh?.name ?? "");

		// Reset brings back all five bones and labels and clears the area amount left on the
		// frontal bone.
		Run("press Button_ResetBones", "wait 0.1");
		Assert.Equal(5, Buttons.Length);
		Assert.True(Active("Mandible"));
		Assert.Equal(0f, Get<MeshRenderer>("FrontalBone").material.GetFloat("_AreaAmount"));
	}

	[Fact]
	public void SliceExplodeAndLabelsControls()
	{
		OpenAtlas("slide Slider_Slice 30");
		Assert.Equal(30f, Camera.nearClipPlane);
		Run("slide Slider_Explode 0.4");
		// The explode slider value becomes the Explode animation time directly.
		Assert.Equal(.4f, Get<Animation>("HeadModel")["Explode"].time);
		Run("press Toggle_Labels");
		Assert.False(Active("UILabelsRoot"));
		Run("press Toggle_Labels");
		Assert.True(Active("UILabelsRoot"));
	}

	[Fact]
	public void ModesPanelAndModes()
	{
		OpenAtlas("press Toggle_ModesPanel", "wait 1");
		// The modes panel is 300 canvas units, 421.875 pixels, wide; the view starts at its edge,
		// x = 421.875/1920, about 0.22, and takes the remaining width.
		float panel = 300 * 1.40625f;
		Assert.Equal(panel, Get<Transform>("ModesPanel").position.x, 2);
		Assert.Equal(new Rect(panel / 1920, 0, 1 - panel / 1920, 1), Camera.rect);

		// Skull base mode scales its panel in and the general one out, opens the anterior fossa
		// with its two labels, slices at 55 and limits the vertical orbit to -90..-30, with the
		// camera above the head.
		Run("press Toggle_SkullBaseModePanel", "wait 1.5");
		Assert.Equal(Vector3.one, Get<Transform>("SkullBaseModePanel").localScale);
		Assert.Equal(Vector3.zero, Get<Transform>("GeneralModePanel").localScale);
		Assert.True(Get<Toggle>("Toggle_AnteriorCranialFossa").isOn);
		Assert.Equal(new[] { "Button_CribriformPlate", "Button_OrbitalPlate" }, Buttons);
		Assert.Equal(55f, Camera.nearClipPlane);
		Assert.Equal((-90f, -30f), (Controls.MinY, Controls.MaxY));
		Assert.Equal(61f, Camera.transform.position.y, 3); // above the head
		Assert.False(Active("Button_Aim"));
		// A long downward drag is clamped at the -30 limit.
		Run("drag 900 500 900 1000", "wait 1");
		Assert.Equal(-30f, Controls.RotAmount.y);
		Run("press Toggle_ModesPanel", "wait 1", "tap 960 540", "wait 0.5");
		Assert.False(Get<MeshFilter>("SelectionHighlighter").mesh); // no bone taps

		Run("press Toggle_PosteriorCranialFossal", "wait 0.1", "press Button_InternalOccipitalProtuberance");
		Assert.Equal(-30f, Controls.RotAmount.y); // another fossa keeps the angle
		Assert.Equal("<size=24>Internal Occipital Protuberance</size>", Text("SimpleDescriptionText"));
		// The anterior skull base sets limits of 40..90, a slice of 5 and the camera below the
		// head; an upward drag stops at 40.
		Run("press Toggle_AnteriorSkullBase", "wait 1.5");
		Assert.Equal((40f, 90f), (Controls.MinY, Controls.MaxY));
		Assert.Equal(5f, Camera.nearClipPlane);
		Assert.Equal(-59f, Camera.transform.position.y, 3); // below the head
		Run("drag 900 500 900 100", "wait 1");
		Assert.Equal(40f, Controls.RotAmount.y);

		// Craniometric mode turns on its label set, resets the orbit, widens the limits to -90..90
		// and brings back the aim button.
		Run("press Toggle_CraniometricModePanel", "wait 1");
		Assert.True(Get<Toggle>("Toggle_CraniometricLabels").isOn);
		Assert.Equal(Vector2.zero, Controls.RotAmount); // the orbit is set back
		Assert.Equal((-90f, 90f), (Controls.MinY, Controls.MaxY));
		Assert.True(Active("Button_Aim"));
		// Only the last pressed slide is active, and pressing it again leaves none.
		Run("press Toggle_CraniometricSlide02", "press Toggle_CraniometricSlide03");
		Assert.Equal(new[] { false, false, true, false }, new[] { 1, 2, 3, 4 }.Select(i => Active("CraniometricSlide0" + i)));
		Run("press Toggle_CraniometricSlide03");
		Assert.False(Active("CraniometricSlide03"));

		Run("press Toggle_GeneralModePanel", "wait 0.1");
		Assert.True(Get<Toggle>("Toggle_BonesLabels").isOn);
		Assert.Equal(5, Buttons.Length);
	}

	[Fact]
	public void ResetViewRecentresAndZoomsOut()
	{
		// Aims and zooms before resetting, so the reset must undo both: pivot back to (0, 1, 0)
		// and field of view back to 25.
		OpenAtlas("press Button_Aim", "tap 960 300", "pinch 960 540 100 900", "press Button_ResetView", "wait 1.5");
		Assert.Equal(new Vector3(0, 1, 0), Get<Transform>("CameraRotDummy").position);
		Assert.Equal(25f, Camera.fieldOfView);
		// In detailed view the reset puts the pivot at (0, 3, -4) instead.
		Run("tap 960 627", "press Toggle_DetailedView", "wait 1.5", "press Button_Aim", "tap 960 700", "wait 1.5", "press Button_ResetView", "wait 1.5");
		Assert.Equal(new Vector3(0, 3, -4), Get<Transform>("CameraRotDummy").position);
	}

	[Fact]
	public void AimMovesThePivotToTheTappedPoint()
	{
		OpenAtlas("press Button_Aim", "wait 0.5");
		// While aiming, the button is half-transparent orange and carries a pulse script.
		Assert.Equal(new Color(1f, .5f, 0f, .5f), Get<Image>("Button_Aim").color);
		Assert.NotNull(Get<Script_PulseScale>("Button_Aim"));
		Run("tap 100 100", "wait 1"); // a miss ends aiming
		Assert.Equal(Color.white, Get<Image>("Button_Aim").color);
		Assert.Equal(new Vector3(0, 1, 0), Get<Transform>("CameraRotDummy").position);

		// A tap on the mandible shows the aim target and moves the pivot there.
		Run("press Button_Aim", "tap 960 300");
		Assert.True(Active("AimTarget"));
		Run("wait 1.2");
		Assert.Equal(-5f, Get<Transform>("CameraRotDummy").position.z, 3); // the front of the mandible
		// Once the pivot has arrived, the target sits over it at the screen centre.
		Assert.Equal(new Vector2(960, 540), (Vector2)Get<Transform>("AimTarget").position); // over the pivot
		Assert.Equal("", Text("FullDescriptionTitle")); // aiming selects no bone
		Run("wait 1");
		Assert.False(Active("AimTarget"));
	}
}
