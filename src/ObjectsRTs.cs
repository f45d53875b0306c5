/*
 * Builds the editor's object palette. For each prefab category it lays out 3D preview instances in
 * a row under this object and a matching UI element in that category's scroll content. A fixed
 * pool of orthographic cameras, one per visible slot, renders those previews into RenderTextures
 * that the elements' RawImages show. SelectObjectCategoryButton picks a category, plays the panel
 * animation and activates this object. RepositionRTCameras maps the scrollbar position to the
 * first visible preview, aims each camera at the preview in its slot and hands its texture to that
 * element. The viewport, content and scrollbar lists are indexed by category in prefabCategories
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectsRTs : MonoBehaviour
{

    /// <summary>
    /// Values match category indices 0 to 2; None is -1 while nothing is selected.
    /// </summary>
    public enum ObjectCategory
    {
        None = -1,
        First = 0,
        Second = 1,
        Third = 2
    }

    public LayerMask cameraLayerMask;

    PrefabsHolder prefabsHolder;

    public Animator addPanelAnimator;

    public RectTransform elementPrefab;

    public List<RectTransform> viewport;
    public List<RectTransform> content;
    public List<Scrollbar> scrollbar;

    /// <summary>
    /// The number of cameras and render textures: the element slots that fit the viewport width,
    /// rounded up, plus one.
    /// </summary>
    public int visibleElementsCount;
    /// <summary>
    /// Fraction of an element width missing from the last partly visible slot; it decides when the
    /// last camera steps back at the end of the scroll.
    /// </summary>
    public float visibleElementsRemain;

    /// <summary>
    /// Per category, the largest half-extent of each preview in objLists order; it sets both the
    /// row spacing and each camera's orthographic size.
    /// </summary>
    private List<MaxBounds> maxBounds = new List<MaxBounds>();
    public List<RenderTexture> rts = new List<RenderTexture>();
    /// <summary>
    /// The camera pool, paired by index with rts.
    /// </summary>
    private List<Camera> camObject = new List<Camera>();

    public class MaxBounds
    {
        public List<float> list = new List<float>();
    }

    /// <summary>
    /// Preview instances and their UI images, paired by index.
    /// </summary>
    public class PreviewObjectList
    {
        public List<GameObject> list = new List<GameObject>();
        public List<RawImage> imgs = new List<RawImage>();
    }

    public List<PreviewObjectList> objLists = new List<PreviewObjectList>();

    /// <summary>
    /// True while no category is shown; RepositionRTCameras does nothing then.
    /// </summary>
    private bool notSelected;

    ObjectCategory currentCategory = ObjectCategory.None;

    void Start()
    {
        prefabsHolder = Camera.main.GetComponent<PrefabsHolder>();

        // Example: viewport 500 and element 120 give a ratio of 4.17, so 6 slots and a remainder
        // of 0.83; a whole-number ratio gives a remainder of 0.
        visibleElementsCount = Mathf.CeilToInt(viewport[0].rect.width / elementPrefab.rect.width) + 1;
        visibleElementsRemain = Mathf.Abs(viewport[0].rect.width / elementPrefab.rect.width - (visibleElementsCount - 1));

        for (int j = 0; j < prefabsHolder.prefabCategories.Count; j++)
        {
            // Each category's row starts 50 units below the previous one.
            Vector3 pos = new Vector3(transform.position.x, transform.position.y - j * 50, transform.position.z);

            objLists.Add(new PreviewObjectList());
            maxBounds.Add(new MaxBounds());

            for (int i = 0; i < prefabsHolder.prefabCategories[j].prefabs.Count; i++)
            {
                //Skip Star prefab
                if (prefabsHolder.prefabCategories[j].prefabs[i].name == "Star") continue;

                Transform go = Instantiate(prefabsHolder.prefabCategories[j].prefabs[i].prefabPreview, pos, Quaternion.identity) as Transform;
                go.transform.SetParent(transform);

                Vector3 aux = go.GetComponent<Renderer>().bounds.extents;
                // Largest of the three half-extents; extents (1, 0.5, 2) give 2.
                float maxBound = Mathf.Max(aux.x, aux.y);
                maxBound = Mathf.Max(maxBound, aux.z);
                maxBounds[j].list.Add(maxBound);

                // Pieces are spaced by the sum of the previous and current half-extents plus 5, so
                // neighbours never overlap on x; the first piece stored (a skipped "Star" does not
                // count) has none before it.
                if (maxBounds[j].list.Count > 1)
                {
                    pos.x += maxBounds[j].list[maxBounds[j].list.Count - 2] + maxBounds[j].list[maxBounds[j].list.Count - 1] + 5f;
                }

                go.position = pos;
                objLists[j].list.Add(go.gameObject);

                // Each preview widens the content by one element, so the scroll range covers them
                // all.
                content[j].offsetMax = new Vector2(content[j].offsetMax.x + elementPrefab.rect.width, content[j].offsetMax.y);

                Transform preview = Instantiate(elementPrefab, content[j].localPosition, elementPrefab.rotation) as Transform;
                // The element's image is found by the child name "ObjectImage", so elementPrefab
                // must contain that child.
                objLists[j].imgs.Add(preview.Find("ObjectImage").GetComponent<RawImage>());
                preview.name = prefabsHolder.prefabCategories[j].prefabs[i].name;

                //show the description text
                if (!string.IsNullOrEmpty(prefabsHolder.prefabCategories[j].prefabs[i].descriptionText))
                {
                    GameObject text = preview.Find("Text").gameObject;
                    text.SetActive(true);

                    text.GetComponent<Text>().text = prefabsHolder.prefabCategories[j].prefabs[i].descriptionText;
                }

                preview.SetParent(content[j], false);
                preview.gameObject.SetActive(true);

                // Count - 1 is this preview's index because its bound was just added, so its
                // element sits at index times element width.
                preview.localPosition = new Vector2((maxBounds[j].list.Count - 1) * elementPrefab.rect.width, preview.localPosition.y);

                RectTransform rt = preview.GetComponent<RectTransform>();
                rt.anchorMax = new Vector2(elementPrefab.anchorMax.x, 1);
                rt.sizeDelta = new Vector2(elementPrefab.rect.width, rt.sizeDelta.y);
            }
        }

        // Each render texture matches the element's image rect, truncated to whole pixels.
        Rect rect = elementPrefab.Find("ObjectImage").GetComponent<RectTransform>().rect;

        for (int i = 0; i < visibleElementsCount; i++)
        {
            rts.Add(new RenderTexture((int)rect.width, (int)rect.height, 16, RenderTextureFormat.ARGB32));
            rts[rts.Count - 1].name = "RT" + i;

            // Only the first category is wired here; other categories get textures when
            // RepositionRTCameras runs for them.
            if (objLists[0].imgs.Count > i && objLists[0].imgs[i] != null)
                objLists[0].imgs[i].texture = rts[i];

            GameObject cam = new GameObject("Cam" + i);
            cam.transform.SetParent(transform);
            Camera camObj = cam.AddComponent<Camera>();
            camObj.clearFlags = CameraClearFlags.SolidColor;
            // Clearing to transparent black leaves only the preview visible in the element.
            camObj.backgroundColor = new Color(0, 0, 0, 0);
            camObj.cullingMask = cameraLayerMask;
            camObj.orthographic = true;
            camObj.depth = -1;
            camObject.Add(camObj);

            camObj.targetTexture = rts[rts.Count - 1];

            if (objLists[0].list.Count > i && objLists[0].list[i] != null)
                camObj.transform.localPosition = new Vector3(objLists[0].list[i].transform.position.x, 0, -100);
        }

        // The palette starts hidden with notSelected set.
        DeactivateCameras();
    }

    public void RepositionRTCameras()
    {
        // Also keeps None (-1) from being used as an index below.
        if (notSelected) return;

        // Each preview's share of the scroll range; 8 previews give 0.125.
        float objWidth = 1.0f / objLists[(int)currentCategory].list.Count;

        // from and to are the visible window's start and end as fractions of the content: handle
        // size 0.5 and value 0.4 give from 0.2 and to 0.7.
        float from = Mathf.Clamp01((1 - scrollbar[(int)currentCategory].size) * scrollbar[(int)currentCategory].value);
        float to = Mathf.Clamp01(scrollbar[(int)currentCategory].size + (1 - scrollbar[(int)currentCategory].size) * scrollbar[(int)currentCategory].value);

        // Index of the first preview in the window; from 0.2 with width 0.125 gives 1.
        int offset = Mathf.FloorToInt(from / objWidth);

        for (int i = 0; i < camObject.Count; i++)
        {
            if (camObject[i].gameObject.activeSelf)
            {
                // Stops at the first slot past the category's last preview; the remaining cameras
                // keep their previous targets.
                if (objLists[(int)currentCategory].list.Count > i + offset)
                {
                    // Near the end of the scroll, once the space after the window is less than the
                    // leftover fraction (0.83 × 0.125 ≈ 0.104 in the earlier example), the last
                    // camera steps back one preview and the method returns.
                    if ((1 - to) < visibleElementsRemain * objWidth && i == (camObject.Count - 1))
                    {
                        // The camera sits 100 above the preview's y at z -100, and its
                        // orthographic size equals the preview's largest half-extent, so the
                        // preview fills the view vertically.
                        camObject[i].transform.localPosition = new Vector3(objLists[(int)currentCategory].list[i + offset - 1].transform.position.x, objLists[(int)currentCategory].list[i + offset - 1].transform.position.y + 100, -100);
                        camObject[i].orthographicSize = maxBounds[(int)currentCategory].list[i + offset - 1];
                        objLists[(int)currentCategory].imgs[i + offset - 1].texture = rts[i];

                        return;
                    }

                    camObject[i].transform.localPosition = new Vector3(objLists[(int)currentCategory].list[i + offset].transform.position.x, objLists[(int)currentCategory].list[i + offset].transform.position.y + 100, -100);
                    camObject[i].orthographicSize = maxBounds[(int)currentCategory].list[i + offset];
                    // The texture follows the slot, so the element now in view shows this camera's
                    // render.
                    objLists[(int)currentCategory].imgs[i + offset].texture = rts[i];
                }
                else break;
            }
        }
    }

    public void DeactivateCameras()
    {
        notSelected = true;
        // Hiding this object also hides every child camera and preview.
        gameObject.SetActive(false);
    }

    public void ActivateCameras()
    {
        notSelected = false;
        gameObject.SetActive(true);
    }

    public void SelectObjectCategoryButton(int categoryId)
    {
        //ID mapping:
        //0 = First
        //1 = Second
        //2 = Third
        //3 = Back

        addPanelAnimator.enabled = true;

        switch (categoryId)
        {
            // Cases 0 to 2 set the category before activating and repositioning, because
            // RepositionRTCameras indexes by it.
            case 0:
                addPanelAnimator.Play("Editor FirstCategory");
                currentCategory = ObjectCategory.First;
                ActivateCameras();
                RepositionRTCameras();
                SoundManager.Instance.PlaySfx("UI Click");
                break;

            case 1:
                addPanelAnimator.Play("Editor SecondCategory");
                currentCategory = ObjectCategory.Second;
                ActivateCameras();
                RepositionRTCameras();
                SoundManager.Instance.PlaySfx("UI Click");
                break;

            case 2:
                addPanelAnimator.Play("Editor ThirdCategory");
                currentCategory = ObjectCategory.Third;
                ActivateCameras();
                RepositionRTCameras();
                SoundManager.Instance.PlaySfx("UI Click");
                break;

            // Back plays the exit animation for the current category, then hides the palette; if
            // no category is selected, no animation plays.
            case 3:
                if ((int)currentCategory == 0)
                    addPanelAnimator.Play("Editor FirstCategory Back");

                if (currentCategory == ObjectCategory.Second)
                    addPanelAnimator.Play("Editor SecondCategory Back");

                else if (currentCategory == ObjectCategory.Third)
                    addPanelAnimator.Play("Editor ThirdCategory Back");

                currentCategory = ObjectCategory.None;
                DeactivateCameras();
                SoundManager.Instance.PlaySfx("UI Click Back");
                break;
        }
    }
}
