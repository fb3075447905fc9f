// The skin editor and the two closets (skins, cats): their pages of the shipped data and their cells.
// World layout (camera centred on the origin, 192 px a unit): page cells in rows at y -3.5 and -4.7, x -2.1 .. 2.1; the trash at (0, 3.5).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		const int pageSize = 8;

		// _metas in pages of 8 (at least _min pages); extraInfo is the title of the page in closet_canvas
		static List<MetaList> Pages(IEnumerable<Meta> _metas, int _title, int _min = 1)
		{
			Meta[] metas = _metas.ToArray();
			return Enumerable.Range(0, Mathf.Max(_min, (metas.Length + pageSize - 1) / pageSize)).Select(p =>
			{
				MetaList page = ScriptableObject.CreateInstance<MetaList>();
				page.allMetas = metas.Skip(p * pageSize).Take(pageSize).ToArray();
				page.extraInfo = _title;
				return page;
			}).ToList();
		}

		static IEnumerable<SkinMeta> Collection(MetaCategory.Collection _collection, bool _seasonal = false)
		{
			return skinList.allMetas.Cast<SkinMeta>().Where(s => s.collection == _collection && (s.achievementType == SkinMeta.Achievement.Seasonal) == _seasonal);
		}

		static readonly MetaCategory.Collection[] collections = { MetaCategory.Collection.Hats, MetaCategory.Collection.Kigurumis,
			MetaCategory.Collection.Food, MetaCategory.Collection.Jobs, MetaCategory.Collection.Civilizations, MetaCategory.Collection.Special };

		// A page of _count cells under its own slide (the pagers move a page's parent or grandparent), in rows of 4 from _y down
		static T PageOfCells<T>(Component _owner, string _name, float _y, bool _holder, int _count = pageSize) where T : PageFiller
		{
			Transform slide = New<Transform>("Slide" + _name, _owner.transform);
			slide.position = new Vector3(0f, _y, 0f);
			T page = Part<T>(_holder ? New<Transform>("Holder" + _name, slide) : slide, _name);
			page.itemTransformList = Enumerable.Range(0, _count).Select(i => New<ScrollerCell>("Cell" + i, page.transform)).ToList();
			for (int i = 0; i < _count; i++) Fill(page.itemTransformList[i]).transform.localPosition = new Vector3(-2.1f + 1.4f * (i % 4), -1.2f * (i / 4), 0f);
			return page;
		}

		// The skin editor: the pager of owned skins by collection, the scroller that drags them onto the crew, the trash
		static GameObject SkinEditorPrefab()
		{
			SkinEditorController editor = Asset<SkinEditorController>("EditSkinsMenu");
			EditPagerSkins pager = Part<EditPagerSkins>(editor);
			pager.metaCategories = collections.Select((c, i) =>
			{
				MetaCategory category = ScriptableObject.CreateInstance<MetaCategory>();
				category.ID = i;
				category.collection = c;
				category.allMetaLists = Pages(Collection(c).Concat(Collection(c, true)), (int)c, 3).ToArray();
				return category;
			}).ToList();
			pager.pageFillerEditA = PageOfCells<PageFillerEdit>(pager, "PageA", -3.5f, true);
			pager.pageFillerEditB = PageOfCells<PageFillerEdit>(pager, "PageB", -3.5f, true);
			pager.pageFillerEditA.metaList = pager.pageFillerEditB.metaList = pager.metaCategories[0].allMetaLists[0];
			pager.pageButtonsGOList = pager.metaCategories.Select(c => New<Image>("Category" + c.ID, New<Transform>("Tab" + c.ID, pager.transform)).gameObject).ToList();
			pager.pageSelectionImageList = pager.pageButtonsGOList.Select(g => New<Image>("Selection", g.transform)).ToList();
			pager.sectionNewImageList = pager.pageButtonsGOList.Select(g => New<Image>("New", g.transform)).ToList();

			Trash trash = EditorTrash(editor.transform, pager.gameObject, pager.pageFillerEditA, pager.pageFillerEditB);
			editor.trash = trash.gameObject.AddComponent<Image>();
			NestedSkinScroller nested = New<NestedSkinScroller>("NestedSkinScroller", editor.transform);
			nested.editPager = pager;
			nested.pageFillerA = pager.pageFillerEditA;
			nested.pageFillerB = pager.pageFillerEditB;
			New<SkinScroller>("SkinScroller", editor.transform).trash = trash;
			editor.editPager = pager;
			return Fill(editor).gameObject;
		}

		// An editor's trash, above the boat: a cat or skin dropped there leaves its slot
		static Trash EditorTrash(Transform _editor, GameObject _scroller, PageFillerEdit _pageA, PageFillerEdit _pageB)
		{
			Trash trash = New<Trash>("Trash", _editor);
			trash.transform.position = new Vector3(0f, 3.5f, 0f);
			trash.scroller = _scroller;
			trash.pageFillers = new List<PageFillerEdit> { _pageA, _pageB };
			return trash;
		}

		// A closet: its canvas is the whole menu (closing destroys it), pages of 8 cells
		static GameObject ClosetPrefab(string _name, List<MetaList> _pages)
		{
			ClosetPager closet = Asset<ClosetPager>(_name);
			closet.closetCanvas = closet.gameObject.AddComponent<Canvas>().gameObject;
			closet.metaPages = _pages;
			closet.pageFillerClosetA = PageOfCells<PageFillerCostume>(closet, "PageA", -1f, false);
			closet.pageFillerClosetB = PageOfCells<PageFillerCostume>(closet, "PageB", -1f, false);
			return Fill(closet).gameObject;
		}

		// The closets of skins (by collection, then the seasonal ones) and of cats, opened from the menu and the popups
		static void ClosetAssets()
		{
			List<MetaList> skins = collections.SelectMany(c => Pages(Collection(c), (int)c)).Concat(Pages(Collection(MetaCategory.Collection.Special, true), 7)).ToList();
			mainMenu.closetMenu = ClosetPrefab("ClosetMenu", skins);
			mainMenu.catsClosetMenu = ClosetPrefab("CatsClosetMenu", Pages(catList.allMetas, 6));
			popups.Select(p => p.prefab.GetComponent<SkinPopup>()).First(p => p != null).closetMenu = mainMenu.closetMenu;
			CatPopup catPopup = popups.Select(p => p.prefab.GetComponent<CatPopup>()).First(p => p != null);
			catPopup.closetMenu = mainMenu.catsClosetMenu;
			// the unlock-check and social buttons, their texts on them, sit in panels of their own (the popup shows and hides the panels)
			foreach (Button button in new[] { catPopup.hopCheckButton, catPopup.socialButton }) button.transform.SetParent(New<Transform>(button.name + "Panel", catPopup.transform), false);
			Under(catPopup.hopCheckButton.gameObject, catPopup.hopCheckButtonText);
			Under(catPopup.socialButton.gameObject, catPopup.socialButtonText);
		}
	}
}
