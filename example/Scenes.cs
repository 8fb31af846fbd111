// The host's part: the app's two scenes, built in code when SceneManager loads them (the scene
// files and their art are not in the repo). Each script's public fields are filled from the scene
// object of the same name, as Unity's saved references do.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Home and Atlas each build one scene from scratch, and every object goes through Node. Each
/// object therefore starts with identity rotation and unit scale under its parent. All UI positions
/// and sizes are in the 1365 by 768 units of the canvas reference resolution.
/// </summary>
public static class Scenes
{
	// The bones of the head model: name, centre and size of a box.
	static readonly (string name, Vector3 centre, Vector3 size)[] Bones =
	{
		("FrontalBone", new Vector3(0, 3, -4), new Vector3(8, 6, 2)),
		("ParietalBoneLeft", new Vector3(4, 3, 0), new Vector3(1, 6, 6)),
		("ParietalBoneRight", new Vector3(-4, 3, 0), new Vector3(1, 6, 6)),
		("OccipitalBone", new Vector3(0, 2, 4), new Vector3(8, 6, 2)),
		("Mandible", new Vector3(0, -3.5f, -3), new Vector3(6, 3, 4)),
	};

	public static void Home()
	{
		// The canvas comes first because every panel below is parented to it; the x and y given to
		// UI are offsets from the parent's centre.
		var canvas = Canvas();
		var left = UI("Panel_Left", canvas, -480, 0, 300, 500);
		// Buttons in a column step down 60 units: 120, 60, 0 and -60.
		AddButton("Button_Start", left, 0, 120);
		AddButton("Button_FullText", left, 0, 60);
		AddButton("Button_OpenBibliography", left, 0, 0);
		AddButton("Button_OpenAuthors", left, 0, -60);
		var right = UI("Panel_Right", canvas, 480, 0, 300, 500);
		AddButton("Button_TorroNor", right, 0, 120);
		AddButton("Button_WebViewHome", right, 0, 60);
		AddText("Text_ConnError", right, "No connection: the page could not be loaded.");
		var header = UI("Panel_Header", canvas, 0, 350, 1365, 68);
		(header.anchorMin, header.anchorMax) = (new Vector2(0, 0), new Vector2(1, 1));
		UI("Webview", canvas, 0, 60, 600, 440, typeof(UniWebView));
		var slides = UI("SlidesPanel", canvas, 0, -150, 800, 200);
		SlideShow(slides, 800);
		// Each panel is 900 by 600, so its close button at (400, 270) sits 50 and 30 units in from
		// the top-right corner at (450, 300).
		foreach (var panel in new[] { "Bibliography", "Authors" })
			AddButton("Button_Close" + panel, UI("Panel_" + panel, canvas, 0, 0, 900, 600), 400, 270);

		// Bind runs after every named object exists, because it fills fields by object name, and a
		// field whose object is made later would get null.
		Bind(canvas.gameObject.AddComponent<Script_Home>());
		left.gameObject.AddComponent<Script_AddUIXtraSpace>();
		// AddComponent on an active object calls OnEnable at once, so isRightSide and isResizeAll
		// are set only after that call has run.
		right.gameObject.AddComponent<Script_AddUIXtraSpace>().isRightSide = true;
		header.gameObject.AddComponent<Script_AddUIXtraSpace>().isResizeAll = true;
		slides.gameObject.AddComponent<Script_SwipeSlides>();
	}

	public static void Atlas()
	{
		var rig = Node("CameraRotDummy", null, new Vector3(0, 1, 0));
		// The camera ends up at world position (0, 1, -60) with identity rotation, so it looks
		// along +z at the head built around the origin; the pan dummy sits between the rotation
		// dummy and the camera.
		var camera = Node("OrbitCamera", Node("CameraPanDummy", rig, Vector3.zero), new Vector3(0, 0, -60), typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().fieldOfView = 25;
		// Rays from ScreenPointToRay start on the near plane, 5 units in front of the camera.
		camera.GetComponent<Camera>().nearClipPlane = 5;

		var head = Node("HeadModel", null, Vector3.zero, typeof(Animation));
		var colliders = Node("ColliderModel", null, Vector3.zero);
		foreach (var (name, centre, size) in Bones)
		{
			var mesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, size) };
			var bone = Node(name, head, centre, typeof(MeshFilter), typeof(MeshRenderer));
			bone.GetComponent<MeshFilter>().mesh = mesh;
			bone.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/Bone")) { name = name + "_Material" };
			// The collider node shares the bone's Mesh object, so both report the same bounds, and
			// a change to that mesh shows in both.
			Node(name + "_Collider", colliders, centre, typeof(MeshFilter)).GetComponent<MeshFilter>().sharedMesh = mesh;
		}

