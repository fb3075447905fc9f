/*
 * A scroll rect for an editing page that decides, at the start of each drag, whether the gesture
 * picks up a cell's item or is passed to the parent pager (editPager) to turn pages. OnBeginDrag
 * chooses the nearest active cell and fetches a pooled preview cat or skin for it. OnDrag then
 * adds up world-space movement until it passes margin and settles the routing once, from the
 * vertical-to-horizontal ratio. While the item moves, CheckIfMustShowPreviewOnSlot shows and hides
 * previews on nearby boat slots. OnEndDrag drops the item through SetItemAtSlot, returns any
 * unused preview to SailorPool and restores the cell image, with every step sharing the fields
 * below.
 */
using UnityEngine.EventSystems;

public class NestedCatScroller : UnityEngine.UI.ScrollRect
{
	/// <summary>
	/// Running minimum for CalculateNearestLocationIndex; it is restored from initialMinDistance
	/// after each search, so a slot 50 or more units away is never picked.
	/// </summary>
	float minDistance = 50f;
	/// <summary>
	/// World distance under which a slot shows a preview; the same limit decides whether a drop
	/// lands on a slot.
	/// </summary>
	float minDistanceToShowPreviewOnSlot = 1f;
	/// <summary>
	/// Largest world distance from the pointer to a cell's centre for that cell to be picked up.
	/// </summary>
	float minDistanceToSelectCell = 0.85f;
	int currentSlotShowingPreview = -1; // -1 is nothing being shown initially

	/// <summary>
	/// Set when the app loses focus; OnDrag and OnEndDrag return at once until the next OnBeginDrag
	/// clears it, so a gesture cut off by focus loss is ignored.
	/// </summary>
	bool waitfornext = false;
	/// <summary>
	/// Routing chosen in OnBeginDrag (whether the pager also gets OnBeginDrag); routeToParent2 is
	/// the routing OnDrag settles once the drag passes margin.
	/// </summary>
	bool routeToParent = false;
	bool routeToParent2 = false;

	UnityEngine.GameObject itemPressed;
	UnityEngine.GameObject itemPressedImageGO;
	/// <summary>
	/// Saved when the item is grabbed so its image can snap back into the cell afterwards.
	/// </summary>
	UnityEngine.Vector3 itemPressedImageGOInitialLocalPosition = new UnityEngine.Vector3(0f, 0f, 0f);
	ScrollerCell itemPressedScrollerCell;

	Cat catPreview;
	Skin skinPreview;

	bool itemPressedMoving = false;

	float initialMinDistance;

	[UnityEngine.SerializeField]
	public EditPagerCats editPager;

	[UnityEngine.SerializeField]
	public PageFillerEdit pageFillerA;

	[UnityEngine.SerializeField]
	public PageFillerEdit pageFillerB;

	/// <summary>
	/// World distance a drag must travel before the routing is settled.
	/// </summary>
	const float margin = 1f;
	/// <summary>
	/// deltaDrag grows only until it reaches margin; realDeltaDrag sums the whole drag and is
	/// compared on x and y in OnEndDrag.
	/// </summary>
	UnityEngine.Vector3 deltaDrag;
	UnityEngine.Vector3 realDeltaDrag;

	/// <summary>
	/// Pointer-to-image offset at grab time, subtracted while moving so the image keeps its place
	/// under the finger.
	/// </summary>
	float pointerOffsetX;
	float pointerOffsetY;

	protected override void Start()
	{
		// Kept so minDistance can be put back after each nearest-slot search.
		initialMinDistance = this.minDistance;
		pageFillerA.UpdatePage();
		pageFillerB.UpdatePage();
		base.Start();

	}

	void Update()
	{
		// Each frame, while an item is being dragged, we check if it as to be placed at any slot and, if yes, show a preview
		if (itemPressed != null)
		{
			CheckIfMustShowPreviewOnSlot();
		}
	}

