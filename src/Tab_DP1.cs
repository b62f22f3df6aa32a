/*
 * Drives a page panel whose background is either a map image or a picture the user loads, with a
 * header, a bottom caption, a movable circle, a scale dropdown and a layer of editable shapes.
 * Start connects the controls to their effects. OnEnable copies the map image's geometry and
 * restores the chosen scale. Update sends keyboard and mouse input to placing, selecting, nudging
 * and deleting shapes. Adding a shape takes two steps: SpawnShape arms add mode, then the next
 * left click inside pdfInnerRect spawns the shape, while a click outside it cancels on release.
 * The circle is frozen while a shape is being added or is selected, and freed when that ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OneShot.Managers;
using OneShot.Mode2d;
using OneShot.Mode2d.GeoLocation;
using OneShot.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tab_DP1 : DpShapeSpawner
{
    const float A4_ratio = 0.7070707f;

    [SerializeField] RawImage pdfImg;
    Vector2 A4;

    [SerializeField] MovableObjectScript movableCircleObject;

    [Space]
    [SerializeField] TMP_InputField inputFieldText;
    [SerializeField] TMP_Text textFromInputField;

    [Space]
    [SerializeField] TMP_Text headerText;
    [SerializeField] GeoLocationView geoLocationView;

    [Header("Geo Map")]
    [SerializeField] RawImage mapRawImage;
    [SerializeField] GeoMapUiController geoMapUiController;

    [Header("Dp0 button")]
    [SerializeField] Button dp0Button;
    [SerializeField] Mode2D_mapCanvas mode2D_MapCanvas;


    [Header("UI")]
    [SerializeField] Toggle circleToggle;
    [SerializeField] Toggle bgImageToggle;
    [SerializeField] Button changeImageButton, changeImageFromPDFButton;
    [SerializeField] Button cadastreLinkButton;
    [SerializeField] TMP_Dropdown dp1ScaleDropdown;
    [SerializeField] MovableObjectScript circleObjectScript;

    [Space]
    [SerializeField] LaodPhoto loadPhoto;
    [SerializeField] RawImage customRawImage;
    [SerializeField] RectTransform customRawImageRect;

    [Header("Size indicator")]
    [SerializeField] Toggle echelleToggle;
    [SerializeField] GameObject echelleSizeObject;
    [SerializeField] TMP_Text echelleText;

    [Header("Shapes")]
    [SerializeField] PdfInnerRect pdfInnerRect;
    [SerializeField] Camera mode2DCamera;
    [SerializeField] SelectUiBase[] shapeSelectUi;
    /// <summary>
    /// Local distance the selected shape moves each frame while an arrow key is held. It is not
    /// scaled by frame time, so at 60 frames per second the default 0.2 gives 12 units per second.
    /// </summary>
    [SerializeField] float shapesMoveRange = 0.2f;

    /// <summary>
    /// _isInAddMode is set one frame after SpawnShape and cleared by a placement or by
    /// StopAddingMode. _isInRemoveMode marks a press outside pdfInnerRect during add mode, so the
    /// mouse release ends add mode.
    /// </summary>
    private bool _isInAddMode;
    private bool _isInRemoveMode;
    ShapeType _shapeTypeToAdd;
    Color _colorToAdd;

    /// <summary>
    /// Panel and shape currently selected. SelectShapeUi sets them and UnSelectShapeUi clears them
    /// together.
    /// </summary>
    SelectUiBase _shapeSelectedUi;
    ShapeDP _selectedShapeDp;

    // UI
    [Header("Mouse icon")]
    [SerializeField] Image mouseIconImage;
    [SerializeField] Sprite addAvailbleIcon;
    [SerializeField] Sprite addNotAvailbleIcon;

    private GraphicRaycaster _graphicRaycaster;
    private EventSystem _eventSystem;
    private Camera _canvasCamera;
    /// <summary>
    /// True while the map image is the background. It starts true in Awake and afterwards follows
    /// bgImageToggle through its listener.
    /// </summary>
    public bool IsAutoDpImageMode { get; private set; }

    private void Awake()
    {
        IsAutoDpImageMode = true;
        // With a screen 1000 pixels tall, A4 becomes (707.07, 1000).
        A4 = new Vector2(Screen.height * A4_ratio, Screen.height);
        ResetMovableObjects();
    }

    void Start()
    {
        inputFieldText.onValueChanged.AddListener((value) =>
        {
            textFromInputField.text = value;
        });

        dp0Button.onClick.AddListener(() =>
        {
            mode2D_MapCanvas.InvokeDp0Button();
        });

        circleToggle.onValueChanged.AddListener((value) =>
        {
            movableCircleObject.gameObject.SetActive(value);
        });

        // On, the toggle shows the map image and hides the custom image and the scale dropdown;
        // off reverses all three.
        bgImageToggle.onValueChanged.AddListener((value) =>
        {
            customRawImage.gameObject.SetActive(!value);
            mapRawImage.gameObject.SetActive(value);
            dp1ScaleDropdown.gameObject.SetActive(!value);
            IsAutoDpImageMode = value;
        });
        // Runs the listener once with the toggle's current state, because AddListener alone
        // applies nothing to the objects.
        bgImageToggle.onValueChanged?.Invoke(bgImageToggle.isOn);

        changeImageButton.onClick.AddListener(() =>
        {
            loadPhoto.ChangeImage(customRawImage, (value) =>
            {
                Debug.Log($"Change Image value {value}");
                // The callback receives whether a picture was loaded. On success the toggle is
                // switched off, and its listener then shows the custom image.
                if (value)
                {
                    bgImageToggle.isOn = false;
                }
            }, customRawImageRect);
        });

        changeImageFromPDFButton.onClick.AddListener(() =>
        {
            loadPhoto.LoadImageFromPDF(customRawImage, (value) =>
            {
                Debug.Log($"Change Image from pdf value {value}");
                if (value)
                {
                    bgImageToggle.isOn = false;
                }
            }, customRawImageRect);
        });

        // Open cadastre URL
        cadastreLinkButton.onClick.AddListener(() =>
        {
            string cadastreUrl = GameManager.Instance.ExportDpDownloadManager.GetCadastreUrl();
            // A null or empty URL opens nothing.
            if (!string.IsNullOrEmpty(cadastreUrl))
            {
                Application.OpenURL(cadastreUrl);
            }
        });

        // Options come from geoLocationView and the chosen index is passed back to it. The header
        // is rebuilt from the scale geoLocationView then reports, not from the dropdown label.
        dp1ScaleDropdown.ClearOptions();
        dp1ScaleDropdown.AddOptions(geoLocationView.GetDp1ScaleDropDownValues());
        dp1ScaleDropdown.onValueChanged.AddListener((value) =>
        {
            geoLocationView.OnDp1ScaleValueChanged(value);
            headerText.text = $"<b>DP1\r\nPLAN DE SITUATION</b>\r\n\r\n<size=8>Echelle: 1/{geoLocationView.GetCurrentDp1Scale()}</size>";
        });


        // Cached for Update: the raycaster tests clicks against this canvas's graphics, and the
        // canvas camera converts screen points for rect tests and the 2D physics ray.
        _graphicRaycaster = GetComponentInParent<GraphicRaycaster>();
        _eventSystem = EventSystem.current;
        _canvasCamera = GetComponentInParent<Canvas>().worldCamera;


        echelleToggle.onValueChanged.AddListener((value) =>
        {
            echelleSizeObject.SetActive(value);
        });

        // The dropdown list only exists once the dropdown opens, so each click schedules
        // CaptureRuntimeDropdownParts for the next frame. This needs an EventTrigger on the
        // dropdown object.
        EventTrigger eventTrigger = dp1ScaleDropdown.gameObject.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        entry.callback.AddListener((_) =>
        {
            StartCoroutine(CaptureRuntimeDropdownParts());
        });
        eventTrigger.triggers.Add(entry);
    }

    private void OnEnable()
    {
        // Built the same way as in the dropdown listener, so the header is right before any
        // dropdown change fires.
        headerText.text = $"<b>DP1\r\nPLAN DE SITUATION</b>\r\n\r\n<size=8>Echelle: 1/{geoLocationView.GetCurrentDp1Scale()}</size>";

        // Copies size, position and scale from the map controller's image so both map images line
        // up.
        RectTransform imageRect = geoMapUiController.GetImageRect();
        mapRawImage.rectTransform.sizeDelta = imageRect.sizeDelta;
        mapRawImage.rectTransform.anchoredPosition = imageRect.anchoredPosition;
        mapRawImage.rectTransform.localScale = imageRect.localScale;

        StartCoroutine(WaitFrameToSetupSelectedScale());
    }

    /// <summary>
    /// Sets the dropdown a frame after enabling. If the index differs, the dropdown's change event
    /// applies it through the listener from Start.
    /// </summary>
    IEnumerator WaitFrameToSetupSelectedScale()
    {
        yield return null;
        dp1ScaleDropdown.value = geoLocationView.GetIndexOfDp1Scale();
    }

    #region toggle

    public bool GetCircleToggleValue()
    {
        return circleToggle.isOn;
    }

    /// <summary>
    /// Also sets the circle directly, because assigning isOn raises the listener only when the
    /// value changes.
    /// </summary>
    public void SetCircleToggleValue(bool value)
    {
        circleToggle.isOn = value;
        movableCircleObject.gameObject.SetActive(value);
    }

    public bool GetBgImageToggleValue()
    {
        return bgImageToggle.isOn;
    }

    /// <summary>
    /// Sets both images directly for the same reason. The dropdown and IsAutoDpImageMode change
    /// only when the toggle value really changes and its listener runs.
    /// </summary>
    public void SetBgImageToggleValue(bool value)
    {
        bgImageToggle.isOn = value;
        customRawImage.gameObject.SetActive(!value);
        mapRawImage.gameObject.SetActive(value);
    }
    #endregion toggle

    #region save_delete
    /// <summary>
    /// Encodes the custom image as PNG when it is a Texture2D. Otherwise, including when no texture
    /// is set, it returns a one-element array.
    /// </summary>
    public byte[] GetCustomImageBytes()
    {
        if (customRawImage.texture is Texture2D tex)
        {
            return tex.EncodeToPNG(); // PNG recommended for UI
        }

        return new byte[1];
    }

    /// <summary>
    /// Switches to the custom background and fits the texture inside the current width and height
    /// of customRawImageRect, used as maximums.
    /// </summary>
    public void SetBgImageTexture(Texture2D texture)
    {
        bgImageToggle.isOn = false;
        customRawImage.gameObject.SetActive(true);
        mapRawImage.gameObject.SetActive(false);
        loadPhoto.ResizeImageWithMaxConstraints(customRawImage, texture, customRawImageRect.sizeDelta.x, customRawImageRect.sizeDelta.y);
    }

    /// <summary>
    /// Restores defaults: no custom texture, empty caption, circle shown and map background
    /// selected. The toggles' listeners update the visible state only where a value actually
    /// changes.
    /// </summary>
    public void Clear()
    {
        customRawImage.texture = null;
        SetBottomText("");
        circleToggle.isOn = true;
        bgImageToggle.isOn = true;
    }

    /// <summary>
    /// Writes both the input field and the display text so they match without relying on the change
    /// listener.
    /// </summary>
    public void SetBottomText(string value)
    {
        inputFieldText.text = value;
        textFromInputField.text = value;
    }

    public string GetBottomText()
    {
        return inputFieldText.text;
    }
    #endregion save_delete

    public void ResetMovableObjects()
    {
        movableCircleObject.DisableObjectMovement();
    }

    public RawImage GetPdf()
    {
        return pdfImg;
    }

    private void OnDisable()
    {
        ResetMovableObjects();
    }

    /// <summary>
    /// Finds the runtime list by object name, searching inactive objects too, and makes its
    /// Viewport the only exception rect of circleObjectScript. The list is cleared first so rects
    /// from earlier openings do not build up. If no list is found, it logs a warning and leaves the
    /// rects unchanged.
    /// </summary>
    IEnumerator CaptureRuntimeDropdownParts()
    {
        yield return null; // wait one frame for dropdown UI

        RectTransform dropdownList = FindObjectsOfType<RectTransform>(true)
            .FirstOrDefault(t => t.name == "Dropdown List");

        if (dropdownList == null)
        {
            Debug.LogWarning("DP1 runtime dropdown list not found.");
            yield break;
        }

        RectTransform viewport = dropdownList.Find("Viewport") as RectTransform;

        circleObjectScript.exceptionRects.Clear();

        if (viewport != null) circleObjectScript.exceptionRects.Add(viewport);
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Delete))
        {
            DeleteSelectedShape();
        }

        // Escape first drops a selection. Only when nothing is selected does it leave add mode,
        // and then the rest of this frame is skipped.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (_selectedShapeDp != null)
            {
                UnSelectShapeUi();
            }
            else if (_isInAddMode)
            {
                StopAddingMode();
                return;
            }
        }

        // Up wins over Down, and Right over Left, when both are held, because the second key is
        // only read in the else branch. Nothing moves without a selection.
        if (Input.GetKey(KeyCode.UpArrow))
        {
            if (_selectedShapeDp != null)
            {
                _selectedShapeDp.transform.localPosition += Vector3.up * shapesMoveRange;
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.DownArrow))
            {
                if (_selectedShapeDp != null)
                {
                    _selectedShapeDp.transform.localPosition -= Vector3.up * shapesMoveRange;
                }
            }
        }


        if (Input.GetKey(KeyCode.RightArrow))
        {
            if (_selectedShapeDp != null)
            {
                _selectedShapeDp.transform.localPosition += Vector3.right * shapesMoveRange;
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                if (_selectedShapeDp != null)
                {
                    _selectedShapeDp.transform.localPosition -= Vector3.right * shapesMoveRange;
                }
            }
        }

        // Holding Space turns off all click handling below.
        if (Input.GetMouseButtonDown(0) && !Input.GetKey(KeyCode.Space))
        {
            // Set when the click lands on a button or a shape, so the selection is kept.
            bool isMouseOnSideWindow = false;


            // Add mode
            if (_isInAddMode)
            {
                // In add mode a click only places or cancels, and selection logic is skipped.
                // Outside pdfInnerRect, add mode ends on the mouse release.
                if (IsPointInSideRect(pdfInnerRect.RectTransform, Input.mousePosition))
                {
                    AddShapeToPosition(Input.mousePosition);
                }
                else
                {
                    _isInRemoveMode = true;
                }

                return;
            }

            // Clicks on the open property panel are ignored, so editing in it keeps the selection.
            if (_shapeSelectedUi != null)
            {
                if (IsPointInSideRect(_shapeSelectedUi.GetComponent<RectTransform>(), Input.mousePosition))
                {
                    return;
                }
            }


            PointerEventData eventData = new PointerEventData(_eventSystem);
            eventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            _graphicRaycaster.Raycast(eventData, results);

            // Hits are checked in raycast order. A hit whose parent has a UiButton stops the
            // search and keeps the selection. A hit under a ShapeDP selects that shape next frame.
            // For Line, MeasureArrow, PointOfView and Text the method returns at once and skips
            // the physics check; other types fall through to it.
            foreach (RaycastResult result in results)
            {
                if (result.gameObject.transform.parent.GetComponent<UiButton>() != null)
                {
                    isMouseOnSideWindow = true;
                    break;
                }

                ShapeDP shapeDp = result.gameObject.GetComponentInParent<ShapeDP>();
                if (shapeDp != null)
                {
                    WaitFrameToSelectShape(shapeDp.shapeType, shapeDp);
                    isMouseOnSideWindow = true;
                    if (shapeDp.shapeType == ShapeType.Line ||
                        shapeDp.shapeType == ShapeType.MeasureArrow ||
                        shapeDp.shapeType == ShapeType.PointOfView ||
                        shapeDp.shapeType == ShapeType.Text)
                    {
                        return;
                    }
                    break;
                }
            }

            // A 2D physics ray from the canvas camera can also select a LineShape, but only once
            // IsLineCompleted is true.
            RaycastHit2D hit = Physics2D.GetRayIntersection(_canvasCamera.ScreenPointToRay(Input.mousePosition));
            // Check if anything was hit
            if (hit.collider != null)
            {
                Debug.Log(hit.collider.gameObject.name);
                LineShape lineShape = hit.collider.gameObject.GetComponentInParent<LineShape>();
                
                if (lineShape != null && lineShape.IsLineCompleted())
                {
                    WaitFrameToSelectShape(lineShape.shapeType, lineShape);
                    isMouseOnSideWindow = true;
                }
            }

            // A click on empty space clears the selection.
            if (!isMouseOnSideWindow)
            {
                UnSelectShapeUi();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release after a press outside pdfInnerRect in add mode ends add mode.
            if (_isInRemoveMode )
            {
                _isInRemoveMode = false;
                StopAddingMode();
                return;
            }
        }

        // Add mode
        if (_isInAddMode)
        {
            // Update mouse pos
            // Update Icon if needed
            RectTransformUtility.ScreenPointToLocalPointInRectangle(mouseIconImage.rectTransform.parent as RectTransform,
                Input.mousePosition, mode2DCamera, out Vector2 localPoint);

            // The icon follows the cursor in its parent's local space at z -5, and shows the
            // available sprite only over pdfInnerRect.
            mouseIconImage.rectTransform.localPosition = new Vector3(localPoint.x, localPoint.y, -5);

            if (IsPointInSideRect(pdfInnerRect.RectTransform, Input.mousePosition))
            {
                mouseIconImage.sprite = addAvailbleIcon;
            }
            else
            {
                mouseIconImage.sprite = addNotAvailbleIcon;
            }
        }
    }

    #region shapeSpawn

    public override ShapeDP GetSelectedShape()
    {
        return _selectedShapeDp;
    }

    /// <summary>
    /// Uses the canvas camera, so the test matches the canvas this panel is on.
    /// </summary>
    bool IsPointInSideRect(RectTransform targetRect, Vector3 point)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(targetRect, point, _canvasCamera);
    }

    /// <summary>
    /// Spawns at the cursor as a viewport point of mode2DCamera, from 0 to 1 on each axis, then
    /// ends add mode and frees the circle. Unlike StopAddingMode, it leaves the add button's
    /// flashing alone.
    /// </summary>
    void AddShapeToPosition(Vector3 mousePosition)
    {
        pdfInnerRect.SpawnShape(_shapeTypeToAdd,
            _colorToAdd,
            mode2DCamera.ScreenToViewportPoint(mousePosition),
            true);

        mouseIconImage.gameObject.SetActive(false);
        _isInAddMode = false;
        movableCircleObject.SetCanMove(true);
    }

    /// <summary>
    /// Stops flashing the add button of the panel that matches the type being added, if any panel
    /// matches.
    /// </summary>
    void StopAddingMode()
    {
        Debug.Log("Stop adding mode");

        mouseIconImage.gameObject.SetActive(false);
        _isInAddMode = false;

        SelectUiBase selectedUI = System.Array.Find(shapeSelectUi, x => x.ShapeType == _shapeTypeToAdd);
        if (selectedUI != null)
        {
            selectedUI.StopFlashingAddButton();
        }
        movableCircleObject.SetCanMove(true);
    }

    /// <summary>
    /// Asking again for the type already being added turns add mode off. Otherwise the circle is
    /// frozen, and add mode is set on the next frame, so Update does not see it in the frame of
    /// this call.
    /// </summary>
    public override void SpawnShape(ShapeType shapeType, Color shapeColor)
    {
        // Stop add mode 
        if (_isInAddMode && _shapeTypeToAdd == shapeType)
        {
            StopAddingMode();
            return;
        }

        movableCircleObject.SetCanMove(false);
        StartCoroutine(WaitFrameToAddShape(shapeType, shapeColor));
    }

    IEnumerator WaitFrameToAddShape(ShapeType shapeType, Color shapeColor)
    {
        yield return null;

        // Overwrites any type and colour set earlier, so a request for another type replaces the
        // pending one.
        _shapeTypeToAdd = shapeType;
        _colorToAdd = shapeColor;
        mouseIconImage.gameObject.SetActive(true);
        _isInAddMode = true;
    }

    /// <summary>
    /// Works with nothing selected: each part is skipped when null, and the circle is freed every
    /// time.
    /// </summary>
    public override void UnSelectShapeUi()
    {
        if (_shapeSelectedUi != null)
        {
            _shapeSelectedUi.DeSelect();
        }

        if (_selectedShapeDp != null)
        {
            _selectedShapeDp.SetSelectedState(false);
        }
        _selectedShapeDp = null;
        _shapeSelectedUi = null;

        movableCircleObject.SetCanMove(true);
    }

    /// <summary>
    /// With addShapeProperties, shapeSelectUi must hold a panel for shapeType. That panel gets the
    /// shape's properties and stops flashing at once, while the selection itself happens a frame
    /// later in WaitToSelectShapeRoutine.
    /// </summary>
    public override void WaitFrameToSelectShape(ShapeType shapeType, ShapeDP shapeDP, bool addShapeProperties = false)
    {
        if (addShapeProperties)
        {
            // stop flashing
            SelectUiBase selectedUI = System.Array.Find(shapeSelectUi, x => x.ShapeType == shapeType);
            selectedUI.AddShapeProperties(shapeDP);
            selectedUI.StopFlashingAddButton();
        }

        movableCircleObject.SetCanMove(false);
        StartCoroutine(WaitToSelectShapeRoutine(shapeType, shapeDP, addShapeProperties));
    }

    /// <summary>
    /// Pool shapes are not destroyed here, only deselected. The field is cleared before
    /// UnSelectShapeUi so that method does not call SetSelectedState on the object being destroyed.
    /// </summary>
    public override void DeleteSelectedShape()
    {
        if (_selectedShapeDp != null)
        {
            if (_selectedShapeDp.shapeType == ShapeType.Pool)
            {
                UnSelectShapeUi();
                return;
            }

            Destroy(_selectedShapeDp.gameObject);
            _selectedShapeDp = null;
            UnSelectShapeUi();
        }
    }

    IEnumerator WaitToSelectShapeRoutine(ShapeType shapeType, ShapeDP shapeDP, bool addShapeProperties = false)
    {
        yield return null;
        SelectShapeUi(shapeType, shapeDP, addShapeProperties);
    }

    /// <summary>
    /// Deselects the previous panel and shape, selects the new ones, then fills the panel from the
    /// shape's components. shapeDP must not be null. If no panel matches shapeType, the shape is
    /// still selected but the old panel reference stays. The four types in the switch need a
    /// matching panel.
    /// </summary>
    public void SelectShapeUi(ShapeType shapeType, ShapeDP shapeDP, bool addShapeProperties = false)
    {
        SelectUiBase shapeUi = System.Array.Find(shapeSelectUi, x => x.ShapeType == shapeType);
        if (_shapeSelectedUi != null)
        {
            _shapeSelectedUi.DeSelect();
        }

        if (shapeUi != null)
        {
            shapeUi.Select(shapeDP);
            _shapeSelectedUi = shapeUi;
        }

        if (_selectedShapeDp != null)
        {
            _selectedShapeDp.SetSelectedState(false);
        }

        _selectedShapeDp = shapeDP;
        _selectedShapeDp.SetSelectedState(true);

        // adding shape properties in uis
        switch (shapeType)
        {
            case ShapeType.Rectangle:
                RectangleShapeSelectUi rss = shapeUi.GetComponent<RectangleShapeSelectUi>();
                StandardShape standardShape = shapeDP.GetComponent<StandardShape>();
                rss.SetWidthLengthValue(standardShape.GetWidth(), standardShape.GetLength(), standardShape.IsTextEnabled());

                // Only Rectangle resets the panel's default colour when properties are added.
                if (addShapeProperties)
                {
                    shapeUi.ResetDefaultColor();
                }
                break;

            case ShapeType.Circle:
                CircleShapeSelectUi cs = shapeUi.GetComponent<CircleShapeSelectUi>();
                cs.SetDiameterInputFieldValue(shapeDP.GetComponent<StandardShape>().GetWidth());
                break;

            case ShapeType.Line:
                LineShapeSelectUi lineShapeSelectUi = shapeUi.GetComponent<LineShapeSelectUi>();
                lineShapeSelectUi.SetInputFieldValue(shapeDP.GetComponent<LineShape>().GetLineThickness());
                break;

            case ShapeType.Text:
                shapeUi.GetComponent<DP2_TextInputHolder>().SetInputFieldValue(shapeDP.GetComponent<ReSizableInputTextRect>().GetText());
                break;
        }
    }

    /// <summary>
    /// Each of these Update methods writes values into the panel for one shape type, and that panel
    /// must be in shapeSelectUi.
    /// </summary>
    public void UpdateRectangleUIData(float width, float length, bool isTextEnabled)
    {
        SelectUiBase shapeUi = System.Array.Find(shapeSelectUi, x => x.ShapeType == ShapeType.Rectangle);
        shapeUi.GetComponent<RectangleShapeSelectUi>().SetWidthLengthValue(width, length, isTextEnabled);
    }

    public void UpdateMeasureArrowUIData(string length)
    {
        SelectUiBase shapeUi = System.Array.Find(shapeSelectUi, x => x.ShapeType == ShapeType.MeasureArrow);
        shapeUi.GetComponent<MeasureArrowSelectUi>().SetText(length);
    }

    public void UpdateCircleUIData(float diameter)
    {
        SelectUiBase shapeUi = System.Array.Find(shapeSelectUi, x => x.ShapeType == ShapeType.Circle);
        shapeUi.GetComponent<CircleShapeSelectUi>().SetDiameterInputFieldValue(diameter);
    }

    public override void UpdatePointDeVueUiData(string text)
    {
        SelectUiBase shapeUi = System.Array.Find(shapeSelectUi, x => x.ShapeType == ShapeType.PointOfView);
        shapeUi.GetComponent<PointOfViewSelectUI>().SetText(text);
    }
    #endregion shapeSpawn

    #region anglePointOfView
    public ShapeDP[] GetPointOfViewShapes()
    {
        // Returns every ShapeDP on or under the point-of-view parent, including nested ones, in
        // hierarchy order.
        return pdfInnerRect.pointOfViewSpawnParent.GetComponentsInChildren<ShapeDP>();
    }

    /// <summary>
    /// Rebuilds saved shapes: each entry is spawned in white at its decoded position, and gets its
    /// saved data when the spawned object has a PointOfViewObject.
    /// </summary>
    public void SpawnPointOfViewShapes(DataContainer.PointOfViewData[] pointOfViewData)
    {
        for (int i = 0; i < pointOfViewData.Length; i++)
        {
            ShapeDP sDp = pdfInnerRect.SpawnShape(ShapeType.PointOfView, Color.white,
               DataContainer.FormatBytesToVector3Static(pointOfViewData[i].position)
               , false);

            PointOfViewObject pov = sDp.GetComponent<PointOfViewObject>();
            if (pov != null)
            {
                pov.SetSavedData(pointOfViewData[i]);
            }
        }
    }
    #endregion anglePointOfView

    #region shape_ui

    public override void ChangeShapeColor(Color color)
    {
        // Does nothing when no shape is selected.
        if (_selectedShapeDp != null)
        {
            _selectedShapeDp.SetColor(color);
        }
    }

    #endregion shape_ui
    public bool GetToggleEchelleValue()
    {
        return echelleToggle.isOn;
    }

    /// <summary>
    /// Also sets the size object directly, because the toggle's listener runs only when the value
    /// changes.
    /// </summary>
    public void SetToggleEchelleValue(bool isOn)
    {
        echelleToggle.isOn = isOn;
        echelleSizeObject.SetActive(isOn);
    }
}