		// Labels: "Name x y z", then "Child x y z" for each anchor the label has.
		var labels = Node("HeadLabels", null, Vector3.zero);
		// Label names repeat across categories (OrbitalPlate, ForamenMagnum), so a label name is
		// unique only within its category node.
		Labels(labels, "Bones_Labels", "FrontalBone_Label 0 3 -4.9", "ParietalBoneLeft_Label 4.4 5 0", "ParietalBoneRight_Label -4.4 5 0",
			"OccipitalBone_Label 0 3 4.9", "Mandible_Label 0 -3 -4.9");
		var details = Node("BonesDetails_Labels", labels, Vector3.zero);
		Labels(details, "FrontalBone_Details", "FrontalBone_Glabella 0 1.5 -4.9", "FrontalBone_SupraorbitalMargin 2 1 -4.9");
		Labels(details, "ParietalBoneLeft_Details", "ParietalBoneLeft_ParietalEminence 4.4 4 0", "ParietalBoneLeft_SuperiorTemporalLine 4.4 2 -1");
		Labels(details, "ParietalBoneRight_Details", "ParietalBoneRight_ParietalEminence -4.4 4 0", "ParietalBoneRight_SuperiorTemporalLine -4.4 2 -1");
		Labels(details, "OccipitalBone_Details", "OccipitalBone_ExternalOccipitalProtuberance 0 1 4.9", "OccipitalBone_SuperiorNuchalLine 2 2 4.9");
		Labels(details, "Mandible_Details", "Mandible_MentalProtuberance 0 -4.5 -4.9", "Mandible_MentalForamen 2 -3.5 -4.9");
		Labels(labels, "Craniometric_Labels", "Nasion 0 0.5 -4.9", "Bregma 0 5.9 -3.1", "Gnathion 0 -4.9 -4.9");
		// Orbit has two children: its anchor is at (0, 1, -4.9), Orbit_1 gets local (-2, 0, 0) and
		// Orbit_2 gets local (2, 0, 0).
		Labels(labels, "General_Labels", "Orbit 0 1 -4.9 Orbit_1 -2 1 -4.9 Orbit_2 2 1 -4.9", "Forehead 0 4.5 -4.9", "Chin 1 -4.5 -4.9");
		Labels(labels, "Sutures_Labels", "CoronalSuture 4.4 5 -2.9", "CoronalSuture_BIS -4.4 5 -2.9", "LambdoidSuture 4 4 2.9");
		Labels(labels, "SkullBase_AnteriorCranialFossa", "CribriformPlate 0 0.3 -3.1", "OrbitalPlate 2 0.3 -3.1");
		Labels(labels, "SkullBase_MiddleCranialFossa", "SellaTurcica 0 0.5 -2.6", "ForamenOvale 3.1 0.5 0");
		Labels(labels, "SkullBase_PosteriorCranialFossa", "ForamenMagnum 0 0.5 2.6", "InternalOccipitalProtuberance 0 2 3.1");
		Labels(labels, "SkullBase_AnteriorSkullBase", "OrbitalPlate 3.5 0.2 -4", "OrbitalPlate_BIS -3.5 0.2 -4");
		Labels(labels, "SkullBase_MiddleSkullBase", "MandibularFossa 4 0.2 -1", "MandibularFossa_BIS -4 0.2 -1");
		Labels(labels, "SkullBase_PosteriorSkullBase", "ForamenMagnum 0 -0.8 3.2", "OccipitalCondyle 1.5 -0.8 3.2");

