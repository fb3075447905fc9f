using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class NestedScroller : ScrollRect
{
	/// <summary>
	/// Set by OnBeginDrag when the gesture should go to the pager instead of dragging an item;
	/// OnDrag clears it once the item drag is chosen, and OnEndDrag resets it.
	/// </summary>
	private bool routeToParent;

	/// <summary>
	/// Decided in OnDrag once the accumulated drag reaches one world unit: true sends the rest of
	/// the gesture to the pager, false keeps it on the dragged item.
	/// </summary>
	private bool routeToParent2;

	private GameObject itemPressed;

	private GameObject itemPressedImageGO;

	/// <summary>
	/// Restored after each drag so the item image snaps back into its cell.
	/// </summary>
	private Vector3 itemPressedImageGOInitialLocalPosition = new Vector3(0f, 0f, 0f);

	private ScrollerCell itemPressedScrollerCell;

	private Cat catPreview;

	private Skin skinPreview;

	private bool itemPressedMoving;

	private float initialMinDistance;

	/// <summary>
	/// Doubles as the running minimum in CalculateNearestLocationIndex, so it must be put back to
	/// initialMinDistance after each search.
	/// </summary>
	private float minDistance = 50f;

	private float minDistanceToShowPreviewOnSlot = 1f;

	private float minDistanceToSelectCell = 0.850000023841858f;

	private int currentSlotShowingPreview = -1;

	/// <summary>
	/// World-space offset from the item image to the pointer at drag start, so the grabbed point
	/// stays under the finger.
	/// </summary>
	private float pointerOffsetX;

	private float pointerOffsetY;

	[SerializeField]
	public EditPager editPager;

	[SerializeField]
	public PageFillerEdit pageFillerA;

	[SerializeField]
	public PageFillerEdit pageFillerB;

	private const float margin = 1f;

	/// <summary>
	/// Collects movement only until its length reaches 1 and then stops growing; realDeltaDrag
	/// keeps the whole drag.
	/// </summary>
	private Vector3 deltaDrag;

	private Vector3 realDeltaDrag;

	private void Start()
	{
		// Saved so CalculateNearestLocationIndex and SetItemAtSlot can reset minDistance after
		// using it as a running minimum.
		initialMinDistance = minDistance;
		pageFillerA.UpdatePage();
		pageFillerB.UpdatePage();
		base.Start();
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		// Only pointer 0 (the first touch) and negative mouse ids are handled; extra touches are
		// ignored.
		if (eventData.pointerId >= 1)
		{
			return;
		}
		int num = CalculateNearestCellIndex(eventData);
		// An item is picked up only when a cell is within reach of the pointer and the first
		// movement is upward.
		if (num != -1 && eventData.delta.y > 0f)
		{
			itemPressed = editPager.usedPageFillerEdit.itemTransformList[num].gameObject;
			itemPressedScrollerCell = itemPressed.GetComponent<ScrollerCell>();
			itemPressedImageGO = itemPressedScrollerCell.itemImage.gameObject;
			itemPressedImageGOInitialLocalPosition = itemPressedScrollerCell.itemImage.transform.localPosition;
			Vector3 vector = Camera.main.ScreenToWorldPoint(eventData.position);
			pointerOffsetX = vector.x - itemPressedImageGO.transform.position.x;
			pointerOffsetY = vector.y - itemPressedImageGO.transform.position.y;
			// A cell with zero quantity cannot be dragged, so itemPressed is cleared.
			if (itemPressedScrollerCell.quantity > 0)
			{
				// Lifts the cat's sort order by 20 so it draws above its neighbours while dragged;
				// OnEndDrag restores currentPos.
				itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos + 20);
				if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
				{
					catPreview = SailorPool.GetCat(itemPressedScrollerCell.meta as CatMeta);
					// The pooled preview waits off-screen until ShowSlotPreview places it on a
					// slot; back navigation stays off until OnEndDrag.
					catPreview.transform.position = new Vector3(-50f, -50f, 0f);
					BackStackAndroid.shouldGoBack = false;
				}
				else
				{
					skinPreview = SailorPool.GetSkin(itemPressedScrollerCell.meta as SkinMeta);
					skinPreview.transform.position = new Vector3(-50f, -50f, 0f);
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
		// Keeps the drag on the item only for nonzero horizontal and upward vertical movement that
		// is steep enough: y/x above 0.25 for side cells, above 0.75 otherwise. For a delta of (4,
		// 2), the ratio 0.5 keeps a side cell but routes a normal cell to the pager.
		if (itemPressed != null && !(Mathf.Abs(eventData.delta.x) == 0f) && !(eventData.delta.y <= 0f) && (itemPressedScrollerCell.isSideScrollerCell && Mathf.Abs(eventData.delta.y) / Mathf.Abs(eventData.delta.x) > 0.25f || !itemPressedScrollerCell.isSideScrollerCell) && (itemPressedScrollerCell.isSideScrollerCell || Mathf.Abs(eventData.delta.y) / Mathf.Abs(eventData.delta.x) > 0.75f))
		{
			routeToParent = false;
		}
		else
		{
			routeToParent = true;
		}
		if (routeToParent)
		{
			editPager.OnBeginDrag(eventData);
		}
		deltaDrag = Vector3.zero;
		realDeltaDrag = Vector3.zero;
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (eventData.pointerId >= 1)
		{
			return;
		}
		// With no item, deltaDrag is set to (2,2,2), length about 3.46, so the direction test
		// below is skipped and every event goes to the pager.
		if (itemPressed == null)
		{
			routeToParent2 = true;
			deltaDrag = Vector3.one * 1f * 2f;
		}
		Vector3 vector = Camera.main.ScreenToWorldPoint(eventData.position);
		Vector3 vector2 = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
		realDeltaDrag += vector - vector2;
		// Below one world unit of movement, both the pager and the item follow the pointer; at the
		// threshold the steepness test picks one of them for the rest of the gesture.
		if (deltaDrag.magnitude < 1f)
		{
			deltaDrag += vector - vector2;
			if (deltaDrag.magnitude >= 1f)
			{
				// Steep drags cancel the pager's scroll and keep the item; flatter ones hand over
				// to the pager and put the image back in its cell.
				if (itemPressedScrollerCell.isSideScrollerCell && Mathf.Abs(deltaDrag.y) / Mathf.Abs(deltaDrag.x) > 0.25f)
				{
					routeToParent2 = false;
					editPager.OnCancelDrag();
				}
				else if (!itemPressedScrollerCell.isSideScrollerCell && Mathf.Abs(deltaDrag.y) / Mathf.Abs(deltaDrag.x) > 0.5f)
				{
					routeToParent2 = false;
					editPager.OnCancelDrag();
				}
				else
				{
					routeToParent2 = true;
					itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
				}
			}
		}
		if (deltaDrag.magnitude < 1f)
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
			routeToParent = false;
			MovePressedItem(eventData);
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		// Re-enabled before the pointer check so back navigation is restored even for ignored
		// pointers.
		BackStackAndroid.shouldGoBack = true;
		if (eventData.pointerId >= 1)
		{
			return;
		}
		bool flag = false;
		// The item is dropped when the gesture never passed the threshold or was kept on the item.
		if (deltaDrag.magnitude < 1f || !routeToParent2)
		{
			if (itemPressed != null)
			{
				SetItemAtSlot();
				pageFillerA.UpdatePage();
				pageFillerB.UpdatePage();
				flag = true;
			}
			else
			{
				flag = false;
			}
			editPager.OnCancelDrag();
		}
		// A placed item or a mostly vertical drag cancels the pager's drag instead of ending it
		// normally.
		flag = flag || Mathf.Abs(realDeltaDrag.y) > Mathf.Abs(realDeltaDrag.x);
		if (routeToParent2 || deltaDrag.magnitude < 1f)
		{
			if (itemPressed != null)
			{
				itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
				// Undoes the +20 sort order and puts the image back after a drag the pager took
				// over.
				itemPressedImageGO.GetComponentInChildren<Cat>().SetupOrder(itemPressedImageGO.GetComponentInChildren<Cat>().currentPos);
				itemPressedScrollerCell.itemCat.SetupCatPartsVisibility();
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
			if (flag)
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

	private void MovePressedItem(PointerEventData aEventData)
	{
		if (itemPressed != null)
		{
			// Reads the global mouse position at depth 10 from the camera rather than the event
			// position.
			Vector3 position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f);
			Vector3 vector = Camera.main.ScreenToWorldPoint(position);
			vector.x -= pointerOffsetX;
			vector.y -= pointerOffsetY;
			itemPressedImageGO.transform.position = vector;
			CheckIfMustShowPreviewOnSlot();
		}
	}

	private void CheckIfMustShowPreviewOnSlot()
	{
		// Running nearest distance starting at 50; slots no closer than an earlier one are skipped
		// in this pass.
		float num = 50f;
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			float num2 = Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
			if (!(num2 < num))
			{
				continue;
			}
			num = num2;
			// Within one unit, the nearest slot shows the preview and the one shown before is
			// hidden; nearer slots farther away lose their preview.
			if (num2 < minDistanceToShowPreviewOnSlot)
			{
				if (!GameControl.instance.boat.slots[i].isShowingCatPreview && !GameControl.instance.boat.slots[i].isShowingSkinPreview)
				{
					if (currentSlotShowingPreview != -1)
					{
						HideSlotPreview(currentSlotShowingPreview);
					}
					ShowSlotPreview(i);
					currentSlotShowingPreview = i;
				}
			}
			else if (GameControl.instance.boat.slots[i].isShowingCatPreview || GameControl.instance.boat.slots[i].isShowingSkinPreview)
			{
				HideSlotPreview(i);
				currentSlotShowingPreview = -1;
			}
		}
	}

	private void ShowSlotPreview(int slotIndex)
	{
		if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && !GameControl.instance.boat.slots[slotIndex].isShowingCatPreview)
		{
			ShowCatPreview(slotIndex);
		}
		else if (GameControl.instance.boat.slots[slotIndex].cat != null)
		{
			ShowSkinPreview(slotIndex);
		}
	}

	private void ShowCatPreview(int slotIndex)
	{
		GameControl.instance.SetCatPreview(catPreview, slotIndex);
		GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = true;
	}

	private void ShowSkinPreview(int slotIndex)
	{
		GameControl.instance.SetSkinPreview(skinPreview, slotIndex);
		GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = true;
	}

	private void HideSlotPreview(int slotIndex)
	{
		if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat && GameControl.instance.boat.slots[slotIndex].isShowingCatPreview)
		{
			HideCatPreview(slotIndex);
		}
		else if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Skin && GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview)
		{
			HideSkinPreview(slotIndex);
		}
	}

	private void HideCatPreview(int slotIndex)
	{
		GameControl.instance.CancelCatPreview(slotIndex);
		// The preview object is reused across slots, so it is parked off-screen rather than
		// returned to the pool.
		MoveGameObjectOutOfSight(catPreview.gameObject);
		catPreview.SetupCatPartsVisibility();
		GameControl.instance.boat.slots[slotIndex].isShowingCatPreview = false;
	}

	private void HideSkinPreview(int slotIndex)
	{
		GameControl.instance.CancelSkinPreview(slotIndex);
		MoveGameObjectOutOfSight(skinPreview.gameObject);
		GameControl.instance.boat.slots[slotIndex].isShowingSkinPreview = false;
	}

	private void MoveGameObjectOutOfSight(GameObject objectToMove)
	{
		objectToMove.transform.position = Vector3.one * 50f;
	}

	private void SetItemAtSlot()
	{
		// Returns -1 when no slot is within one unit, in which case only the cleanup below runs.
		int num = CalculateNearestLocationIndex();
		if (num != -1)
		{
			if (itemPressedScrollerCell.scrollerCellType == ScrollerCellType.Cat)
			{
				GameControl.instance.SetCat(catPreview, num);
				GameControl.instance.boat.slots[num].isShowingCatPreview = false;
				HideSlotPreview(num);
				currentSlotShowingPreview = -1;
				// The cell's background goes dark when none of this cat is left, and white
				// otherwise.
				if (catPreview.meta.left < 1)
				{
					itemPressedScrollerCell.backgroundImage.color = new Color(0f, 0f, 0f, 0.8f);
				}
				else
				{
					itemPressedScrollerCell.backgroundImage.color = Color.white;
				}
				itemPressedScrollerCell.itemCat.transform.position = new Vector3(22f, -66f, 0f);
				// Clearing catPreview hands it over to the slot, so the cleanup below does not
				// return it to the pool.
				catPreview = null;
			}
			else if (GameControl.instance.boat.slots[num].cat != null)
			{
				if (GeneralStats.tutorialPhase.content == 9)
				{
					editPager.closeButton.SetActive(true);
				}
				Tutorial.instance.SkinEquiped();
				GameControl.instance.SetSkin(skinPreview, num);
				GameControl.instance.boat.slots[num].isShowingSkinPreview = false;
				HideSlotPreview(num);
				currentSlotShowingPreview = -1;
				// The same count check is done on the skin now worn by the slot's cat.
				if (GameControl.instance.boat.slots[num].cat.skin.meta.left < 1)
				{
					itemPressedScrollerCell.backgroundImage.color = new Color(0f, 0f, 0f, 0.8f);
				}
				else
				{
					itemPressedScrollerCell.backgroundImage.color = Color.white;
				}
				skinPreview = null;
			}
		}
		// A preview that was not placed goes back to the pool and every slot's preview flag is
		// cleared.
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
		itemPressedImageGO.transform.localPosition = itemPressedImageGOInitialLocalPosition;
		// Sets minDistance back to the value saved in Start after the search above.
		minDistance = initialMinDistance;
		editPager.shouldLerp = false;
	}

	private void ResetSlotsPreviewsIndicators()
	{
		ResetSlotsCatPreviewsIndicators();
		ResetSlotsSkinsPreviewsIndicators();
	}

	private void ResetSlotsCatPreviewsIndicators()
	{
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			GameControl.instance.boat.slots[i].isShowingCatPreview = false;
		}
	}

	private void ResetSlotsSkinsPreviewsIndicators()
	{
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			GameControl.instance.boat.slots[i].isShowingSkinPreview = false;
		}
	}

	private int CalculateNearestLocationIndex()
	{
		// Starts at slot 0, but any result whose nearest distance is above one unit is replaced by
		// -1. For slot distances 3 and 0.6, the result is 1; if every distance is 50 or more, it
		// is -1.
		int result = 0;
		for (int i = 0; i < GameControl.instance.boat.slots.Length; i++)
		{
			float num = Vector3.Distance(itemPressedImageGO.transform.position, GameControl.instance.boat.slots[i].transform.position);
			if (num < minDistance)
			{
				minDistance = num;
				result = i;
			}
		}
		if (minDistance > minDistanceToShowPreviewOnSlot)
		{
			result = -1;
		}
		minDistance = initialMinDistance;
		return result;
	}

	/// <summary>
	/// Finds the active cell nearest the pointer on the current page, ignoring depth, and returns
	/// -1 unless it is within 0.85 world units.
	/// </summary>
	private int CalculateNearestCellIndex(PointerEventData eventData)
	{
		int result = 0;
		float num = 50f;
		for (int i = 0; i < editPager.usedPageFillerEdit.itemTransformList.Count; i++)
		{
			if (!editPager.usedPageFillerEdit.itemTransformList[i].gameObject.activeSelf)
			{
				continue;
			}
			Vector3 position = Camera.main.ScreenToWorldPoint(eventData.position);
			position.z = 0f;
			Vector3 position2 = editPager.usedPageFillerEdit.itemTransformList[i].transform.position;
			position2.z = 0f;
			float num2 = Vector3.Distance(position, position2);
			if (num2 < num)
			{
				num = num2;
				result = i;
			}
		}
		if (num > minDistanceToSelectCell)
		{
			result = -1;
		}
		return result;
	}
}
