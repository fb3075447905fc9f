/*
 * Shows relic pages through two PageFillerRelic views that swap roles. The used view holds the
 * current page; the unused one is loaded with a neighbouring page and placed pageDistance to its
 * side. Drag events add the pointer's world-space x movement to delta, and Update positions both
 * views from delta, easing it back to zero when not dragging. A page change swaps the views and
 * shifts delta by one pageDistance, so the new page starts where the neighbour was and slides to
 * the centre. Taps on items open relic popups, and Back resets relic states, shows any queued
 * popup and destroys the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class RelicsPager1 : Interface, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
{
	[HideInInspector]
	public static RelicsPager1 instance;

	[Header("Pager")]
	public GameObject relicsCanvas;

	public PageFillerRelic pageFillerRelicA;
	public PageFillerRelic pageFillerRelicB;

	public List<MetaList> metaPages;
    public Transform dynamicUIContainer;
    public List<GameObject> dynamicUIPrefabs;

	[Header("Pager Customization")]
	public int startingPage = 0;
	/// <summary>
	/// Set when a tap opens a relic popup; while it is true, further taps are ignored.
	/// </summary>
	[HideInInspector]
	public bool isShowingPopup = false;

	[Header("Pager navigation")]
	public SpriteRenderer[] rightButtonRends;
	public SpriteRenderer[] leftButtonRends;
	public UnityEngine.UI.Button rightButton;
	public UnityEngine.UI.Button leftButton;

	[Header("Page Selection (Optional)")]
	public Color selectedColor;
	public Color normalColor;
	public List<Transform> pageIndicators;
	
	/// <summary>
	/// World x given to the used view's parent. A negative value means the content is pushed left,
	/// toward the next page, which is how isMovingRight reads it.
	/// </summary>
	float delta = 0;
	/// <summary>
	/// Drag distance of the current gesture only, reset in OnBeginDrag. Its sign picks the page on
	/// release.
	/// </summary>
	float deltaDrag = 0;
	PageFillerRelic usedPageFillerRelic;
	PageFillerRelic unusedPageFillerRelic;
	int currentPage;

	bool isMovingRight
	{
		get {return delta < 0;}
	}

	bool isDeltaMovingRight
	{
		get {return deltaDrag < 0;}
	}

	bool isDragging = false;
	
	public float fastSwipeThresholdTime = 0.3f;

	public int fastSwipeThresholdDistance = 100;

	public float decelerationRate = 10f;

	/// <summary>
	/// World-space gap between the two views, and the jump applied to delta on each page change.
	/// </summary>
	public float pageDistance = 7.5f;

	float draggingTimeStamp = 0;

	private void Awake() {
		instance = this;
	}

	public override void Suscribe()
	{
		BackStackAndroid.Stack(this);
		base.Suscribe();
	}

	public override void Back()
	{
		MelvovexAudio.WEvent("button");

		// Resetear los estados de los hallazgos a uno para no borrar el brillo cuando salimos sin verlos
		foreach(var pair in GeneralStats.idRelics)
			if(pair.Value.state.content == 2)
				pair.Value.state.SetValue(1,false);

		UIController.instance.ClosedMenu();
		GameControl.instance.boat.gameObject.transform.localPosition = new Vector2(0f,0f);
        base.Back();

		// A popup queued through OnExitPopupMeta is shown only after the menu has closed.
		if(onExitPopupMeta != null)
			PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic(onExitPopupMeta, newRelicOnExit, true, true, onExitForceConfetti );

		UIController.instance.CheckMenuNotif();
		Destroy(relicsCanvas);
	}

    void Start()
    {
		Suscribe();
		UIController.uiState = UIState.MenuFullScreen;
		
		usedPageFillerRelic = pageFillerRelicA;
		unusedPageFillerRelic = pageFillerRelicB;

		// Must exist before InitializePager, whose caching step clears and refills it.
		pageIndicatorsImageSetList = new List<List<UnityEngine.UI.Image>>();

		startingPage = GetStartingPage();

		InitializePager();
    }

	int GetStartingPage()
	{
		// Starts at the current zone's page. If that page has no meta in state 2, the first page
		// that has one is used instead; for example, zone 2 with such a meta on page 0 gives 0. If
		// no page has one, the zone's page is kept.
		int startingPage = GeneralStats.currentZone.content;

		if(!PageHasNewRelics(startingPage))
		{
			for(int i=0;i<metaPages.Count;i++) {
				if(PageHasNewRelics(i)) {
					startingPage = i;
					break;
				}
			}
		}	

		return startingPage;
	}

	bool PageHasNewRelics(int _index)
	{
		// True as soon as any meta on the page has state content 2; false for a page with no
		// metas.
		for(int i=0; i<metaPages[_index].allMetas.Length; i++)
		{
			var meta = metaPages[_index].allMetas[i];
			if(meta.state.content == 2)
			{
				return true;
			}
		}
		return false;
	}

	bool IsPointerOverCloseButton()
    {
        // Raycasts at the mouse position and reports whether any hit object is tagged CloseButton.
        // Without an EventSystem it returns false.
        if (EventSystem.current != null)
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current)
            {
                position = new Vector2(Input.mousePosition.x,
			                     Input.mousePosition.y)
            };
            
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, raycastResults);

            foreach (RaycastResult result in raycastResults)
            {
                if (result.gameObject.tag == "CloseButton")
                {
                    return true;
                }
            } 
        }
        return false;
    }

    void Update()
    {
		// Lerp to zero after dragging
		if(!isDragging)
			delta = Mathf.Lerp(delta,0f, Time.deltaTime * 10f);
		
		// Moving pagers with drag
		usedPageFillerRelic.transform.parent.position = new Vector3(
			delta,
			usedPageFillerRelic.transform.parent.position.y,
			0f
		);

		// The neighbour view goes one pageDistance to the side the adjacent page comes from, but
		// only if that page exists; otherwise it is parked 30 units to the right. With delta -2
		// and pageDistance 7.5 it sits at 5.5.
		if((currentPage > 0 && !isMovingRight) || (currentPage < metaPages.Count - 1 && isMovingRight))
		unusedPageFillerRelic.transform.parent.position = new Vector3(
			delta < 0f ? delta + pageDistance : delta - pageDistance,
			usedPageFillerRelic.transform.parent.position.y,
			0f
		);
		else // Otherwise push it outside
		unusedPageFillerRelic.transform.parent.position = new Vector3(
			usedPageFillerRelic.transform.position.x+30f,
			usedPageFillerRelic.transform.position.y,
			0f
		);

		tapTimer += Time.deltaTime;
    }

	public void UpdateUsedPageFillerRelic(int pageIndex)
	{
		// Moves the page's dynamic UI object under this view before the view is refilled.
		SetDynamicUI(pageIndex, true);
		usedPageFillerRelic.metaList = metaPages[pageIndex];
		usedPageFillerRelic.metaIndex = pageIndex;
		usedPageFillerRelic.UpdatePage();
	}
	
	public void UpdateUnusedPageFillerRelic(int pageIndex)
	{
		SetDynamicUI(pageIndex, false);
		unusedPageFillerRelic.metaList = metaPages[pageIndex];
		unusedPageFillerRelic.metaIndex = pageIndex;
		unusedPageFillerRelic.UpdatePage();
	}

	void InitializePager()
	{
		CachePageIndicatorsImageSets();
		SetCurrentPage(startingPage);
		SetPageSelectionImagesColor(startingPage);
		// Requires at least two entries in metaPages.
		unusedPageFillerRelic.metaList = metaPages[1];
		UpdateUsedPageFillerRelic(startingPage);
		CheckNavigationButtons();
		// The page shown on opening has its new marks cleared at once.
		usedPageFillerRelic.MarkNoNew();
	}

	void CheckNavigationButtons()
	{
		bool rightActive = currentPage == metaPages.Count-1 ? false : true;
		bool leftActive = currentPage == 0 ? false : true;

		// The button and its sprite renderers change only when the required state differs from the
		// button's current interactable flag, so the renderers stay in step with the button.
		if(rightButton.interactable != rightActive)
		{
			rightButton.interactable = rightActive;
			foreach(var spRend in rightButtonRends)
				spRend.enabled = rightActive;
		}

		if(leftButton.interactable != leftActive)
		{
			leftButton.interactable = leftActive;
			foreach(var spRend in leftButtonRends) 
				spRend.enabled = leftActive;
		}
	}

	void SetCurrentPage(int pageIndex)
	{
		pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);
		currentPage = pageIndex;
	}
	
	List<List<UnityEngine.UI.Image>> pageIndicatorsImageSetList;
	
	void CachePageIndicatorsImageSets()
	{
		pageIndicatorsImageSetList.Clear();

		for(int i=0;i<pageIndicators.Count;i++)
		{
			pageIndicatorsImageSetList.Add(new List<UnityEngine.UI.Image>());

			for(int j=0;j<pageIndicators[i].childCount;j++)
			{
				UnityEngine.UI.Image image = pageIndicators[i].GetChild(j).GetComponent<UnityEngine.UI.Image>();
				
				pageIndicatorsImageSetList[i].Add(image);
			}
		}
	}

	void SetPageSelectionImagesColor(int selectedPageIndex)
	{
		for(int i = 0; i<pageIndicators.Count; i++)
		{
			for(int j=0; j<pageIndicators[i].childCount; j++)
			{
				// Indicator child j stands for page j; only the selected page's child gets
				// selectedColor.
				pageIndicatorsImageSetList[i][j].color = (j != selectedPageIndex ? normalColor : selectedColor);
			}
		}
	}

	public void LerpToPage(int pageIndex, bool right)
	{
		int oldPageIndex = pageIndex;
		pageIndex = Mathf.Clamp(pageIndex, 0, metaPages.Count - 1);
		// The sound plays only when the requested index was already in range.
		if(oldPageIndex == pageIndex)
		{
			MelvovexAudio.WEvent("swipe", 0f, 1f, 1f);
		}
		
		currentPage = pageIndex;

		// Move pager pages to position
		PageFillerRelic temp = unusedPageFillerRelic;
		// The view that held the neighbour becomes the shown view and is refilled for pageIndex;
		// the old view has its blinks reset.
		unusedPageFillerRelic = usedPageFillerRelic;
		usedPageFillerRelic = temp;
		usedPageFillerRelic.MarkNoNew();
		unusedPageFillerRelic.ResetBlinks();
        UpdateUsedPageFillerRelic(pageIndex);

		// Shifting delta keeps the swapped views where they were on screen while Update eases
		// delta to zero. Released at delta -3 toward the next page, delta becomes 4.5, exactly
		// where the neighbour already sat.
		delta += right ? pageDistance : -pageDistance;

		SetPageSelectionImagesColor(currentPage);
		CheckNavigationButtons();
	}

	public virtual void LerpToPreviousPage()
	{
		if(currentPage > 0)
		{			
			LerpToPage(currentPage - 1, false);
			SetPageSelectionImagesColor(currentPage);
		}
	}

	public virtual void LerpToNextPage()
	{
		if(currentPage < metaPages.Count - 1)
		{
			LerpToPage(currentPage + 1, true);
           	SetPageSelectionImagesColor(currentPage);
		}
	}

    void SetDynamicUI(int state, bool main)
    {
        PageFillerRelic pager = main ? usedPageFillerRelic : unusedPageFillerRelic;

        // Each page index owns one object in dynamicUIPrefabs. The view's previous object goes
        // back under dynamicUIContainer, parked at world (20, 20, 20), and the page's object is
        // attached at the view's local origin.
        if (pager.currentDynamicUI != null)
        {
            pager.currentDynamicUI.gameObject.transform.position = Vector3.one * 20f;
            pager.currentDynamicUI.gameObject.transform.SetParent(dynamicUIContainer);
        }

        dynamicUIPrefabs[state].transform.SetParent(pager.dynamicUITransform);
        dynamicUIPrefabs[state].transform.localPosition = new Vector3(0f, 0f, 0f);

        pager.currentDynamicUI = dynamicUIPrefabs[state].transform;
    }

	public void PageButtonIconPressed(int pageIndex)
	{
		// The unused view is loaded with the target page first, so after LerpToPage swaps the
		// views, it is the one shown. The direction depends on whether the target lies after the
		// current page.
		if(pageIndex != currentPage) 
		{
			SetPageSelectionImagesColor(pageIndex);
			UpdateUnusedPageFillerRelic(pageIndex);
			LerpToPage(pageIndex, currentPage<pageIndex);
			SetCurrentPage(pageIndex);
		}
	}

	RelicMeta onExitPopupMeta;
	bool newRelicOnExit;
	bool onExitForceConfetti;
	/// <summary>
	/// Stores a relic popup for Back to show when this menu closes; a null meta queues nothing.
	/// </summary>
	public void OnExitPopupMeta(RelicMeta meta, bool newRelic, bool forceConfetti) {
		onExitPopupMeta = meta;
		newRelicOnExit = newRelic;
		onExitForceConfetti = forceConfetti;
	}

	public void CloseButton()
	{
		Back();
	}

    bool dragged;
    float tapTimer;
    public void OnBeginDrag(PointerEventData aEventData)
    {
        // Handles only mouse pointers (negative ids) and the first touch (id 0), so extra fingers
        // are ignored.
        if (aEventData.pointerId < 1)
        {
            isDragging = false;
            dragged = false;
            deltaDrag = 0f;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId < 1)
        {
            // Converts this event's screen movement to world x through the main camera, so delta
            // uses the same units as pageDistance.
            Vector3 wPosCurrent = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 wPosPrev = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

            delta += wPosCurrent.x - wPosPrev.x;
			deltaDrag += wPosCurrent.x - wPosPrev.x;

			dragged = true;
			
			// Dragging
			if(!isDragging)
			{
				isDragging = true;
			}

			SetPageSelectionImagesColor(currentPage);

			// Loads the neighbour in the drag direction into the unused view, comparing by
			// reference so it is not refilled on every drag event.
			if((isMovingRight && currentPage < metaPages.Count - 1 && unusedPageFillerRelic.metaList != metaPages[currentPage+1]))
			{
				UpdateUnusedPageFillerRelic(currentPage + 1);
			}
			else if(!isMovingRight && currentPage > 0 && unusedPageFillerRelic.metaList != metaPages[currentPage-1])
			{
				UpdateUnusedPageFillerRelic(currentPage - 1);
			}
		}
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        if (aEventData.pointerId < 1)
        {
			// Only the release direction decides the page. A leftward drag goes to the next page;
			// anything else, including zero, goes to the previous page, each only if that page
			// exists.
			if(deltaDrag<0)
            {
                if(currentPage < metaPages.Count - 1)
                    LerpToNextPage();
            }
            else
            {
                if(currentPage > 0)
                    LerpToPreviousPage();
            }

			isDragging = false;
			dragged = false;
		}
    }

	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.pointerId < 1)
		{
            // Taps are ignored after a drag, while a popup is showing, over the close button, or
            // outside the full-screen menu state.
            if(!dragged && !isShowingPopup && !IsPointerOverCloseButton() && UIController.uiState == UIState.MenuFullScreen)
                {
                    int id = -1;
                    // Picks the item closest to the tap, measured to a point 0.5 above its
                    // transform. Because minDistance starts at 0.9, that is the effective radius.
                    float minDistance = 0.9f;
                    for (int i = 0; i < usedPageFillerRelic.itemTransformList.Count; i++)
                    {
                        var transf = usedPageFillerRelic.itemTransformList[i].transform;
                        Vector2 reference = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        Vector2 collider = transf.position + new Vector3(0, 0.5f, 0);

                        float distance = Vector2.Distance(reference, collider );
                        if (distance < 2f && distance < minDistance)
                        {
                            id = i;
                            minDistance = distance;
                        }
                    }
                    // The item index must also fall inside the page's meta array.
                    if (id != -1 && id < usedPageFillerRelic.metaList.allMetas.Length)
                    {
                        MelvovexAudio.WEvent("button");
						isShowingPopup = true;
						Meta meta = usedPageFillerRelic.metaList.allMetas[id];
						usedPageFillerRelic.Selected(id);

						// Metas with state content above 0 get the full relic popup; others get
						// the locked popup.
						if(meta.state.content > 0)
						{
							MelvovexAudio.WEvent("popup");
                        	PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForRelic((meta as RelicMeta), false, false);
						}
						else
						{
							MelvovexAudio.WEvent("popup");
                        	PopupPool.Instance.ReusePopup<RelicPopup>().PrepareForLockedRelic((meta as RelicMeta));
						}
					}
                }
            
		}
	}
}