	void OnApplicationFocus(bool _focus)
	{
		// On focus loss the held image is snapped back with its original sort order, both pages
		// are refreshed and the pager's drag is cancelled.
		if (_focus == false)
		{
			if (itemPressed != null)
			{
				itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
				itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos);
				itemPressedScrollerCell.itemCat.SetupCatPartsVisibility();
			}

			pageFillerA.UpdatePage();
			pageFillerB.UpdatePage();

			editPager.OnCancelDrag();

			itemPressed = null;
			routeToParent2 = false;
			routeToParent = false;
			waitfornext = true;
		}
	}

	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Only pointer ids below 1 are handled: mouse pointers (negative ids) and the first touch
		// (id 0); extra fingers are ignored.
		if (eventData.pointerId >= 1)
			return;

		waitfornext = false;

		// Get the nearest scroller cell to pressed position

		int nearestIndex = CalculateNearestCellIndex(eventData);

		if (nearestIndex != -1)
		{
			// Only an upward first movement can pick up an item; a downward or flat start leaves
			// itemPressed null and the drag goes to the pager.
			if (eventData.delta.y > 0)
			{
				// Set variables parameters
				itemPressed = editPager.usedPageFillerEdit.itemTransformList[nearestIndex].gameObject;
				itemPressedScrollerCell = itemPressed.GetComponent<ScrollerCell>();
				itemPressedImageGO = itemPressedScrollerCell.itemImage.gameObject;
				itemPressedImageGOInitialLocalPosition = itemPressedScrollerCell.itemImage.transform.localPosition;

				// Offset between the pointer and the pressed item
				UnityEngine.Vector3 mainCam = UnityEngine.Camera.main.ScreenToWorldPoint(eventData.position);
				pointerOffsetX = mainCam.x - itemPressedImageGO.transform.position.x;
				pointerOffsetY = mainCam.y - itemPressedImageGO.transform.position.y;

				// Cells whose quantity is zero cannot be dragged.
				if (itemPressedScrollerCell.quantity > 0)
				{
					// Sort order is raised by 20 so the dragged cat draws above its neighbours;
					// every cleanup path sets it back to currentPos.
					itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos + 20);

					// Get a preview cat or skin based on meta
					if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
					{
						catPreview = SailorPool.GetCat(itemPressedScrollerCell.meta as CatMeta);
						// The preview waits at (-50, -50) until a slot shows it; the back action
						// stays off for the drag and OnEndDrag turns it back on.
						catPreview.transform.position = new UnityEngine.Vector3(-50, -50, 0);
						BackStackAndroid.shouldGoBack = false;
					}
					else
					{
						skinPreview = SailorPool.GetSkin(itemPressedScrollerCell.meta as SkinMeta);
						skinPreview.transform.position = new UnityEngine.Vector3(-50, -50, 0);
						BackStackAndroid.shouldGoBack = false;
					}
				}
				else
				{
					itemPressed = null;
				}
			}
			else
			{
				itemPressed = null;
			}
		}
		else
		{
			itemPressed = null;
		}

		// Move pressed item or prepare to scroll
		if (itemPressed != null)
		{
			// First routing guess from the first delta's y/x ratio: side cells keep the item above
			// 0.25, other cells above 0.75. For a delta of (4, 2) the ratio is 0.5, so a side cell
			// keeps the item while any other cell sends the drag to the pager. A delta with zero x
			// always routes to the pager.
			if (System.Math.Abs(eventData.delta.x) != 0)
			{
				if (eventData.delta.y > 0)
				{
					if (itemPressedScrollerCell.isSideScrollerCell)
					{
						if (System.Math.Abs(eventData.delta.y) / System.Math.Abs(eventData.delta.x) >(1*0.25f))
						{
							routeToParent = false;
						}
						else
						{
							routeToParent = true;
						}

					}
					else
					{
						if (System.Math.Abs(eventData.delta.y) / System.Math.Abs(eventData.delta.x) >(3* 0.25f))
						{
							routeToParent = false;
						}
						else
						{
							routeToParent = true;
						}
					}
				}
				else
				{
					routeToParent = true;
				}
			}
			else
			{
				routeToParent = true;
			}
		}
		else
		{
			routeToParent = true;
		}


		if (routeToParent)
		{
			editPager.OnBeginDrag(eventData);
		}

		// Fresh accumulators for each gesture.
		deltaDrag = UnityEngine.Vector3.zero;
		realDeltaDrag = UnityEngine.Vector3.zero;
	}

	public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (waitfornext)
			return;

		if (eventData.pointerId >= 1)
			return;

		// With nothing held, deltaDrag is forced to about 3.46 units (2 * margin on each axis),
		// beyond margin, so every later call goes straight to the pager branch. Because of this,
		// the block below only runs while an item is held.
		if (itemPressed == null)
		{
			routeToParent2 = true;
			deltaDrag = UnityEngine.Vector3.one * margin * 2;
		}

		UnityEngine.Vector3 pos1 = UnityEngine.Camera.main.ScreenToWorldPoint(eventData.position);
		UnityEngine.Vector3 pos2 = UnityEngine.Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
		// The screen delta is turned into a world delta by mapping both the current and previous
		// pointer positions.
		realDeltaDrag += pos1 - pos2;

		if (deltaDrag.magnitude < margin)
		{
			deltaDrag += UnityEngine.Camera.main.ScreenToWorldPoint(eventData.position) - UnityEngine.Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);

			// The routing is settled once, on the first frame the sum reaches margin. Side cells
			// keep the item when the y/x ratio exceeds 0.25, other cells when it exceeds 0.5. For
			// example, (0.6, 0.9) gives 1.5, so the pager's drag is cancelled and the item follows
			// the finger.
			if (deltaDrag.magnitude >= margin)
			{
				if (itemPressedScrollerCell.isSideScrollerCell && System.Math.Abs(deltaDrag.y) / System.Math.Abs(deltaDrag.x) > (1 * 0.25f))
				{
					routeToParent2 = false;
					editPager.OnCancelDrag();
				}
				else if (!itemPressedScrollerCell.isSideScrollerCell && System.Math.Abs(deltaDrag.y) / System.Math.Abs(deltaDrag.x) > (1 * 0.5f))
				{
					routeToParent2 = false;
					editPager.OnCancelDrag();
				}
				else
				{
					routeToParent2 = true;
					// When the pager takes over, the image jumps back into its cell.
					itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
				}
			}
		}

		// Until the routing is settled, the pager and the item both follow the pointer.
		if (deltaDrag.magnitude < margin)
		{
			editPager.OnDrag(eventData);
			MovePressedItem(eventData);
		}
		else if (routeToParent2)
		{
			editPager.OnDrag(eventData);
		}
		else
		{
			// Item-only phase after the drag was settled in the item's favour.
			routeToParent = false;
			MovePressedItem(eventData);
		}
	}

	public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Runs before the early returns so the back action is never left disabled.
		BackStackAndroid.shouldGoBack = true;

		if (waitfornext)
			return;

		if (eventData.pointerId >= 1) return;

		bool canEditDrag = false;

		// A drop is tried when the routing was never settled or was settled in the item's favour.
		if (deltaDrag.magnitude < margin || !routeToParent2)
		{
			if (itemPressed != null)
			{
				SetItemAtSlot();
				pageFillerA.UpdatePage();
				pageFillerB.UpdatePage();
				canEditDrag = true;
			}
			else
			{
				canEditDrag = false;
			}

			editPager.OnCancelDrag();
		}

		// After a placement, or when the whole drag was more vertical than horizontal, the pager's
		// drag is cancelled below instead of ended.
		canEditDrag = canEditDrag || UnityEngine.Mathf.Abs(realDeltaDrag.y) > UnityEngine.Mathf.Abs(realDeltaDrag.x);

		// Cleanup for drags that went to the pager, or ended before the routing was settled. After
		// a drop, SetItemAtSlot has already nulled the preview, so nothing is returned to the pool
		// twice.
		if (routeToParent2 || deltaDrag.magnitude < margin)
		{
			if (itemPressed != null)
			{
				itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
				itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos);
				itemPressedScrollerCell.itemCat.SetupCatPartsVisibility();
				if (this.currentSlotShowingPreview != -1)
				{
					HideSlotPreview(this.currentSlotShowingPreview);
					this.currentSlotShowingPreview = -1;
				}
				if (catPreview != null)
				{
					SailorPool.ReturnCat(catPreview);
					ResetSlotsCatPreviewsIndicators();
					catPreview = null;
				}
				else if (skinPreview != null)
				{
					SailorPool.ReturnSkin(skinPreview);
					skinPreview = null;
					ResetSlotsSkinsPreviewsIndicators();
				}
			}
			if (canEditDrag)
			{
				editPager.OnCancelDrag();
			}
			else
			{
				editPager.OnEndDrag(eventData);
			}

		}

		routeToParent = false;
	}

	void MovePressedItem(UnityEngine.EventSystems.PointerEventData aEventData)
	{

		// Move pressed item
		if (itemPressed != null)
		{
			// Uses Input.mousePosition rather than the event position; z = 10 is the depth passed
			// to ScreenToWorldPoint.
			UnityEngine.Vector3 input = new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 10f);
			UnityEngine.Vector3 mainCam = UnityEngine.Camera.main.ScreenToWorldPoint(input);
			mainCam.x -= pointerOffsetX;
			mainCam.y -= pointerOffsetY;
			itemPressedImageGO.transform.position = mainCam;

			// Check if must show preview on slot
			CheckIfMustShowPreviewOnSlot();
		}
	}

	void CheckIfMustShowPreviewOnSlot()
	{
		// Runs over every slot: a slot within range that shows nothing becomes the tracked
		// preview, and the slot tracked before is hidden first. A slot out of range that is
		// showing a preview is hidden.
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			var distance = UnityEngine.Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
			if (distance < this.minDistanceToShowPreviewOnSlot)
			{
				if (!GameControl.instance.boat.slots[i].isShowingCatPreview && !GameControl.instance.boat.slots[i].isShowingSkinPreview)
				{
					if (this.currentSlotShowingPreview != -1)
					{
						HideSlotPreview(this.currentSlotShowingPreview);
					}
					ShowSlotPreview(i);
					this.currentSlotShowingPreview = i;
				}
			}
			else
			{
				if (GameControl.instance.boat.slots[i].isShowingCatPreview || GameControl.instance.boat.slots[i].isShowingSkinPreview)
				{
					HideSlotPreview(i);
					this.currentSlotShowingPreview = -1;
				}
			}
		}
	}

	void ShowSlotPreview(int slotIndex)
	{
		// Callers only get here when the slot shows neither preview, so cat cells take the first
		// branch; skin cells show a preview only on a slot that holds a cat.
		if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && GameControl.instance.boat.slots[slotIndex].isShowingCatPreview == false)
		{
			ShowCatPreview(slotIndex);
		}
		else if (GameControl.instance.boat.slots[slotIndex].cat != null)
		{
			ShowSkinPreview(slotIndex);
		}
	}

	void ShowCatPreview(int slotIndex)
	{
		GameControl.instance.SetCatPreview(catPreview, slotIndex);
		GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = true;
	}

	void ShowSkinPreview(int slotIndex)
	{
		GameControl.instance.SetSkinPreview(skinPreview, slotIndex);
		GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = true;
	}

	void HideSlotPreview(int slotIndex)
	{
		// Only the preview kind matching the held cell is hidden.
		if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && GameControl.instance.boat.slots[slotIndex].isShowingCatPreview == true)
		{
			HideCatPreview(slotIndex);
		}
		else if (itemPressedScrollerCell.scrollerCellType != ScrollerCellType.Cat && GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview == true)
		{
			HideSkinPreview(slotIndex);
		}
	}

	private void HideSkinPreview(int slotIndex)
	{
		GameControl.instance.CancelSkinPreview(slotIndex);
		if (skinPreview != null)
		{
			MoveGameObjectOutOfSight(skinPreview.gameObject);
		}
		GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = false;
	}

	void HideCatPreview(int slotIndex)
	{
		// Without a preview cat nothing happens, and the slot's flag is left as it is.
		if (catPreview != null)
		{
			GameControl.instance.CancelCatPreview(slotIndex);
			MoveGameObjectOutOfSight(catPreview.gameObject);
			catPreview.SetupCatPartsVisibility();
			GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = false;
		}
	}

	void MoveGameObjectOutOfSight(UnityEngine.GameObject objectToMove)
	{
		// Parks the object at (50, 50, 50) so it stays off view until it is used or returned to
		// the pool.
		objectToMove.transform.position = UnityEngine.Vector3.one * 50f;
	}

	private void SetItemAtSlot()
	{
		// A successful placement hands the preview to GameControl and nulls the field, so the pool
		// return below runs only when nothing was placed.
		int nearestSlotIndex = CalculateNearestLocationIndex();

		// If a nearest slot is found, do base on contents of item pressed
		// - If item pressed is a Cat, place the cat in the used slot.
		// - If item pressed is a skin, place the skin on the used slot only if the slot holds a cat.
		if (nearestSlotIndex != -1)
		{
			if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
			{
				GameControl.instance.SetCat(catPreview, nearestSlotIndex);
				GameControl.instance.boat.slots[nearestSlotIndex].isShowingCatPreview = false;
				HideSlotPreview(nearestSlotIndex);
				this.currentSlotShowingPreview = -1;
				// The cell's background is dimmed to 80% black once none of the item is left, and
				// set to white otherwise.
				if (catPreview.meta.left < 1)
				{
					itemPressedScrollerCell.backgroundImage.color = new UnityEngine.Color(0, 0, 0, 0.8f);
				}
				else
				{
					itemPressedScrollerCell.backgroundImage.color = UnityEngine.Color.white;
				}
				// The cell's cat is put back at the fixed position (22, -66, 0).
				itemPressedScrollerCell.itemCat.transform.position = new UnityEngine.Vector3(22, -66f, 0);
				catPreview = null;
			}
			else
			{
				if (GameControl.instance.boat.slots[nearestSlotIndex].cat != null)
				{
					// In tutorial phase 9 the close button is shown again.
					if (GeneralStats.tutorialPhase.content == 9)
					{
						editPager.closeButton.SetActive(true);
					}
					Tutorial.instance.SkinEquiped();
					GameControl.instance.SetSkin(skinPreview, nearestSlotIndex);
					GameControl.instance.boat.slots[nearestSlotIndex].isShowingSkinPreview = false;
					HideSlotPreview(nearestSlotIndex);
					this.currentSlotShowingPreview = -1;
					if (GameControl.instance.boat.slots[nearestSlotIndex].cat.skin.meta.left < 1)
					{
						itemPressedScrollerCell.backgroundImage.color = new UnityEngine.Color(0, 0, 0, 0.8f);
					}
					else
					{
						itemPressedScrollerCell.backgroundImage.color = UnityEngine.Color.white;
					}
					skinPreview = null;
				}
			}
		}

		//RETURN CAT TO POOL
		if (catPreview != null)
		{
			SailorPool.ReturnCat(catPreview);
			ResetSlotsCatPreviewsIndicators();
			catPreview = null;
		}
		//RETURN SKIN TO POOL
		else if (skinPreview != null)
		{
			SailorPool.ReturnSkin(skinPreview);
			skinPreview = null;
			ResetSlotsSkinsPreviewsIndicators();
		}

		itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
		// Also restores minDistance here, after the nearest-slot search has reset it.
		this.minDistance = this.initialMinDistance; // Reset minimum distance
		editPager.shouldLerp = false;
	}

	/// <summary>
	/// Stop all preview showing indicators to start fresh
	/// </summary>
	void ResetSlotsPreviewsIndicators()
	{
		ResetSlotsCatPreviewsIndicators();
		ResetSlotsSkinsPreviewsIndicators();
	}

	/// <summary>
	/// Set all slots cat preview indicators to false;
	/// </summary>
	void ResetSlotsCatPreviewsIndicators()
	{
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			GameControl.instance.boat.slots[i].isShowingCatPreview = false;
		}
	}

	/// <summary>
	/// Set all slots skin preview indicators to false.
	/// </summary>
	void ResetSlotsSkinsPreviewsIndicators()
	{
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			GameControl.instance.boat.slots[i].isShowingSkinPreview = false;
		}
	}

	int CalculateNearestLocationIndex()
	{
		// Returns the closest slot, or -1 when the closest one is farther than
		// minDistanceToShowPreviewOnSlot. Distances 0.7 and 2.0 give slot 0, while 3 and 4 leave
		// the minimum at 3 and give -1. An empty slot array leaves the minimum at 50, which also
		// gives -1.
		int nearestIndex = 0;
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			var distance = UnityEngine.Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
			if (distance < this.minDistance)
			{
				this.minDistance = distance;
				nearestIndex = i;
			}
		}
		if (this.minDistance > this.minDistanceToShowPreviewOnSlot)
			nearestIndex = -1;
		
		this.minDistance = this.initialMinDistance;

		return nearestIndex;
	}

	int CalculateNearestCellIndex(PointerEventData eventData)
	{
		// Compares only x and y and skips inactive cells. It returns -1 when the best distance is
		// over 0.85 or the list is empty, since the starting cap of 50 never passes that test.
		int nearestIndex = 0;
		float currentDistance = 50;

		for (int i = 0; i < editPager.usedPageFillerEdit.itemTransformList.Count; i++)
		{
			if (editPager.usedPageFillerEdit.itemTransformList[i].gameObject.activeSelf)
			{
				UnityEngine.Vector3 posA = UnityEngine.Camera.main.ScreenToWorldPoint(eventData.position);
				posA.z = 0;
				UnityEngine.Vector3 posB = editPager.usedPageFillerEdit.itemTransformList[i].transform.position;
				posB.z = 0;

				var distance = UnityEngine.Vector3.Distance(posA, posB);

				if (distance < currentDistance)
				{
					currentDistance = distance;
					nearestIndex = i;
				}
			}
		}

		if (currentDistance > minDistanceToSelectCell)
			nearestIndex = -1;

		return nearestIndex;
	}
}
