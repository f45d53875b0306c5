/*
 * Runs the in-scene level editor from one MonoBehaviour. Each frame it pans the main camera from
 * drags, turns a release into a selection by raycast, keeps the object tool buttons over the
 * selected object, and places a camera marker on a minimap. Selecting an object swaps its renderer
 * material for the shared selectedMat, whose color a coroutine pulses; deselection restores the
 * saved material, disables snap on the object and stops that coroutine. UI handlers move, rotate,
 * duplicate, delete and retype the selection through LevelObjectSettings and the Level singleton.
 * They also switch between editing, gravity testing, in-game testing, sharing, resetting and
 * exiting, through canvas animator states and named EventManager events.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened editor; other code reaches the
    /// editor through it.
    /// </summary>
    public static LevelEditor Instance;
    /// <summary>
    /// Awake always sets this to true, so the mouse branches in CameraPan and SelectObject run only
    /// if it is set to false afterwards.
    /// </summary>
    public bool touch;
    /// <summary>
    /// Scales panning: each step translates the camera by normalized delta * sensitivity *
    /// currentZoom world units.
    /// </summary>
    public float sensitivity = 1;
    /// <summary>
    /// Starts true so nothing pans until a press lands off the UI. CameraPan clears it on such a
    /// press and SelectObject sets it again on release, so a drag that starts on a button never
    /// moves the camera.
    /// </summary>
    bool clickedUI = true;

    /// <summary>
    /// Set when a drag actually moved the camera or a tool button was pressed. SelectObject then
    /// treats the release as the end of a drag rather than a tap, and clears it afterwards.
    /// </summary>
    bool mouseMoved = false;
    /// <summary>
    /// Measured in screen fractions (pixels divided by screen width or height), not pixels. It is
    /// kept between frames so the inertia block can keep decaying it after release.
    /// </summary>
    Vector2 mouseDelta;
    Vector2 lastMousePosition;
    Camera cam;
    /// <summary>
    /// Reset to 0 on every drag step. It then grows toward 1, and while it is below 1 the remaining
    /// delta is lerped toward zero and still applied, giving the glide after release.
    /// </summary>
    float inertia;

    /// <summary>
    /// Vector3.zero means no position was stored. Test saves the camera position here, and Init
    /// restores its y and z from it.
    /// </summary>
    Vector3 lastEditorCamPos = Vector3.zero;

    /// <summary>
    /// Order matters: CameraZoomSwitch increments this and wraps anything past Far back to Close.
    /// </summary>
    enum CameraView
    {
        Close,
        Normal,
        Far
    }
    CameraView camView;
    /// <summary>
    /// Camera distance along x (10, 20 or 30). It is also the pan multiplier, the depth used by
    /// ScreenToWorldPoint in Move, and the size factor of the minimap camera marker.
    /// </summary>
    float currentZoom;

    /// <summary>
    /// Handle of the running zoom animation, kept so a new zoom can stop the old one before
    /// starting.
    /// </summary>
    IEnumerator MoveTo;



    public Animator EditorCanvasAnimator;

    RectTransform objectTools;
    RectTransform moveButton;
    RectTransform rotateButton;
    /// <summary>
    /// Screen-pixel offset from the move button's center to the press point, so dragging keeps the
    /// same grab point instead of snapping the button under the finger.
    /// </summary>
    Vector3 moveButtonClickPos;

    /// <summary>
    /// Unsigned angle in degrees, 0 to 180, measured at press time. Rotate adds it so the tools
    /// ring does not jump when rotation starts.
    /// </summary>
    float angleBetweenButtons;

    Image visualRotation;
    Text rotationAngleText;
    /// <summary>
    /// Captured in Init and reapplied every frame by ObjectTools, so the angle indicator keeps its
    /// orientation while its parent rotates.
    /// </summary>
    Quaternion visualRotationStartRot;

    public RectTransform minimap;
    /// <summary>
    /// After UpdateMinimap: x is the minimum horizontal value, y the horizontal span, z the minimum
    /// vertical value and w the vertical span, all in minimap space where horizontal is world z.
    /// </summary>
    Vector4 objectsLimits;
    Image minimapCamera;
    /// <summary>
    /// Base marker size read from the layout in Start; MinimapCamera rescales it every frame from
    /// this value.
    /// </summary>
    Vector2 minimapCamSize;
    public Sprite minimapCamImage;
    public GameObject minimapObjectPrefab;
    /// <summary>
    /// Pooled markers, one per level object plus the bikes and the finish. When the level shrinks,
    /// surplus markers are deactivated rather than destroyed.
    /// </summary>
    List<GameObject> minimapObjects = new List<GameObject>();
    /// <summary>
    /// Mean of the minimap points, so x holds world z and y holds world y. CameraToCentroid maps it
    /// back into camera coordinates.
    /// </summary>
    Vector3 centroid;

    public Sprite zoom1;
    public Sprite zoom2;
    public Sprite zoom3;

    /// <summary>
    /// Off by default and flipped only by Snap. Init re-sends SnapON when it is still on.
    /// </summary>
    bool snap = false;
    public Sprite snapOff;
    public Sprite snapOn;
    Image objectGravityImage;
    public Sprite objectGravityOff;
    public Sprite objectGravityOn;
    public Sprite gravityOff;
    public Sprite gravityOn;
    public Image toggleGravityImage;

    Image objectTypeImage;
    public Sprite objectMaterialStandard;
    public Sprite objectMaterialBreakable;
    public Sprite objectMaterialTimeBreakable;

    Animator objectToolsAnimator;
    GameObject rotateObjButton;
    GameObject moveObjButton;
    GameObject rotateYObjButton;
    GameObject duplicateObjButton;
    GameObject deleteObjButton;
    GameObject gravityObjToggle;
    GameObject typeObjToggle;

    /// <summary>
    /// Handle of the gravity button blink, stopped when gravity testing ends.
    /// </summary>
    Coroutine gravityButtonBlink;

    Image desertLocationImage;
    Image arcticLocationImage;
    Image forestLocationImage;



    public InputField editorIField;
    public InputField inGameIField;
    public Text levelNameText;
    public Text noNameText;
    public Text levelUploadedText;
    public Text levelNotUploadedText;

    public GameObject loadingIndicator;
    public Button shareButton;


    public Transform selectedObject; //выбранный объект
    public LevelObjectSettings selectedObjectScript; //скрипт объекта
    Quaternion selectedObjectRotation; //вращение выбранного объекта перед вращением
    /// <summary>
    /// Either the hit object's SphereCollider radius or 0. Move and SelectCreatedObject never let
    /// the object's y fall below it.
    /// </summary>
    float selectedObjectLowestPoint; //нижняя точка объекта при повороте

    /// <summary>
    /// One shared material for every selection: on each selection its shader and properties are
    /// overwritten from the chosen object's own material, so only its pulsing color differs.
    /// </summary>
    public Material selectedMat; //материал для выбранного объекта

    [HideInInspector]
    public Material selectedObjectMaterial; //материал выбранного объекта
    /// <summary>
    /// Started once per selection; every deselection path stops it, otherwise selectedMat would
    /// keep pulsing.
    /// </summary>
    Coroutine colorBlink; //корутина подсветки выбранного объекта
    /// <summary>
    /// While true, releases do not select anything, and newly created objects are placed and
    /// recorded but not selected.
    /// </summary>
    public bool testingGravity = false;

    public DynamicShadowProjector.DrawTargetObject drawShadowScript;

    /// <summary>
    /// Cycles 0, 1, 2 and back to 0 in CameraToCentroid: bikes, then finish, then level centroid.
    /// </summary>
    public int currentMinimapView = 0;

    /// <summary>
    /// Looks up tool buttons and images by hierarchy path under the editor canvas and minimap; the
    /// child names here must match the scene, or Find returns null and the chained GetComponent
    /// throws.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        // Set here so the shadow projector redraws its renderers every frame, both in editing and
        // in testing.
        drawShadowScript.updateRenderersRealtime = true; //перерисовывать тени в реальном времени (с объектами или в тесте)

        //ищем объекты в аниматоре (кнопки)
        objectTools = EditorCanvasAnimator.transform.Find("ObjectTools").GetComponent<RectTransform>();
        moveButton = objectTools.Find("MoveButton").GetComponent<RectTransform>();
        rotateButton = objectTools.Find("RotateButton").GetComponent<RectTransform>();
        visualRotation = objectTools.Find("Rotation").GetComponent<Image>();
        rotationAngleText = visualRotation.transform.Find("RotationAngleText").GetComponent<Text>();
        minimapCamera = minimap.Find("MinimapCamera").GetComponent<Image>();
        objectGravityImage = objectTools.Find("GravityToggle").GetComponent<Image>();
        objectTypeImage = objectTools.Find("TypeToggle").GetComponent<Image>();
        objectToolsAnimator = objectTools.GetComponent<Animator>();
        rotateObjButton = objectTools.transform.Find("RotateButton").gameObject;
        moveObjButton = objectTools.transform.Find("MoveButton").gameObject;
        rotateYObjButton = objectTools.transform.Find("RotateYButton").gameObject;
        duplicateObjButton = objectTools.transform.Find("DuplicateButton").gameObject;
        deleteObjButton = objectTools.transform.Find("DeleteButton").gameObject;
        gravityObjToggle = objectTools.transform.Find("GravityToggle").gameObject;
        typeObjToggle = objectTools.transform.Find("TypeToggle").gameObject;

        // The three location button images are looked up by path so LevelLocationSelect can show
        // one and hide the other two.
        desertLocationImage = EditorCanvasAnimator.transform.Find("Menu/LevelsSelect/DesertRaycastMask/DesertButton").GetComponent<Image>();
        arcticLocationImage = EditorCanvasAnimator.transform.Find("Menu/LevelsSelect/ArcticRaycastMask/ArcticButton").GetComponent<Image>();
        forestLocationImage = EditorCanvasAnimator.transform.Find("Menu/LevelsSelect/ForestRaycastMask/ForestButton").GetComponent<Image>();

        // Touch mode is forced regardless of device; Unity also reports the first touch as mouse
        // position and button 0, which the shared code below relies on.
        touch = true;
        Debug.Log("Android Device");
    }

    /// <summary>
    /// Copies the editor name field into the in-game field and label so both start equal. The base
    /// marker size is read once here because MinimapCamera rescales it every frame.
    /// </summary>
    private void Start()
    {
        inGameIField.text = editorIField.text;
        levelNameText.text = inGameIField.text;
        minimapCamSize = minimapCamera.rectTransform.sizeDelta;
        Init();
    }


    /// <summary>
    /// Public so the editor can be re-entered after testing. The camera sits at x = currentZoom
    /// looking along negative x (Euler y of -90), so screen right is world +z and the editor works
    /// in the y–z plane.
    /// </summary>
    public void Init()
    {
        cam = Camera.main;
        cam.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0)); //направляем камеру на грань
        currentZoom = 10f;
        // A zero vector counts as no saved position. The saved y and z are reused but x always
        // resets to the closest zoom.
        if (lastEditorCamPos != Vector3.zero) //если камера была передвинута в редакторе, она становится на место
        {
            cam.transform.position = new Vector3(currentZoom, lastEditorCamPos.y, lastEditorCamPos.z);
        }
        else
        {
            cam.transform.position = new Vector3(currentZoom, cam.transform.position.y, cam.transform.position.z);//камера становится ближе всего к объектам
        }

        // Read again on every Init, so any rotation the indicator has at that moment becomes its
        // reference.
        visualRotationStartRot = visualRotation.transform.rotation; //запоминаем начальный поворот элемента, показывающий угол вращения

        UpdateMinimap(); //обновляем миникарту
        // Re-broadcast so listeners show snap again when returning to the editor with snap still
        // on.
        if (snap)
        {
            EventManager.TriggerEvent("SnapON"); //если при входе у объекта был включен snap
        }

    }

    /// <summary>
    /// Panning runs before selection so that a release frame still sees the drag flag CameraPan
    /// set. Tools are positioned after selection so they follow a newly selected object in the same
    /// frame.
    /// </summary>
    private void Update()
    {
        CameraPan();
        SelectObject();
        ObjectTools();
        MinimapCamera(); //отображаем камеру на миникарте
    }

    /// <summary>
    /// Starts a drag only when a press begins off the UI; on later frames the whole motion since
    /// the last frame is applied, then decayed through inertia after release.
    /// </summary>
    private void CameraPan()
    {
        if (touch)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        // Input.mousePosition is used even in touch mode, relying on Unity
                        // mirroring the first touch into the mouse position.
                        lastMousePosition = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
                        clickedUI = false;
                    }
                }
            }
        }
        else
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                if (Input.GetMouseButtonDown(0))
                {
                    lastMousePosition = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
                    clickedUI = false;
                }
            }
        }

        if (Input.GetMouseButton(0) && !clickedUI)
        {
            // Previous minus current, so the camera moves against the pointer and the scene
            // follows it. Example: last (0.5, 0.5), now (0.6, 0.5) gives (-0.1, 0); at sensitivity
            // 1 and zoom 10 the camera moves -1 along its right axis, that is world z -1.
            mouseDelta = lastMousePosition - new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height); //отличие между двумя последними кадрами

            if (mouseDelta.magnitude > 0)
            {
                mouseMoved = true; //сдвинуто (не фиксировать на нажатии)
                // Floor for the camera: below y 0.3 it is lifted to 0.301 and the vertical part of
                // this step is dropped, so the view cannot go under the ground line.
                if (cam.transform.position.y < 0.3f)
                {
                    mouseDelta.y = 0;
                    cam.transform.position = new Vector3(cam.transform.position.x, 0.301f, cam.transform.position.z);
                }
                cam.transform.Translate(mouseDelta.x * sensitivity * currentZoom, mouseDelta.y * sensitivity * currentZoom, 0); //увеличиваем снос, если камера дальше
                lastMousePosition = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height); //фиксируем последнюю позицию мыши
                inertia = 0; //сбрасываем инерцию передвижения камеры
            }

        }
        // Runs on every frame while inertia is below 1, drag frames included. The step is
        // deltaTime / |delta| * 0.01: with |delta| 0.05 and deltaTime 0.016 inertia grows by
        // 0.0032, so small leftover deltas die out faster than large ones.
        if (inertia < 1)
        {
            inertia += Time.deltaTime / mouseDelta.magnitude * 0.01f;
            mouseDelta = Vector2.Lerp(mouseDelta, new Vector2(0f, 0f), inertia); //сглаживание снова при отпускании клавиши
            if (cam.transform.position.y < 0.3f)
            {
                mouseDelta.y = 0;
                cam.transform.position = new Vector3(cam.transform.position.x, 0.301f, cam.transform.position.z);
            }
            cam.transform.Translate(mouseDelta.x * sensitivity * currentZoom, mouseDelta.y * sensitivity * currentZoom, 0);
        }
    }

    /// <summary>
    /// Cycles Close, Normal, Far, Close. Each stage sets the camera distance (10/20/30), the shadow
    /// projector size (1/2/3) and the button sprite, then animates the camera to the new x over one
    /// second.
    /// </summary>
    public void CameraZoomSwitch(Image img)
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");

        camView++; //сдвигаем положение камеры
        if (camView > CameraView.Far) //если камера отдалилась до края
        {
            camView = CameraView.Close;
        }
        switch (camView)
        {
            case CameraView.Close:
                currentZoom = 10;
                drawShadowScript.UpdateSize(1);
                img.sprite = zoom1; //сменить картинку кнопки
                break;
            case CameraView.Normal:
                currentZoom = 20;
                drawShadowScript.UpdateSize(2);
                img.sprite = zoom2;
                break;
            case CameraView.Far:
                currentZoom = 30;
                drawShadowScript.UpdateSize(3);
                img.sprite = zoom3;
                break;
        }
        // Stopping the previous animation keeps two coroutines from writing the camera x at the
        // same time.
        if (MoveTo != null) //если был сдвиг, закончить предыдущую корутину
        {
            StopCoroutine(MoveTo);
        }
        MoveTo = ZoomByTime(cam.transform, currentZoom, 1f); //запускаем сдвиг камеры
        StartCoroutine(MoveTo);
    }

    /// <summary>
    /// Each frame lerps from the current x toward the target by the cumulative fraction i, so the
    /// motion eases out. At 60 fps and time 1, i is about 0.017 on the first frame, closing 1.7% of
    /// the gap. Only x is written, so panning keeps working during the zoom.
    /// </summary>
    IEnumerator ZoomByTime(Transform t, float zoom, float time) //сдвиг камеры за определенный промежуток времени
    {
        float i = 0.0f;
        float rate = 1.0f / time;
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            t.position = new Vector3(Mathf.Lerp(t.position.x, zoom, i), t.position.y, t.position.z);
            yield return 1;
        }
        // The loop can end short of the target because it lerps from a moving start, so x is set
        // exactly at the end.
        t.position = new Vector3(zoom, t.position.y, t.position.z);
    }

    /// <summary>
    /// Acts only on the release frame: the first touch ending, or mouse button 0 coming up. A tap
    /// casts a ray and selects, swaps or clears the selection. A release that ends a drag only
    /// drops the current selection.
    /// </summary>
    void SelectObject()
    {
        if (touch)
        {
            if (Input.touchCount == 0 || (Input.touchCount > 0 && Input.GetTouch(0).phase != TouchPhase.Ended))
            {
                return;
            }
        }
        else if (!Input.GetMouseButtonUp(0))
        {
            return;
        }

        // Ends any pan; the next pan needs a new press off the UI.
        clickedUI = true;

        // While gravity testing, releases still end the pan above but never change the selection,
        // and mouseMoved is left as it is.
        if (testingGravity)
        {
            return;
        }

        // Releases over UI are ignored so tapping a button does not deselect the object behind it.
        if (!mouseMoved)
        {
            if (touch)
            {

                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    return;
                }
            }
            else
            {
                if (EventSystem.current.IsPointerOverGameObject()) return;
            }
            RaycastHit hit = new RaycastHit();
            // The ray comes from the pointer's screen position; anything not tagged Selectable
            // counts as a miss and clears the selection in the else branch.
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.transform.gameObject.tag == "Selectable") //проверка, выбрали ли объект (зеленый кубик, платформа, прочее, звезда финиша)
                {
                    Debug.Log("Hit selectable");
                    // The old selection is fully restored and its script cleared before the new
                    // one is looked up, so a failed lookup below cannot leave two highlighted
                    // objects.
                    if (selectedObject) //если уже был выбран объект
                    {
                        selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial; //ставим на него предыдущий материал
                        if (selectedObjectScript.CheckSnap())
                        {
                            selectedObjectScript.DisableSnap();
                        }

                        selectedObjectScript = null;
                        StopCoroutine(colorBlink); //заканчиваем подсвечивание
                    }

                    // The hit collider may be a child; otherwise the search climbs at most 20
                    // parents and stops after the root, leaving selectedObjectScript null if nothing
                    // is found.
                    if (hit.transform.GetComponent<LevelObjectSettings>() != null) //если в корне есть скрипт объекта (не у всех)
                    {
                        selectedObjectScript = hit.transform.GetComponent<LevelObjectSettings>();
                    }
                    else
                    {
                        Transform t = hit.transform.parent;
                        // Climbs from the hit's parent for up to 20 levels and stops at the first
                        // LevelObjectSettings found.
                        for (int i = 0; i < 20; i++) //ищем, пока есть родители
                        {
                            if (t.GetComponent<LevelObjectSettings>() == null) //если не нашли скрипт на объекте
                            {
                                t = t.parent;
                            }
                            else
                            {
                                selectedObjectScript = t.GetComponent<LevelObjectSettings>();
                                break;
                            }

                            if (t == null)
                            {
                                break;
                            }
                        }
                    }
                    // By now the previous selection has already been restored and its script
                    // cleared, so returning here also hides its tools and drops it.
                    if (selectedObjectScript == null) //если объект неверный, то предыдущие преобразования тоже отменяем
                    {
                        Debug.Log("ERROR: There's no access to LevelObjectSettings script!");
                        if (selectedObject)
                        {
                            HideObjectTools();
                        }
                        selectedObject = null;
                        return;
                    }
                    // The script's parent transform, not the hit transform, becomes the object
                    // that Move and Rotate drive.
                    selectedObject = selectedObjectScript.parent;
                    if (snap)
                    {
                        selectedObjectScript.EnableSnap();
                    }

                    // The radius is read from the transform the ray hit, not from the script's
                    // object; without a sphere collider the floor is y 0.
                    if (hit.transform.GetComponent<SphereCollider>() != null) //высчитываем или фиксируем нижнюю точку объекта (зеленый кубик и звезда - расчетная)
                    {
                        selectedObjectLowestPoint = hit.transform.GetComponent<SphereCollider>().radius;
                    }
                    else
                    {
                        selectedObjectLowestPoint = 0;
                    }

                    // The original material must be saved before selectedMat replaces it, or
                    // deselection would restore the highlight material.
                    selectedObjectMaterial = selectedObjectScript.rend.sharedMaterial; //запоминаем нынешний материал, который поставим выбранному объекту
                    selectedObjectScript.rend.sharedMaterial = selectedMat;

                    ShowObjectTools(); //показываем инструменты объекта
                    // Copying the shader and properties makes the highlight look like the object's
                    // own material apart from the pulsing color.
                    selectedMat.shader = selectedObjectMaterial.shader;
                    selectedMat.CopyPropertiesFromMaterial(selectedObjectMaterial);

                    // The blink starts from mid-grey with selectedMat's current alpha, so
                    // transparent materials stay transparent while pulsing.
                    colorBlink = StartCoroutine(MaterialColorBlinking(new Color(0.5f, 0.5f, 0.5f, selectedMat.color.a))); //начинаем подсвечивать объект
                }
                else
                {
                    // A tap that hits nothing selectable clears any selection in the same way as a
                    // drag release below.
                    if (selectedObject) //мы выбрали за пределами просто, убираем весь предыдущий выбор
                    {
                        HideObjectTools();
                        selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial;
                        if (selectedObjectScript.CheckSnap())
                        {
                            selectedObjectScript.DisableSnap();
                        }

                        selectedObjectScript = null;
                        selectedObject = null;

                        StopCoroutine(colorBlink);
                    }
                }
            }
            else
            {
                // After a drag the selection is dropped without a raycast; ButtonDown also sets
                // mouseMoved, so releases after a tool button press reach this branch too.
                if (selectedObject) //мы выбрали за пределами просто, убираем весь предыдущий выбор
                {
                    HideObjectTools();
                    selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial;
                    if (selectedObjectScript.CheckSnap())
                    {
                        selectedObjectScript.DisableSnap();
                    }

                    selectedObjectScript = null;
                    selectedObject = null;

                    StopCoroutine(colorBlink);
                }
            }
        }
        // Cleared on every release that reaches here, so the next release is treated as a tap
        // unless a new drag or button press sets it again.
        mouseMoved = false;
    }

    /// <summary>
    /// Called with a freshly created object. It always drops the current selection first, then
    /// lifts the new object above its floor. Outside gravity testing it also selects and highlights
    /// it.
    /// </summary>
    public void SelectCreatedObject(Transform newObj) //выбирает только что созданный объект
    {
        if (selectedObject) //если кликаем за пределы объекта, выключаем эффекты
        {
            HideObjectTools();
            selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial;
            if (selectedObjectScript.CheckSnap())
            {
                selectedObjectScript.DisableSnap();
            }

            selectedObjectScript = null;
            selectedObject = null;
            StopCoroutine(colorBlink);
        }
        // In gravity testing the object is placed but not selected: its pose is recorded, then
        // both selection fields are cleared again without tools or highlight.
        if (testingGravity)
        {
            if (newObj.gameObject.tag == "Selectable") //не считая маленького неподвижного кубика
            {
                if (newObj.GetComponent<LevelObjectSettings>() != null)
                {
                    selectedObjectScript = newObj.GetComponent<LevelObjectSettings>();
                    selectedObject = selectedObjectScript.parent;

                    if (newObj.transform.GetComponent<SphereCollider>() != null) //определяем нижнюю точку обхекта
                    {
                        selectedObjectLowestPoint = newObj.transform.GetComponent<SphereCollider>().radius;
                    }
                    else
                    {
                        selectedObjectLowestPoint = 0;
                    }
                    // Example: a sphere collider of radius 0.5 at y 0.2 is raised to y 0.501, just
                    // above the floor.
                    if (selectedObject.position.y < selectedObjectLowestPoint) //если объект ниже нуля, поднимаем
                    {
                        selectedObject.position = new Vector3(selectedObject.position.x, selectedObjectLowestPoint + 0.001f, selectedObject.position.z);
                    }

                    // Records the corrected local pose in the object's settings, since it is never
                    // selected and ButtonUp will not write it.
                    selectedObjectScript.SetPosionAndRotation(selectedObject.localPosition, selectedObject.localRotation);
                }
                else
                {
                    // Objects without LevelObjectSettings are moved directly and kept at y 0 or
                    // above.
                    selectedObject = newObj;

                    selectedObjectLowestPoint = 0;

                    if (selectedObject.position.y < 0) //при необходимости поднимаем куб
                    {
                        selectedObject.position = new Vector3(selectedObject.position.x, 0, selectedObject.position.z);
                    }
                }
            }
            selectedObjectScript = null;
            selectedObject = null;
            return;
        }

        //если мы не в gravity mode
        if (newObj.gameObject.tag == "Selectable") //если не тот самый маленький неподвижный кубик
        {
            if (newObj.GetComponent<LevelObjectSettings>() != null) //если есть скрипт у объекта
            {
                selectedObjectScript = newObj.GetComponent<LevelObjectSettings>(); //запоминаем скрипт
                selectedObject = selectedObjectScript.parent; //родительский объект, за который хватаемся

                // With snap on, the new object's snap is both enabled and shown at once, unlike a
                // tap selection, which only enables it.
                if (snap) //если включен snap, включаем свет сразу на новом
                {
                    selectedObjectScript.EnableSnap();
                    selectedObjectScript.ShowSnap();
                }

                if (newObj.transform.GetComponent<SphereCollider>() != null) //определяем нижний препел по колайдеру или по-другому для каждого объекта
                {
                    selectedObjectLowestPoint = newObj.transform.GetComponent<SphereCollider>().radius;
                }
                else
                {
                    selectedObjectLowestPoint = 0;
                }
                if (selectedObject.position.y < selectedObjectLowestPoint) //если объект ниже нуля, поднимаем
                {
                    selectedObject.position = new Vector3(selectedObject.position.x, selectedObjectLowestPoint + 0.001f, selectedObject.position.z);
                }

                selectedObjectMaterial = selectedObjectScript.rend.sharedMaterial; //назначаем новый материал
                selectedObjectScript.rend.sharedMaterial = selectedMat;
            }
            else
            {
                // Without a settings script the object's own Renderer supplies the material;
                // selectedObjectScript stays null, so ShowObjectTools returns without showing
                // anything.
                selectedObject = newObj;

                selectedObjectLowestPoint = 0;

                if (selectedObject.position.y < 0) //при необходимости поднимаем куб
                {
                    selectedObject.position = new Vector3(selectedObject.position.x, 0, selectedObject.position.z);
                }
                selectedObjectMaterial = newObj.GetComponent<Renderer>().sharedMaterial;
                selectedObject.GetComponent<Renderer>().sharedMaterial = selectedMat;
            }
            ShowObjectTools(); //показываем инструменты (вращение, перемещение(, type))
            selectedMat.shader = selectedObjectMaterial.shader;
            selectedMat.CopyPropertiesFromMaterial(selectedObjectMaterial);
            colorBlink = StartCoroutine(MaterialColorBlinking(new Color(0.5f, 0.5f, 0.5f, selectedMat.color.a))); //подсвечиваем новый объект
        }
        else
        {
            if (selectedObject) //мы выбрали за пределами просто, убираем весь предыдущий выбор
            {
                HideObjectTools();
                selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial;
                if (selectedObjectScript.CheckSnap())
                {
                    selectedObjectScript.DisableSnap();
                }

                selectedObjectScript = null;
                selectedObject = null;

                StopCoroutine(colorBlink);
            }
        }
    }

    /// <summary>
    /// Pulses selectedMat between the given color and newSelectedColor until stopped.
    /// PingPong(Time.time * 2, 1) goes 0→1→0 once per second; at Time.time 0.25, t is 0.5, halfway
    /// between the two.
    /// </summary>
    IEnumerator MaterialColorBlinking(Color oldSelectedColor) //корутина подсветки
    {
        // Writes the given alpha into the public field itself, so newSelectedColor keeps that
        // alpha after the blink ends.
        newSelectedColor = new Color(newSelectedColor.r, newSelectedColor.g, newSelectedColor.b, oldSelectedColor.a);
        float t = 0f;
        while (true)
        {
            t = Mathf.PingPong(Time.time * 2, 1f);
            selectedMat.color = Color.Lerp(oldSelectedColor, newSelectedColor, t);
            yield return null;
        }
    }

    /// <summary>
    /// Second endpoint of the selection pulse. Its alpha is replaced at the start of every blink.
    /// </summary>
    public Color newSelectedColor = Color.yellow;

    /// <summary>
    /// Runs every frame while something is selected. It pins the tools panel to the object's screen
    /// point and sets child rotations in world space, cancelling any rotation Rotate gave the
    /// panel.
    /// </summary>
    public void ObjectTools() //передвижение кнопок перемещения и вращения, а также выделенного объекта, визуализации угла вращения
    {
        if (!selectedObject)
        {
            return;
        }
        objectTools.position = cam.WorldToScreenPoint(selectedObject.position);
        moveButton.rotation = Quaternion.identity;
        rotateButton.rotation = Quaternion.identity;
        visualRotation.rectTransform.rotation = visualRotationStartRot;
    }

    /// <summary>
    /// Plays the show animation, then turns each tool button on or off from the matching flag on
    /// the object's settings. The gravity and type toggles also get sprites that show the current
    /// value.
    /// </summary>
    public void ShowObjectTools() //анимация появления кнопок
    {
        // An object without LevelObjectSettings has no settings for its tools, so none are shown.
        if (selectedObjectScript == null)
        {
            return;
        }
        objectToolsAnimator.Play("ObjectTools.Show");

        if (selectedObjectScript.rotate == false)
        {
            rotateObjButton.SetActive(false);
        }
        else
        {
            rotateObjButton.SetActive(true);
        }
        if (selectedObjectScript.move == false)
        {
            moveObjButton.SetActive(false);
        }
        else
        {
            moveObjButton.SetActive(true);
        }
        if (selectedObjectScript.delete == false)
        {
            deleteObjButton.SetActive(false);
        }
        else
        {
            deleteObjButton.SetActive(true);
        }

        if (selectedObjectScript.rotateY == false)
        {
            rotateYObjButton.SetActive(false);
        }
        else
        {
            rotateYObjButton.SetActive(true);
        }
        if (selectedObjectScript.duplicate == false)
        {
            duplicateObjButton.SetActive(false);
        }
        else
        {
            duplicateObjButton.SetActive(true);
        }

        if (selectedObjectScript.useGravity == false)
        {
            gravityObjToggle.SetActive(false);
        }
        else
        {
            if (selectedObjectScript.gravity == false)
            {
                objectGravityImage.sprite = objectGravityOff;
            }
            else
            {
                objectGravityImage.sprite = objectGravityOn;
            }
            gravityObjToggle.SetActive(true);
        }

        if (selectedObjectScript.useType == false)
        {
            typeObjToggle.SetActive(false);
        }
        else
        {
            // Types other than the three listed leave the previous sprite in place.
            switch (selectedObjectScript.type)
            {
                case Level.ObjectType.Standard:
                    objectTypeImage.sprite = objectMaterialStandard;
                    break;
                case Level.ObjectType.Breakable:
                    objectTypeImage.sprite = objectMaterialBreakable;
                    break;
                case Level.ObjectType.TimeBreakable:
                    objectTypeImage.sprite = objectMaterialTimeBreakable;
                    break;
                default:
                    break;
            }

            typeObjToggle.SetActive(true);

        }
    }

    /// <summary>
    /// Plays only the hide animation; the selection fields and material are left to the caller.
    /// </summary>
    public void HideObjectTools() //анимация пропадания кнопок (при убирании объекта)
    {
        objectToolsAnimator.Play("ObjectTools.Hide");
    }

    public void ShowObjectToolsButtons() //анимация появления кнопок (move/rotate), крутящегося для обратно в начальное положение
    {
        objectToolsAnimator.Play("ObjectTools.ShowButtons");
    }

    public void HideObjectToolsButtons() //анимация пропадания кнопок move/rotate, крутящегося
    {
        objectToolsAnimator.Play("ObjectTools.HideButtons");
    }

    /// <summary>
    /// Called when a tool button is pressed. For the move and rotate buttons it stores the grab
    /// offset, start angle and start rotation that Move and Rotate work from.
    /// </summary>
    public void ButtonDown(bool isObjectToolsButton) //при нажатии кнопки move/rotate
    {
        if (isObjectToolsButton)
        {
            // Screen-pixel vector from the move button's center to the press point; Move subtracts
            // it to keep the grab point under the pointer.
            moveButtonClickPos = Input.mousePosition - moveButton.position; //запоминаем позицию нажатия
            angleBetweenButtons = Vector3.Angle(Input.mousePosition - objectTools.position, moveButton.position - objectTools.position); //запоминаем изначальный угол между кнопкой вращения и кнопкой передвижения
            // Rotate composes every frame's angle onto this rotation, so the object turns from
            // where the press began rather than accumulating.
            selectedObjectRotation = selectedObject.rotation; //запоминаем изначальный поворот объекта
            HideObjectToolsButtons(); //анимация исчезновения двух кнопок
        }
        // Set for any button, so SelectObject treats the release as the end of a drag.
        mouseMoved = true;
    }
    /// <summary>
    /// Called when a tool button is released. Outside gravity testing it writes the object's local
    /// pose into its settings, one frame later when snap is on. It then refreshes the minimap and
    /// restores the tools panel.
    /// </summary>
    public void ButtonUp(bool isObjectToolsButton) //при отжатии кнопки move/rotate
    {
        if (isObjectToolsButton && !testingGravity)
        {
            if (!snap)
            {
                selectedObjectScript.SetPosionAndRotation(selectedObject.localPosition, selectedObject.localRotation);
            }
            else
            {
                StartCoroutine(WaitForFrameAndExecute(() =>
                {
                    SetPositionAndRotationForSnap();
                }));
            }
        }

        // Runs after every release, so the minimap follows moved, rotated or duplicated objects.
        UpdateMinimap();

        // Resets the panel rotation Rotate applied, clears the UI selection so the button loses
        // focus, and hides the angle indicator until the next rotation.
        objectTools.rotation = Quaternion.identity; //сбрасываем вращение кнопок движения и вращения
        EventSystem.current.SetSelectedGameObject(null);
        visualRotation.enabled = false;
        rotationAngleText.enabled = false;
        ShowObjectToolsButtons();
    }

    void SetPositionAndRotationForSnap()
    {
        selectedObjectScript.SetPosionAndRotation(selectedObject.localPosition, selectedObject.localRotation);
    }

    /// <summary>
    /// Runs the action one frame later, after the next frame's Update.
    /// </summary>
    IEnumerator WaitForFrameAndExecute(System.Action method)
    {
        yield return null;
        method();
    }

    /// <summary>
    /// Step in degrees that Rotate rounds the object's x angle to when snap is on.
    /// </summary>
    public float snapAngle = 5;
    /// <summary>
    /// Called while the move button is dragged. It moves the tools panel to the pointer minus the
    /// grab offset, then puts the object at the same screen point on the plane at depth
    /// currentZoom. Once the zoom animation has finished, that depth maps to world x 0.
    /// </summary>
    public void Move() //передвижение кнопки или объекта
    {
        if (selectedObject == null)
        {
            return;
        }

            // The pointer plus the panel-to-button offset minus the grab offset gives where the
            // panel center must go for the button to stay under the same grab point.
            Vector3 newPos = Input.mousePosition + objectTools.position - moveButton.position - moveButtonClickPos; //запоминаем новую позицию кнопки
            objectTools.position = newPos; //передвигаем кнопки по экрану

            newPos.z = currentZoom; //ставим координату Z на уровень мира
            selectedObject.position = cam.ScreenToWorldPoint(newPos); //ставим выбранный объект в новое положение
            // Keeps the object's pivot at or above its floor, with 0.001 of clearance.
            if (selectedObject.position.y < selectedObjectLowestPoint) //если нижняя точка ниже нуля - поднимаем
            {
                selectedObject.position = new Vector3(selectedObject.position.x, selectedObjectLowestPoint + 0.001f, selectedObject.position.z);
            }

            //проверяем, не за край ли объект, если да, то сдвигаем камеру
            newPos = cam.ScreenToViewportPoint(Input.mousePosition);
            // Edge scrolling: within 10% of a screen edge the camera moves four times the
            // overshoot per call. At viewport x 0.95 it moves 0.2 units right; at 0.02 it moves
            // 0.32 units left.
            if (newPos.x > 0.9f)
            {
                cam.transform.Translate((newPos.x - 0.9f) * 4, 0, 0);
            }
            else if (newPos.x < 0.1f)
            {
                cam.transform.Translate((newPos.x - 0.1f) * 4, 0, 0);
            }

            if (newPos.y > 0.9f)
            {
                cam.transform.Translate(0, (newPos.y - 0.9f) * 4, 0);
            }
            else if (newPos.y < 0.1f)
            {
                cam.transform.Translate(0, (newPos.y - 0.1f) * 4, 0);
            }
            // The same floor as panning, so edge scrolling cannot take the camera below y 0.301.
            if (cam.transform.position.y < 0.3f)
            {
                cam.transform.position = new Vector3(cam.transform.position.x, 0.301f, cam.transform.position.z);
            }
        
    }

    /// <summary>
    /// Called while the rotate button is dragged. It turns the tools panel to face the pointer and
    /// rotates the object about its local x by the panel angle. The x axis points at the camera, so
    /// the turn shows in the screen plane.
    /// </summary>
    public void Rotate() //вращение кнопки или объекта
    {
        if (selectedObject == null)
        {
            return;
        }

        Vector3 relativePos = objectTools.position - Input.mousePosition; //направление взгляда
        // relativePos points from the pointer to the panel center, so adding 180 turns it toward
        // the pointer. The y component is negated to match the rotation about -forward below.
        // angleBetweenButtons keeps the move button where it was at press time.
        float angle = Mathf.Atan2(-relativePos.y, relativePos.x) * Mathf.Rad2Deg + 180 + angleBetweenButtons;
        objectTools.rotation = Quaternion.AngleAxis(angle, -Vector3.forward); //вращаем кнопки вращения и перемещения
        if (!visualRotation.enabled) //если еще не включена тень
        {
            visualRotation.enabled = true; //вклчюаем тень (визуализация)
            rotationAngleText.enabled = true; //отображаем угол
        }
        // Read back as 0 to 360, so the object angle below always comes from the panel's own
        // orientation.
        float angleObjectButtons = objectTools.rotation.eulerAngles.z; //вычисляем угол

        Vector3 vectorX = selectedObject.rotation * Vector3.up;
        Vector3 vectorP = selectedObjectRotation * Vector3.up;
        // Both up vectors are projected onto the y–z plane. The signed difference gives the swept
        // angle for the indicator.
        float angleX = Mathf.Atan2(vectorX.z, vectorX.y) * Mathf.Rad2Deg;
        float angleP = Mathf.Atan2(vectorP.z, vectorP.y) * Mathf.Rad2Deg;
        //угол между двумя векторами
        float angleXP = Mathf.DeltaAngle(angleX, angleP);
        // The sign chooses the fill direction so the arc grows in the direction the object turns.
        if (angleXP > 0)
        {
            visualRotation.fillClockwise = false;
        }
        else
        {
            visualRotation.fillClockwise = true;
        }
        // Shows at most half a circle: a 90 degree turn fills 0.25, and a 200 degree turn wraps to
        // 20 and fills about 0.056.
        visualRotation.fillAmount = Mathf.Abs(angleXP % 180) / 360f;


        if (snap)
        {
            // Snap mode first computes the unsnapped rotation, then rounds its x angle. With
            // snapAngle 5, x 47 becomes round(9.4) * 5 = 45. LerpAngle with t 1 returns that
            // rounded target.
            Quaternion ans = selectedObjectRotation * Quaternion.Euler(new Vector3(-angleObjectButtons, 0, 0)); //кватернион точно ровной ротации объекта

            ans = Quaternion.Euler(new Vector3(Mathf.LerpAngle(ans.eulerAngles.x, Mathf.Round(ans.eulerAngles.x / snapAngle) * snapAngle, 1), ans.eulerAngles.y, ans.eulerAngles.z));

            selectedObject.rotation = ans; //вращаем объект, с поправкой на snap
            angleObjectButtons = ans.eulerAngles.x;
            // Casting to int truncates the angle, so 44.9 shows as 44°.
            rotationAngleText.text = (int)angleObjectButtons + "°"; //показываем угол вращения
        }
        else
        {
            selectedObject.rotation = selectedObjectRotation * Quaternion.Euler(new Vector3(-angleObjectButtons, 0, 0)); //вращаем объект
            rotationAngleText.text = (int)angleObjectButtons + "°";
        }
    }

    /// <summary>
    /// Flips the object's gravity flag and the toggle sprite together, so the button always shows
    /// the value just set.
    /// </summary>
    public void GravityToggle() //меняем параметр gravity у свойств выбранного объекта
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");

        if (selectedObjectScript.gravity == true)
        {
            objectGravityImage.sprite = objectGravityOff;
            selectedObjectScript.SetGravity(false);
        }
        else
        {
            objectGravityImage.sprite = objectGravityOn;
            selectedObjectScript.SetGravity(true);
        }
    }

    /// <summary>
    /// SwitchType returns the material for the new type. It becomes the one restored on
    /// deselection, and selectedMat is recopied from it so the highlight matches the new type at
    /// once.
    /// </summary>
    public void Type() //меняем тип выбранного объекта
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");

        selectedObjectMaterial = selectedObjectScript.SwitchType(); //меняем отображаемый материал объекта
        selectedMat.shader = selectedObjectMaterial.shader;
        selectedMat.CopyPropertiesFromMaterial(selectedObjectMaterial);
        switch (selectedObjectScript.type)
        {
            case Level.ObjectType.Standard:
                objectTypeImage.sprite = objectMaterialStandard;
                break;
            case Level.ObjectType.Breakable:
                objectTypeImage.sprite = objectMaterialBreakable;
                break;
            case Level.ObjectType.TimeBreakable:
                objectTypeImage.sprite = objectMaterialTimeBreakable;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides the tools and stops the blink before the level removes the object, so the highlight
    /// coroutine never runs on a deleted selection.
    /// </summary>
    public void Delete() //удаляем выбранный объект
    {
        SoundManager.Instance.PlaySfx("UI Click Back");

        HideObjectTools();
        StopCoroutine(colorBlink); //чтобы не "залипла" подсветка
        Level.Instance.DeleteObject(selectedObject.gameObject); //попробовать сказать, удалить объект
        selectedObject = null;
    }

    public void RotateY() //меняем ось вращения выбранного объекта
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");

        // Delegates the axis change to the object's settings; nothing in the editor state changes
        // here.
        selectedObjectScript.SwitchYRotation();
    }

    public void Duplicate() //дублируем выбранный объект
    {
        SoundManager.Instance.PlaySfx("UI Click");
        // Passes the moved transform, the script's parent, rather than the hit child.
        Level.Instance.DuplicateObject(selectedObject);
    }

    /// <summary>
    /// Rebuilds the minimap from every level object plus the bikes and the finish. It reuses pooled
    /// markers, measures the bounding box and centroid, and maps each marker into minimap space.
    /// </summary>
    public void UpdateMinimap() //обновление расположения объекотов в карте
    {
        List<Vector3> objList = new List<Vector3>();

        for (int i = 0; i < Level.Instance.levelGameObjects.Count + 2; i++) //для всех объектов уровня + персонажей + финиша
        {

            if (i < Level.Instance.levelGameObjects.Count) //если объект кубический
            {
                // Points are stored as (z, y, x), so the minimap's horizontal axis is world z,
                // which matches screen right for the editor camera.
                objList.Add(new Vector3(Level.Instance.levelGameObjects[i].transform.position.z, Level.Instance.levelGameObjects[i].transform.position.y, Level.Instance.levelGameObjects[i].transform.position.x));
            }
            else if (i == Level.Instance.levelGameObjects.Count)
            {
                objList.Add(new Vector3(Level.Instance.bikes.position.z, Level.Instance.bikes.position.y, Level.Instance.bikes.position.x));
            }
            else if (i == Level.Instance.levelGameObjects.Count + 1)
            {
                objList.Add(new Vector3(Level.Instance.finish.position.z, Level.Instance.finish.position.y, Level.Instance.finish.position.x));
            }
        }
        objectsLimits = new Vector4(); //запоминаем минимальную и максимальную x и y
        float[] arr1 = new float[objList.Count]; //запоминаем все x/y объектов
        float[] arr2 = new float[objList.Count];

        centroid = new Vector3(); //центроида - средняя точка объектов

        // Surplus markers are deactivated rather than destroyed, so they can be reused when
        // objects are added again.
        if (minimapObjects.Count > objList.Count) //если объектов стало меньше, лишние на карте выключаем
        {
            for (int i = objList.Count; i < minimapObjects.Count; i++)
            {
                minimapObjects[i].SetActive(false);
            }
        }
        for (int i = 0; i < objList.Count; i++)
        {
            Vector3 objLoc = objList[i];
            if (minimapObjects.Count <= i) //если нужно добавить объекты, которых не было
            {
                GameObject newMinimapObj = Instantiate(minimapObjectPrefab, objLoc, Quaternion.identity); //добавляем новые на карту тоже
                newMinimapObj.transform.SetParent(minimap.transform);
                minimapObjects.Add(newMinimapObj);
            }
            else if (!minimapObjects[i].activeSelf) //если не надо добавлять, то просто включаем неактивные
            {
                minimapObjects[i].SetActive(true);
            }
            // The world-space point is parked on the marker here and read back in the loop below,
            // which converts it to minimap coordinates.
            minimapObjects[i].transform.position = objLoc;
            //запоминаем минимальные и максимальные значения на координатной сетке, координаты
            arr1[i] = objList[i].x;
            arr2[i] = objList[i].y;
            centroid += new Vector3(objList[i].x, objList[i].y, 0);
        }
        //вычисляем границы значений уровня
        objectsLimits.x = Mathf.Min(arr1);
        // objList always holds at least the bikes and finish entries, so these arrays are never
        // empty.
        objectsLimits.y = Mathf.Max(arr1);
        objectsLimits.z = Mathf.Min(arr2);
        objectsLimits.w = Mathf.Max(arr2);
        // y and w first hold the maxima, then are replaced by the spans. The 0.0001 keeps a
        // division by zero away when all points share a coordinate.
        objectsLimits.y = Mathf.Abs(objectsLimits.x - objectsLimits.y) + 0.0001f;
        objectsLimits.w = objectsLimits.w - objectsLimits.z + 0.0001f;

        // With the bikes and finish always added this count is at least 2; the zero branch only
        // guards the division.
        if (objList.Count > 0)
        {
            centroid /= objList.Count; //(средняя точка)
        }
        else
        {
            centroid = Vector3.zero;
        }

        // The usable area is 10 units smaller than the minimap in each direction.
        int border = 10; //границы для карты (внутренние)
        Vector2 minimapBorders = new Vector2(minimap.sizeDelta.x - border, minimap.sizeDelta.y - border);
        foreach (GameObject mO in minimapObjects) //Позиционируем все миникарточки
        {
            //координаты объектов относительно границ уровня (от -0.5 до 0.5)
            float normalizedX = (mO.transform.position.x - objectsLimits.x) / objectsLimits.y - 0.5f;
            // Maps each point to -0.5 to 0.5 across the bounding box. The minimum maps to -0.5 and
            // the maximum to just under 0.5.
            float normalizedY = (mO.transform.position.y - objectsLimits.z) / objectsLimits.w - 0.5f;

            //переводим в координаты миникарты
            float minimapObjectX = -minimap.sizeDelta.x / 2;
            // Spans under 50 units are drawn smaller so small levels are not stretched. Example:
            // width 200 and span 25 give a factor of 0.5; a point at +0.5 ends at -100 + 0.5 * 190
            // * 0.5 = -52.5, cast to -52.
            minimapObjectX += normalizedX * minimapBorders.x * Mathf.Clamp01(objectsLimits.y / 50);
            float minimapObjectY = minimap.sizeDelta.y / 2;
            minimapObjectY += normalizedY * minimapBorders.y * Mathf.Clamp01(objectsLimits.w / 50);

            //ставим новые координаты на миникарточках
            mO.transform.localPosition = new Vector3((int)minimapObjectX, (int)minimapObjectY, mO.transform.position.z);
        }
    }

    /// <summary>
    /// Called every frame. It places the camera marker with the same mapping UpdateMinimap uses for
    /// objects, so marker and objects line up. The camera's z plays the role of minimap x.
    /// </summary>
    public void MinimapCamera()
    {
        int border = 10; //границы для карты (внутренние)
        Vector2 minimapBorders = new Vector2(minimap.sizeDelta.x - border, minimap.sizeDelta.y - border);

        //координаты камеры относительно границ уровня (от -0.5 до 0.5)
        float normalizedX = (cam.transform.position.z - objectsLimits.x) / objectsLimits.y - 0.5f;
        float normalizedY = (cam.transform.position.y - objectsLimits.z) / objectsLimits.w - 0.5f;

        //переводим в координаты миникарты
        float minimapSenderX = -minimap.sizeDelta.x / 2;
        minimapSenderX += normalizedX * minimapBorders.x * Mathf.Clamp01(objectsLimits.y / 50);
        float minimapSenderY = minimap.sizeDelta.y / 2;
        minimapSenderY += normalizedY * minimapBorders.y * Mathf.Clamp01(objectsLimits.w / 50);

        //ставим новые координаты на камере
        minimapCamera.rectTransform.localPosition = new Vector3((int)minimapSenderX, (int)minimapSenderY, minimapCamera.rectTransform.position.z);
        // The marker grows with zoom: a base width of 60 becomes 100 at zoom 10 and 300 at zoom
        // 30.
        minimapCamera.rectTransform.sizeDelta = minimapCamSize * currentZoom / 6;

        // When the marker's center leaves the minimap rect, it becomes a fixed-size edge indicator
        // clamped inside the rect, using the edge sprite.
        if (minimapCamera.rectTransform.localPosition.x < minimap.rect.min.x || 
            minimapCamera.rectTransform.localPosition.y < minimap.rect.min.y ||
            minimapCamera.rectTransform.localPosition.x > minimap.rect.max.x ||
            minimapCamera.rectTransform.localPosition.y > minimap.rect.max.y)
        {
            // Dividing by zoom cancels the zoom factor above. With a base width of 60, the result
            // is 60 * 2.5 / 6 = 25 at every zoom, and the box is made square from its width.
            minimapCamera.rectTransform.sizeDelta = new Vector2(minimapCamera.rectTransform.sizeDelta.x, minimapCamera.rectTransform.sizeDelta.x) / currentZoom * 2.5f;
            minimapCamera.rectTransform.localPosition = Vector3.Min(minimapCamera.rectTransform.localPosition, minimap.rect.max - minimapCamera.rectTransform.sizeDelta/2);
            minimapCamera.rectTransform.localPosition = Vector3.Max(minimapCamera.rectTransform.localPosition, minimap.rect.min + minimapCamera.rectTransform.sizeDelta / 2);
            minimapCamera.sprite = minimapCamImage;
        }
        else
        {
            // Inside the map the sprite is cleared, so the Image draws a plain rectangle of its
            // color instead.
            minimapCamera.sprite = null;
        }
    }
    
    /// <summary>
    /// Each press jumps the camera to the next target: bikes, then finish, then the level centroid.
    /// x (the zoom distance) is kept and y is never below 0.5.
    /// </summary>
    public void CameraToCentroid() //перемещение камеры по очереди к персонажам, финишу и центру уровня
    {
        SoundManager.Instance.PlaySfx("UI Click");
        if(currentMinimapView == 0)
        {
            // The target's z becomes the camera's z because screen right is world z.
            Vector3 newPosition = new Vector3(cam.transform.position.x, Level.Instance.bikes.position.y, Level.Instance.bikes.position.z);
            if(newPosition.y < 0.5f)
            {
                newPosition.y = 0.5f;
            }
            cam.transform.position = newPosition;
            currentMinimapView = 1;
        }
        else if (currentMinimapView == 1)
        {
            Vector3 newPosition = new Vector3(cam.transform.position.x, Level.Instance.finish.position.y, Level.Instance.finish.position.z);
            if (newPosition.y < 0.5f)
            {
                newPosition.y = 0.5f;
            }
            cam.transform.position = newPosition;
            currentMinimapView = 2;
        }
        else if (currentMinimapView == 2)
        {
            // This also raises the stored centroid until the next UpdateMinimap recomputes it.
            if (centroid.y < 0.5f)
            {
                centroid.y = 0.5f;
            }
            // The centroid keeps world z in its x component, so it is mapped back as (camera x,
            // centroid.y, centroid.x).
            cam.transform.position = new Vector3(cam.transform.position.x, centroid.y, centroid.x);
            currentMinimapView = 0;
        }
    }

    /// <summary>
    /// Toggles snap and the button sprite, and turns snap on the current selection on or off.
    /// SnapOFF is always broadcast, but SnapON is held back during gravity testing; leaving gravity
    /// testing broadcasts it later.
    /// </summary>
    public void Snap(Image img) //меняем параметр snap
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");

        if (snap)
        {
            snap = false;
            EventManager.TriggerEvent("SnapOFF");

            if (selectedObjectScript != null) //если выбран объект, выключаем подсветку
            {
                selectedObjectScript.DisableSnap();
            }
            img.sprite = snapOff;
        }
        else
        {
            snap = true;
            if (!testingGravity)
            {
                EventManager.TriggerEvent("SnapON");
            }
            if (selectedObjectScript != null) //если выбран объект, включаем подсветку
            {
                selectedObjectScript.EnableSnap();
            }
            img.sprite = snapOn;
        }
    }

    /// <summary>
    /// Toggles gravity testing. Entering it drops the selection after saving its local pose as the
    /// start pose, hides snap and starts the button blink. Leaving it re-shows snap and stops the
    /// blink. The same RebuildLevel and ToggleGravity events fire in both directions.
    /// </summary>
    public void Gravity()
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");

        if (testingGravity)
        {
            if (snap)
            {
                EventManager.TriggerEvent("SnapON");
            }
            if (gravityButtonBlink != null)
            {
                StopCoroutine(gravityButtonBlink);
                // Stopping the blink would leave the image mid-pulse, so its color is set back to
                // white.
                toggleGravityImage.color = Color.white;
            }
            testingGravity = false;
            toggleGravityImage.sprite = gravityOff;
        }
        else
        {
            if (selectedObject)
            {
                HideObjectTools();
                // The current pose becomes the object's start pose before deselection, so the
                // gravity test starts from where the object was left.
                selectedObjectScript.startLocalPosition = selectedObject.localPosition;
                selectedObjectScript.startLocalRotation = selectedObject.localRotation;
                selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial;
                if (selectedObjectScript.CheckSnap())
                {
                    selectedObjectScript.DisableSnap();
                }

                selectedObjectScript = null;
                selectedObject = null;

                StopCoroutine(colorBlink);
            }

            if (snap)
            {
                EventManager.TriggerEvent("SnapOFF");
            }
            gravityButtonBlink = StartCoroutine(ImageColorBlinking(toggleGravityImage));
            testingGravity = true;
            toggleGravityImage.sprite = gravityOn;
        }
        EventManager.TriggerEvent("RebuildLevel");
        EventManager.TriggerEvent("ToggleGravity");
    }

    /// <summary>
    /// Pulses the image between its color at start and black. PingPong(Time.time * 5, 1) completes
    /// a cycle every 0.4 seconds, until the coroutine is stopped.
    /// </summary>
    IEnumerator ImageColorBlinking(Image img) //корутина подсветки (для gravity)
    {
        Color oldSelectedColor = img.color;
        float t = 0f;
        while (true)
        {
            t = Mathf.PingPong(Time.time * 5, 1f);
            img.color = Color.Lerp(oldSelectedColor, Color.black, t);
            yield return null;
        }
    }

    /// <summary>
    /// Syncs the editor and in-game name fields from whichever one was edited and shows the result
    /// in the label. An empty name is not passed to the level, but the fields are still synced.
    /// </summary>
    public void SetLevelName(InputField inputField)
    {
        if (!string.IsNullOrEmpty(inputField.text))
        {
            Level.Instance.SetLevelName(inputField.text);
        }
        if (inputField == editorIField)
        {
            inGameIField.text = editorIField.text;
        }
        else
        {
            editorIField.text = inGameIField.text;
        }
        levelNameText.text = editorIField.text;
    }

    /// <summary>
    /// Opens the editor menu. Any selection is dropped after saving its pose as the start pose, and
    /// the location buttons are refreshed from the level's stored location.
    /// </summary>
    public void Menu() //переход для Editor в меню (из игры)
    {
        if (selectedObject) //выключаем все операции над объектом
        {
            HideObjectTools();
            selectedObjectScript.startLocalPosition = selectedObject.localPosition;
            selectedObjectScript.startLocalRotation = selectedObject.localRotation;
            selectedObjectScript.rend.sharedMaterial = selectedObjectMaterial;
            if (selectedObjectScript.CheckSnap())
            {
                selectedObjectScript.DisableSnap();
            }

            selectedObjectScript = null;
            selectedObject = null;

            StopCoroutine(colorBlink);
        }

        // LevelLocationSelect also plays the toggle sound and sets the same location on the level
        // again.
        LevelLocationSelect((int)Level.Instance.level.levelLocation);

        // The animator is enabled before every Play, as in all the menu handlers below.
        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu");
    }

    public void Continue() //продолжить редактировать уровень (из меню)
    {
        SoundManager.Instance.PlaySfx("UI Click");

        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Back");
    }
    public void TestingToEditor()
    {
        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Show");
    }

    /// <summary>
    /// Leaves the editor for an in-game test. It stores the camera position for Init, ends gravity
    /// testing if active, rebuilds the level, hides snap, resets the shadow size and starts
    /// InGameController.
    /// </summary>
    public void Test() //переход в тест уровня
    {
        SoundManager.Instance.PlaySfx("UI Click");

        lastEditorCamPos = cam.transform.position; //запоминаем последнюю позицию камеры (если потом опять в Editor)
        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Hide(Close)");

        if (testingGravity) //если в gravity режиме, то закрываем его и перестраиваем уровень
        {
            if (gravityButtonBlink != null)
            {
                StopCoroutine(gravityButtonBlink);
                toggleGravityImage.color = Color.white;
            }
            testingGravity = false;
            toggleGravityImage.sprite = gravityOff;
        }
        // These three events fire whether or not gravity testing was active, so ToggleGravity is
        // sent here in both cases.
        EventManager.TriggerEvent("RebuildLevel");
        EventManager.TriggerEvent("ToggleGravity");
        EventManager.TriggerEvent("SnapOFF");

        drawShadowScript.UpdateSize(1);

        InGameController.Instance.Init(); //запускаем уровень
    }

    public void Share()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Share");
    }
    /// <summary>
    /// Confirming a share goes into a test run first, through Test.
    /// </summary>
    public void ShareYes()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        Test();
    }
    public void ShareNo()
    {
        SoundManager.Instance.PlaySfx("UI Click Back");

        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Share Back");
    }
    /// <summary>
    /// Rejects a name that is empty or made only of space characters. Only U+0020 counts as blank,
    /// so a tab still counts as a name. Otherwise the share button is locked, the loading indicator
    /// shown and the upload started.
    /// </summary>
    public void ShareConfirm()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        bool isContainingOnlySpaces = true;
        char[] charsInput = inGameIField.text.ToCharArray();
        foreach (char c in charsInput)
        {
            if(c != ' ')
            {
                isContainingOnlySpaces = false;
                break;
            }
        }
        if (string.IsNullOrEmpty(inGameIField.text) || isContainingOnlySpaces)
        {
            noNameText.enabled = true;
        }
        else
        {
            // The button stays disabled until LevelNotUploaded re-enables it; a successful upload
            // leaves it disabled.
            shareButton.interactable = false;
            shareButton.GetComponentInChildren<Text>().color = Color.gray;
            noNameText.enabled = false;
            levelNotUploadedText.enabled = false;
            loadingIndicator.SetActive(true);
            Level.Instance.SetLevelName(inGameIField.text);
            Level.Instance.UploadLevel();
        }
    }
    /// <summary>
    /// Completion handler for a successful upload: plays the success sound, shows the uploaded text
    /// and hides the loading indicator.
    /// </summary>
    public void LevelUploaded()
    {
        SoundManager.Instance.PlaySfx("UI Purchase");
        levelUploadedText.enabled = true;
        loadingIndicator.SetActive(false);
    }

    /// <summary>
    /// Completion handler for a failed upload: re-enables and recolors the share button so the user
    /// can retry, and shows the failure text.
    /// </summary>
    public void LevelNotUploaded()
    {
        SoundManager.Instance.PlaySfx("UI CantPurchase");
        shareButton.interactable = true;
        shareButton.GetComponentInChildren<Text>().color = Color.white;
        levelNotUploadedText.enabled = true;
        loadingIndicator.SetActive(false);
    }

    public void Reset()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Reset");
    }

    /// <summary>
    /// Confirms a reset. It leaves gravity testing in the same way as Gravity, then resets the
    /// level and refreshes the location buttons from the reset level's location.
    /// </summary>
    public void ResetYes()
    {
        SoundManager.Instance.PlaySfx("UI Click");

        if (testingGravity) //если в gravity режиме, то закрываем его и перестраиваем уровень
        {
            if (snap)
            {
                EventManager.TriggerEvent("SnapON");
            }
            if (gravityButtonBlink != null)
            {
                StopCoroutine(gravityButtonBlink);
                toggleGravityImage.color = Color.white;
            }
            testingGravity = false;
            toggleGravityImage.sprite = gravityOff;
            EventManager.TriggerEvent("RebuildLevel");
            EventManager.TriggerEvent("ToggleGravity");
        }
        Level.Instance.ResetLevel();
        LevelLocationSelect((int)Level.Instance.level.levelLocation);

        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Reset Back");
    }

    public void ResetNo()
    {
        SoundManager.Instance.PlaySfx("UI Click Back");

        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Menu Reset Back");
    }

    /// <summary>
    /// Leaves the editor for the main menu. It ends gravity testing, saves the level to file, plays
    /// the loading animation, switches the sound snapshot and loads the scene when the wait ends.
    /// </summary>
    public void Exit() //выход из Editor в Main Menu
    {
        SoundManager.Instance.PlaySfx("UI Click Back");

        if (testingGravity) //если в gravity режиме, то закрываем его и перестраиваем уровень
        {
            if (snap)
            {
                EventManager.TriggerEvent("SnapON");
            }
            testingGravity = false;
            EventManager.TriggerEvent("RebuildLevel");
            EventManager.TriggerEvent("ToggleGravity");
        }
        Level.Instance.SaveLevelToFile();
        EditorCanvasAnimator.enabled = true;
        EditorCanvasAnimator.Play("Editor Loading");

        SoundManager.Instance.ChangeSnapshot("SoundOff");

        // The loading wait lasts as long as the playing clip.
        StartCoroutine(Loading(EditorCanvasAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length, "MainMenu"));
    }

    /// <summary>
    /// Slows the game while the loading animation plays, then restores normal speed and loads the
    /// scene. deltaTime shrinks along with timeScale, so the real wait is longer than time.
    /// Example: with time 2, timeScale is 0.55 halfway and falls to about 0.05 near the end.
    /// </summary>
    IEnumerator Loading(float time, string sceneName)
    {
        SetupRT.Instance.BlurOut(2);
        float initialTime = time;
        while (time > 0)
        {
            Time.timeScale = Mathf.Clamp01(time / initialTime + 0.05f); //анимация точек на loading ожидает не 0 
            time -= Time.deltaTime;
            yield return null;
        }
        // timeScale must be back at 1 before the new scene loads, since it is global and carries
        // over.
        Time.timeScale = 1f;
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }


    /// <summary>
    /// Indexes 0, 1 and 2 select Desert, Arctic and Forest. The chosen button turns opaque white
    /// and the other two fully transparent. Any other index changes nothing but still plays the
    /// sound.
    /// </summary>
    public void LevelLocationSelect(int locationIndex)
    {
        SoundManager.Instance.PlaySfx("UI Click Toggle");
        switch (locationIndex)
        {
            case 0:
                desertLocationImage.color = Color.white;
                arcticLocationImage.color = new Color(1, 1, 1, 0);
                forestLocationImage.color = new Color(1, 1, 1, 0);

                Level.Instance.SetLevelLocation(Level.LevelLocation.Desert);
                break;

            case 1:
                desertLocationImage.color = new Color(1, 1, 1, 0);
                arcticLocationImage.color = Color.white;
                forestLocationImage.color = new Color(1, 1, 1, 0);

                Level.Instance.SetLevelLocation(Level.LevelLocation.Arctic);
                break;

            case 2:
                desertLocationImage.color = new Color(1, 1, 1, 0);
                arcticLocationImage.color = new Color(1, 1, 1, 0);
                forestLocationImage.color = Color.white;

                Level.Instance.SetLevelLocation(Level.LevelLocation.Forest);
                break;
        }
    }

    /// <summary>
    /// True only when the pointer with this finger id is over UI and the event system also has a
    /// selected object; hovering over UI with nothing selected returns false.
    /// </summary>
    public bool IsPointerOverGameObject(int fingerId) //проверка, что курсор наведен на элемент интерфейса и он выбран
    {
        EventSystem eventSystem = EventSystem.current;
        return (eventSystem.IsPointerOverGameObject(fingerId) && eventSystem.currentSelectedGameObject != null);
    }
}
