/*
 * Fills an edit page's scroller cells from metaList. Each refresh hands any pooled skin and cat
 * back to SailorPool. Then, for each slot whose meta exists and has nonzero state content, it
 * takes fresh instances from the pool, places them in the cell and sets the tint, counter and new
 * badge. The page holds either skins or cats, decided by whether the first meta is a SkinMeta. A
 * buy button appears when the first slot is empty but the second is filled, and Update pulses it
 * while the price is affordable. OnDestroy hands back whatever the cells still hold.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageFillerEdit : PageFiller {
    public int ID;
	public EditPager editPager;

	public GameObject maniqui;

	public GameObject buyCatGO;
	public Text catPrice;

	public GameObject buyCatButton;

	[HideInInspector]
	public bool catButtonActive;

	Transform spawnTransform;
	Cat updateCat;
	/// <summary>
	/// Set only when the buy button is shown. It is true when the price is at most hardCoins, and
	/// it makes Update pulse the button.
	/// </summary>
	bool catAvailable;

	void Update() {
		if (buyCatButton != null) {
			// PingPong(t * 2, 1) runs 0 to 1 and back once per second, so the scale swings between
			// 0.9 and 1.1. For example, at t = 0.25 s PingPong gives 0.5 and the scale is 1.0.
			// When the price is not affordable the scale stays at 1.
			buyCatButton.transform.localScale = Vector3.one * (catAvailable ? Mathf.Lerp (0.9f, 1.1f, Mathf.PingPong (Time.timeSinceLevelLoad * 2, 1)) : 1);
		}
	}

	public override void UpdatePage() {

		for (int i = 0; i < itemTransformList.Count; i++) {

			// Only the first meta is checked. If it is a SkinMeta, every cell is treated as a
			// skin; otherwise, including when it is null, every cell is treated as a cat.
			bool isSkinOrCat = metaList.allMetas[0] is SkinMeta;

            // A slot shows only when it has a meta and its state content is nonzero. Negative
            // content is still shown, and further down it turns on the new badge.
            bool isActive = metaList.allMetas[i] != null && metaList.allMetas[i].state.content != 0;

            ScrollerCell scrollerCell = itemTransformList[i];
            Meta meta = scrollerCell.meta;
            scrollerCell.meta = metaList.allMetas[i];
            scrollerCell.scrollerCellType = isSkinOrCat ? ScrollerCellType.Skin : ScrollerCellType.Cat;

            // Instances from the previous refresh go back to SailorPool before new ones are taken,
            // so repeated calls do not pile up several per cell.
            if (scrollerCell.itemSkin != null) {
                SailorPool.ReturnSkin(scrollerCell.itemSkin);
                scrollerCell.itemSkin = null;
            }

            if (scrollerCell.itemCat != null) {
                SailorPool.ReturnCat(scrollerCell.itemCat);
                scrollerCell.itemCat = null;
            }

            if (isActive) {

                spawnTransform = scrollerCell.itemImage.transform;

                if (isSkinOrCat) {

                    // A skin is displayed on a pooled maniqui cat with frozen animations. The skin
                    // is both stored on the cat and applied through SetupSkin.
                    scrollerCell.itemCat = SailorPool.GetManiqui();
                    scrollerCell.itemCat.freezeAnims = true;

                    scrollerCell.itemSkin = SailorPool.GetSkin(metaList.allMetas[i] as SkinMeta);
                    scrollerCell.itemCat.skin = scrollerCell.itemSkin;
                    scrollerCell.itemCat.SetupSkin(scrollerCell.itemSkin);

                    SetSkinScrollerCellBGColor(scrollerCell, scrollerCell.itemSkin, scrollerCell.itemCat);

                    if(scrollerCell.counterTextMesh != null) {
                        SetSkinCounterNumber(scrollerCell, scrollerCell.itemSkin);
                    }

                    if(scrollerCell.itemSkin.meta.state.content < 0) {
                        scrollerCell.newImage.gameObject.SetActive(true);
                    }
                    else {
                        scrollerCell.newImage.gameObject.SetActive(false);
                    }

                    scrollerCell.itemImage.transform.localPosition = Vector3.zero + scrollerCell.itemSkin.meta.skinOffset;
                }
                else {
                    scrollerCell.itemCat = SailorPool.GetCat(metaList.allMetas[i] as CatMeta);
                    scrollerCell.itemCat.freezeAnims = true;
                    scrollerCell.itemCat.expression = Cat.CatExpressions.Normal;

                    SetCatScrollerCellBGColor(scrollerCell, scrollerCell.itemCat);

                    if (scrollerCell.counterTextMesh != null) {
                        SetCatCounterNumber(scrollerCell, scrollerCell.itemCat);
                    }

                    if (scrollerCell.itemCat.meta.state.content < 0) {
                        scrollerCell.newImage.gameObject.SetActive(true);
                    }
                    else {
                        scrollerCell.newImage.gameObject.SetActive(false);
                    }
                }

                scrollerCell.itemCat.transform.SetParent(scrollerCell.itemImage.transform);
                scrollerCell.itemCat.transform.localPosition = Vector2.zero;
                // The cat is parented under itemImage, centred and scaled up 110 times, then put
                // on the GUI layer at sorting order 15.
                scrollerCell.itemCat.transform.localScale = Vector3.one * 110;
                scrollerCell.itemCat.SetupLayer("GUI");
                scrollerCell.itemCat.SetupOrder(15);
                // For skins this sets the same skin offset again; cat cells get a fixed offset of
                // (22, -66, 0) instead.
                scrollerCell.itemImage.transform.localPosition = isSkinOrCat ? Vector3.zero + scrollerCell.itemSkin.meta.skinOffset : new Vector3(22, - 66, 0);
                // quantity mirrors the left count of whichever item the cell shows.
                scrollerCell.quantity = isSkinOrCat ? scrollerCell.itemSkin.meta.left : scrollerCell.itemCat.meta.left;
            }
            
            itemTransformList[i].gameObject.SetActive(isActive );
		}

        //Check if cat is avalible to buy if no cat add cat buy button
        if(buyCatGO != null && metaList.allMetas[0] == null && metaList.allMetas[1] != null) {
            // The buy button shows when slot 0 has no meta while slot 1 has one. The price is read
            // twice from EditPagerCats, once for the label and once for the affordability check
            // that also colours the label.
            buyCatGO.SetActive(true);
            catPrice.text = string.Empty + EditPagerCats.GetCatPrice();
            catAvailable = EditPagerCats.GetCatPrice() <= GeneralStats.hardCoins.content;
            catPrice.color = catAvailable ? Color.white : Color.red;
        }
        else if(buyCatGO != null) {
            buyCatGO.SetActive(false);
        }
    }

    /// <summary>
    /// The counter badge appears only when more than one is left. With one or fewer it is hidden,
    /// and the text keeps its old value.
    /// </summary>
    public void SetCatCounterNumber(ScrollerCell scrollerCell, Cat cat) {
        if(cat.meta.left > 1) {
            scrollerCell.counterTextMesh.text = cat.meta.left.ToString();
            scrollerCell.counterGO.SetActive(true);
        }
        else {
            scrollerCell.counterGO.SetActive(false);
        }
    }

    public void SetSkinCounterNumber(ScrollerCell scrollerCell, Skin skin) {
        if(skin.meta.left > 1) {
            scrollerCell.counterTextMesh.text = skin.meta.left.ToString();
            scrollerCell.counterGO.SetActive(true);
        }
        else {
            scrollerCell.counterGO.SetActive(false);
        }
    }

    /// <summary>
    /// A cat with none left gets a 0.75 grey on both the cell background and the cat tint; any
    /// other count resets both to white. Animations are frozen and the expression set to Normal
    /// here as well.
    /// </summary>
    public void SetCatScrollerCellBGColor(ScrollerCell scrollerCell, Cat cat) {
        if (cat.meta.left == 0) {
            scrollerCell.backgroundImage.color = new Color(0.75f, 0.75f, 0.75f, 1);
            cat.TintColor(new Color(0.75f, 0.75f, 0.75f, 1));
        }
        else {
            scrollerCell.backgroundImage.color = Color.white;
            cat.TintColor(Color.white);
        }

        cat.freezeAnims = true;
        cat.expression = Cat.CatExpressions.Normal;
    }

    /// <summary>
    /// Same grey or white rule for skins, but tested as left &lt; 1, so negative counts are also
    /// greyed. The tint goes on the maniqui cat wearing the skin.
    /// </summary>
    public void SetSkinScrollerCellBGColor(ScrollerCell scrollerCell, Skin skin, Cat cat) {
        if (skin.meta.left < 1) {
            scrollerCell.backgroundImage.color = new Color(0.75f, 0.75f, 0.75f, 1);
            cat.TintColor(new Color(0.75f, 0.75f, 0.75f, 1));
        }
        else {
            scrollerCell.backgroundImage.color = Color.white;
            cat.TintColor(Color.white);
        }
    }

    /// <summary>
    /// Walks the slots with the same rules as UpdatePage, reassigning each cell's meta and type. It
    /// calls CleanNew on every active meta, treating it as a CatMeta or SkinMeta by cell type. The
    /// new badges themselves are only switched by UpdatePage.
    /// </summary>
    public void CleanPageMetaNews() {
        for(int i = 0; i < itemTransformList.Count; i++) {
            bool isSkinOrCat = metaList.allMetas[0] is SkinMeta;

            bool isActive = metaList.allMetas[i] != null && metaList.allMetas[i].state.content != 0;

            ScrollerCell scrollerCell = itemTransformList[i];
            Meta meta = scrollerCell.meta;
            scrollerCell.meta = metaList.allMetas[i];
            scrollerCell.scrollerCellType = isSkinOrCat ? ScrollerCellType.Skin : ScrollerCellType.Cat;

            if (isActive) {

                //Clean new
                if (scrollerCell.scrollerCellType == ScrollerCellType.Cat) {
                    CatMeta cat = scrollerCell.meta as CatMeta;
                    cat.CleanNew();
                }
                else {
                    SkinMeta skin = scrollerCell.meta as SkinMeta;
                    skin.CleanNew();
                }
            }
        }
    }

	public void OnDestroy() {
		for (int i = 0; i < itemTransformList.Count; i++) {
			ScrollerCell scrollerCell = itemTransformList [i];

			if (scrollerCell.itemSkin != null) {
				SailorPool.ReturnSkin (scrollerCell.itemSkin);
				scrollerCell.itemSkin = null;
			}
			if (scrollerCell.itemCat != null) {
				SailorPool.ReturnCat (scrollerCell.itemCat);
				scrollerCell.itemCat = null;
			}
		}
	}

}
