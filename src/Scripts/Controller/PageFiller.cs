/*
 * Copies a list of item metas into a fixed set of scroller cells, one meta per cell by index, and
 * styles each cell from its meta's state. UpdatePage sets each cell's sprite, meta and cell type,
 * then leaves the choice of alphas and blocked overlay to UpdateScrollerCellUI. When the meta list
 * is empty it fades every cell fully out instead. Subclasses can override UpdatePage with their
 * own fill logic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageFiller : MonoBehaviour {

    public MetaList metaList;
    public int metaIndex;
    public List<ScrollerCell> itemTransformList;

    public virtual void UpdatePage(){
        if(metaList.allMetas.Length > 0){
            // Filling stops at the shorter of the two lists. With 6 cells and 4 metas, for
            // example, cells 4 and 5 keep whatever they showed before.
            for(int index = 0 ; index < itemTransformList.Count && index < metaList.allMetas.Length ; index++){

                ScrollerCell itemScrollerCell = itemTransformList[index].gameObject.GetComponentInChildren<ScrollerCell>();
                itemScrollerCell.itemImage.sprite = metaList.allMetas[index].sprite;
                itemScrollerCell.meta = metaList.allMetas[index];

                // CatMeta and SkinMeta each get their own cell type, and any other meta subtype
                // marks the cell Blank.
                if(itemScrollerCell.meta is CatMeta){
                    itemScrollerCell.scrollerCellType = ScrollerCellType.Cat;
                }else if(itemScrollerCell.meta is SkinMeta){
                    itemScrollerCell.scrollerCellType = ScrollerCellType.Skin;
                }else{
                    itemScrollerCell.scrollerCellType = ScrollerCellType.Blank;
                }

                if(metaList.allMetas.Length > 0){
                    // The state value picks the look: -1 turns the blocked overlay on, and 0 and 1
                    // show the item with its new marker. State 2 hides only the new marker by
                    // setting its alpha to 0. Any other value leaves the cell's colors and overlay
                    // as they were.
                    switch (metaList.allMetas[index].state.content)
                    {
                        case -1:
                            UpdateScrollerCellUI(itemScrollerCell, isUIBlocked: true, backgroundImageAlpha: 1f, itemImageAlpha: 1f, newImageAlpha: 1f);
                            break;
                        case 0:
                            UpdateScrollerCellUI(itemScrollerCell, isUIBlocked: false, backgroundImageAlpha: 1, itemImageAlpha: 1f, newImageAlpha: 1f);
                            break;
                        case 1:
                            UpdateScrollerCellUI(itemScrollerCell, isUIBlocked: false, backgroundImageAlpha: 1, itemImageAlpha: 1f, newImageAlpha: 1f);
                            break;
                        case 2:
                            UpdateScrollerCellUI(itemScrollerCell, isUIBlocked: false, backgroundImageAlpha: 1, itemImageAlpha: 1f, newImageAlpha: 0f);
                            break;
                        default: break;
                    }
                }
            }
        }
        else
        {
            // With no metas, every cell is cleared by setting the alpha of its three images to 0
            // while keeping their RGB, and its blocked overlay is hidden.
            for (int index = 0; index < itemTransformList.Count; index++)
            {
                ScrollerCell itemScrollerCell = itemTransformList[index].gameObject.GetComponent<ScrollerCell>();
                itemScrollerCell.backgroundImage.color = new Color(itemScrollerCell.backgroundImage.color.r,
                                                                  itemScrollerCell.backgroundImage.color.g,
                                                                  itemScrollerCell.backgroundImage.color.b, 0f);
                itemScrollerCell.itemImage.color = new Color(itemScrollerCell.itemImage.color.r,
                                                                  itemScrollerCell.itemImage.color.g,
                                                                  itemScrollerCell.itemImage.color.b, 0f);
                itemScrollerCell.newImage.color = new Color(itemScrollerCell.newImage.color.r,
                                                                  itemScrollerCell.newImage.color.g,
                                                                  itemScrollerCell.newImage.color.b, 0f);
                itemScrollerCell.blockedUI.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does nothing when the cell has no blocked overlay assigned, so such cells keep their
    /// previous alphas. Otherwise each image keeps its RGB and only its alpha is replaced.
    /// </summary>
    private void UpdateScrollerCellUI(ScrollerCell scrollerCell, bool isUIBlocked, float backgroundImageAlpha, float itemImageAlpha, float newImageAlpha)
    {
        if (scrollerCell.blockedUI != null)
        {
            scrollerCell.blockedUI.SetActive(isUIBlocked);
            scrollerCell.backgroundImage.color = new Color(scrollerCell.backgroundImage.color.r,
                                                          scrollerCell.backgroundImage.color.g,
                                                          scrollerCell.backgroundImage.color.b, backgroundImageAlpha);
            scrollerCell.itemImage.color = new Color(scrollerCell.itemImage.color.r,
                                                          scrollerCell.itemImage.color.g,
                                                          scrollerCell.itemImage.color.b, itemImageAlpha);
            scrollerCell.newImage.color = new Color(scrollerCell.newImage.color.r,
                                                          scrollerCell.newImage.color.g,
                                                          scrollerCell.newImage.color.b, newImageAlpha);
        }
    }
}
