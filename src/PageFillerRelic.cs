/*
 * Fills a relic page. Each refresh loads every meta's sprite into the matching scroller cell, plus
 * relic data for RelicMeta entries. It counts metas with positive state content for the "n/24"
 * label and sets the zone title. Relics in state 2 are flagged to blink, which Update turns into
 * an idle scale animation, and MarkNoNew moves them to state 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageFillerRelic : PageFiller {
    public Text relicQuantityText;
    public Text titleText;
    public Transform dynamicUITransform;

    [HideInInspector]
    public Transform currentDynamicUI;

    /// <summary>
    /// Sized for 24 cells. Update reads all 24 entries, so itemTransformList must hold at least
    /// that many.
    /// </summary>
    bool[] blinks = new bool[24];
    float[] relcAnimsTime = new float[24];


    public override void UpdatePage() {
        int quantity = 0;
        for (int i = 0; i < metaList.allMetas.Length; i++) {
            blinks[i] = false;

            ScrollerCell scrollerCell = itemTransformList[i];
            scrollerCell.itemSpriteRenderer.sprite = metaList.allMetas[i].sprite;

            if(metaList.allMetas[i] is RelicMeta) {
                RelicMeta relic = metaList.allMetas[i] as RelicMeta;
                scrollerCell.LoadRelicMeta(relic);
                // State 2 marks a relic as new, so it blinks and shows its notif.
                blinks[i] = relic.state.content == 2;
                itemTransformList[i].notif.enabled = blinks[i];
            }


            if (metaList.allMetas[i].state.content > 0) {
                quantity++;
            }
        }

        relicQuantityText.text = quantity.ToString() + "/24";

        titleText.text = Localization.GetText("zones", metaIndex);

    }

    public void MarkNoNew() {
        foreach(ScrollerCell cell in itemTransformList) {
            if(cell.meta != null && cell.meta is RelicMeta) {
                RelicMeta r = cell.meta as RelicMeta;
                if(r.state.content == 2) {
                    r.state.SetValue(1, false);
                }
            }
        }
    }

    /// <summary>
    /// Hides one cell's notif without stopping its blink; ResetBlinks clears all blinking.
    /// </summary>
    public void Selected(int _index) {
        itemTransformList[_index].notif.enabled = false;
    }

    public void ResetBlinks() {
        for(int i = 0; i < blinks.Length; i++) {
            blinks[i] = false;
        }
    }

    void Update() {
        for (int i = 0; i < blinks.Length; i++) {
            if (blinks[i]) {
                // Idle returns the advanced animation time, which is kept per cell for the next
                // frame. Cells that are not blinking snap back to unit scale.
                relcAnimsTime[i] = GameControl.instance.Idle(itemTransformList[i].gameObject, itemTransformList[i].transform.localScale.z, relcAnimsTime[i], 0.98f,1.05f, 2.5f);
            }
            else {
                itemTransformList[i].transform.localScale = Vector3.one;
            }
        }
    }
}