		var canvas = Canvas();
		var canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;
		// Labels and the aim marker are placed from the bottom-left corner.
		RectTransform FromBottomLeft(string name) => UI(name, canvas, -canvasSize.x / 2, -canvasSize.y / 2, canvasSize.x, canvasSize.y);
		FromBottomLeft("UILabelsRoot");
		// The marker is 30 by 30 at the canvas centre; unlike the labels it is not placed from the
		// bottom-left corner.
		UI("Image_ActiveLabelMarker", canvas, 0, 0, 30, 30, typeof(Image));
		UI("AimTarget", FromBottomLeft("AimTargetRoot"), 0, 0, 60, 60, typeof(Image), typeof(Script_Autodeactivate));
		AddText("SimpleDescriptionText", UI("SimpleDescriptionPanel", canvas, 0, -350, 1365, 60), "");
		var full = UI("FullDescriptionPanel", canvas, 880, 0, 400, 768);
		AddText("FullDescriptionTitle", full, "");
		AddText("FullDescriptionText", full, "");
		// The scrollbar at x 190 with width 20 fills the last 20 units of the 400-wide panel, from
		// 180 to 200.
		UI("FullDescriptionScrollbar", full, 190, 0, 20, 600, typeof(Scrollbar));
		// These toggles are all off and in no group, so each one works on its own.
		AddToggles(full, -180, null, "Toggle_DetailedView", "Toggle_HideObject", "Toggle_FadeObject", "Toggle_ShowAreas");
		AddButton("Button_CloseFullDescription", full, 170, 360);
		// The right column at x 600 runs down in 60-unit steps: modes -60, labels -120, colours
		// -180, aim -240 and reset -300.
		AddToggle("Toggle_ModesPanel", canvas, 600, -60, false, null);
		AddToggle("Toggle_Labels", canvas, 600, -120, true, null);
		AddToggle("Toggle_Colors", canvas, 600, -180, false, null);
		AddButton("Button_ResetView", canvas, 600, -300);
		AddButton("Button_Aim", canvas, 600, -240);

		// x -682 puts the panel's centre at the canvas's left edge, since half of 1365 is 682.5.
		var modes = UI("ModesPanel", canvas, -682, 0, 300, 768);
		var modeGroup = modes.gameObject.AddComponent<ToggleGroup>();
		// Two groups sit on one object. modeGroup lets only one of the three mode toggles be on,
		// and labelGroup spans the label toggles of both the general and skull-base panels, so
		// only one label set is on across them. GetComponent<ToggleGroup> on this object returns
		// only the first group.
		var labelGroup = modes.gameObject.AddComponent<ToggleGroup>();
		AddToggle("Toggle_GeneralModePanel", modes, 0, 340, true, modeGroup);
		AddToggle("Toggle_SkullBaseModePanel", modes, 0, 290, false, modeGroup);
		AddToggle("Toggle_CraniometricModePanel", modes, 0, 240, false, modeGroup);
		// ModePanel leaves all three panels at zero scale, even the general one, whose toggle
		// starts on.
		var general = ModePanel("GeneralModePanel", modes);
		AddToggle("Toggle_BonesLabels", general, 0, 270, true, labelGroup);
		// These three follow Toggle_BonesLabels at y 225, 180 and 135, all off, so the bones
		// labels are the one group member on at the start.
		AddToggles(general, 225, labelGroup, "Toggle_CraniometricLabels", "Toggle_GeneralLabels", "Toggle_SuturesLabels");
		// AddSlider starts the value at its minimum, so the slice slider begins at 5 and the
		// explode slider at 0.
		AddSlider("Slider_Slice", general, 5, 80);
		AddText("Text_Explode", AddSlider("Slider_Explode", general, 0, 1), "EXPLODE BONES");
		UI("BoneTogglesParent", general, 0, 0, 260, 0);
		AddButton("Button_HideAllObjects", general, 0, -200);
		AddButton("Button_ResetBones", general, 0, -260);
		var skullBase = ModePanel("SkullBaseModePanel", modes);
		// The six skull-base toggles stand at y 270 down to 45 in steps of 45, all off.
		AddToggles(skullBase, 270, labelGroup, new[] { "AnteriorCranialFossa", "MiddleCranialFossa", "PosteriorCranialFossal", "AnteriorSkullBase", "MiddleSkullBase", "PosteriorSkullBase" }
			.Select(fossa => "Toggle_" + fossa).ToArray());
		var craniometric = ModePanel("CraniometricModePanel", modes);
		var slideGroup = craniometric.gameObject.AddComponent<ToggleGroup>();
		// With switch-off allowed, the four slide toggles may all be off at once, which is how
		// they start.
		slideGroup.allowSwitchOff = true;
		for (int i = 1; i <= 4; i++)
		{
			// The slide toggles stand at y 270, 225, 180 and 135. Their slides are parented to the
			// canvas rather than to this panel, so the panel's zero scale does not shrink them.
			AddToggle("Toggle_CraniometricSlide0" + i, craniometric, 0, 315 - 45 * i, false, slideGroup);
			UI("CraniometricSlide0" + i, canvas, 0, 0, 800, 500, typeof(Image));
		}

