/*
 * Shows a scrolling list of levels in four tabs (New, Top, Favourite, Search) by reusing a small
 * pool of row objects instead of creating one row per level. Start builds the pool, sized from the
 * viewport and row heights, plus a trailing loading row that shows a spinner or a level count.
 * ChangeList switches tabs and saves and restores each tab's scroll position, UpdateList rebuilds
 * the content height and binds the first rows, and RepositionVisualElements moves and rebinds rows
 * as the scrollbar moves, asking LevelFileManager for more pages near the end. Download and
 * DownloadFinished keep download state in step across New, Top and Favourite by comparing level
 * links.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UserLevelsList : MonoBehaviour
{
    #region ListElement Struct

    /// <summary>
    /// Data for one level in a list.
    /// </summary>
    [System.Serializable]
    public class ListElement
    {
        /// <summary>
        /// One-based display number; AddElement sets it to the target list's size plus one, and
        /// DownloadFinished renumbers favourites when a new one is inserted at the front.
        /// </summary>
        public int indexNumber;
        public int id;
        public string levelName;
        public float vote;
        public int voteCount;
        public string link;
        public string fileName;

        public string date;
        /// <summary>
        /// Already formatted for display; AddElement stores the placeholder "--:--:--" when no time
        /// is given.
        /// </summary>
        public string bestTime;

        /// <summary>
        /// While set, UpdateElement shows the downloading indicator and hides the download button,
        /// even if isReady is also set.
        /// </summary>
        public bool isDownloading;
        /// <summary>
        /// Set for every favourite, and for New or Top entries whose link matches a favourite or
        /// whose download has finished.
        /// </summary>
        public bool isReady;

        /// <summary>
        /// Arguments map in order to indexNumber, id, levelName, vote, voteCount, link, fileName,
        /// bestTime and date, so t is bestTime and d is date; isDownloading and isReady start
        /// false.
        /// </summary>
        public ListElement (int i, int idd, string lN, float r, int v, string l, string n, string t, string d)
        {
            indexNumber = i;
            id = idd;
            levelName = lN;
            vote = r;
            voteCount = v;
            link = l;
            fileName = n;

            bestTime = t;
            date = d;
        }
    }
    #endregion

    #region VisualListElement Struct

    /// <summary>
    /// References to the UI parts of one pooled row, found by child name in AddVisualElement; the
    /// same row is rebound to different ListElement data as the list scrolls or the tab changes.
    /// </summary>
    [System.Serializable]
    public class VisualListElement
    {
        public RectTransform rectTransform;
        public Text indexNumber;
        public Text levelName;
        public Text vote;
        public RectTransform starsFill;
        public Text voteCount;

        public Text bestScoreText;
        public Text bestScore;

        public Text dateText;

        public GameObject downloading;
        public GameObject downloadButton;
        public GameObject playButton;

        public VisualListElement (RectTransform t, Text i, Text lN, Text r, RectTransform s, Text v, Text bst, Text bs, 
            Text d, GameObject dwn, GameObject downB, GameObject playB)
        {
            rectTransform = t;
            indexNumber = i;
            levelName = lN;
            vote = r;
            starsFill = s;
            voteCount = v;

            bestScoreText = bst;
            bestScore = bs;

            dateText = d;

            downloading = dwn;
            downloadButton = downB;
            playButton = playB;
        }
    }
    #endregion

    #region Lists Elements Prieafbs

    /// <summary>
    /// Row template; its rect height is the row spacing used in every position and content size
    /// calculation, and each pooled row's height is forced to it.
    /// </summary>
    public RectTransform elementPrefab;

    /// <summary>
    /// Template for the row kept after the last level, which shows either a spinner image or a text
    /// with a level count.
    /// </summary>
    public RectTransform loadingElementPrefab;
    private RectTransform loadingElement;

    private Text loadingElementText;
    private Text loadingElementTextCount;
    private Image loadingElementImage;
    #endregion

    #region UI Components

    private RectTransform viewport;
    private RectTransform content;

    private Scrollbar scrollbar;

    /// <summary>
    /// Number of pooled rows: the rows that fit in the viewport, rounded up, plus one spare. For
    /// example, a 500-high viewport with 120-high rows gives ceil(4.17) + 1 = 6.
    /// </summary>
    private int visibleElementsCount;
    /// <summary>
    /// Fraction of a row by which the pooled rows minus the spare overhang the viewport; in the
    /// example above |4.17 - 5| = 0.83. RepositionVisualElements compares the hidden bottom part of
    /// the list against it.
    /// </summary>
    private float visibleElementsRemain;

    /// <summary>
    /// Variables for tracking if we've loaded the next page.
    /// </summary>
    public bool newPageLoaded = false;
    public bool topPageLoaded = false;
    public bool searchPageLoaded = false;

    /// <summary>
    /// Level count from the received data, stored only while it is still zero and shared by the New
    /// and Top tabs; UpdateList shows it in the loading row.
    /// </summary>
    public int totalLevelsCount;
    /// <summary>
    /// Unlike totalLevelsCount, this is overwritten on every loaded Search page.
    /// </summary>
    public int searchLevelsCount;

    #endregion

    #region Lists

    public enum CurrentList
    {
        New,
        Top,
        Favourite,
        Search
    }

    /// <summary>
    /// Tab whose list is bound to the rows; the getters, Download and RepositionVisualElements all
    /// index into this list.
    /// </summary>
    public CurrentList currentList;


    /// <summary>
    /// Fixed pool filled in Start; its size never changes after that, however many levels a list
    /// holds.
    /// </summary>
    public List<VisualListElement> visualListElements = new List<VisualListElement>();

    /// <summary>
    /// GetCurrentList returns these fields directly, so Add and Clear on its result change them.
    /// </summary>
    public List<ListElement> listNew = new List<ListElement>();
    public List<ListElement> listTop = new List<ListElement>();
    public List<ListElement> listFavourite = new List<ListElement>();
    public List<ListElement> listSearch = new List<ListElement>();

    /// <summary>
    /// Variables for tracking the current list of levels
    /// </summary>
    private int newListPage = 1;
    /// <summary>
    /// Page numbers sent to LevelList on pagination; only NextPage increases them, and only
    /// ChangeList resets the search page to 1.
    /// </summary>
    private int topListPage = 1;
    private int searchListPage = 1;

    /// <summary>
    /// Last search text sent to LevelList; ChangeList compares new input against it to decide
    /// whether to start a new search.
    /// </summary>
    string searchText;

    #endregion

    #region Underlines

    /// <summary>
    /// Underline images of the four tab buttons, found in Start; SelectUnderline enables one at a
    /// time.
    /// </summary>
    private Image selectionNew;
    private Image selectionTop;
    private Image selectionFavourite;
    private Image selectionSearch;

    #endregion

    /// <summary>
    /// Variables for tracking the changes on ScrollBar.
    /// </summary>
    private float newSrcollbarValue = 1;
    /// <summary>
    /// Saved scroll positions per tab, clamped to 0..1 when a tab is left and restored by
    /// UpdateList. The starting value 1 is the top of the list, since RepositionVisualElements
    /// treats 1 - value as the scrolled-past part.
    /// </summary>
    private float topSrcollbarValue = 1;
    private float favouriteSrcollbarValue = 1;
    private float searchSrcollbarValue = 1;

    /// <summary>
    /// Runs as a coroutine and waits one frame before doing anything, then requests the first page
    /// and builds the UI. Every other method relies on the references assigned here.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;

        // Requests page 1 with an empty search text from LevelFileManager.
        LevelFileManager.Instance.LevelList(1, string.Empty);

        viewport = (RectTransform)transform.Find("Viewport");
        content = (RectTransform)transform.Find("Viewport/Content");
        scrollbar = transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();

        // The loading row is created before the pool because AddVisualElement moves it after each
        // row it adds.
        Transform loadElement = (Transform)Instantiate(loadingElementPrefab, content.localPosition, 
            loadingElementPrefab.rotation);
        
        loadElement.SetParent(content, false);
        loadElement.gameObject.SetActive(true);
        loadingElementText = loadElement.Find("Text").GetComponent<Text>();
        loadingElementTextCount = loadElement.Find("CountText").GetComponent<Text>();
        loadingElementImage = loadElement.GetComponentInChildren<Image>();
        loadingElement = loadElement.GetComponent<RectTransform>()as RectTransform;

        // With anchorMin.y at 1 and a fixed height, its localPosition y acts as a downward offset
        // from the top of the content.
        loadingElement.anchorMin = new Vector2(loadingElement.anchorMin.x, 1);
        loadingElement.sizeDelta = new Vector2(loadingElement.sizeDelta.x, loadingElementPrefab.rect.height);

        visibleElementsCount = Mathf.CeilToInt(viewport.rect.height / elementPrefab.rect.height) + 1;
        visibleElementsRemain = Mathf.Abs(viewport.rect.height / elementPrefab.rect.height - (visibleElementsCount - 1));

        //Get how much elements we need to reand, and add new elements from the list
        for (int i = 0; i < visibleElementsCount; i++)
        {
            // Each call places the new row one row height below the previous one.
            AddVisualElement();
        }

        // Paths are relative to this object's parent, so the TopButtons hierarchy must sit beside
        // this object.
        selectionNew = transform.parent.Find ("TopButtons/SortNewButton/SelectionLine").GetComponent<Image> ();
        selectionTop = transform.parent.Find("TopButtons/SortTopButton/SelectionLine").GetComponent<Image> ();
        selectionFavourite = transform.parent.Find("TopButtons/SortFavouriteButton/SelectionLine").GetComponent<Image> ();
        selectionSearch = transform.parent.Find("TopButtons/SortSearchButton/SelectionLine").GetComponent<Image> ();

        // Shows the underline for the serialized starting tab.
        SelectUnderline(currentList);
    }

    /// <summary>
    /// Used for create visual elements on list per numer of element on prefab
    /// </summary>
    public void AddVisualElement()
    {
        // Instantiating a RectTransform clones the whole prefab object and returns the clone's
        // RectTransform.
        Transform elementTransform = (Transform)Instantiate(elementPrefab, content.localPosition, elementPrefab.rotation);
        elementTransform.SetParent(content, false);
        // Count is read before the Add below, so row n sits at -n times the row height: 0 for the
        // first row, -120 for the second with 120-high rows.
        elementTransform.localPosition = new Vector2(elementTransform.localPosition.x, -visualListElements.Count * elementPrefab.rect.height);

        // Child names must match these paths in the prefab, otherwise Find returns null and the
        // GetComponent call throws.
        visualListElements.Add(new VisualListElement(elementTransform.GetComponent<RectTransform>() as RectTransform, 
            elementTransform.Find("NumberText").GetComponent<Text>(), elementTransform.Find("NameText").GetComponent<Text>(), 
            elementTransform.Find("RatingText").GetComponent<Text>(), elementTransform.Find("Stars/Fill").GetComponent<RectTransform>() as RectTransform,
            elementTransform.Find("VotesCountText").GetComponent<Text>(), elementTransform.Find("BestScoreText").GetComponent<Text>(), 
            elementTransform.Find("BestScore").GetComponent<Text>(), elementTransform.Find("DateText").GetComponent<Text>(), 
            elementTransform.Find("Downloading").gameObject, elementTransform.Find("DownloadButton").gameObject, 
            elementTransform.Find("PlayButton").gameObject));
        
        // Anchoring the top edge and fixing the height keeps anchoredPosition y equal to the
        // offsets set in RepositionVisualElements.
        visualListElements[visualListElements.Count - 1].rectTransform.anchorMin = new Vector2(visualListElements[visualListElements.Count - 1].rectTransform.anchorMin.x, 1);
        visualListElements[visualListElements.Count - 1].rectTransform.sizeDelta = new Vector2(visualListElements[visualListElements.Count - 1].rectTransform.sizeDelta.x, elementPrefab.rect.height);

        // Keeps the loading row last in the hierarchy and moves it to the current bottom of the
        // content.
        loadingElement.SetAsLastSibling();
        loadingElement.localPosition = new Vector2(loadingElement.localPosition.x, -content.sizeDelta.y);
    }

    /// <summary>
    /// If we need to scroll scrollbar - recalc visual elements positions
    /// </summary>
    public void RepositionVisualElements()
    {
        //Get current list
        int currentListCount = GetCurrentList(currentList).Count;

        //Get the size of element, because of his measurement between 0 and 1
        float elementSize = 1f / currentListCount;

        //Define what part of list we need visible
        float invisiblePart = Mathf.Clamp01((1f - scrollbar.size) * (1f - scrollbar.value));
        // Example: 20 levels with scrollbar size 0.25 and value 0.5 give invisiblePart 0.75 * 0.5
        // = 0.375 and visiblePart 0.625, the fractions of the list above the viewport's top and
        // bottom edges. With an empty list elementSize is infinite and the loop below does
        // nothing.
        float visiblePart = Mathf.Clamp01(scrollbar.size + ((1f - scrollbar.size) * (1f - scrollbar.value)));

        //Get the first and the last visible index by dividing the visilePart with element size
        int firstElementIndex = Mathf.FloorToInt(invisiblePart / elementSize);
        // Continuing the example with elementSize 0.05: firstElementIndex = floor(7.5) = 7 and
        // lastElementIndex = ceil(12.5) = 13.
        int lastElementIndex = Mathf.CeilToInt(visiblePart / elementSize);
        
        //Pagination. If we need to load the next page, load it.
        if(visiblePart > 0.8f)
        {
            // Each paged tab requests its stored page number once the viewport's lower edge passes
            // 80% of the list; Favourite has no branch and never pages.
            if(currentList == CurrentList.New)
            {
                // The loaded flag starts false and is cleared on each request until UpdateList
                // runs with loadedPage for that tab, so scrolling sends no repeated requests. The
                // page count is read from the single shared dataRecieved.
                if (LevelFileManager.Instance.dataRecieved.d.pages > newListPage - 1 && newPageLoaded)
                {
                    newPageLoaded = false;
                    LevelFileManager.Instance.LevelList(newListPage, string.Empty);
                }
            }
            else if(currentList == CurrentList.Top)
            {
                if (LevelFileManager.Instance.dataRecieved.d.pages > topListPage - 1 && topPageLoaded)
                {
                    topPageLoaded = false;
                    LevelFileManager.Instance.LevelList(topListPage, string.Empty);
                }
            }
            else if(currentList == CurrentList.Search)
            {
                if (LevelFileManager.Instance.dataRecieved.d.pages > searchListPage - 1 && searchPageLoaded)
                {
                    searchPageLoaded = false;
                    LevelFileManager.Instance.LevelList(searchListPage, searchText);
                }
            }
        }

        //Iterate visual elemnts and distribue them properly
        for (int i = 0; i < visualListElements.Count; i++)
        {
            // Rows past the end of the list are not touched here and stay as UpdateList left them.
            if (currentListCount > i + firstElementIndex)
            {
                //If element isn't active - it cannot be on the content list -> skip it
                if (!visualListElements[i].rectTransform.gameObject.activeSelf)
                    continue;

                // Set them under the last visible element
                if (1 - visiblePart < (visibleElementsRemain * elementSize) && 
                    visibleElementsCount <= GetCurrentList(currentList).Count)
                {
                    // Near the bottom, when the hidden remainder is smaller than the rows'
                    // overhang, rows are laid out backwards: row Count-1-i gets list index
                    // lastElementIndex-1-i, so the last visible index is always covered.
                    RectTransform rectTransform = visualListElements[visualListElements.Count - 1 - i].rectTransform;
                    // List index k is placed at -k times the row height, the same rule the other
                    // branch uses.
                    rectTransform.anchoredPosition = new Vector2(0, -elementPrefab.rect.height * (((lastElementIndex) - 1) - i));

                    UpdateElement(visualListElements[visualListElements.Count - 1 - i], 
                        GetCurrentList(currentList)[(lastElementIndex) - 1 - i], (lastElementIndex) - 1 - i);
                }
                else
                {
                    // Otherwise row i shows list index firstElementIndex + i; in the example with
                    // 6 rows that is indexes 7 to 12.
                    RectTransform rectTransform = visualListElements[i].rectTransform;
                    rectTransform.anchoredPosition = new Vector2(0, -elementPrefab.rect.height * (i + firstElementIndex));

                    UpdateElement(visualListElements[i], GetCurrentList(currentList)[i + firstElementIndex], i + firstElementIndex);
                }
            }
        }
    }

    /// <summary>
    /// Update info of visual element. Bind it with list element
    /// </summary>
    public void UpdateElement(VisualListElement visualElement, ListElement listElement, int listIndex)
    {
        // The shown number comes from indexNumber, not from listIndex.
        visualElement.indexNumber.text = listElement.indexNumber + ".";
        visualElement.levelName.text = listElement.levelName;
        visualElement.vote.text = listElement.vote.ToString("F1");
        visualElement.voteCount.text = "(" + listElement.voteCount + ")";

        // Star fill width as a fraction of the star bar: vote 5 fills it (0.2 * 5 = 1) and vote
        // 3.5 fills 0.7.
        visualElement.starsFill.anchorMax = new Vector2(0.2f * listElement.vote, visualElement.starsFill.anchorMax.y);
        visualElement.starsFill.anchoredPosition = new Vector2(0, 0); //To prevent stars clipping

        //Set the best score level from Timer.cs
        visualElement.bestScore.text = listElement.bestTime;

        //Date of element creation
        visualElement.dateText.text = listElement.date;
        
        //We need to save index of list element, to know what element we are working with, by clicking at it
        visualElement.rectTransform.gameObject.name = listIndex + "";

        //If level is downloaded -> show play button
        if (listElement.isReady)
        {
            // Exactly one of the download and play buttons is active after this if/else.
            visualElement.downloadButton.SetActive(false);
            visualElement.playButton.SetActive(true);
        }
        else //If not downloaded - show download button
        {
            visualElement.downloadButton.SetActive(true);
            visualElement.playButton.SetActive(false);
        }
        //If we downloading the level - sho downloading ststus on preview
        if (listElement.isDownloading)
        {
            // Downloading takes precedence and hides the download button, so a level that is
            // downloading and not yet ready shows neither button.
            visualElement.downloading.SetActive(true);
            visualElement.downloadButton.SetActive(false);
        }
        else
        {
            visualElement.downloading.SetActive(false);
        }
    }

    /// <summary>
    /// Add new element on the current list. Used for favourite list.
    /// </summary>
    public void AddElement(CurrentList list, int id, string levelName, float vote, int voteCount, string link, 
        string date, string fileName = "", float time = 0)
    {
        // A time of exactly 0 means no best time and gets the placeholder; any other value is
        // formatted by Timer.GetTimerPublic.
        string timeString;
        if (time != 0)
            timeString = Timer.GetTimerPublic(time);
        else
            timeString = "--:--:--";
        
        // Numbering is one-based from the target list's current size, so the third element added
        // gets 3.
        ListElement newElement = new ListElement((GetCurrentList(list).Count) + 1, id, levelName, vote, voteCount, link, fileName, timeString, date);
        
        //If the list is favourite, we don't need to check for downloads.
        //All files in the list are downloaded
        if (list == CurrentList.Favourite)
        {
            // Favourite entries are marked ready without checking any file.
            newElement.isReady = true;
        }
        //If we adding elements to another list, we need to check does we have it in the favourite list
        //if yes - the level are downloaded
        else
        {
            // There is no break, so if several favourites share the link, the last one's fileName
            // is kept.
            foreach (ListElement listElement in listFavourite)
            {
                if (listElement.link == link)
                {
                    newElement.isReady = true;
                    newElement.fileName = listElement.fileName;
                }
            }
        }

        // Appends to the chosen list; the rows only show it after UpdateList or
        // RepositionVisualElements.
        GetCurrentList(list).Add(newElement);
    }

    /// <summary>
    /// Change the current list to list, need by the button
    /// </summary>
    public void ChangeList(CurrentList list, string searchInput = "")
    {
        // Returns early only when the same non-Search tab is chosen again with a searchInput that
        // differs from searchText. For example, while searchText is still null, selecting New
        // again with the default empty input returns at once.
        if (list == currentList && currentList != CurrentList.Search && searchText != searchInput)
            return;

        // Saves the outgoing tab's scroll position before currentList changes.
        if (currentList == CurrentList.New)
        {
            newSrcollbarValue = Mathf.Clamp01(scrollbar.value);
        }
        else if (currentList == CurrentList.Top)
        {
            topSrcollbarValue = Mathf.Clamp01(scrollbar.value);
        }
        else if (currentList == CurrentList.Search)
        {
            searchSrcollbarValue = Mathf.Clamp01(scrollbar.value);
        }
        else if (currentList == CurrentList.Favourite)
        {
            favouriteSrcollbarValue = Mathf.Clamp01(scrollbar.value);
        }

        currentList = list;

        if (currentList == CurrentList.New)
        {
            // An empty New or Top list triggers a request for page 1 with an empty search text.
            if (listNew.Count == 0)
            {
                LevelFileManager.Instance.LevelList(1, string.Empty);
            }
        }
        else if (currentList == CurrentList.Top)
        {
            if (listTop.Count == 0)
            {
                LevelFileManager.Instance.LevelList(1, string.Empty);
            }
        }
        else if (currentList == CurrentList.Search)
        {
            // A new search starts only for non-empty text that differs from the last one: old
            // results are cleared, paging restarts at 1, and searchText is stored after the
            // request. Empty or repeated input just shows the existing results.
            if (!string.IsNullOrEmpty(searchInput) && searchText != searchInput)
            {
                listSearch.Clear();
                searchListPage = 1;
                LevelFileManager.Instance.LevelList(searchListPage, searchInput);

                searchText = searchInput; 
            }
        }

        //If we are in favourite - hide rating stars, rating text, enable best score (similar - vice versa)
        if (currentList == CurrentList.Favourite)
        {
            // Favourite rows show the best time instead of rating, stars and vote count. Every
            // pooled row is switched because all tabs share the rows.
            for (int i = 0; i < visualListElements.Count; i++)
            {
                visualListElements[i].bestScore.enabled = true;
                visualListElements[i].bestScoreText.enabled = true;

                visualListElements[i].vote.enabled = false;
                visualListElements[i].starsFill.parent.gameObject.SetActive(false);
                visualListElements[i].voteCount.enabled = false;
            }
        }
        else
        {
            for (int i = 0; i < visualListElements.Count; i++)
            {
                visualListElements[i].bestScore.enabled = false;
                visualListElements[i].bestScoreText.enabled = false;

                visualListElements[i].vote.enabled = true;
                visualListElements[i].starsFill.parent.gameObject.SetActive(true);
                visualListElements[i].voteCount.enabled = true;
            }
        }

        // UpdateList runs last so the rows are bound to the new tab's data and its saved scroll
        // position is restored.
        SelectUnderline(currentList);

        UpdateList(currentList);
    }

    /// <summary>
    /// Select bottom line on the current list.
    /// </summary>
    /// <param name="list"></param>
    private void SelectUnderline(CurrentList list)
    {
        // All four are cleared first, so only the chosen one ends up enabled.
        selectionNew.enabled = false;
        selectionTop.enabled = false;
        selectionFavourite.enabled = false;
        selectionSearch.enabled = false;

        switch (list)
        {
            case CurrentList.New:
                {
                    selectionNew.enabled = true;
                }
                break;
            case CurrentList.Top:
                {
                    selectionTop.enabled = true;
                }
                break;
            case CurrentList.Favourite:
                {
                    selectionFavourite.enabled = true;
                }
                break;
            case CurrentList.Search:
                {
                    selectionSearch.enabled = true;
                }
                break;
        }
    }

    /// <summary>
    /// Update the current list, after we changed it
    /// </summary>
    /// <param name="list">Current list.</param>
    public void UpdateList(CurrentList list, bool loadedPage = false)
    {
        // Rows are rebuilt only for the shown tab; a page arriving for another tab only updates
        // the flags and counts below.
        if (list == currentList)
        {
            // Content height is rebuilt from zero: each list item adds one row height through
            // offsetMax and moves localPosition down by the same amount, so 10 levels with
            // 120-high rows add 1200.
            content.sizeDelta = new Vector2(content.sizeDelta.x, 0);

            for (int i = 0; i < visualListElements.Count; i++)
            {
                // Hiding every row first means the activeSelf check below binds each row once and
                // leaves rows past the end of the list hidden, which RepositionVisualElements then
                // skips.
                visualListElements[i].rectTransform.gameObject.SetActive(false);
            }

            for (int i = 0; i < GetCurrentList(currentList).Count; i++)
            {
                // Only the first pool-sized items are bound here; later items are bound by
                // RepositionVisualElements while scrolling.
                if (i < visualListElements.Count)
                {
                    if (!visualListElements[i].rectTransform.gameObject.activeSelf)
                    {
                        visualListElements[i].rectTransform.gameObject.SetActive(true);

                        UpdateElement(visualListElements[i], GetCurrentList(currentList)[i], i);
                    }
                }

                content.offsetMax = new Vector2(content.offsetMax.x, content.offsetMax.y + elementPrefab.rect.height);
                content.localPosition = new Vector3(0, content.localPosition.y - elementPrefab.rect.height);
            }
        }

        // loadedPage marks a finished page request: it re-enables pagination for that tab and, if
        // the tab is shown, replaces the spinner with the count text.
        if (loadedPage)
        {
            if (list == CurrentList.New)
            {
                newPageLoaded = true;
                // totalLevelsCount is filled only from the first New or Top page that arrives
                // while it is still zero.
                if (totalLevelsCount == 0)
                {
                    totalLevelsCount = LevelFileManager.Instance.dataRecieved.d.count;
                }                
            }
            else if (list == CurrentList.Top)
            {
                topPageLoaded = true;
                if (totalLevelsCount == 0)
                {
                    totalLevelsCount = LevelFileManager.Instance.dataRecieved.d.count;
                }
            }
            else if (list == CurrentList.Search)
            {
                searchPageLoaded = true;
                searchLevelsCount = LevelFileManager.Instance.dataRecieved.d.count;
                if (list == currentList)
                {
                    loadingElementTextCount.text = searchLevelsCount + "";
                }
            }
            if (list == currentList)
            {
                // For Search this is the same value as searchLevelsCount, since both come from
                // dataRecieved.d.count.
                loadingElementTextCount.text = LevelFileManager.Instance.dataRecieved.d.count + "";
                
                loadingElementImage.enabled = false;
                loadingElementTextCount.enabled = true;
                loadingElementText.enabled = true;
            }
        }
        else
        {
            // Without loadedPage the spinner shows by default and the tab's saved scroll position
            // is restored; a count replaces the spinner only when one is known, and Favourite
            // always shows its list size.
            loadingElementImage.enabled = true;
            loadingElementTextCount.enabled = false;
            loadingElementText.enabled = false;

            if (list == CurrentList.New)
            {
                scrollbar.value = newSrcollbarValue;

                if (totalLevelsCount != 0)
                {
                    loadingElementTextCount.text = totalLevelsCount + "";

                    loadingElementImage.enabled = false;
                    loadingElementTextCount.enabled = true;
                    loadingElementText.enabled = true;
                }                
            }
            else if (list == CurrentList.Top)
            {
                scrollbar.value = topSrcollbarValue;

                if (totalLevelsCount != 0)
                {
                    loadingElementTextCount.text = totalLevelsCount + "";

                    loadingElementImage.enabled = false;
                    loadingElementTextCount.enabled = true;
                    loadingElementText.enabled = true;
                }                
            }
            else if (list == CurrentList.Search)
            {
                scrollbar.value = searchSrcollbarValue;

                if (searchLevelsCount != 0)
                {
                    loadingElementTextCount.text = searchLevelsCount + "";

                    loadingElementImage.enabled = false;
                    loadingElementTextCount.enabled = true;
                    loadingElementText.enabled = true;
                }
            }
            else if (list == CurrentList.Favourite)
            {
                scrollbar.value = favouriteSrcollbarValue;

                loadingElementTextCount.text = listFavourite.Count + "";

                loadingElementImage.enabled = false;
                loadingElementTextCount.enabled = true;
                loadingElementText.enabled = true;
            }
        }

        // Moves the loading row to the bottom of the rebuilt content; this runs for every call,
        // whether or not the tab is shown.
        loadingElement.localPosition = new Vector2(loadingElement.localPosition.x, -content.sizeDelta.y);
    }

    /// <summary>
    /// Used to scrolling next page, after when the top of levels list is visible
    /// </summary>
    public void NextPage()
    {
        // Advances the page counter of the shown tab. RepositionVisualElements sends the counter
        // unchanged, so without this call the same page number is requested again.
        if (currentList == CurrentList.New)
        {
            newListPage++;
        }
        else if (currentList == CurrentList.Top)
        {
            topListPage++;
        }
        else if (currentList == CurrentList.Search)
        {
            searchListPage++;
        }
    }

    /// <summary>
    /// Starts the download of the level ans change abstract params to "Downloading"
    /// </summary>
    /// <param name="levelElementIndex">Level element index.</param>
    public void Download (int levelElementIndex)
    {
        // The index refers to the shown tab's list, the same number UpdateElement writes as the
        // row's name.
        ListElement levelElement = GetCurrentList(currentList)[levelElementIndex];

        levelElement.isDownloading = true;
        LevelFileManager.Instance.DownloadLevel(levelElement.link, levelElementIndex, levelElement.id, levelElement.levelName, levelElement.vote, levelElement.voteCount);

        // Mirrors the downloading flag to the first entry with the same link in the other of New
        // and Top; Search and Favourite entries are not changed.
        if (GetCurrentList(currentList) == listNew)
        {
            foreach (ListElement listElement in listTop)
            {
                if (listElement.link == levelElement.link)
                {
                    listElement.isDownloading = true;
                    break;
                }
            }
        }
        else if (GetCurrentList(currentList) == listTop)
        {
            foreach (ListElement listElement in listNew)
            {
                if (listElement.link == levelElement.link)
                {
                    listElement.isDownloading = true;
                    break;
                }
            }
        }        
        // Rebinds the visible rows so the downloading indicator appears at once.
        RepositionVisualElements();
    }

    /// <summary>
    /// Changing the downloading status of element to completed.
    /// </summary>
    public void DownloadFinished (int levelElementIndex, string fileName, CurrentList list)
    {
        // The entry is looked up in the given list rather than the current one, so the shown tab
        // may differ from the one where the download started.
        ListElement levelElement = GetCurrentList(list)[levelElementIndex];

        levelElement.isDownloading = false;
        levelElement.isReady = true;
        levelElement.fileName = fileName;

        //Add a copy of the element to the favourite list, numbered first
        ListElement favourite = new ListElement(1, levelElement.id, levelElement.levelName, levelElement.vote, levelElement.voteCount,
            levelElement.link, fileName, levelElement.bestTime, levelElement.date);
        // The favourite is a separate object, so later changes to the source entry do not reach
        // it.
        favourite.isReady = true;
        // Favourites are numbered from the front: existing ones shift to 2, 3 and so on before the
        // copy numbered 1 is inserted, so favourites 1 and 2 become 2 and 3.
        for (int i = 0; i < listFavourite.Count; i++)
            listFavourite[i].indexNumber = i + 2;
        listFavourite.Insert(0, favourite);

        //Update status of downloading all over lists
        if (GetCurrentList(list) == listNew)
        {
            // Reference comparison picks the list to mirror into; only the first entry with a
            // matching link is marked ready with the new file name.
            foreach (ListElement listElement in listTop)
            {
                if (listElement.link == levelElement.link)
                {
                    listElement.isReady = true;
                    listElement.isDownloading = false;
                    listElement.fileName = fileName;
                    break;
                }
            }
        }
        else if (GetCurrentList(list) == listTop)
        {
            foreach (ListElement listElement in listNew)
            {
                if (listElement.link == levelElement.link)
                {
                    listElement.isReady = true;
                    listElement.isDownloading = false;
                    listElement.fileName = fileName;
                    break;
                }
            }
        }
        // Rebinds the visible rows so the play button replaces the downloading indicator.
        RepositionVisualElements();
    }


    public string GetLevelName (int levelElementIndex)
    {
        // All four getters index the shown tab's list, so an index taken before a tab change can
        // point to a different level or fall out of range.
        return GetCurrentList(currentList)[levelElementIndex].levelName;
    }

    public string GetLevelFileName (int levelElementIndex)
    {
        return GetCurrentList(currentList)[levelElementIndex].fileName;
    }

    public int GetLevelID (int levelElementIndex)
    {
        return GetCurrentList(currentList)[levelElementIndex].id;
    }

    public float GetLevelVote (int levelElementIndex)
    {
        return GetCurrentList(currentList)[levelElementIndex].vote;
    }

    /// <summary>
    /// Returns the current list.
    /// </summary>
    public List<ListElement> GetCurrentList(CurrentList list)
    {
        // Returns the list field itself, not a copy; a value outside the enum gives null.
        switch (list)
        {
            case CurrentList.New:
                {
                    return listNew;
                }

            case CurrentList.Top:
                {
                    return listTop;
                }

            case CurrentList.Favourite:
                {
                    return listFavourite;
                }

            case CurrentList.Search:
                {
                    return listSearch;
                }

            default:
                {
                    return null;
                }
        }
    }
}
