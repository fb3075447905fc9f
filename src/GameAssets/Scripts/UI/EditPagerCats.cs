/*
 * Drives a horizontally swiped pager of cat and skin items grouped into categories. Two
 * PageFillerEdit views take turns: the "used" one shows the current page, and the "unused" one
 * sits beside it as the neighbour during a drag. FilterMetaPages rebuilds filteredPageList from
 * metaCategories, putting each category's items into 8-slot pages in a fixed order. Buttons,
 * category tabs, drags and GoTo all end in LerpToPage, which swaps the two views, refills the used
 * one and offsets delta, which Update eases back to zero. Tab highlighting, nav buttons and page
 * dots are then recomputed from currentMetaPage; while tutorialPhase.content is 9, drags and most
 * navigation are ignored.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// The Image gives the object a raycast target, so the drag handler interfaces below can receive
/// pointer events.
/// </summary>
[RequireComponent(typeof(Image))]
public class EditPagerCats : MonoBehaviour,IBeginDragHandler, IEndDragHandler, IDragHandler {
    [HideInInspector]
    public static EditPagerCats instance;


    [Header("Pager")]
    public GameObject editPanel;
    public PageFillerEdit pageFillerEditA;
    public PageFillerEdit pageFillerEditB;
    /// <summary>
    /// Flat list of every category's MetaList, appended in category order by CountPages.
    /// FilterMetaPages reads slot lengths from it by global page index, and CleanDirtyMeta walks
    /// it.
    /// </summary>
    public List<MetaList> metaPages;
    public List<MetaCategory> metaCategories;
    [HideInInspector]
    public List<MetaList> filteredPageList;
    [HideInInspector]
    public int metaPagesCount;
    [HideInInspector]
    public int currentMetaPage;

    [Header("Pager Customization")]
    public int startingPage;
    [HideInInspector]
    public bool shouldLerp = true;

    public float fastSwipeThresholdTime = 0.3f;
    public int fastSwipeThresholdDistance = 100;
    public float decelerationRate = 10.0f;
    /// <summary>
    /// World-space x gap between adjacent pages: LerpToPage adds plus or minus this to delta, and
    /// Update places the neighbour view at delta plus or minus this.
    /// </summary>
    public float pageDistance = 7.5f;


    [Header("Navigation")]
    public Button leftButton;
    public Button rightButton;
    
    /// <summary>
    /// Refreshes the pages, then finds the page holding newCat; a later match overwrites an earlier
    /// one, and no match leaves page 0. If the target equals the current page, forceNoLerp switches
    /// it in place without a slide; otherwise it slides right when the target is at or after the
    /// current page.
    /// </summary>
    internal void GoTo(CatMeta newCat) {
        Refresh();

        int targetPageIndex = 0;

        for (int i = 0; i < filteredPageList.Count; i++) {
            foreach (var item in filteredPageList[i].allMetas) {
                if (item != null && item == newCat) {
                    targetPageIndex = i;
                }
            }
        }

        LerpToPage(targetPageIndex, (targetPageIndex >= currentMetaPage), targetPageIndex == currentMetaPage);
        
        CheckIfShouldHideNavigationButton(leftButton);
    }

    #region Category Select

    [Header("Category Selection")]
    public int currentCategory;
    /// <summary>
    /// Mirrors currentCategory; both are written together in SetCurrentCategory.
    /// </summary>
    private int categorySelected;

    public Color selectedColor;
    public Color normalColor;
    public Color lockedColor;

    public Sprite normalCategoryImage;
    public Sprite lockedCategoryImage;

    /// <summary>
    /// These three lists are indexed by category index, so each needs at least metaCategories.Count
    /// entries.
    /// </summary>
    public List<Image> pageSelectionImageList;
    public List<GameObject> pageButtonsGOList;
    public List<Image> sectionNewImageList;

    #endregion

    public GameObject closeButton;

    /// <summary>
    /// Horizontal world offset of the used page's container. Drags add pointer movement to it,
    /// LerpToPage adds a page's distance, and Update decays it toward 0, which produces the slide.
    /// </summary>
    private float delta = 0;
    /// <summary>
    /// Drag movement of the current gesture only, reset in OnBeginDrag; its sign picks the page
    /// direction in OnEndDrag.
    /// </summary>
    private float deltaDrag = 0;
    /// <summary>
    /// Used and unused views swap on every LerpToPage.
    /// </summary>
    public PageFillerEdit usedPageFillerEdit;
    public PageFillerEdit unusedPageFillerEdit;
    /// <summary>
    /// One dot per page index; UpdateIndicators compares each dot's index with currentMetaPage.
    /// </summary>
    public Image[] pageIndicators;
    bool isDragging = false;
    float draggingTimeStamp;

    List<List<Image>> pageIndicatorsImageSetList;

    private float tapTimer;
    /// <summary>
    /// Dot count from UpdateIndicatorsQty.
    /// </summary>
    private int pageQty;


    /// <summary>
    /// A negative delta means content dragged left, which exposes the next page (currentMetaPage +
    /// 1).
    /// </summary>
    private bool isMovingRight
    {
        get { return delta < 0; }
    }
    
    void Awake () {
        instance = this;
    }
    /// <summary>
    /// Price by number of normal cats obtained. GetCatPrice clamps indices past the end to the last
    /// entry and reads the ServerInt copies, not this array.
    /// </summary>
    public static int[] catsPrice = new int[]{0,1,3,5,7,10,12,15};

    public static ServerInt[] r_catsPrice;
    /// <summary>
    /// Builds the ServerInt array once, keyed "catsPrice_" plus index; after the first call the
    /// null check skips it, so later edits to catsPrice are not picked up.
    /// </summary>
    static void InitVar() {
        if (r_catsPrice==null) {
            r_catsPrice = new ServerInt[catsPrice.Length];
            for (int i=0; i<catsPrice.Length; i++) r_catsPrice[i] = new ServerInt("catsPrice_"+i, catsPrice[i]);
        }
    }
	void Start () {

        InitVar();

        // View A starts as the visible page and B as the neighbour.
        usedPageFillerEdit = pageFillerEditA;
        unusedPageFillerEdit = pageFillerEditB;

        // Must run before InitializePager, because FilterMetaPages allocates metaPagesCount pages.
        CountPages();


        pageIndicatorsImageSetList = new List<List<Image>>();

        // With one or more pages this yields 0; with no pages it yields -1.
        startingPage = Mathf.Min(0, metaPagesCount -1);

        if (GeneralStats.tutorialPhase.content == 9) {
            startingPage = 1;
        }

        InitializePager();
        
        // The tween duration is half of one frame's deltaTime, so the current tab snaps to local y
        // 0 almost at once.
        pageButtonsGOList[currentCategory].gameObject.transform.parent.DOLocalMoveY(0, .5f * Time.deltaTime, true);

        // The right button shows only if some later page holds an item with non-zero state.
        if (NextAvailablePage(currentMetaPage, true) == -1) {
            rightButton.gameObject.SetActive(false);
        }
        else {
            rightButton.gameObject.SetActive(true);
        }

        CheckIfShouldHideNavigationButton(leftButton);

        GameControl.instance.boat.SlotsVisible(true);

    }

    /// <summary>
    /// Example: 3 normal cats obtained gives index 3 and price 5 by default; 20 obtained clamps to
    /// index 7.
    /// </summary>
    public static int GetCatPrice() {
        InitVar();
        return r_catsPrice[Mathf.Clamp(GeneralStats.NormalCatsObtained(), 0,r_catsPrice.Length-1)].content;
    }

    /// <summary>
    /// Plays the popup sound, then takes a BoxPopup from the pool and draws it at sorting order 5.
    /// </summary>
    public void BuyCat() {

        MelvovexAudio.WEvent("popup", 0, 1);

        var popup = PopupPool.Instance.ReusePopup<BoxPopup>();
        popup.Prepare();
        popup.ForceSortingOrder(5);
    }

    /// <summary>
    /// Order matters: the count must be known before filtering, the used page is refilled from the
    /// new list, and the dot count is set before the dots are coloured.
    /// </summary>
    void Refresh() {
        CountPages();
        FilterMetaPages();
        UpdateUsedPageFillerEdit(currentMetaPage);
        CheckIfShouldHideNavigationButton(rightButton);
        CheckIfShouldHideNavigationButton(leftButton);
        UpdateIndicatorsQty();
        UpdateIndicators();
    }
    
    void Update () {

        if (!isDragging) {
            // Eases delta toward 0 only while not dragging; at 60 fps the factor is about 0.17, so
            // roughly a sixth of the offset goes each frame.
            delta = Mathf.Lerp(delta, 0, Time.deltaTime * 10);
        }


        // Moves the used view's grandparent transform to x = delta, keeping its y.
        usedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(delta, usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);

        // Shows the neighbour only if a page exists on the side being exposed. Dragging left
        // (delta < 0) needs a later page and puts the neighbour one pageDistance to the right;
        // dragging right needs an earlier page and puts it one pageDistance to the left.
        if ((currentMetaPage > 0 && !isMovingRight) || (currentMetaPage < metaPagesCount-1 && isMovingRight)) {
            unusedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3 (delta < 0 ? delta + pageDistance : delta - pageDistance,usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y, 0);
            SetCurrentCategory();
        } else {
            // With no page on that side, the neighbour is parked 30 units to the right of the used
            // view.
            unusedPageFillerEdit.transform.parent.gameObject.transform.parent.position = new Vector3(usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.x + 30,usedPageFillerEdit.transform.parent.gameObject.transform.parent.position.y,0);
        }

    }
    
    /// <summary>
    /// Fills the visible view, decides whether it offers the cat button, then flags items showing a
    /// "new" badge as dirty.
    /// </summary>
    public void UpdateUsedPageFillerEdit(int pageIndex) {

        usedPageFillerEdit.metaList = filteredPageList[pageIndex];

        bool thereIsNewItemsOnNextPage = false;

        // Looks for any non-zero-state item on any later page.
        for (int i = pageIndex + 1; i < filteredPageList.Count; i++) {
            foreach (Meta item in filteredPageList[i].allMetas) {
                if (item != null && item.state.content != 0) {
                    thereIsNewItemsOnNextPage = true;
                }
            }
        }
        
        // The cat button is active only if no later page has such an item, NormalCatsLeft(false)
        // is above 0, and slot 7 (the last of 8) on this page is empty or has state 0. Example: if
        // the next page holds one non-zero item, the button is off.
        usedPageFillerEdit.catButtonActive = !thereIsNewItemsOnNextPage && GeneralStats.NormalCatsLeft(false) > 0 && ((filteredPageList[pageIndex].allMetas[7] != null && filteredPageList[pageIndex].allMetas[7].state.content == 0) || filteredPageList[pageIndex].allMetas[7] == null);
        
        usedPageFillerEdit.UpdatePage();
        
        // Dirty items keep their badge until CleanDirtyMeta clears them.
        SetMetaToCleanState(usedPageFillerEdit);

    }

    /// <summary>
    /// Only assigns and redraws the neighbour; the cat button and dirty flags are left alone.
    /// </summary>
    public void UpdateUnusedPageFillerEdit(int pageIndex) {

        unusedPageFillerEdit.metaList = filteredPageList[pageIndex];
        
        unusedPageFillerEdit.UpdatePage();

    }

    void InitializePager() {

        FilterMetaPages();

        LockCategories();
        
        if(GeneralStats.tutorialPhase.content == 9) {
            // In tutorial phase 9, starts on the first page after category 0's last page that has
            // a non-zero-state item, and hides the close button.
            startingPage = NextAvailablePage(metaCategories[0].allMetaLists.Length - 1, true);
            closeButton.SetActive(false);
        }
        
        SetCurrentCategory();
        SetCategoriesNews();

        SetCurrentPage(startingPage);
        // Called again after SetCurrentPage so the highlighted tab matches the starting page
        // rather than the previous currentMetaPage.
        SetCurrentCategory();
        
        UpdateUsedPageFillerEdit(startingPage);
        
        // IsPageAvailable returns false for -1, so the neighbour is pre-filled only when a later
        // available page exists.
        if(IsPageAvailable(NextAvailablePage(startingPage, true))) {
            UpdateUnusedPageFillerEdit(NextAvailablePage(startingPage, true));
        }
        
        UpdateIndicatorsQty();
        UpdateIndicators();
    }

    /// <summary>
    /// Counts non-zero-state items on all pages, not pages, then divides by 8 rounding up: 9 items
    /// give 2 dots, 8 give 1.
    /// </summary>
    void UpdateIndicatorsQty() {
        pageQty = 0;
        int fullPagesAvailable = 0;

        for (int i = 0; i < filteredPageList.Count; i++) {
            foreach (Meta item in filteredPageList[i].allMetas) {
                if (item != null && item.state.content != 0) {
                    fullPagesAvailable += 1;
                }
            }
        }

        pageQty = Mathf.CeilToInt(fullPagesAvailable / 8.0f);
    }

    /// <summary>
    /// Dots appear only when there are at least two; the first pageQty are shown, and the one at
    /// currentMetaPage gets selectedColor.
    /// </summary>
    void UpdateIndicators() {
        for (int i = 0; i < pageIndicators.Length; i++) {
            if (i < pageQty && pageQty > 1 ) {
                pageIndicators[i].gameObject.SetActive(true);
                pageIndicators[i].color = i == currentMetaPage ? selectedColor : normalColor;
            }
            else {
                pageIndicators[i].gameObject.SetActive(false);
            }
        }

    }


    /// <summary>
    /// Resets the page total, sums it over categories, and appends every category's lists to
    /// metaPages in category order.
    /// </summary>
    void CountPages() {
        metaPagesCount = 0;
        foreach (var item in metaCategories) {
            metaPagesCount += item.allMetaLists.Length;
        }

        for (int i = 0; i < metaCategories.Count; i++) {
            for (int j = 0; j < metaCategories[i].allMetaLists.Length; j++) {
                metaPages.Add(metaCategories[i].allMetaLists[j]);
            }
        }

    }
    
    /// <summary>
    /// Clamps to the valid range: with 5 pages, 7 becomes 4 and -1 becomes 0.
    /// </summary>
    void SetCurrentPage(int pageIndex) {

        pageIndex = Mathf.Clamp(pageIndex, 0, metaPagesCount -1);
        
        currentMetaPage = pageIndex;
        
    }

    /// <summary>
    /// A page counts as available if any non-null slot has non-zero state; -1 is never available.
    /// </summary>
    bool IsPageAvailable(int page) {
        if (page > -1) {
            foreach (Meta item in filteredPageList[page].allMetas)
                if (item != null && item.state.content != 0) {
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// Forward scans from page + 1 and backward from page - 1, returning the first index with a
    /// non-zero-state item, else -1. Backward from page 0 returns -1. Example: with pages [items,
    /// empty, items], forward from 0 gives 2.
    /// </summary>
    int NextAvailablePage(int page, bool nextScreen) {
        if (nextScreen) {
            for (int i = page + 1; i < filteredPageList.Count; i++) {
                foreach (Meta item in filteredPageList[i].allMetas) {
                    if (item != null && item.state.content != 0) {
                        return i;
                    }
                }
            }
            return -1;
        }
        if (page != 0) {
            for (int i = page - 1; i > -1; i--) {
                foreach (Meta item in filteredPageList[i].allMetas) {
                    if (item != null && item.state.content != 0) {
                        return i;
                    }
                }
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Same scan as NextAvailablePage, but over whole categories: returns the first category after
    /// or before categoryIndex holding a non-zero-state item, else -1.
    /// </summary>
    int NextAvailableCategory(int categoryIndex, bool nextScreen) {
        if (nextScreen) {
            for (int i = categoryIndex + 1; i < metaCategories.Count; i++) {
                foreach (MetaList item in metaCategories[i].allMetaLists) {
                    foreach (Meta subItem in item.allMetas) {
                        if (subItem.state.content != 0) {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
        for (int i = categoryIndex -1; i > -1; i--) {
            if (categoryIndex - 1 > -1) {
                foreach (MetaList item in metaCategories[i].allMetaLists) {
                    foreach (Meta subItem in item.allMetas) {
                        if (subItem.state.content != 0) {
                            return i;
                        }
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Sorts each category's items into three groups and lays them out across that category's
    /// pages. Negative state comes first, then positive, then state 0, with a leading null slot
    /// when NormalCatsLeft(false) is above 0. Example: one 6-item page with two negative, one
    /// positive and three zero items, cats left: [null, neg, neg, pos, 0, 0, 0] is padded to 8;
    /// slots 0 to 5 are copied, and slots 6 and 7 stay null.
    /// </summary>
    public void FilterMetaPages() {

        List<Meta> metas = new List<Meta>();
        List<Meta> availableMetaList = new List<Meta>();
        List<Meta> inactiveMetaList = new List<Meta>();
        List<Meta> lockedMetaList = new List<Meta>();
        int startIndex = 0;
        int endIndex = 0;

        availableMetaList.Clear();
        metas.Clear();
        filteredPageList.Clear();

        for (int i = 0; i < metaPagesCount; i++) {
            // Each call creates new MetaList instances by type name, so pages never share objects
            // with metaCategories' lists.
            filteredPageList.Add(ScriptableObject.CreateInstance("MetaList") as MetaList);
            filteredPageList[i].allMetas = new Meta[8];
        }

        for(int i = 0; i < metaCategories.Count; i++) {
            availableMetaList.Clear();
            inactiveMetaList.Clear();
            lockedMetaList.Clear();

            if (GeneralStats.NormalCatsLeft(false)> 0) availableMetaList.Add(null);

            for(int j = 0; j < metaCategories[i].allMetaLists.Length; j++) {
                for(int k = 0; k < metaCategories[i].allMetaLists[j].allMetas.Length; k++) {
                    // State 0 goes to the locked group; non-zero state is split by sign below.
                    if(metaCategories[i].allMetaLists[j].allMetas[k].state.content != 0) {

                        bool isSkinMeta = metaCategories[i].allMetaLists[j].allMetas[k] is SkinMeta;

                        if (isSkinMeta) {

                            SkinMeta sMeta = metaCategories[i].allMetaLists[j].allMetas[k] as SkinMeta;
                            
                            if (sMeta.state.content < 0) {
                                availableMetaList.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                            else {
                                inactiveMetaList.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                        }
                        else {
                            CatMeta cMeta = metaCategories[i].allMetaLists[j].allMetas[k] as CatMeta;

                            if (cMeta.state.content < 0) {
                                availableMetaList.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                            else {
                                inactiveMetaList.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                            }
                        }
                    }
                    else {
                        lockedMetaList.Add(metaCategories[i].allMetaLists[j].allMetas[k]);
                    }
                }
                // endIndex counts pages cumulatively across categories, so each category writes
                // its own range of filteredPageList.
                endIndex += 1;
            }

            metas.AddRange(availableMetaList);
            metas.AddRange(inactiveMetaList);
            metas.AddRange(lockedMetaList);
            
            int totalMetas = 0;
            
            // metas is never cleared between categories, so this sums 8 slots per page over
            // categories 0 to i to get the cumulative target length.
            for (int g = -1; g < i; g++) {
                totalMetas += 8 * metaCategories[g+1].allMetaLists.Length;
            }
            
            // A negative shortfall adds nothing, because the padding loop does not run.
            int metaCount = totalMetas - metas.Count;
            
            if (metaCount != 0) {
                for (int k = 0; k < metaCount; k++) {
                    metas.Add(null);
                }
            }
            
            for (int j = startIndex; j < endIndex; j++) {
                for (int k = 0; k < filteredPageList[j].allMetas.Length; k++) {
                    // Slots past the source page's length stay null from the new Meta[8].
                    if(k < metaPages[j].allMetas.Length) {
                        filteredPageList[j].allMetas[k] = metas[k + (j * 8)];
                    }
                }
            }

            startIndex = endIndex;
        }
    }
    
    /// <summary>
    /// Colours every tab normal or locked and lowers it to -7, then raises the given category's tab
    /// to 0 if that category is available.
    /// </summary>
    void SetCategoryGraphics(int category) {
        for (int i = 0; i < metaCategories.Count; i++) {

            if(IsCategoryAvailable(i)) {
                pageSelectionImageList[i].color = normalColor;
                pageButtonsGOList[i].gameObject.transform.parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            }
            else {
                pageSelectionImageList[i].color = lockedColor;
                pageButtonsGOList[i].gameObject.transform.parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            }
        }

        if (IsCategoryAvailable(category))
        {
            pageButtonsGOList[category].gameObject.transform.parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
        }
    }

    /// <summary>
    /// canBeChanged is never reset within a category, so after its last page it is false if any
    /// item in the whole category has non-zero state. That final pass picks the locked or normal
    /// sprite and colour.
    /// </summary>
    public void LockCategories() {

        for(int i = 0; i < metaCategories.Count; i++) {

            bool canBeChanged = true;

            foreach(MetaList pageList in metaCategories[i].allMetaLists) {
                foreach(Meta item in pageList.allMetas) {
                    if(item.state.content != 0 && canBeChanged) {
                        canBeChanged = false;
                    }
                }

                if(canBeChanged) {
                    pageButtonsGOList[i].GetComponent<Image>().sprite = lockedCategoryImage;
                    pageSelectionImageList[i].color = lockedColor;
                }
                else {
                    pageButtonsGOList[i].GetComponent<Image>().sprite = normalCategoryImage;
                    pageSelectionImageList[i].color = normalColor;
                }

                pageButtonsGOList[i].gameObject.transform.parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);

            }
        }
    }
    
    /// <summary>
    /// Acts only on an available, different category outside tutorial phase 9, playing the button
    /// sound first.
    /// </summary>
    public void CategoryButtonIconPressed(int categoryIndex) {
        if(IsCategoryAvailable(categoryIndex) && categoryIndex != currentCategory && GeneralStats.tutorialPhase.content != 9) {
            MelvovexAudio.WEvent("button", 0, 1);
            CategorySelectionIconPressed(categoryIndex);
        }
    }

    /// <summary>
    /// For categories other than 0, the search starts at category 0's last page plus 3 per category
    /// step. Example: with category 0 having 2 pages and index 2, the target is the first available
    /// page after 4. The slide goes right only if that target is beyond the current page; a -1
    /// result is clamped to page 0 by LerpToPage.
    /// </summary>
    public virtual void CategorySelectionIconPressed(int categoryIndex)
    {
        if (IsCategoryAvailable(categoryIndex) && categoryIndex != currentCategory && categoryIndex != 0)
        {
            pageButtonsGOList[currentCategory].gameObject.transform.parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            pageButtonsGOList[categoryIndex].gameObject.transform.parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
            LerpToPage(NextAvailablePage((metaCategories[0].allMetaLists.Length - 1) + ((categoryIndex-1) * 3), true),NextAvailablePage((metaCategories[0].allMetaLists.Length - 1) + ((categoryIndex - 1) * 3), true) > currentMetaPage ? true : false);

            CheckIfShouldHideNavigationButton(rightButton);

            CheckIfShouldHideNavigationButton(leftButton);
        }
        else if (categoryIndex == 0) {
            pageButtonsGOList[currentCategory].gameObject.transform.parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
            pageButtonsGOList[categoryIndex].gameObject.transform.parent.DOLocalMoveY(0, 0.5f * Time.deltaTime, true);
            LerpToPage(0, false);
            currentMetaPage = 0;
            CheckIfShouldHideNavigationButton(rightButton);
            CheckIfShouldHideNavigationButton(leftButton);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(rightButton);
            CheckIfShouldHideNavigationButton(leftButton);
        }
    }

    /// <summary>
    /// The argument is only null-checked; every branch sets both buttons. Page 0 with nothing later
    /// hides both; the last page shows only left; a middle page shows left, and right only if a
    /// later available page exists; otherwise page 0 shows only right.
    /// </summary>
    public void CheckIfShouldHideNavigationButton(Button button) {

        if (button != null) {
            
            if (currentMetaPage == 0 && NextAvailablePage(0, true) == -1) {
                SetNavButtonsState(false, false);
            }
            else if (currentMetaPage == metaPagesCount - 1) {
                SetNavButtonsState(true, false);
            }
            else if(currentMetaPage != 0) {
                if (NextAvailablePage(currentMetaPage, true) == -1) {
                    SetNavButtonsState(true, false);
                }
                else if (NextAvailablePage(currentMetaPage, true) != -1) {
                    SetNavButtonsState(true, true);
                }
            }
            else {
                SetNavButtonsState(false, true);
            }
        }
    }

    /// <summary>
    /// Writes both buttons together so they never disagree.
    /// </summary>
    void SetNavButtonsState(bool leftButtonState, bool rightButtonState) {
        leftButton.gameObject.SetActive(leftButtonState);
        rightButton.gameObject.SetActive(rightButtonState);
    }

    /// <summary>
    /// pages tracks the last global index of each category. Example: with categories of 2 and 3
    /// pages, pages goes 1 then 4, so page 3 selects category 1. The old tab gets its normal or
    /// locked colour back and drops to -7; the new one turns selectedColor and rises to 10.
    /// </summary>
    void SetCurrentCategory() {
        int pages = -1;
        for (int i = 0; i < metaCategories.Count; i++) {
            pages += metaCategories[i].allMetaLists.Length;

            if(pages >= currentMetaPage) {
                
                if(IsCategoryAvailable(currentCategory)) {
                    pageSelectionImageList[currentCategory].color = normalColor;
                    pageSelectionImageList[currentCategory].gameObject.GetComponent<RectTransform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
                    currentCategory = i;
                    pageSelectionImageList[currentCategory].color = selectedColor;
                    categorySelected = i;
                    pageSelectionImageList[categorySelected].gameObject.GetComponent<RectTransform>().parent.DOLocalMoveY(10, 0.5f * Time.deltaTime, true);
                }
                else if(!IsCategoryAvailable(currentCategory)) {
                    pageSelectionImageList[currentCategory].color = lockedColor;
                    pageSelectionImageList[currentCategory].gameObject.GetComponent<RectTransform>().parent.DOLocalMoveY(-7, 0.5f * Time.deltaTime, true);
                    currentCategory = i;
                    pageSelectionImageList[currentCategory].color = selectedColor;
                    categorySelected = i;
                    pageSelectionImageList[categorySelected].gameObject.GetComponent<RectTransform>().parent.DOLocalMoveY(10, 0.5f * Time.deltaTime, true);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Only cells whose "new" image is active are flagged; Cat cells cast to CatMeta and the rest
    /// to SkinMeta, and a failed cast is skipped.
    /// </summary>
    void SetMetaToCleanState(PageFillerEdit pageFillerEdit) {

        foreach(ScrollerCell item in pageFillerEdit.itemTransformList) {

            if(item.newImage.gameObject.activeSelf) {

                if (item.scrollerCellType == ScrollerCellType.Cat) {

                    CatMeta meta = item.meta as CatMeta;

                    if (meta != null) {
                        meta.isDirty = true;
                    }
                }
                else {

                    SkinMeta meta = item.meta as SkinMeta;

                    if (meta != null) {
                        meta.isDirty = true;
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Walks the source page lists, not the filtered copies, calling CleanNew once per dirty item
    /// and then clearing its flag.
    /// </summary>
    public void CleanDirtyMeta() {

        foreach (MetaList pageList in metaPages) {
            foreach (Meta item in pageList.allMetas) {
                
                if (item is CatMeta) {

                    CatMeta meta = item as CatMeta;

                    if (meta.isDirty) {
                        meta.CleanNew();
                        meta.isDirty = false;
                    }
                }
                else {
                    SkinMeta meta = item as SkinMeta;

                    if (meta.isDirty) {
                        meta.CleanNew();
                        meta.isDirty = false;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Turns on a category's "new" image if any non-null item in it has negative state. The inner
    /// break leaves one page's loop, and the check at the top of the next page's loop stops further
    /// pages.
    /// </summary>
    void SetCategoriesNews() {
        bool metaIsNew;

        for (int i = 0; i < metaCategories.Count; i++) {
            metaIsNew = false;
            for (int j = 0; j < metaCategories[i].allMetaLists.Length; j++) {
                for (int k = 0; k < metaCategories[i].allMetaLists[j].allMetas.Length; k++) {
                    if(metaIsNew) {
                        break;
                    }

                    if(metaCategories[i].allMetaLists[j].allMetas[k] == null || metaCategories[i].allMetaLists[j].allMetas[k].state.content == 0) {
                        continue;
                    }
                    
                    if(metaCategories[i].allMetaLists[j].allMetas[k] is SkinMeta) {
                        SkinMeta sMeta = metaCategories[i].allMetaLists[j].allMetas[k] as SkinMeta;
                        if(sMeta.state.content < 0) {
                            metaIsNew = true;
                            break;
                        }
                    }
                    else {
                        CatMeta cMeta = metaCategories[i].allMetaLists[j].allMetas[k] as CatMeta;
                        if(cMeta.state.content < 0) {
                            metaIsNew = true;
                            break;
                        }
                    }
                }
            }
            if(metaIsNew) {
                sectionNewImageList[i].enabled = true;
            }
            else {
                sectionNewImageList[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Available means at least one item in the category has non-zero state.
    /// </summary>
    bool IsCategoryAvailable(int categoryIndex) {
        foreach (MetaList pageList in metaCategories[categoryIndex].allMetaLists) {
            foreach (Meta metaItem in pageList.allMetas) {
                if (metaItem.state.content != 0) {
                    return true;
                }
            }
        }
        return false;

    }

    /// <summary>
    /// Out-of-range targets are clamped and play no swipe sound. Swapping the views first lets the
    /// neighbour, often already showing the target during a drag, become the visible one before
    /// being refilled. Adding pageDistance for a rightward move starts the new page one gap to the
    /// right so Update slides it in; forceNoLerp leaves delta unchanged for an instant switch.
    /// </summary>
    public void LerpToPage(int pageIndex, bool right, bool forceNoLerp = false) {

        int originalIndex = pageIndex;

        // destination number of page
        pageIndex = Mathf.Clamp(pageIndex, 0, metaPagesCount - 1);

        if(originalIndex == pageIndex) {
            MelvovexAudio.WEvent("swipe", 0, 1);
        }

        currentMetaPage = pageIndex;

        // switch the references
        PageFillerEdit temp = unusedPageFillerEdit;
        unusedPageFillerEdit = usedPageFillerEdit;
        usedPageFillerEdit = temp;

        UpdateUsedPageFillerEdit(pageIndex);
        
        if (!forceNoLerp)
            delta += right ? pageDistance : -pageDistance;
        
        UpdateIndicators();

        SetCurrentCategory();

    } 
    
    /// <summary>
    /// Skips empty pages by jumping to the previous available page; ignored in tutorial phase 9.
    /// </summary>
    public virtual void LerpToPreviousPage() {

        if ((currentMetaPage > 0) && NextAvailablePage(currentMetaPage, false) != -1 && GeneralStats.tutorialPhase.content != 9) {
            LerpToPage(NextAvailablePage(currentMetaPage, false), false);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
            UpdateIndicators();
        }
    }

    /// <summary>
    /// Skips empty pages by jumping to the next available page; ignored in tutorial phase 9.
    /// </summary>
    public virtual void LerpToNextPage() {

        if ((currentMetaPage < metaPagesCount - 1) && NextAvailablePage(currentMetaPage, true) != -1 && GeneralStats.tutorialPhase.content != 9) {
            LerpToPage(NextAvailablePage(currentMetaPage, true), true);
            SetCurrentCategory();
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
            UpdateIndicators();
        }
    }

    /// <summary>
    /// Fills the neighbour with the target before LerpToPage swaps it into view; the slide goes
    /// right when the target is after the current page.
    /// </summary>
    public void PageButtonIconPressed(int pageIndex) {

        if (pageIndex != currentMetaPage && GeneralStats.tutorialPhase.content != 9) {

            SetCurrentCategory();
            UpdateUnusedPageFillerEdit(pageIndex);
            LerpToPage(pageIndex, currentMetaPage < pageIndex);
            SetCurrentPage(pageIndex);
            CheckIfShouldHideNavigationButton(leftButton);
            CheckIfShouldHideNavigationButton(rightButton);
            UpdateIndicators();

        }

    }

    /// <summary>
    /// Casts the slot at index on the current filtered page to CatMeta and opens a pooled CatPopup
    /// for it.
    /// </summary>
    public void CatButton(int index)
    {
        var popup = PopupPool.Instance.ReusePopup<CatPopup>();

        popup.PrepareForCat((CatMeta)filteredPageList[currentMetaPage].allMetas[index], false, true, true);
    }

    /// <summary>
    /// Pointer ids of 1 or more are ignored, so mouse pointers (negative ids) and the first touch
    /// (id 0) drive the pager.
    /// </summary>
    public void OnBeginDrag(PointerEventData aEventData) {

        if (aEventData.pointerId >= 1 || GeneralStats.tutorialPhase.content == 9)
            return;

        // Cleared so the first OnDrag call takes the timestamp branch.
        isDragging = false;
        deltaDrag = 0;
        shouldLerp = true;
    }

    public void OnDrag(PointerEventData eventData) {

        if (eventData.pointerId >= 1 || GeneralStats.tutorialPhase.content == 9)
            return;

        // Converts the current and previous screen positions to world space, so delta moves by the
        // finger's x travel in world units.
        Vector3 global = Camera.main.ScreenToWorldPoint(eventData.position);
        Vector3 globalPos = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

        delta += global.x - globalPos.x;

        deltaDrag += global.x - globalPos.x;

        
        // The first drag event only starts the gesture; the neighbour is refreshed from the second
        // event on.
        if (!isDragging) {
            isDragging = true;
            draggingTimeStamp = Time.unscaledTime;

        }
        else {

            SetCurrentCategory();

            // Prepares the directly adjacent page as the neighbour, redrawing only when it isn't
            // already assigned, to avoid an UpdatePage on every event.
            if (isMovingRight && currentMetaPage < metaPagesCount - 1) {
                // next page
                if (unusedPageFillerEdit.metaList != filteredPageList[currentMetaPage + 1])
                    UpdateUnusedPageFillerEdit(currentMetaPage + 1);
            }

            else if (!isMovingRight && currentMetaPage > 0) {
                // last page
                if (unusedPageFillerEdit.metaList != filteredPageList[currentMetaPage - 1])
                    UpdateUnusedPageFillerEdit(currentMetaPage - 1);
            }

        }

    }

    /// <summary>
    /// Any non-zero drag distance turns the page: dragging left (negative) goes to the next page
    /// and dragging right to the previous. The page methods' own gates still apply.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {

        if (eventData.pointerId >= 1 || GeneralStats.tutorialPhase.content == 9)
            return;

        if(Mathf.Abs(deltaDrag) > float.Epsilon && shouldLerp) {
            if (deltaDrag < 0) {
                if (currentMetaPage < metaPagesCount - 1) {
                    LerpToNextPage();
                }
            }
            else {
                if (currentMetaPage > 0) {
                    LerpToPreviousPage();
                }
            }
        }

        isDragging = false;

    }

    /// <summary>
    /// Only ends the dragging state, so Update resumes easing delta back to 0.
    /// </summary>
    public void OnCancelDrag() {
        isDragging = false;

    }
}
