// The crew editor (the pages of cats, the scroller that drags them onto the boat, the boat's scroller, the trash)
// and the boats' layout: the slots side by side on the deck (y 0, x 0, -1.2, 1.2, -2.4), the dirt spots below them (y -1).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void CrewAssets()
		{
			foreach (ZoneMeta zone in world.allMetas)
			{
				for (int level = 0; level < 4; level++)
				{
					Boat boat = ((GameObject)Resources.Load("Boats/" + zone.boat.BoatFileName(level))).GetComponent<Boat>();
					for (int i = 0; i < boat.slots.Length; i++) boat.slots[i].transform.localPosition = new Vector3(1.2f * ((i + 1) / 2) * (i % 2 == 1 ? -1 : 1), 0f, 0f);
					foreach (Boat.Categories dirt in boat.categories)
						for (int i = 0; i < dirt.position.Length; i++) dirt.position[i].transform.localPosition = new Vector3(i - 1.5f, -1f, 0f);
				}
			}

			CatEditorController editor = Asset<CatEditorController>("EditCatsMenu");
			EditPagerCats pager = Part<EditPagerCats>(editor);
			MetaCategory cats = ScriptableObject.CreateInstance<MetaCategory>();
			cats.allMetaLists = Pages(catList.allMetas, 6).ToArray();
			pager.metaCategories = new List<MetaCategory> { cats };
			pager.pageFillerEditA = PageOfCells<PageFillerEdit>(pager, "PageA", -3.5f, true);
			pager.pageFillerEditB = PageOfCells<PageFillerEdit>(pager, "PageB", -3.5f, true);
			pager.pageFillerEditA.metaList = pager.pageFillerEditB.metaList = cats.allMetaLists[0];
			// a cell is drawn on a canvas of 192 px a unit: the cat sits (22, -66) px from the cell's centre
			foreach (ScrollerCell cell in pager.pageFillerEditA.itemTransformList.Concat(pager.pageFillerEditB.itemTransformList)) cell.transform.localScale = Vector3.one / 192f;
			Transform tab = New<Transform>("Tab0", pager.transform);
			pager.pageButtonsGOList = new List<GameObject> { New<Image>("Category0", tab).gameObject };
			pager.pageSelectionImageList = new List<Image> { New<Image>("Selection", tab) };
			pager.sectionNewImageList = new List<Image> { New<Image>("New", tab) };

			Trash trash = EditorTrash(editor.transform, pager.gameObject, pager.pageFillerEditA, pager.pageFillerEditB);
			editor.trash = trash.gameObject.AddComponent<Image>();
			NestedCatScroller nested = New<NestedCatScroller>("NestedCatScroller", editor.transform);
			nested.editPager = pager;
			nested.pageFillerA = pager.pageFillerEditA;
			nested.pageFillerB = pager.pageFillerEditB;
			New<CatScroller>("CatScroller", editor.transform).trash = trash;
			editor.editPager = pager;
			editCatsMenu = Fill(editor).gameObject;
		}

		// The cat-care HUD: a minigame takes a second of rubbing; a cat's name has up to 12 letters
		static void CatCareParts(CatUIController _care)
		{
			_care.scratchTime = 1f;
			_care.nameField.characterLimit = 12;
		}
	}
}
