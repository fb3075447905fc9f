/*
 * Drives a horizontally paged ScrollRect. Start lays every page out side by side, one viewport
 * width apart, and jumps to the starting page. Drags and button presses end in LerpToPage, which
 * sets a target that Update eases the content toward each frame until it snaps. After each page
 * change, one ScrollerLector may be given a new page index, refilled from pageList and moved to
 * that page's slot. When both indicator sprites are assigned, indicator images follow the nearest
 * page during drags and lerps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(ScrollRect))]
public class Pager : MonoBehaviour,IBeginDragHandler, IEndDragHandler, IDragHandler
{
    
	[Header("Pager")]
	public List<PageFiller> pageFillerList;
	
	public List<ScrollerLector> scrollerLectorList;
	
	public List<MetaList>pageList;
	
	[Header("Pager Customization")]
	[Tooltip("Set starting page index - starting from 0")]
	public int startingPage = 0;

	[Tooltip("Threshold time for fast swipe in seconds")]
	public float fastSwipeThresholdTime = 0.3f;

	[Tooltip("Threshold time for fast swipe in (unscaled) pixels")]
	public int fastSwipeThresholdDistance = 100;

	[Tooltip("How fast will page lerp to target position")]
	public float decelerationRate = 10f;

	
	[Header("Navigation (Optional)")]
	public Button leftButton;
	public Button rightButton;
	
	[Header("Page Selection (Optional)")]
	public Sprite unselectedPage;
	public Sprite selectedPage;
	public List<Transform> pageIndicators;

	bool isMovingRight;

	/// <summary>
	/// Set to the viewport width in Start. A release that moved the content this far or farther
	/// snaps to the nearest page instead of flipping one page.
	/// </summary>
	int fastSwipeThresholdMaxLimit;
	
	ScrollRect scrollRect;
	RectTransform scrollRectTransform;
	RectTransform containerTransform;
	int pageCount;
	public int currentPage;
	public int currentLectorID;
	
	bool shouldLerp = false;
	Vector2 lerpTarget;
	/// <summary>
	/// Content anchoredPosition that centres each page, indexed by page. Each entry is the negation
	/// of that page's child position.
	/// </summary>
	List<Vector2> pagePositions;

	bool isDragging = false;
	
	float draggingTimeStamp = 0;
	Vector2 draggingStartPosition;

	bool isPageSelectionEnabled;
	int previousPageSelectionIndex;
	/// <summary>
	/// One list per indicator transform, holding its child Images in child order, so the inner
	/// index is a page index. Each set needs at least as many children as there are pages.
	/// </summary>
	List<List<Image>> pageIndicatorsImageSetList;

	void Start()
	{

		UIController.uiState = UIState.MenuFullScreen;
		GameControl.instance.boat.gameObject.transform.Translate(new Vector2(-30f,0f));
		
		scrollRect = GetComponent<ScrollRect>();
		scrollRectTransform = GetComponent<RectTransform>();
		
		containerTransform = scrollRect.content;
		
		pageCount = pageList.Count;

		fastSwipeThresholdMaxLimit = (int)scrollRectTransform.rect.width;

		isPageSelectionEnabled = unselectedPage != null && selectedPage != null;

		if(isPageSelectionEnabled)
		{
			// -1 means no indicator is lit yet, so the first selection skips resetting a previous
			// one.
			previousPageSelectionIndex = -1;
			pageIndicatorsImageSetList = new List<List<Image>>();
		}

		isMovingRight = false;
		shouldLerp = false;
		pagePositions = new List<Vector2>();
		InitializePager();
	}

	void Update()
	{
		if(shouldLerp)
		{
			Lerp();

			// A squared distance below 0.25 means the content is within 0.5 units of the target.
			// It is snapped there and the ScrollRect velocity is cleared so inertia cannot carry
			// it off.
			if(Vector2.SqrMagnitude(containerTransform.anchoredPosition - lerpTarget) < 0.25f)
			{
				StopLerping();
			}

			if(isPageSelectionEnabled)
			{
				SetCurrentPageSelectionIndex(GetNearestPage());
			}
		}
	}

	void Lerp()
	{
		// Closes a fixed fraction of the remaining gap each frame, capped at 1 so a long frame
		// cannot overshoot. At rate 10 and 60 fps, about 17% of the gap is closed per frame.
		float decelerate = Mathf.Min(decelerationRate * Time.deltaTime, 1f);
		containerTransform.anchoredPosition = Vector2.Lerp(containerTransform.anchoredPosition, lerpTarget, decelerate);
	}

	void StopLerping()
	{
		containerTransform.anchoredPosition = lerpTarget;
		scrollRect.velocity = Vector2.zero;
		shouldLerp = false;
	}
	
	void InitializePager()
	{
		// Lectors get their fillers and indexes first, and positions must exist before
		// SetCurrentPage reads them.
		SetPageFillers();
		ResetScrollerLectors();
		SetPagePositions();
		SetCurrentPage(startingPage);

		if(isPageSelectionEnabled)
		{
			CachePageIndicatorsImageSets();

			SetCurrentPageSelectionIndex(startingPage);
		}
	}
	
	void SetPageFillers()
	{
		for(int i=0;i<scrollerLectorList.Count;i++)
		{
			scrollerLectorList[i].pageFiller = pageFillerList[i];
		}
	}
	
	void ResetScrollerLectors()
	{
		for(int i=0;i<scrollerLectorList.Count;i++)
		{
			scrollerLectorList[i].index = i;
		}
		currentLectorID = 0;
	}
	
	void SetPagePositions()
	{
		// With width 800 and three pages, the container is 2400 wide, children sit at x = -800, 0
		// and 800, and the stored positions are 800, 0 and -800. So content at 800 centres page 0.
		// The content needs at least pageList.Count children.
		int width = (int)scrollRectTransform.rect.width;
		int height = (int)scrollRectTransform.rect.height;
		int offset = width / 2;
		int containerWidth = width * pageList.Count;
		Vector2 newSize = new Vector2(containerWidth,height);
		containerTransform.sizeDelta = newSize;
		containerTransform.anchoredPosition = new Vector2(newSize.x / 2f,height);
		pagePositions.Clear();
		for (int i = 0; i < pageList.Count; i++)
		{
			RectTransform child = containerTransform.GetChild(i).GetComponent<RectTransform>();
			Vector2 childPosition = new Vector2(i * width - containerWidth / 2 + offset , 0f);
			child.anchoredPosition = childPosition; 
			pagePositions.Add(-childPosition);
		}
	}

	void SetCurrentPage(int pageIndex)
	{
		pageIndex = Mathf.Clamp(pageIndex, 0, pageList.Count - 1);
		containerTransform.anchoredPosition = pagePositions[pageIndex];
		currentPage = pageIndex;
	}
	
	void CachePageIndicatorsImageSets()
	{
		for(int i=0;i<pageIndicators.Count;i++)
		{
			pageIndicatorsImageSetList.Add(new List<Image>());

			for(int j=0;j<pageIndicators[i].childCount;j++)
			{
				Image image = pageIndicators[i].GetChild(j).GetComponent<Image>();
				
				pageIndicatorsImageSetList[i].Add(image);
			}
		}
	}

	void SetCurrentPageSelectionIndex(int pageIndex)
	{
		if(previousPageSelectionIndex >= 0 && previousPageSelectionIndex != pageIndex)
		{
			SetPageIndicatorsDefaultColor();
		}
		
		SetCurrentPageIndicatorColor(pageIndex);

		previousPageSelectionIndex = pageIndex;
	}

	void SetPageIndicatorsDefaultColor()
	{
		for(int i=0;i<pageIndicatorsImageSetList.Count;i++) 
		{
			// Tweens the previously lit image of every indicator set back to the dark default over
			// 0.1 seconds.
			pageIndicatorsImageSetList[i][previousPageSelectionIndex].DOColor(new Color(0.294f, 0.231f, 0.203f), 0.1f);
		}
	}

	void SetCurrentPageIndicatorColor(int pageIndex)
	{
		for(int i=0;i<pageIndicatorsImageSetList.Count;i++) 
		{
			pageIndicatorsImageSetList[i][pageIndex].DOColor(Color.white, 0.1f);
		}
		
	}

	 void SetCurrentLectorID()
	{
		// If no lector holds the current page, currentLectorID keeps its old value; if several do,
		// the last one wins.
		foreach(ScrollerLector lector in scrollerLectorList)
		{
			if(lector.index == currentPage)
			{
				currentLectorID = lector.ID;
			}
		}
	}


	void UpdateLectorsPositions()
	{
		foreach(ScrollerLector lector in scrollerLectorList)
		{
			if(lector.ID == currentLectorID)
			{
				// If the current lector's next neighbour is two or more pages behind it, that
				// neighbour is moved to the page after the current one, except on the last page.
				// The returns limit this to one lector per call.
				if(lector.index - lector.nextLector.index >= 2 && lector.index != pageList.Count - 1)
				{
					isMovingRight = true;
					MoveLector(lector.nextLector, lector.index+1);
					return;
				}
				// Mirror case: a previous neighbour two or more pages ahead is moved to the page
				// before the current one, except on page 0.
				if(lector.index - lector.previusLector.index <= -2 && lector.index != 0)
				{
					isMovingRight = false;
					MoveLector(lector.previusLector, lector.index-1);
					return;
				}
			}
		}
	}

	void MoveLector(ScrollerLector lector, int index)
	{
		lector.index = index;
		lector.pageFiller.metaList = pageList[lector.index];
		lector.UpdateContent();
		ReallocateScrollerPosition(lector.ID);
	}

	/// <summary>
	/// The child is found by a sibling index equal to the lector's ID. Page slots are symmetric
	/// around zero, so pagePositions[count-1-k] equals page k's child position. With three pages of
	/// width 800, index 2 reads pagePositions[0] = 800, which is page 2's slot.
	/// </summary>
	void ReallocateScrollerPosition(int scrollerID)
	{
		var child = containerTransform.GetChild(scrollerID).GetComponent<RectTransform>();
		child.anchoredPosition = pagePositions[pagePositions.Count-1-scrollerLectorList[scrollerID].index];
	}

	public void LerpToPage(int pageIndex)
	{
		
		int oldPageIndex = pageIndex;
		
		pageIndex = Mathf.Clamp(pageIndex, 0, pageList.Count - 1);
		// The swipe sound plays only when the requested index was already in range, so pushing
		// past either end is silent.
		if(oldPageIndex == pageIndex){
			MelvovexAudio.WEvent("swipe", 0f, 1f, 1f);
		}
		
		lerpTarget = pagePositions[pageIndex];
		shouldLerp = true;
		currentPage = pageIndex;

		CheckIfShouldHideNavigationButton(rightButton, pageList.Count - 1);
		CheckIfShouldHideNavigationButton(leftButton, 0);

		// Runs after currentPage is updated, because the lector lookup reads it.
		SetCurrentLectorID();
		UpdateLectorsPositions();
	}

	void CheckIfShouldHideNavigationButton(Button button, int pageMarker)
	{
		if(button!=null)
		{
			if(currentPage == pageMarker)
			{
				button.gameObject.SetActive(false);
			}
			else if(currentPage != pageMarker && !button.IsActive())
			{
				button.gameObject.SetActive(true);
			}
		}
	}

	public virtual void PageSelectionIconPressed(int pageIndex)
	{
		int numberOfSlides = 0;

		// Steps one page at a time so each step gets its own lector update. From page 1 to page 4,
		// three calls retarget to 2, 3 and 4, and the content lerps toward page 4.
		if(pageIndex > currentPage)
		{
			numberOfSlides = pageIndex - currentPage;

			for(int i=0;i<numberOfSlides;i++)
			{
				LerpToNextPage();
			}
		}
		else if(pageIndex < currentPage)
		{
			numberOfSlides = currentPage - pageIndex;

			for(int i=0;i<numberOfSlides;i++)
			{
				LerpToPreviousPage();
			}
		}
	}

	public virtual void LerpToNextPage()
	{
		LerpToPage(currentPage + 1);
	}

	public virtual void LerpToPreviousPage()
	{
		LerpToPage(currentPage - 1);
	}

	/// <summary>
	/// Picks the stored position closest in squared distance; on a tie the lower index wins.
	/// </summary>
	int GetNearestPage()
	{
		// Based on the unscaled position
		Vector2 currentPosition = containerTransform.anchoredPosition;
		
		float distance = float.MaxValue;
		int nearestPage = currentPage;

		for (int i = 0; i < pagePositions.Count; i++)
		{
			float testDist = Vector2.SqrMagnitude( currentPosition - pagePositions[i]);
			if (testDist < distance)
			{
				distance = testDist;
				nearestPage = i;
			}
		}
		return nearestPage;
	}

	public void OnBeginDrag(PointerEventData aEventData)
	{
		// Stopping the lerp hands control to the drag. Clearing isDragging lets the first OnDrag
		// record the start time and position.
		this.gameObject.GetComponent<ScrollRect>().horizontal = true;
		shouldLerp = false;
		isDragging = false;
	}

	public void OnDrag(PointerEventData aEventData)
	{
		if(!isDragging)
		{
			isDragging = true;
			draggingTimeStamp = Time.unscaledTime;
			draggingStartPosition = containerTransform.anchoredPosition;
		}
		else
		{
			if(isPageSelectionEnabled)
			{
				SetCurrentPageSelectionIndex(GetNearestPage());
			}
		}
	}

	public void OnEndDrag(PointerEventData aEventData)
	{
		// This is the content's horizontal displacement in anchoredPosition units. A positive
		// value means the content moved left, toward later pages.
		float percentage = draggingStartPosition.x - containerTransform.anchoredPosition.x;
		
		// A fast swipe must finish within the time threshold and move more than the distance
		// threshold but less than a viewport width. For example, 150 units in 0.2 s flips one
		// page; a slower or longer move snaps to the nearest page.
		if(Time.unscaledTime - draggingTimeStamp < fastSwipeThresholdTime && 
		Mathf.Abs(percentage) > fastSwipeThresholdDistance &&
		Mathf.Abs(percentage) < fastSwipeThresholdMaxLimit)
		{
			if(percentage > 0)
			{
				LerpToNextPage();
			}
			else
			{
				LerpToPreviousPage();
			}
		}
		else
		{
			LerpToPage(GetNearestPage());
		}

		isDragging = false;
	}
}
