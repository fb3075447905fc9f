/*
 * Fills closet cells with cat models taken from SailorPool instead of sprites, and shows how many
 * items are unlocked. Each UpdatePage first returns any pooled cat and skin a cell holds. For a
 * showable cat meta it then takes a cat; for a skin meta it takes a mannequin cat wearing that
 * skin. Either model is parented, scaled and layered into the cell. OnDestroy returns the same
 * pooled objects when the page is removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageFillerCostume : PageFiller
{
    public int ID;
    public Pager pager;
    public Text costumeQuantityText;
    public Text titleText;
    public int catOrder = 15;
    public string layer = "GUI";
    public GameObject maniqui;
    public Material blockedMaterial, normalMaterial;

    public override void UpdatePage(){
    	int currentQuantityCostumes = 0;
        for (int i = 0; i < this.itemTransformList.Count; i++)
        {
            var itemScrollerCell = itemTransformList[i];
			// Cells past the end of the meta list, or holding a null meta, stay empty once their
			// pooled objects have been returned.
			bool canShowItem = i < metaList.allMetas.Length && metaList.allMetas[i] != null;

			// Remove current skin and cat
			if (itemScrollerCell.itemSkin != null)
			{
				SailorPool.ReturnSkin(itemScrollerCell.itemSkin);
				itemScrollerCell.itemSkin = null;
			}

			if (itemScrollerCell.itemCat != null)
			{
				SailorPool.ReturnCat(itemScrollerCell.itemCat);
				itemScrollerCell.itemCat = null;
			}

			// Check if have hidden passes and replace by blank
			if (canShowItem && metaList.allMetas[i] is SkinMeta)
            {
				// A skin whose CanShowThisSkin returns false also leaves the cell empty and adds
				// nothing to the unlocked count.
				canShowItem = (metaList.allMetas[i] as SkinMeta).CanShowThisSkin();
            }

            if (canShowItem)
			{
				itemScrollerCell.meta = metaList.allMetas[i];

				bool isItemSkin = metaList.allMetas[i] is SkinMeta;
				itemScrollerCell.scrollerCellType = isItemSkin ? ScrollerCellType.Skin
															   : ScrollerCellType.Cat;
				itemScrollerCell.meta = metaList.allMetas[i];

				// This only work for initialize ui elements for do not reference anything yet
				// Instance new cat and get renderers
				if (isItemSkin){
					// For skins, the mannequin wears the skin with its mouth renderer hidden and
					// its animations frozen, so the cell shows a still preview.
					itemScrollerCell.itemCat = SailorPool.GetManiqui();
					if (itemScrollerCell.itemCat.mouthRend != null)
						itemScrollerCell.itemCat.mouthRend.enabled = false;
					itemScrollerCell.itemCat.freezeAnims = true;
					itemScrollerCell.itemSkin = SailorPool.GetSkin(metaList.allMetas[i] as SkinMeta);
					itemScrollerCell.itemCat.skin = itemScrollerCell.itemSkin;
					itemScrollerCell.itemCat.SetupSkin(itemScrollerCell.itemSkin);
				}
				else{
					itemScrollerCell.itemCat = SailorPool.GetCat(metaList.allMetas[i] as CatMeta);
					itemScrollerCell.itemCat.expression = Cat.CatExpressions.Normal;
					itemScrollerCell.itemCat.freezeAnims = true;
				}

				itemScrollerCell.itemCat.transform.SetParent(itemScrollerCell.transform);
				itemScrollerCell.itemCat.transform.localPosition = new Vector2(0, 15);
				// The skin's offset is added in world space, after the local position (0, 15) has
				// been set.
				if (isItemSkin)
					itemScrollerCell.itemCat.transform.position += itemScrollerCell.itemSkin.meta.skinOffset;

				itemScrollerCell.itemCat.transform.localScale = Vector3.one * 130;
				itemScrollerCell.itemCat.SetupLayer(layer);
				itemScrollerCell.itemCat.SetupOrder(catOrder);

				// Items with state 0, and hidden skins in any state, are drawn locked. For the
				// listed achievement types, and for seasonal skins whose month is the current
				// month, the preview is only greyed. Every other locked item gets SetLocked, and
				// all unlocked items are tinted white.
				if (metaList.allMetas[i].state.content == 0 || (isItemSkin && (metaList.allMetas[i] as SkinMeta).isHidden)){
					if (isItemSkin){
						if (itemScrollerCell.itemSkin.meta.achievementType == SkinMeta.Achievement.VisitRRSS
						    || itemScrollerCell.itemSkin.meta.achievementType == SkinMeta.Achievement.Cloud
						    || itemScrollerCell.itemSkin.meta.achievementType == SkinMeta.Achievement.InstallHappyHop
						    || itemScrollerCell.itemSkin.meta.achievementType == SkinMeta.Achievement.InstallKawaiiKitchen
						    || itemScrollerCell.itemSkin.meta.achievementType == SkinMeta.Achievement.Rate
						    || (itemScrollerCell.itemSkin.meta.achievementType == SkinMeta.Achievement.Seasonal
						        && itemScrollerCell.itemSkin.meta.month == System.DateTime.Now.Month)){
							itemScrollerCell.itemCat.GreyScale(true);
						}
						else{
							itemScrollerCell.itemCat.SetLocked();
						}
					}
					else{
						itemScrollerCell.itemCat.SetLocked();
					}
				}
				else{
					itemScrollerCell.itemCat.TintColor(Color.white);
				}

				//Select variety category and quantity
				if (metaList.allMetas[i].state.content != 0)
                {
					// Every shown item with a nonzero state is counted. With 3 of 10 metas counted
					// the label reads "3/10", and the denominator includes metas that were not
					// shown.
					currentQuantityCostumes++;
				}
			}
		}

		costumeQuantityText.text = currentQuantityCostumes.ToString() + "/" + metaList.allMetas.Length.ToString();
		titleText.text = Localization.GetText("closet_canvas", this.metaIndex); ;
    }

    public void OnDestroy()
	{
		for (int i = 0; i < this.itemTransformList.Count; i++)
		{
			var itemScrollerCell = itemTransformList[i];
			if (itemScrollerCell.itemSkin != null)
			{
				SailorPool.ReturnSkin(itemScrollerCell.itemSkin);
				itemScrollerCell.itemSkin = null;
			}

			if (itemScrollerCell.itemCat != null)
			{
				SailorPool.ReturnCat(itemScrollerCell.itemCat);
				itemScrollerCell.itemCat = null;
			}
		}
	}
}