		var help = UI("HelpPanel", canvas, 0, 0, 1365, 768);
		// Because the panel is already inactive when Script_SwipeHelp is added at the end,
		// AddComponent does not call that script's OnEnable.
		help.gameObject.SetActive(false);
		SlideShow(help, canvasSize.x);
		AddToggle("Toggle_NeverShow", help, 0, -300, false, null);
		AddButton("Button_CloseHelp", help, 600, 340);
		AddButton("Button_ShowHelp", canvas, -600, 340);
		AddButton("Button_Home", canvas, -600, 280);
		AddButton("Button_LogoHome", canvas, -600, 220);
		AddToggle("Toggle_Quality", canvas, -600, 160, false, null);

		var prefabs = Node("Prefabs", null, Vector3.zero);
		// The template root is inactive, so GameObject.Find skips its children. Instantiate makes
		// each copy a scene root that keeps its own activeSelf, so clones of these templates are
		// active.
		prefabs.gameObject.SetActive(false);
		var boneToggle = UI("BoneTogglePrefab", prefabs, 0, 0, 260, 60, typeof(Toggle));
		boneToggle.GetComponent<Toggle>().isOn = true;
		AddText("Label", boneToggle, "");
		var standard = UI("StandardLabelPrefab", prefabs, 0, 0, 100, 30, typeof(Image), typeof(Button));
		UI("Line", standard, 0, 0, 0, 1, typeof(Image));
		AddText("Text", standard, "");
		var dot = UI("DotLabelPrefab", prefabs, 0, 0, 20, 20, typeof(Image), typeof(Button));
		// Both label templates carry the Label tag, and Instantiate copies the tag to every clone.
		standard.tag = dot.tag = "Label";

