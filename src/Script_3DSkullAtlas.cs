/*
 * Runs an interactive skull viewer. At start it prepares each child mesh of the head model
 * (collider, saved material, moved labels, list toggle) and wires the UI controls to handlers.
 * Each frame it either runs the aim tool or handles taps on bones and moves the screen-space
 * labels. Selecting a bone through ToggleFullDescription sets CurrentObject, which the fade, area,
 * hide and isolation handlers read. SetLabels rebuilds AllTheLabels and one UI button per label,
 * and UpdateLabels projects them every frame. The camera viewport is animated by iTween ValueTo
 * tweens that call the UpdateCameraRect methods by name.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Several handlers here change toggles, and that fires other listeners in turn.
/// CanChangeCameraRect is lowered during bulk changes so the nested ToggleFullDescription(null) and
/// RestoreLabels calls become no-ops until the outer method finishes.
/// </summary>
public class Script_3DSkullAtlas : Script_Base {

    // UI CANVAS SCALE
    [Header("General Properties")]
    Vector3 UICanvasScale;
    /// <summary>
    /// Canvas size in canvas units. ToggleSimpleDescription uses it to size the bottom description
    /// panel.
    /// </summary>
    Vector2 UICanvasSize;
    /// <summary>
    /// Factor applied component-wise to camera screen points to turn pixels into canvas
    /// anchoredPosition units for labels and the aim target.
    /// </summary>
    Vector3 ScreenScale;

    // SCENE OBJECTS
    public Camera OrbitCamera;
    public GameObject HeadModel;
    public GameObject ColliderModel;
    public Transform HeadLabels;
    public Transform UILabelsRoot;
    public GameObject StandardLabelPrefab;
    public GameObject DotLabelPrefab;
    public Material FadeMaterial;
    public Material SelectionHighlighterMaterial;
    /// <summary>
    /// Built in Prepare3DObjects with no mesh. ToggleFullDescription copies the selected bone's
    /// mesh into it and parents it to that bone, so it follows the bone when the bone moves or is
    /// deactivated.
    /// </summary>
    GameObject SelectionHighlighter;

    // GENERAL PROPERTIES
    GameObject CurrentObject;
    /// <summary>
    /// Set at the end of SetIsolationMode. While true, DetectClicksOnBones ignores taps and
    /// ResetView centres on the selected bone.
    /// </summary>
    bool isIsolated;
    /// <summary>
    /// Time.time of the last mouse press, used to tell a short tap from a drag.
    /// </summary>
    float ClickTimer;
    /// <summary>
    /// XMLPath and XMLNode are chosen by the isolation branch in SetIsolationMode and read at its
    /// end to fill the full description.
    /// </summary>
    string XMLPath;
    string XMLNode;
    float FullDescriptionPanelWidth;
    /// <summary>
    /// Written by the UpdateCameraXCorner tween and read by UpdateCameraRectBoth. This lets two
    /// separate tweens drive the viewport's x and width together.
    /// </summary>
    float CameraXCorner;

    // UI ELEMENTS
    [Header("UI Elements")]
    public Toggle Toggle_Colors;
    public Toggle Toggle_Labels;
    public GameObject SimpleDescriptionPanel;
    public GameObject FullDescriptionPanel;
    public Text FullDescriptionTitle;
    public Text FullDescriptionText;
    public Scrollbar FullDescriptionScrollbar;
    /// <summary>
    /// Label transform the active-label marker follows in UpdateLabels. Null stops the following.
    /// </summary>
    Transform ClickedLabel;
    public Transform Image_ActiveLabelMarker;
    public Toggle Toggle_DetailedView;
    public Toggle Toggle_HideObject;
    public Toggle Toggle_FadeObject;
    public Toggle Toggle_ShowAreas;
    public Button Button_CloseFullDescription;
    public Toggle Toggle_ModesPanel;
    public GameObject ModesPanel;
    public Button Button_ResetView;
    public Button Button_Aim;
    public Image AimTarget;
    /// <summary>
    /// Raised by the aim button. Update then runs only AimCameraTarget until the next mouse press
    /// clears it.
    /// </summary>
    bool isAiming;

    // GENERAL MODE UI ELEMENTS
    [Header("General Mode UI Elements")]
    public GameObject GeneralModePanel;
    public Toggle Toggle_GeneralModePanel;
    public Toggle Toggle_BonesLabels;
    public Toggle Toggle_CraniometricLabels;
    public Toggle Toggle_GeneralLabels;
    public Toggle Toggle_SuturesLabels;
    public Slider Slider_Slice;
    public Slider Slider_Explode;
    public GameObject BoneTogglePrefab;
    public Transform BoneTogglesParent;
    public Button Button_HideAllObjects;
    public Button Button_ResetBones;

    // SKULLBASE MODE UI ELEMENTS
    [Header("SkullBase Mode UI Elements")]
    public GameObject SkullBaseModePanel;
    public Toggle Toggle_SkullBaseModePanel;
    public Toggle Toggle_AnteriorCranialFossa;
    public Toggle Toggle_MiddleCranialFossa;
    public Toggle Toggle_PosteriorCranialFossal;
    public Toggle Toggle_AnteriorSkullBase;
    public Toggle Toggle_MiddleSkullBase;
    public Toggle Toggle_PosteriorSkullBase;
    /// <summary>
    /// When false, ToggleFullDescription(null) skips its panel and viewport animation and
    /// RestoreLabels does nothing.
    /// </summary>
    bool CanChangeCameraRect = true;

    // CRANIOMETRIC MODE UI ELEMENTS
    [Header("Craniometric Mode UI Elements")]
    public GameObject CraniometricModePanel;
    public Toggle Toggle_CraniometricModePanel;
    public Toggle Toggle_CraniometricSlide01;
    public Toggle Toggle_CraniometricSlide02;
    public Toggle Toggle_CraniometricSlide03;
    public Toggle Toggle_CraniometricSlide04;
    public GameObject CraniometricSlide01;
    public GameObject CraniometricSlide02;
    public GameObject CraniometricSlide03;
    public GameObject CraniometricSlide04;

    // LAYER CONTROLLER
    List<Material> OriginalMaterials = new List<Material>();
    /// <summary>
    /// World-space label transforms currently shown. Each has a matching UI button named "Button_"
    /// plus the label name under UILabelsRoot.
    /// </summary>
    List<Transform> AllTheLabels = new List<Transform>();
    /// <summary>
    /// Holds "RESET", "Fossa" or "SkullBase". Any value other than "RESET" blocks bone taps in
    /// DetectClicksOnBones.
    /// </summary>
    string SkullBaseMode = "RESET";



    /// <summary>
    /// The setup calls run before any listener is attached, so the toggle changes they make fire
    /// nothing. RestoreLabels at the end builds the first labels from the final toggle states.
    /// </summary>
    void Start ()
    {
        // GET THE UI'S CANVAS SCALE
        UICanvasScale = GameObject.Find("UI_Canvas").GetComponent<RectTransform>().lossyScale;
        UICanvasSize = GameObject.Find("UI_Canvas").GetComponent<RectTransform>().sizeDelta;
        Vector2 ReferenceResolution = GameObject.Find("UI_Canvas").GetComponent<CanvasScaler>().referenceResolution;
        Vector2 ActualRes = new Vector2(Screen.width, Screen.height);
        float CanvasScalerRatio = UICanvasSize.x / ReferenceResolution.x;
        // Example: a reference resolution of 1920x1080 on a 960x540 screen with a canvas 2400 wide
        // gives a ratio of 1.25 and ScreenScale (2.5, 2). Only x carries the canvas ratio.
        ScreenScale = new Vector2((ReferenceResolution.x / ActualRes.x) * CanvasScalerRatio, (ReferenceResolution.y / ActualRes.y));

        // GET THE SIZE OF THE FULL DESCRIPTION PANEL
        FullDescriptionPanelWidth = FullDescriptionPanel.GetComponent<RectTransform>().sizeDelta.x;

        // Must run before ToggleFullDescription(null) below, which reads the SelectionHighlighter
        // this call creates.
        Prepare3DObjects();
        CreateBonesToggles();

        // DEACTIVATE MODES PANEL
        ToggleModesPanel(false);

        // ACTIVATE GENERAL MODE PANEL
        ToggleMode(GeneralModePanel);

        // DEACTIVATE FULL DESCRIPTION PANEL
        ToggleFullDescription(null);

        // DEACTIVATE CRANIOMETRYC SLIDES
        CraniometricSlide01.SetActive(false);
        CraniometricSlide02.SetActive(false);
        CraniometricSlide03.SetActive(false);
        CraniometricSlide04.SetActive(false);

        // SET ACTIVE STATE TO FALSE FOR AIM TARGET
        AimTarget.gameObject.SetActive(false);



        // ACTIONS TO BE PERFORMED AFTER THE SCRIPT HAS BEEN LOADED

        Toggle_ModesPanel.onValueChanged.AddListener(delegate {
            // ToggleModesPanel slides the panels and animates the viewport width for either state.
            ToggleModesPanel(Toggle_ModesPanel.isOn);
        });

        // The mode-panel listeners do not check isOn, so ToggleMode runs on both the on change and
        // the off change of each toggle.
        Toggle_GeneralModePanel.onValueChanged.AddListener(delegate {
            ToggleMode(GeneralModePanel);
        });
            
        Toggle_CraniometricModePanel.onValueChanged.AddListener(delegate {
            ToggleMode(CraniometricModePanel);
        });
        
        Toggle_SkullBaseModePanel.onValueChanged.AddListener(delegate {
            ToggleMode(SkullBaseModePanel);
        });

        Toggle_DetailedView.onValueChanged.AddListener(delegate {
            SetIsolationMode(Toggle_DetailedView.isOn);
        });

        Toggle_HideObject.onValueChanged.AddListener(delegate {
            ToggleHide(Toggle_HideObject.isOn);
        });

        Toggle_FadeObject.onValueChanged.AddListener(delegate {
            ToggleFade(Toggle_FadeObject.isOn);
        });

        Toggle_ShowAreas.onValueChanged.AddListener(delegate {
            ToggleAreas(Toggle_ShowAreas.isOn);
        });

        Toggle_Colors.onValueChanged.AddListener(delegate {
            ToggleColors(Toggle_Colors.isOn);
        });

        Button_HideAllObjects.onClick.AddListener(HideAllObjects);

        Button_ResetBones.onClick.AddListener(ResetBones);

        Button_CloseFullDescription.onClick.AddListener(delegate {
            ToggleFullDescription(null);
        });

        Slider_Slice.onValueChanged.AddListener(delegate {
            // The slice slider is the near clip plane distance, so its range is in camera distance
            // units.
            OrbitCamera.nearClipPlane = Slider_Slice.value;
        });

        Slider_Explode.onValueChanged.AddListener(delegate {
            // Scrubbing works because Prepare3DObjects started the Explode clip with speed 0, so
            // its time stays wherever it is set.
            HeadModel.GetComponent<Animation>()["Explode"].time = Slider_Explode.value;
        });

        Toggle_Labels.onValueChanged.AddListener(delegate {
            // Only the container is hidden. The labels stay in AllTheLabels, and UpdateLabels
            // keeps positioning them.
            UILabelsRoot.gameObject.SetActive(Toggle_Labels.isOn);
        });

        Button_ResetView.onClick.AddListener(delegate { ResetView(); });

        // The aim itself happens on the next mouse press, handled in AimCameraTarget.
        Button_Aim.onClick.AddListener(delegate { isAiming = true; });



        // ACTIONS TO BE PERFORMED ONLY IN 'GENERAL MODE'

        Toggle_BonesLabels.onValueChanged.AddListener(delegate {
            // Each SetLabels call clears every shown label first. Turning any label toggle off
            // therefore removes all labels, not only its own category.
            SetLabels("Bones_Labels", Toggle_BonesLabels.isOn);
        });

        Toggle_CraniometricLabels.onValueChanged.AddListener(delegate {
            SetLabels("Craniometric_Labels", Toggle_CraniometricLabels.isOn);
        });

        Toggle_GeneralLabels.onValueChanged.AddListener(delegate {
            SetLabels("General_Labels", Toggle_GeneralLabels.isOn);
        });

        Toggle_SuturesLabels.onValueChanged.AddListener(delegate {
            SetLabels("Sutures_Labels", Toggle_SuturesLabels.isOn);
        });






        // ACTIONS TO BE PERFORMED ONLY IN 'SKULLBASE MODE'

        Toggle_AnteriorCranialFossa.onValueChanged.AddListener(delegate {
            SetLabels("SkullBase_AnteriorCranialFossa", Toggle_AnteriorCranialFossa.isOn);
        });

        Toggle_MiddleCranialFossa.onValueChanged.AddListener(delegate {
            SetLabels("SkullBase_MiddleCranialFossa", Toggle_MiddleCranialFossa.isOn);
        });

        Toggle_PosteriorCranialFossal.onValueChanged.AddListener(delegate {
            SetLabels("SkullBase_PosteriorCranialFossa", Toggle_PosteriorCranialFossal.isOn);
        });

        Toggle_AnteriorSkullBase.onValueChanged.AddListener(delegate {
            SetLabels("SkullBase_AnteriorSkullBase", Toggle_AnteriorSkullBase.isOn);
        });

        Toggle_MiddleSkullBase.onValueChanged.AddListener(delegate {
            SetLabels("SkullBase_MiddleSkullBase", Toggle_MiddleSkullBase.isOn);
        });

        Toggle_PosteriorSkullBase.onValueChanged.AddListener(delegate {
            SetLabels("SkullBase_PosteriorSkullBase", Toggle_PosteriorSkullBase.isOn);
        });






        // ACTIONS TO BE PERFORMED ONLY IN 'CRANIOMETRIC MODE'

        Toggle_CraniometricSlide01.onValueChanged.AddListener(delegate {
            CraniometricSlide01.SetActive(Toggle_CraniometricSlide01.isOn);
        });

        Toggle_CraniometricSlide02.onValueChanged.AddListener(delegate {
            CraniometricSlide02.SetActive(Toggle_CraniometricSlide02.isOn);
        });

        Toggle_CraniometricSlide03.onValueChanged.AddListener(delegate {
            CraniometricSlide03.SetActive(Toggle_CraniometricSlide03.isOn);
        });

        Toggle_CraniometricSlide04.onValueChanged.AddListener(delegate {
            CraniometricSlide04.SetActive(Toggle_CraniometricSlide04.isOn);
        });

        // Builds the initial labels now that the listeners exist and the mode toggles hold their
        // defaults.
        RestoreLabels();
    }





    // STORE ORIGINAL OBJECTS' MATERIALS AND CREATE A COLLIDER FOR EVERY OBJECT
    /*------------------------------------------------------------------------------------------*/
    void Prepare3DObjects()
    {
        // PLAY THE ANIMATION COMPONENT ASSIGNED TO THE 3D MODEL
        HeadModel.GetComponent<Animation>().Play("Explode");

        // MODIFY THE 'SPEED' PROPERTY OF THE 'EXPLODE' ANIMATION CLIP
        HeadModel.GetComponent<Animation>()["Explode"].speed = 0;

        // FOR ALL THE OBJECTS, ADD A COLLIDER
        foreach (Transform Bone in HeadModel.transform) {

            // STORE ORIGINAL MATERIALS
            OriginalMaterials.Add(Bone.GetComponent<MeshRenderer>().material);

            // CREATE A MESH COLLIDER FOR THE CURRENT BONE
            Bone.gameObject.AddComponent<MeshCollider>();
            // Every bone needs a child named bone name plus "_Collider" with a MeshFilter under
            // ColliderModel. The lookup throws otherwise.
            Bone.GetComponent<MeshCollider>().sharedMesh = ColliderModel.transform.Find(Bone.name + "_Collider").GetComponent<MeshFilter>().sharedMesh;

            // MOVE LABELS FROM HEADLABELS TO CORRESPONDING BONE
            HeadLabels.Find("Bones_Labels").Find(Bone.name + "_Label").parent = Bone;
            HeadLabels.Find("BonesDetails_Labels").Find(Bone.name + "_Details").parent = Bone;
        }

        // DESTROY THE COLLIDERMODEL OBJECT THAT'S NO LONGER NEEDED
        Destroy(ColliderModel);

        // CREATE THE 'SELECTIONHIGHLIGHTER' OBJECT
        SelectionHighlighter = new GameObject("SelectionHighlighter");
        SelectionHighlighter.AddComponent<MeshFilter>();
        SelectionHighlighter.AddComponent<MeshRenderer>();
        SelectionHighlighter.GetComponent<MeshRenderer>().material = SelectionHighlighterMaterial;
        SelectionHighlighter.AddComponent<Script_PulseAlpha>();
    }





    // CREATE BONES TOGGLES WITHIN GENERAL MODE PANEL
    /*------------------------------------------------------------------------------------------*/
    void CreateBonesToggles()
    {
        // Adds one list toggle per bone, named "Toggle_" plus the bone name. ControlBoneToggles
        // and ToggleHide find the toggles by that name.
        foreach (Transform Bone in HeadModel.transform) {

            // CREATE CURRENT TOGGLE
            GameObject BoneToggle = Instantiate(BoneTogglePrefab, Vector3.zero, Quaternion.identity);

            // ASSIGN A NAME TO THE TOGGLE
            BoneToggle.name = "Toggle_" + Bone.name;

            // CHANGE THE UI LABEL TO MATCH THE BONE'S NAME
            BoneToggle.GetComponentInChildren<Text>().text = FormatString(Bone.name, false, false, true);

            // CHANGE THE TOGGLE'S PARENT TO THE 'BONETOGGLESPARENT' OBJECT
            BoneToggle.transform.SetParent(BoneTogglesParent);
            BoneToggle.transform.localScale = Vector3.one;
            // childCount already includes this toggle, so toggles are stacked 60 units apart: the
            // first at 0, the second at -60. This assumes the parent starts with no children.
            BoneToggle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60 * (BoneTogglesParent.childCount - 1));

            // SETUP TOGGLE'S EVENT BEHAVIOUR
           BoneToggle.GetComponent<Toggle>().onValueChanged.AddListener(delegate {
                // Every bone toggle runs the same handler, which re-reads all the toggles rather
                // than only the one that changed.
                ControlBoneToggles();
            });
        }

        // RESIZE TOGGLISTPARENT TO BE ABLE TO CONTAIN ALL TOGGLES
        BoneTogglesParent.GetComponent<RectTransform>().sizeDelta = new Vector2(260, BoneTogglesParent.childCount * 60);
    }





    // MANAGE BONE LABELS
    /*------------------------------------------------------------------------------------------*/
    public void SetLabels(string LabelCategory, bool Value)
    {
        // CLEAR LIST OF ALL LABELS
        AllTheLabels.Clear();

        // DESTROY ALL CHILD OBJECTS CONTAINED IN UILABELSROOT OBJECT
        foreach (Transform UIChild in UILabelsRoot) Destroy(UIChild.gameObject);

        // ACTIVATE/DEACTIVATE ANCILLARY UI ELEMENTS
        Slider_Explode.interactable = true;
        // Defaults that the category branches below may override.
        Image_ActiveLabelMarker.gameObject.SetActive(false);

        // IF VALUE IS FALSE, RETURN BECAUSE WE EXIT OUT OF BONES LABELS
        if (!Value) return;

        // OTHERWISE POPULATE THE 'ALLTHELABELS' LIST
        else {

            // PUT ALL TYPES OF LABELS IN A DICTIONARY
            Dictionary<string, int> SwitchDictionary = new Dictionary<string, int> {

                {"Bones_Labels", 0},
                {"Craniometric_Labels", 1},
                {"General_Labels", 1},
                {"Sutures_Labels", 1},
                {"SkullBase_AnteriorCranialFossa", 2},
                {"SkullBase_MiddleCranialFossa", 2},
                {"SkullBase_PosteriorCranialFossa", 2},
                {"SkullBase_AnteriorSkullBase", 2},
                {"SkullBase_MiddleSkullBase", 2},
                {"SkullBase_PosteriorSkullBase", 2}

            };

            // SWITCH ON THE DICTIONARY ELEMENTS DEFINED ABOVE
            if (SwitchDictionary.TryGetValue(LabelCategory, out int Switch)) {

                switch (Switch) {

                    // LOOK FOR BONE LABELS
                    case 0:

                        // Bones hidden through their list toggles get no label.
                        foreach (Transform Bone in HeadModel.transform) {
                            if (Bone.gameObject.activeSelf) {
                                AllTheLabels.Add(Bone.Find(Bone.name + "_Label"));
                            }
                        }

                        // Leaving skull base mode restores the full pitch range and sets
                        // SkullBaseMode back to "RESET".
                        ToggleSkullBaseMode(false, SkullBaseMode);

                        break;



                    // LOOK FOR CRANIOMETRIC, GENERAL AND SUTURES LABELS
                    case 1:

                        foreach (Transform Label in HeadLabels.Find(LabelCategory)) {
                            AllTheLabels.Add(Label);
                        }

                        // These labels stay under HeadLabels rather than moving with the bones.
                        // The explode slider is locked at 0 while they are shown.
                        Slider_Explode.interactable = false;
                        Slider_Explode.value = 0;

                        ToggleSkullBaseMode(false, SkullBaseMode);

                        break;


                   
                    // LOOK FOR SKULLBASE LABELS
                    case 2:

                        foreach (Transform Label in HeadLabels.Find(LabelCategory)) {
                            AllTheLabels.Add(Label);
                        }

                        Slider_Explode.interactable = false;
                        Slider_Explode.value = 0;

                        // Switches the camera into skull base or fossa mode according to the
                        // category name.
                        ToggleSkullBaseMode(true, LabelCategory);

                        break;


                }

            } 
            
            // LOOK FOR EXTENDED DETAILS LABELS
            else {
                // Reached, for example, by SetIsolationMode passing the bone name plus "_Details".
                // Replace leaves that name unchanged, and the lookup finds the details group moved
                // under the bone. This path needs CurrentObject to be non-null.
                foreach (Transform Label in CurrentObject.transform.Find(LabelCategory.Replace("_Labels", "_Details"))) {
                    AllTheLabels.Add(Label);
                } 
            }
        }

        // SETTING EXPLODE TEXT
        if (Slider_Explode.interactable) {
            // The slider caption tells the user why exploding is unavailable while it is locked.
            Slider_Explode.GetComponentInChildren<Text>().text = "EXPLODE BONES";
        }
        if (!Slider_Explode.interactable) {
            Slider_Explode.GetComponentInChildren<Text>().text = "(REACTIVATE BONES LABELS)";
        }

        // CREATE OUR UI LABELS
        foreach (Transform Label in AllTheLabels) {

            GameObject NewButton;

            // Bone, craniometric and general labels get a text button sized to the text width plus
            // 10 and a height of 30. Every other category gets the dot prefab.
            if (LabelCategory == "Bones_Labels" || LabelCategory == "Craniometric_Labels" || LabelCategory == "General_Labels") {

                // INSTANTIATE NEW BUTTONS
                NewButton = Instantiate(StandardLabelPrefab);
                NewButton.GetComponentInChildren<Text>().text = FormatString(Label.name, true, true, true);
                NewButton.GetComponent<RectTransform>().sizeDelta = new Vector2(NewButton.GetComponentInChildren<Text>().preferredWidth + 10, 30);

            } else {

                // INSTANTIATE NEW LABELS
                NewButton = Instantiate(DotLabelPrefab);

            }

            // DECLARE INSTANTIATE LABELS
            NewButton.name = "Button_" + Label.name;
            // The name must stay "Button_" plus the label name, because UpdateLabels finds each
            // button by that name.
            NewButton.transform.SetParent(UILabelsRoot);
            NewButton.GetComponent<RectTransform>().localScale = Vector3.one;

            // WHAT WE WANT TO DO IF LABEL CATEGORY IS 'EXTENDED BONE LABELS'
            if (LabelCategory.Contains("_Details")) {

                // Label.parent.parent is the bone, because the label sits in the bone's details
                // group. Example: if FormatString returns "Frontal" for the bone, "Frontal_Sinus"
                // becomes "_Sinus" and then "Sinus".
                string Cleared_BoneName = FormatString(Label.parent.parent.name, true, true, false);
                string LabelName = Label.name.Replace(Cleared_BoneName, string.Empty);
                LabelName = LabelName.Replace("_", string.Empty);

                // This category name becomes the XML file and root node name in
                // ToggleSimpleDescription.
                string CategoryName = FormatString(LabelCategory, true, true, false) + "_Labels";

                // NewButton and the strings are declared inside the loop body, so each listener
                // captures its own button and name.
                NewButton.GetComponent<Button>().onClick.AddListener(delegate {
                    ToggleSimpleDescription(true, CategoryName, LabelName, NewButton.transform);
                });
            
            } else {
            //IF LABELS ARE ORIGINAL SKULL LABELS, DIFFERENTIATE BETWEEN BONE LABELS AND ALL THE OTHERS

                if (LabelCategory == "Bones_Labels") {

                    // WHAT WE WANT TO DO IF LABEL CATEGORY IS 'BONES_LABELS'
                    GameObject LinkedBone = Label.transform.parent.gameObject;

                    NewButton.GetComponent<Button>().onClick.AddListener(delegate {
                        ToggleFullDescription(LinkedBone);
                    });
                }

                if (LabelCategory != "Bones_Labels") {

                    string CallingLabelname = Label.name;

                    // WHAT WE WANT TO DO IF THE LABEL HAS NO CHILD LABELS ATTACHED
                    if (NewButton.transform.childCount == 0) {

                        NewButton.GetComponent<Button>().onClick.AddListener(delegate {
                            ToggleSimpleDescription(true, LabelCategory, CallingLabelname, NewButton.transform);
                        });
                    }

                    // WHAT TO DO IF THE LABEL HAS MULTIPLE LABELS ATTACHED
                    if (NewButton.transform.childCount > 0) {
                        NewButton.GetComponent<Button>().onClick.AddListener(delegate {
                            ToggleSimpleDescription(true, LabelCategory, CallingLabelname, null);
                        });
                    }
                }
            }
        }
    }




    // CALL AIM CAMERA TARGET, CONTROL THE LABELS AND DETAILED BONES +++ MODEL VISUALIZATION +++
    /*------------------------------------------------------------------------------------------*/
    void Update()
    {
        // WHEN THE AIM BUTTON IS PRESSED, CALL AIM CAMERA TARGET FUNCTION
        if (isAiming) {
            // The early return means labels and bone taps are not updated while aiming.
            AimCameraTarget();
            return;
        }

        // IF AIM CAMERA IS NO LONGER ACTIVE, UPDATE POSITION AIM TARGET
        if (AimTarget.gameObject.activeSelf) {
            // Keeps the aim target over the camera pivot set by the last aim, converted to canvas
            // units.
            Vector3 ScaledScreenPosWorld = Vector3.Scale(OrbitCamera.WorldToScreenPoint(GetComponent<Script_CameraControls>().NewDummyPos), ScreenScale);
            AimTarget.GetComponent<RectTransform>().anchoredPosition = ScaledScreenPosWorld;
        }

        DetectClicksOnBones();
        UpdateLabels();
    }





    // AIM CAMERA TOOL -> SET THE CAMERA PIVOT EXACTLY WHERE THE USER IS POINTING
    /*------------------------------------------------------------------------------------------*/
    void AimCameraTarget()
    {
        // A white button means aiming has just started. It is tinted orange and set pulsing once,
        // and later frames skip this.
        if (Button_Aim.GetComponent<Image>().color == Color.white) {
            Button_Aim.GetComponent<Image>().color = new Color(1f, 0.50f, 0f, 0.5f);
            Button_Aim.gameObject.AddComponent<Script_PulseScale>();
        }
 
        // The next press ends aiming whether or not the ray hits anything.
        if (Input.GetMouseButtonDown(0)) {
            RaycastHit _Hit;
            Ray _Ray = OrbitCamera.ScreenPointToRay(Input.mousePosition);

            // Only hits within 250 units move the pivot. A miss just resets the button.
            if (Physics.Raycast(_Ray, out _Hit, 250f)) {   
                GetComponent<Script_CameraControls>().NewDummyPos = _Hit.point;
                GetComponent<Script_CameraControls>().SetCameraDummyPos();
                // Moves the camera pivot to the hit point and clears any pan.
                GetComponent<Script_CameraControls>().ResetCameraPan();

                AimTarget.gameObject.SetActive(true);
                AimTarget.gameObject.GetComponent<Script_Autodeactivate>().CallAutodeactivate();
            }

            // Undoes the tint and pulse. The scale is reset because the pulse component may have
            // left it changed.
            Destroy(Button_Aim.gameObject.GetComponent<Script_PulseScale>());
            Button_Aim.transform.localScale = Vector3.one;
            Button_Aim.GetComponent<Image>().color = Color.white;
            isAiming = false;
        }
    }





    // RESET CAMERA VIEW ON ISOLATED OBJECT AND MAINTAIN ISOLATION MODE
    /*------------------------------------------------------------------------------------------*/
    void ResetView()
    {
        // While a bone is isolated, the view recentres on that bone's bounds instead of the
        // default pivot.
        if (CurrentObject != null && isIsolated) {
            GetComponent<Script_CameraControls>().NewDummyPos = CurrentObject.GetComponent<MeshRenderer>().bounds.center;
        } else {
            GetComponent<Script_CameraControls>().NewDummyPos = GetComponent<Script_CameraControls>().DefaultDummyPos;
        }

        GetComponent<Script_CameraControls>().SetCameraDummyPos();
        // Either way the camera is zoomed out around the new pivot.
        GetComponent<Script_CameraControls>().ZoomOut();
    }





    // HANDLES TAPS ON SCREEN, AND CHECKS WHETHER THEY HIT A BONE IN THE SCENE OR NOT
    /*------------------------------------------------------------------------------------------*/
    void DetectClicksOnBones()
    {
        // IF WE ARE IN 'DETAILED VIEW' MODE, RETURN
        if (isIsolated || Input.touchCount > 1) 
            return;

        // IF WE ARE IN SKULLBASE MODE, RETURN
        if (SkullBaseMode != "RESET")
            return;

        // IF POINTER IS OVER THE UI, EXIT THE 'DETECTCLICKSONBONES' FUNCTION
        if (EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject(0))
            return;

        // IF WE ARE ROTATING THE CAMERA, RETURN
        if (GetComponent<Script_CameraControls>().isRotating || Input.touchCount > 1)
            return;

        // Remembers when the press started so the release below can be timed.
        if (Input.GetMouseButtonDown(0))
            ClickTimer = Time.time;

        RaycastHit _Hit;
        Ray _Ray = OrbitCamera.ScreenPointToRay(Input.mousePosition);

        // A release within 0.4 s of the press counts as a tap. Example: press at 10.0 s and
        // release at 10.3 s opens the hit object. A 0.5 s hold is treated as a drag and ignored.
        if (Input.GetMouseButtonUp(0) && Time.time-ClickTimer < 0.4f &&
            Physics.Raycast(_Ray, out _Hit, 250f)) {
                // The object of the first collider the ray hits is passed as the selected bone.
                ToggleFullDescription(_Hit.collider.gameObject);
        }
    }
    





    // UPDATE EVERY LABEL'S ANCHORED POSITION AND VISIBILITY +++ REAL-TIME, RUNNING ON UPDATE +++ 
    /*------------------------------------------------------------------------------------------*/
    void UpdateLabels()
    {
        // IF CLICKED LABEL IS ACTIVE, UPDATE THE POSITION OF THE 'ACTIVE LABEL MARKER' FOR THAT LABEL
        if (ClickedLabel != null) {
            // Follows the world position of the clicked label so the marker stays on it while the
            // camera moves.
            Image_ActiveLabelMarker.transform.position = ClickedLabel.position;
        }

        // SET CUSTOM SIZE RATIO BASED ON THE REAL-TIME POSITION OF THE CAMERA 
        Vector3 CustomSizeRatio = Vector3.one + Vector3.one * (1-GetComponent<Script_CameraControls>().ActualZoomLevel) * 0.5f;

        // FIND LINE ORIGIN POSITION -> THIS IS REALLY IMPORTANT, BECAUSE IT'S WHERE LINES ORIGINATE FROM! 
        Vector3 LineOriginPosition = Vector3.Scale(OrbitCamera.WorldToScreenPoint(new Vector3(0, -1, -5)), ScreenScale);

        // UPDATE E VERY SINGLE LABELS IN THE 'ALLTHELABELS' LIST
        foreach (Transform Label in AllTheLabels) {

            Transform CurrentLabel = Label;

            // For a label with several anchor points, the child nearest the camera is used. The
            // comparison uses squared distances starting from child 0.
            if(Label.childCount > 0) {

                CurrentLabel = Label.GetChild(0);

                foreach (Transform Child in Label) {

                    float Distance01 = (OrbitCamera.transform.position - CurrentLabel.position).sqrMagnitude;
                    float Distance02 = (OrbitCamera.transform.position - Child.position).sqrMagnitude;

                    if (Distance02 < Distance01) CurrentLabel = Child;
                }
            }

            // Relies on the "Button_" naming from SetLabels.
            Transform ActiveLabel = UILabelsRoot.Find("Button_" + Label.name);

            // ACTIVATE AND DEACTIVATE LABELS TO AVOID THEM OVERLAYING
            ActiveLabel.gameObject.SetActive(Vector3.Distance(CurrentLabel.position, OrbitCamera.transform.position) > OrbitCamera.nearClipPlane);

            // DEACTIVATES IF BONE IS HIDDEN BEHIND ANOTHER OBJECT
            RaycastHit _Hit;
            // A line from the label to Camera.main that hits something farther from the camera
            // than its near plane means the label is occluded.
            if (ActiveLabel.gameObject.activeSelf && Physics.Linecast(CurrentLabel.position, Camera.main.transform.position, out _Hit)) {
                if (Vector3.Distance(_Hit.point, Camera.main.transform.position) > Camera.main.nearClipPlane) {
                    ActiveLabel.gameObject.SetActive(false);
                }
            }

            // DEACTIVATES IF LABEL IS HIDDEN BEHIND NEARCLIPPLANE
            if (ActiveLabel.gameObject.activeSelf && !Physics.CheckSphere(CurrentLabel.position, 0.5f, 5, QueryTriggerInteraction.Ignore)) {
                ActiveLabel.gameObject.SetActive(false);
            }

            // CONTROL ANCHORED POSITION 
            Vector3 ScaledScreenPos = OrbitCamera.WorldToScreenPoint(CurrentLabel.position);

            // [BIVIO] DEACTIVATES IF ANCHORED POSITION IS OUTSIDE THE CAMERA PIXEL RECT...
            if (ActiveLabel.gameObject.activeSelf) {
                // The test uses raw pixel coordinates, before conversion to canvas units.
                if (!OrbitCamera.pixelRect.Contains(ScaledScreenPos)) {
                    ActiveLabel.gameObject.SetActive(false);
                }
            }

            // ...OTHERWISE CONTROL ANCHORED POSITION
            ScaledScreenPos = Vector3.Scale(ScaledScreenPos, ScreenScale);
            // The position is written even for hidden labels, so a label reappears in the right
            // place.
            ActiveLabel.GetComponent<RectTransform>().anchoredPosition = ScaledScreenPos;

            if (ActiveLabel.gameObject.activeSelf) {

                // IF LABEL HAS MULTIPLE CHILD, INCREASE DISTANCE FROM ORIGINAL ANCHOR TO MATCH BIG TEXT BODY
                if (ActiveLabel.transform.childCount > 0) {

                    // Pushes the text 70 units further along the line from the origin. Example: a
                    // label at (500,300) with origin (400,300) moves to (570,300).
                    Vector3 OffsetFromLineOrigin = ScaledScreenPos - LineOriginPosition;

                    Vector3 NewAnchoredPos = ScaledScreenPos + OffsetFromLineOrigin.normalized * 70;
                    ActiveLabel.GetComponent<RectTransform>().anchoredPosition = NewAnchoredPos;

                    // SET LENGTH AND ROTATION BETWEEN ANCHOR AND TEXT -> TARGETING CHILD
                    Vector2 DiffBetweenAnchors = ScaledScreenPos - NewAnchoredPos;

                    // Labels with children need child objects named "Line" and "Text".
                    RectTransform LineTarget = ActiveLabel.transform.Find("Line").GetComponent<RectTransform>();
                    LineTarget.sizeDelta = new Vector2(DiffBetweenAnchors.magnitude, 1);

                    // The line is rotated toward the anchor. In the example above, (-70,0) gives
                    // 180 degrees.
                    float LinerotationZ = Mathf.Atan2(DiffBetweenAnchors.y, DiffBetweenAnchors.x) * Mathf.Rad2Deg;
                    LineTarget.localRotation = Quaternion.Euler(0, 0, LinerotationZ);

                   ActiveLabel.transform.Find("Text").GetComponent<Text>().rectTransform.localScale = CustomSizeRatio;
                }

                else {
                    // Plain labels scale as a whole.
                    ActiveLabel.GetComponent<RectTransform>().localScale = CustomSizeRatio;
                }
            }
        }
    }





    // TOGGLE MODES PANEL
    void ToggleModesPanel(bool Value)
    {
        // The bottom description is hidden while the modes panel is open.
        SimpleDescriptionPanel.SetActive(!Value);

        if (Value) {
            // Panel width converted to screen pixels by the canvas scale.
            float ModesPanelSliderWidth = ModesPanel.GetComponent<RectTransform>().sizeDelta.x * UICanvasScale.x;
            iTween.MoveTo(ModesPanel, iTween.Hash("x", ModesPanelSliderWidth + (CheckScreenRatio() / 2) * UICanvasScale.x, "time", 0.50f));
            iTween.MoveTo(FullDescriptionPanel, iTween.Hash("x", Screen.width, "time", 0.50f));

            // Example: a 300-unit panel at scale 1 on a 1920-pixel screen gives a width of 1 -
            // 300/1920 = 0.84375.
            float CalculatedCamRectWidth = 1 - ModesPanelSliderWidth/Screen.width;

            // With a bone selected, one tween drives the left edge and another the width.
            // UpdateCameraRectBoth reads the edge written by the first, so both must run together.
            if (CurrentObject != null) {
                iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", (1 - CalculatedCamRectWidth), "easeType", "easeOutExpo", "time", 0.5f, "onupdate", "UpdateCameraXCorner"));
                iTween.ValueTo(gameObject, iTween.Hash("from", OrbitCamera.rect.width, "to", CalculatedCamRectWidth, "easeType", "easeOutExpo", "time", 0.5f, "onupdate", "UpdateCameraRectBoth"));
            }

            if (CurrentObject == null) { 
                // With nothing selected, the viewport keeps its right edge at 1 and only its width
                // shrinks.
                iTween.ValueTo(gameObject, iTween.Hash("from", OrbitCamera.rect.width, "to", CalculatedCamRectWidth, "easeType", "easeOutExpo", "time", 0.5f, "onupdate", "UpdateCameraRectLeft"));
            }
        }
        
        if (!Value) {
            if (CurrentObject != null) {
                // The 0.2 s delay lets the modes panel leave first. The full description panel
                // then returns to the right side.
                iTween.MoveTo(ModesPanel, iTween.Hash("x", (CheckScreenRatio() / 2) * UICanvasScale.x, "time", 0.50f, "delay", 0.2f));
                iTween.MoveTo(FullDescriptionPanel, iTween.Hash("x", Screen.width - (FullDescriptionPanelWidth + (CheckScreenRatio() / 2)) * UICanvasScale.x, "time", 0.50f, "delay", 0.2f));
                
                // The division happens before the multiplication. Example: a width of 400, a 1920
                // screen and scale 1 give 1 - 0.2083 = 0.7917.
                float CalculatedCamRectWidth = 1 - FullDescriptionPanelWidth/Screen.width * UICanvasScale.x;

                // This tween always starts from full width, not from the current viewport width.
                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", CalculatedCamRectWidth, "easeType", "easeOutExpo", "time", 0.5f, "delay", 0.2f, "onupdate", "UpdateCameraRectRight"));
            }
            if (CurrentObject == null) {
                iTween.MoveTo(ModesPanel, iTween.Hash("x", UICanvasScale.x * CheckScreenRatio() / 2, "time", 0.50f));
                // With no selection, the viewport is restored to full width, still anchored on the
                // right.
                iTween.ValueTo(gameObject, iTween.Hash("from", OrbitCamera.rect.width, "to", 1f, "easeType", "easeOutExpo", "time", 0.5f, "onupdate", "UpdateCameraRectLeft"));
            }
        }
    }





    // CHANGE ACTIVE MODE
    void ToggleMode(GameObject PanelToShow)
    {
        // Resets run only when the requested panel is hidden, that is, when the mode actually
        // changes. Reselecting the visible mode skips them.
        if (PanelToShow.GetComponent<RectTransform>().localScale == Vector3.zero) {

            // REVERT FROM POSSIBLE CRANIOMETRIC MODE SLICING
            Toggle_CraniometricSlide01.isOn = true;
            // Turning slide 01 on and then off forces its listener to run, so that slide ends up
            // inactive whatever its toggle held before.
            Toggle_CraniometricSlide01.isOn = false;

            // RESET SLICE LEVELS AND NEAR CLIP PLANE
            Slider_Slice.value = Slider_Slice.minValue; 
            GetComponent<Script_CameraControls>().ZoomOut();

            // RESET FULL VIEW IN SKULLBASE MODE TO EXIT
            GetComponent<Script_CameraControls>().RotAmount = Vector2.zero;

            // SET RESET TEXT ON SIMPLE DESCRIPTION PANEL
            ToggleSimpleDescription(false, "", "RESET", null);

            // SET SOME DEFAULT ACTIVE TOGGLES IF SWITCHING FROM AN INACTIVE PANEL TO ANOTHER INACTIVE PANEL
            switch(PanelToShow.name)
            {
                case "GeneralModePanel":
                    Toggle_BonesLabels.isOn = true;
                    break;
                case "SkullBaseModePanel":
                    Toggle_AnteriorCranialFossa.isOn = true;
                    break;
                case "CraniometricModePanel":
                    Toggle_CraniometricLabels.isOn = true;
                    break;
            }
        }

        // DEACTIVATE ALL PANELS
        GeneralModePanel.GetComponent<RectTransform>().localScale = Vector3.zero;
        SkullBaseModePanel.GetComponent<RectTransform>().localScale = Vector3.zero;
        CraniometricModePanel.GetComponent<RectTransform>().localScale = Vector3.zero;

        // ACTIVATE SEKECTED PANEL
        PanelToShow.GetComponent<RectTransform>().localScale = Vector3.one; 
    }





    /*     FULL DESCRIPTION     */
    /*------------------------------------------------------------------------------------------*/
    public void ToggleFullDescription(GameObject ClickedBone)
    {
        // DEACTIVATE ISOLATION MODE
        if (isIsolated) {
            // Ends isolation before the selection changes, so the bones' renderers and colliders
            // are switched back on.
            SetIsolationMode(false);
        }

        // DEACTIVATE THE PANEL
        if (ClickedBone == null) {

            CurrentObject = null;
            // CurrentObject is already null, so the listener's SetIsolationMode call only unlocks
            // the modes toggle and returns.
            Toggle_DetailedView.isOn = false;

            // DEACTIVATE ISOLATED BONE
            SelectionHighlighter.GetComponent<MeshFilter>().mesh = null;

            // Skipped while ToggleSkullBaseMode or HideAllObjects run with the flag lowered, so
            // the panel and viewport are left where they are.
            if (CanChangeCameraRect) {
                iTween.MoveTo(FullDescriptionPanel, iTween.Hash("x", Screen.width, "time", 0.50f));
                iTween.ValueTo(gameObject, iTween.Hash("from", OrbitCamera.rect.width, "to", 1f, "easeType", "easeOutExpo", "time", 0.5f, "onupdate", "UpdateCameraRectRight"));
            }
        }

        // ACTIVATE THE PANEL
        if (ClickedBone != null) {

            CurrentObject = ClickedBone;

            string CurrentObject_ClearedName = FormatString(CurrentObject.name, true, true, false);

            FullDescriptionTitle.text = FormatString(CurrentObject_ClearedName, true, true, true);

            // READING XML FILES
            XmlDocument XmlFile = LoadXMLFile("XML_Files/SimpleBone_Labels");
            // The SimpleBone_Labels XML must hold a node for every selectable object name.
            // SelectSingleNode gives null otherwise, and the next line cannot read it.
            XmlNode NodeSingleBone = XmlFile.SelectSingleNode("SimpleBone_Labels/" + CurrentObject_ClearedName);
  
            // Literal backslash-n sequences in the XML text become real line breaks.
            FullDescriptionText.text = NodeSingleBone.InnerText.Replace("\\n", "\n");

            // The text rect grows to its preferred height plus 50, so the scroll view can reach
            // all of the text.
            FullDescriptionText.GetComponent<RectTransform>().sizeDelta = new Vector2(FullDescriptionText.GetComponent<RectTransform>().sizeDelta.x, FullDescriptionText.preferredHeight + 50);

            FullDescriptionScrollbar.value = 1;

            bool isFading = false;
            bool isShowingAreas = false;

            // Fade is detected by comparing shaders, because ToggleFade swaps in FadeMaterial.
            if (CurrentObject.GetComponent<MeshRenderer>().material.shader == FadeMaterial.shader) {
                isFading = true;
            }

            // Area strength is read only from non-fade materials, so at most one of the two states
            // is restored below.
            if (!isFading) {
               if (CurrentObject.GetComponent<MeshRenderer>().material.GetFloat("_AreaAmount") != 0) {
                 isShowingAreas = true;
               }
            }

            Toggle_HideObject.isOn = true;
            // Turning the hide toggle on and then off runs ToggleHide twice. The net effect is
            // that this bone's list toggle ends on, so the selected bone is visible.
            Toggle_HideObject.isOn = false;

            // The toggles are synced to the selected bone's current material state: both go off
            // without their listeners, and turning one on reapplies the same state through them.
            Toggle_FadeObject.SetIsOnWithoutNotify(false);
            Toggle_ShowAreas.SetIsOnWithoutNotify(false);
            if (isFading) {
                Toggle_FadeObject.isOn = true;
            }

            if (isShowingAreas) {
                // ToggleAreas also turns Toggle_Colors off, which sets _MainPower to 0 on every
                // bone.
                Toggle_ShowAreas.isOn = true;
            }

            // SET ISOLATED BONE MESH
            SelectionHighlighter.GetComponent<MeshFilter>().mesh = CurrentObject.GetComponent<MeshFilter>().mesh;
            SelectionHighlighter.transform.position = CurrentObject.transform.position;
            SelectionHighlighter.transform.rotation = CurrentObject.transform.rotation;
            SelectionHighlighter.transform.localScale = Vector3.one;
            // Position, rotation and unit scale are set before parenting, and the world pose is
            // kept. The highlight then moves with the bone.
            SelectionHighlighter.transform.parent = CurrentObject.transform;
            SelectionHighlighter.SetActive(true);

            // The panel slides in after 0.2 s.
            iTween.MoveTo(FullDescriptionPanel, iTween.Hash("x", Screen.width - (FullDescriptionPanelWidth + (CheckScreenRatio() / 2)) * UICanvasScale.x, "time", 0.50f,"delay",0.2f));

            // The camera rect is shrunk only when it is full width. If the modes panel already
            // narrowed it, closing that panel at the end of this method handles the rect.
            if (OrbitCamera.rect.width == 1f) {

                float CalculatedCamRectWidth = 1 - FullDescriptionPanelWidth/Screen.width * UICanvasScale.x;

                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", CalculatedCamRectWidth, "easeType", "easeOutExpo", "time", 0.5f, "delay",0.2f, "onupdate", "UpdateCameraRectRight"));

            }
        }

        // Clears any label text and marker from an earlier selection.
        ToggleSimpleDescription(false, "", "RESET", null);

        // Closing the modes panel fires its listener only if it was open. ToggleModesPanel(false)
        // then places the panels and viewport for a selected bone.
        if (CurrentObject) {
            Toggle_ModesPanel.isOn = false;
        }
    }
    




    // SIMPLE DESCRIPTION
    public void ToggleSimpleDescription(bool Value, string CallingObjType, string CallingObjName, Transform CallingLabel)
    {
        // CONTROL LABEL MARKER
        Image_ActiveLabelMarker.gameObject.SetActive(Value);
        // The marker shows only when Value is true and the calling label is a single point without
        // children.
        if (CallingLabel == null || CallingLabel.childCount > 0)
            Image_ActiveLabelMarker.gameObject.SetActive(false);

        // Stored for UpdateLabels. Passing null stops the marker from following a label.
        ClickedLabel = CallingLabel;

        // CONTROL LABEL TEXT
        Text SimpleDescriptionText = SimpleDescriptionPanel.GetComponentInChildren<Text>();

        // With Value false and any other name, the existing text is left as it is.
        if (CallingObjName == "RESET") {
            SimpleDescriptionText.text = "Tap on text labels or red dots for more details...";
        }

        // INTRODUCING CRANIOMETRIC SLIDES
        if (Value) {

            CallingObjName = FormatString(CallingObjName, true, true, false);

            // FITTING XML COLLECTORS INTO UNIQUE XML NODES -> SKULLBASE LABELS
            if (CallingObjType.Contains("SkullBase_")) {
                CallingObjType = "SkullBase_Labels";
            }
            // Example: the category "Sutures_Labels" reads "XML_Files/Sutures_Labels" and the node
            // "Sutures_Labels/" plus the formatted name.
            XmlDocument XmlFile = LoadXMLFile("XML_Files/" + CallingObjType);
            XmlNode NodeSingleBone = XmlFile.SelectSingleNode(CallingObjType + "/" + CallingObjName);

            // The title uses Unity rich text at size 24. The body is appended only when the node
            // has text.
            SimpleDescriptionText.text = "<size=24>" + FormatString(CallingObjName, true, true, true) + "</size>";

            if (NodeSingleBone.InnerText != string.Empty) {
                SimpleDescriptionText.text += "\n" + NodeSingleBone.InnerText.Replace("\\n", "\n");
            }

            // Showing a description closes the modes panel, whose closing handler shows this panel
            // again.
            Toggle_ModesPanel.isOn = false;
        }

        if (CurrentObject != null) { 
            // With a bone selected, the bottom panel leaves room for the full description panel on
            // the right. The height fits the text plus 10.
            SimpleDescriptionPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(UICanvasSize.x - FullDescriptionPanelWidth, SimpleDescriptionText.preferredHeight + 10);
        }

        if (CurrentObject == null) { 
            SimpleDescriptionPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(UICanvasSize.x, SimpleDescriptionText.preferredHeight + 10);
        }
    }





    // UPDATE CAMERA RECT PROPERTY FROM SINGLE FLOAT
    /*------------------------------------------------------------------------------------------*/
    void UpdateCameraRectRight(float Value)
    {
        // Viewport anchored on the left. Example: 0.79 covers the left 79 percent of the screen.
        OrbitCamera.rect = new Rect(0, 0, Value, 1);
    }

    void UpdateCameraRectLeft(float Value)
    {
        // Viewport anchored on the right. Example: 0.84 starts at x 0.16.
        OrbitCamera.rect = new Rect(1 - Value, 0, Value, 1);
    }

    void UpdateCameraXCorner(float Value)
    {
        CameraXCorner = Value;
    }

    void UpdateCameraRectBoth(float Value)
    {
        // Uses the left edge last set by UpdateCameraXCorner.
        OrbitCamera.rect = new Rect(CameraXCorner, 0, Value, 1);
    }





    // ISOLATION MODE
    /*------------------------------------------------------------------------------------------*/
    void SetIsolationMode(bool Value)
    {
        // The modes panel stays closed and locked while a bone is isolated.
        Toggle_ModesPanel.interactable = !Value;
        Toggle_ModesPanel.isOn = false;

        // With no selection, only the modes toggle changes.
        if (!(CurrentObject)) return;

        // MAKE MODEL HIDDEN
        foreach (Transform Bone in HeadModel.transform) {
            // Switches every bone off, and the selected one is switched back on just below.
            // Colliders follow, so hidden bones are not hit by rays.
            Bone.GetComponent<MeshRenderer>().enabled = !Value;
            Bone.GetComponent<MeshCollider>().enabled = !Value;
        }

        CurrentObject.GetComponent<MeshRenderer>().enabled = true;
        CurrentObject.GetComponent<MeshCollider>().enabled = true;

        // ACTIVATE OR DEACTIVATE 'SELECTIONHIGHLIGHTER' OBJECT
        SelectionHighlighter.SetActive(!Value);

        if (Value) {
            // Makes sure the isolated bone's list toggle is on, so the bone is active.
            Toggle_HideObject.isOn = false;

            // SET CAMERA DISTANCE AND CAMERA PIVOT
            Vector3 BoneSize = CurrentObject.GetComponent<Renderer>().bounds.size;
            // The camera backs off 2.8 times the bone's largest bound. Example: bounds (2,3,1)
            // give z 8.4, so the local camera z becomes -8.4.
            float z = Mathf.Max(BoneSize.x, BoneSize.y, BoneSize.z) * 2.8f;
            iTween.MoveTo(OrbitCamera.gameObject, iTween.Hash("z", -z, "isLocal", true, "time", 0.5f));

            GetComponent<Script_CameraControls>().NewDummyPos = CurrentObject.GetComponent<MeshRenderer>().bounds.center;

            // SET EXTENDED XML TO CUSTOM LABELS
            XMLPath = "XML_Files/ExtendedBone_Labels";
            XMLNode = "ExtendedBone_Labels/" + FormatString(CurrentObject.name, true, true, false);

            // SET 'DETAILED BONE' LABELS
            SetLabels(CurrentObject.name + "_Details", true);
        }

        // RESET THE STATUS OF ISOLATED OBJECT AND POSITION OF THE CAMERA
        if (!Value) {
            GetComponent<Script_CameraControls>().NewDummyPos = GetComponent<Script_CameraControls>().DefaultDummyPos;
            // Returns the camera to its stored distance and default pivot.
            iTween.MoveTo(OrbitCamera.gameObject, iTween.Hash("z", GetComponent<Script_CameraControls>().OriginalCameraDistance, "isLocal", true, "time", 0.5f));

            // UPDATE XML TARGET POSITION 
            XMLPath = "XML_Files/SimpleBone_Labels";
            XMLNode = "SimpleBone_Labels/" + FormatString(CurrentObject.name, true, true, false);

            // RESET BACK TO BONE
            SetLabels("RESET", false);

            // RESTORE ACTIVE LABELS
            RestoreLabels();
        }
        
        GetComponent<Script_CameraControls>().SetCameraDummyPos();
        GetComponent<Script_CameraControls>().ZoomOut();

        // POPULATE ISOLATEDBONE DESCRIPTION VIA XML COLLECTORS
        XmlDocument XmlFile = LoadXMLFile(XMLPath);
        // The node comes from whichever XML target the branch above chose.
        XmlNode NodeSingleBone = XmlFile.SelectSingleNode(XMLNode);
  
        FullDescriptionText.text = NodeSingleBone.InnerText.Replace("\\n", "\n");

        FullDescriptionText.GetComponent<RectTransform>().sizeDelta = new Vector2(FullDescriptionText.GetComponent<RectTransform>().sizeDelta.x, FullDescriptionText.preferredHeight + 50);

        FullDescriptionScrollbar.value = 1;

        // RESET SOME DEFAULT VALUES
        Toggle_HideObject.gameObject.SetActive(!Value);
        Toggle_Labels.isOn = true;
        Slider_Slice.value = Slider_Slice.minValue;
        // Resetting the slider fires its listener, which sets the near plane to the minimum, so
        // this line must come after it. The near plane then ends at 5.
        OrbitCamera.nearClipPlane = 5;

        // Set last, after the camera and labels are done. DetectClicksOnBones and
        // ToggleFullDescription read it.
        isIsolated = Value;

        ToggleSimpleDescription(false, "", "RESET", null);
    }





    // FADE, AREA HIGHLIGHT AND COLORS OF THE BONES
    void ToggleFade(bool Value)
    {
        if (Value) {
            // Swaps in the shared FadeMaterial. Turning fade off restores the bone's saved
            // material.
            CurrentObject.GetComponent<MeshRenderer>().material = FadeMaterial;
        }

        if (!Value) {
            RestoreOriginalMaterial();
        }
    }

    void ToggleAreas(bool Value)
    {
        if (Value) {
            // 0.15 shows the area highlight and 0 clears it. Both need a selected bone.
            CurrentObject.GetComponent<MeshRenderer>().material.SetFloat("_AreaAmount",0.15f);
        }

        if (!Value) {
            CurrentObject.GetComponent<MeshRenderer>().material.SetFloat("_AreaAmount",0);
        }

        // Showing or hiding areas always turns the colour toggle off.
        Toggle_Colors.isOn = false;
    }

    void ToggleColors(bool Value)
    {
        foreach (Transform Bone in HeadModel.transform) {
        
            if (Value) {
                // Applies to whatever material each bone has at the time, including FadeMaterial
                // on a faded bone.
                Bone.GetComponent<MeshRenderer>().material.SetFloat("_MainPower",1);
            }

            if (!Value) {
                Bone.GetComponent<MeshRenderer>().material.SetFloat("_MainPower", 0);
            }
        }   
    }





    // GENERAL MODE
    /*------------------------------------------------------------------------------------------*/
    void ToggleHide(bool Value)
    {
        // CONTROLLS TOGGLE WITHIN 'BONETOGGLESPARENT' AND ASSOCIATED BONE
        Toggle CurrentToggle = BoneTogglesParent.Find("Toggle_" + CurrentObject.name).GetComponent<Toggle>();
        // The result is inverted: hiding turns the bone's list toggle off, and ControlBoneToggles
        // then deactivates the bone.
        CurrentToggle.isOn = !Value;
    }

    void ToggleSkullBaseMode(bool Value, string LabelCategory)
    {
        // While lowered, the nested ToggleFullDescription(null) and the RestoreLabels calls
        // triggered by the bone toggles below do nothing. That keeps them from calling SetLabels,
        // and through it this method, again.
        CanChangeCameraRect = false;

        if (Value) {
            ToggleFullDescription(null);

            // SWITCH ON ALL BONES
            foreach (Transform Toggle in BoneTogglesParent) {
                // Each change fires ControlBoneToggles, so every bone becomes active again.
                Toggle.GetComponent<Toggle>().isOn = true;
            }

            // SET ALL OBJECTS' MATERIAL TO ORIGINAL MATERIALS AND DEACTIVATE AREA HIGHLIGHT
            int i = 0;
            foreach (Transform Bone in HeadModel.transform) {
                // Restores by child index, matching the order in which Prepare3DObjects saved the
                // materials.
                Bone.GetComponent<MeshRenderer>().material = OriginalMaterials[i];
                Bone.GetComponent<MeshRenderer>().material.SetFloat("_AreaAmount",0);
                i++;
            }

            // SWITCH BEHAVIOUR IF IT'S A FOSSA LABEL OR SKULLBASE/FULLVIEW LABEL
            if (LabelCategory.Contains("Fossa")) {
                // Fossa view: the slice is set to 55 and pitch is limited to -90 through -30.
                Slider_Slice.value = 55;
                GetComponent<Script_CameraControls>().MaxY = -30;
                GetComponent<Script_CameraControls>().MinY = -90;

                // The rotation is reset only when entering fossa mode from another mode. Moving
                // between fossa categories keeps the user's view.
                if (SkullBaseMode != "Fossa") {
                    GetComponent<Script_CameraControls>().RotAmount = new Vector2(180, -90);
                }

                SkullBaseMode = "Fossa";

            } else {
                // Skull base view: the slice is removed and pitch is limited to 40 through 90.
                Slider_Slice.value = Slider_Slice.minValue;
                GetComponent<Script_CameraControls>().MaxY = 90;
                GetComponent<Script_CameraControls>().MinY = 40;

                if (SkullBaseMode != "SkullBase") {
                    GetComponent<Script_CameraControls>().RotAmount = new Vector2(0, 90);
                }

                SkullBaseMode = "SkullBase";
            } 
        }

        if (!Value) {
            // Leaving restores the full pitch range of -90 through 90.
            GetComponent<Script_CameraControls>().MaxY = 90;
            GetComponent<Script_CameraControls>().MinY = -90;
            SkullBaseMode = "RESET";
        }

        if (SkullBaseMode != "RESET") {
            // Only skull base modes recentre and zoom out the camera.
            GetComponent<Script_CameraControls>().ZoomOut();
            GetComponent<Script_CameraControls>().NewDummyPos = GetComponent<Script_CameraControls>().DefaultDummyPos;
            GetComponent<Script_CameraControls>().SetCameraDummyPos();
        }
            
        // The aim button is hidden in skull base modes.
        Button_Aim.gameObject.SetActive(!Value);
        CanChangeCameraRect = true;
    }  

    


    // RESTORE ACTIVE LABELS IN GENERAL MODE PANEL
    /*------------------------------------------------------------------------------------------*/
    public void RestoreLabels()
    {
        // SetLabels rebuilds the labels on each call, so the last checked toggle in this order
        // decides which category is shown.
        if (CanChangeCameraRect)
        {
            // TITLE LABELS
            if (Toggle_BonesLabels.isOn) SetLabels("Bones_Labels", true);
            if (Toggle_CraniometricLabels.isOn) SetLabels("Craniometric_Labels", true);
            if (Toggle_GeneralLabels.isOn) SetLabels("General_Labels", true);
            if (Toggle_SuturesLabels.isOn) SetLabels("Sutures_Labels", true);

            // SKULLBASE LABELS
            if (Toggle_AnteriorCranialFossa.isOn) SetLabels("SkullBase_AnteriorCranialFossa", true);
            if (Toggle_MiddleCranialFossa.isOn) SetLabels("SkullBase_MiddleCranialFossa", true);
            if (Toggle_PosteriorCranialFossal.isOn) SetLabels("SkullBase_PosteriorCranialFossa", true);
            if (Toggle_AnteriorSkullBase.isOn) SetLabels("SkullBase_AnteriorSkullBase", true);
            if (Toggle_MiddleSkullBase.isOn) SetLabels("SkullBase_MiddleSkullBase", true);
            if (Toggle_PosteriorSkullBase.isOn) SetLabels("SkullBase_PosteriorSkullBase", true);
        }
    }





    // RESTORE ORIGINAL STYLE
    void RestoreOriginalMaterial() 
    {
        // Finds the saved material by matching the child name and using that child's index.
        int i = 0;
        foreach (Transform Bone in HeadModel.transform) {
            if (CurrentObject.name == Bone.name) {
                CurrentObject.GetComponent<MeshRenderer>().material = OriginalMaterials[i];
            }
            i++;
        }

    }





    // RESET BONES STATUS TO DEFAULT
    public void ResetBones()
    {
        // Each toggle change below runs ControlBoneToggles. The lowered flag stops it from
        // rebuilding labels every time, and one RestoreLabels at the end does that instead.
        CanChangeCameraRect = false;

        int i = 0;
        foreach (Transform Bone in HeadModel.transform) {
            Bone.GetComponent<MeshRenderer>().material = OriginalMaterials[i];
            Bone.GetComponent<MeshRenderer>().material.SetFloat("_AreaAmount", 0);
            i++;
        }

        foreach (Transform Toggle in BoneTogglesParent) {
            Toggle.GetComponent<Toggle>().isOn = true;
        }
    
        // Turning colours off fires ToggleColors, which sets _MainPower to 0 on every bone.
        Toggle_Colors.isOn = false;
        Slider_Slice.value = Slider_Slice.minValue;
        // Sets the explode animation back to its start through the slider's listener.
        Slider_Explode.value = Slider_Explode.minValue;
        CanChangeCameraRect = true;

        RestoreLabels();
    }





    // HIDE ALL BONES
    public void HideAllObjects()
    {
        // Lowered so each toggle change does not rebuild labels and the deselection below does not
        // animate the panel or viewport.
        CanChangeCameraRect = false;

        foreach (Transform Toggle in BoneTogglesParent) {
            Toggle.GetComponent<Toggle>().isOn = false;
        }

        // Clears the selection, which may point at a bone that is now hidden.
        ToggleFullDescription(null);

       CanChangeCameraRect = true;

        RestoreLabels();
    }





    // TOGGLE ACTIVATION IN BONES TOGGLE AND BONE MODEL
    /*------------------------------------------------------------------------------------------*/
    void ControlBoneToggles()
    {
        foreach (Transform Bone in HeadModel.transform) {
            // Needs a toggle named "Toggle_" plus the bone name, as created in CreateBonesToggles.
            bool BoneValue = BoneTogglesParent.Find("Toggle_" + Bone.name).GetComponent<Toggle>().isOn;

            // Deactivating a bone also hides its reparented labels and the highlighter under it.
            // SetLabels skips inactive bones when building bone labels.
            Bone.gameObject.SetActive(BoneValue);

            // The highlight is reactivated only when its bone is shown again and detailed view is
            // off, because isolation keeps it hidden.
            if (Bone.gameObject == CurrentObject && BoneValue && !Toggle_DetailedView.isOn) {
                SelectionHighlighter.SetActive(BoneValue);
            }
        }

        // Rebuilds the labels so bone labels match the bones now visible. This does nothing while
        // CanChangeCameraRect is false.
        RestoreLabels();
    }
}