		var atlas = Node("SkullAtlas", null, Vector3.zero);
		// These two materials are the fallback for fields named FadeMaterial and
		// SelectionHighlighterMaterial; they are used only if no scene object of that name yields
		// a value.
		Bind(atlas.gameObject.AddComponent<Script_3DSkullAtlas>(), new Material(Shader.Find("Custom/Fade")) { name = "FadeMaterial" },
			new Material(Shader.Find("Custom/Highlighter")) { name = "SelectionHighlighterMaterial" });
		var controls = atlas.gameObject.AddComponent<Script_CameraControls>();
		Bind(controls);
		// These values are set after Bind, which writes only engine-object fields, so they stay;
		// the resolution matches the canvas.
		controls.ReferenceResolution = new Vector2(1365, 768);
		controls.CanRotate = controls.CanZoom = controls.CanPan = true;
		Bind(Node("MainMenu", null, Vector3.zero).gameObject.AddComponent<Script_MainMenu>());
		help.gameObject.AddComponent<Script_SwipeHelp>();
	}

	static Transform Node(string name, Transform parent, Vector3 position, params Type[] types)
	{
		// The given component types are added in the GameObject constructor, before the parent is
		// set. The object is a root and active at that moment, so AddComponent calls OnEnable for
		// a MonoBehaviour even when its future parent is inactive.
		var t = new GameObject(name, types).transform;
		t.SetParent(parent);
		t.localPosition = position;
		t.localRotation = Quaternion.identity;
		// SetParent keeps the world transform, so these three lines restore parent-relative
		// values. Without the scale reset, a child of a zero-scale mode panel would get localScale
		// zero, since the inverse of a zero scale is taken as zero. It would then stay invisible
		// once the panel is scaled up.
		t.localScale = Vector3.one;
		return t;
	}

	static RectTransform UI(string name, Transform parent, float x, float y, float width, float height, params Type[] types)
	{
		// Prepending RectTransform makes the GameObject constructor create a RectTransform as the
		// transform, which the cast relies on; it is not added a second time.
		var t = (RectTransform)Node(name, parent, new Vector3(x, y, 0), types.Prepend(typeof(RectTransform)).ToArray());
		t.sizeDelta = new Vector2(width, height);
		return t;
	}

	static Transform Canvas()
	{
		var canvas = UI("UI_Canvas", null, 0, 0, 0, 0, typeof(CanvasScaler));
		// Every position and size in both scenes is in these 1365 by 768 reference units.
		canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1365, 768);
		return canvas;
	}

	static void AddButton(string name, Transform parent, float x, float y) => UI(name, parent, x, y, 160, 40, typeof(Image), typeof(Button));

	/// <summary>
	/// Every text is 300 by 40 at its parent's centre, so two texts in one parent, such as
	/// FullDescriptionTitle and FullDescriptionText, overlap until moved.
	/// </summary>
	static void AddText(string name, Transform parent, string text) => UI(name, parent, 0, 0, 300, 40, typeof(Text)).GetComponent<Text>().text = text;

	static void AddToggle(string name, Transform parent, float x, float y, bool on, ToggleGroup group)
	{
		var toggle = UI(name, parent, x, y, 160, 40, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
		toggle.isOn = on;
		// The group is set after isOn; a null group leaves the toggle free of any group.
		toggle.group = group;
	}

	// A column of toggles, all off, 45 units apart from the top one down.
	static void AddToggles(Transform parent, float top, ToggleGroup group, params string[] names)
	{
		// Toggle i stands at top - 45 * i: from -180, four names land at -180, -225, -270 and
		// -315; an empty names array adds nothing.
		for (int i = 0; i < names.Length; i++)
			AddToggle(names[i], parent, 0, top - 45 * i, false, group);
	}

	static Transform AddSlider(string name, Transform parent, float min, float max)
	{
		var slider = UI(name, parent, 0, 0, 260, 30, typeof(Slider)).GetComponent<Slider>();
		(slider.minValue, slider.maxValue, slider.value) = (min, max, min);
		// The slider's transform is returned so a caption can be parented to it, as the explode
		// slider's is.
		return slider.transform;
	}

	// A hidden mode panel has a zero scale.
	static Transform ModePanel(string name, Transform modes)
	{
		var panel = UI(name, modes, 0, -100, 300, 600);
		// A zero scale hides the panel and everything under it without deactivating it, so
		// GameObject.Find still finds those objects.
		panel.localScale = Vector3.zero;
		return panel;
	}

	static void SlideShow(Transform panel, float width)
	{
		var slides = UI("Slides", panel, 0, 0, width, 400);
		var dots = UI("Dots", panel, 0, -220, 120, 20);
		for (int i = 1; i <= 3; i++)
		{
			UI("Slide_" + i, slides, 0, 0, width, 400, typeof(Image));
			// Dot i is at x 40 * i - 80, giving -40, 0 and 40; Dot_Marker starts at 0, over Dot_2.
			UI("Dot_" + i, dots, 40 * i - 80, 0, 16, 16, typeof(Image));
		}
		UI("Dot_Marker", dots, 0, 0, 20, 20, typeof(Image));
	}

	static void Labels(Transform parent, string category, params string[] labels)
	{
		var group = Node(category, parent, Vector3.zero);
		foreach (var label in labels)
		{
			// Each point takes four words, a name and three coordinates, split on single spaces,
			// so words i+1 to i+3 give the coordinates of the name at word i. A double space would
			// shift every later word.
			var w = label.Split(' ');
			Vector3 At(int i) => new Vector3(Player.N(w[i + 1]), Player.N(w[i + 2]), Player.N(w[i + 3]));
			var anchor = Node(w[0], group, At(0));
			// Child positions are offsets from the anchor, which has identity rotation and unit
			// scale, so each child's world point equals its listed point; a four-word label has no
			// children and skips the loop.
			for (int i = 4; i < w.Length; i += 4)
				Node(w[i], anchor, At(i) - At(0));
		}
	}

	// Fills each unset public field that holds an engine object from the scene object of that name,
	// else from the given assets.
	static void Bind(MonoBehaviour script, params Material[] assets)
	{
		// Public instance fields include those inherited from the engine base classes, such as
		// enabled, which the type test below skips.
		foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (!typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) continue;
			// The first object whose name equals the field name exactly wins, so object names must
			// match the script's field names, case included.
			var go = Engine.Objects.FirstOrDefault(o => o.name == field.Name);
			// A GameObject field takes the object itself; any other field takes that object's
			// first component of the field type, or null when it has none.
			object value = field.FieldType == typeof(GameObject) ? go : (object)go?.GetComponent(field.FieldType);
			// The field is written even when it already held a value; with no object and no asset
			// of that name it becomes null.
			field.SetValue(script, value ?? assets.FirstOrDefault(m => m.name == field.Name));
		}
	}
}
