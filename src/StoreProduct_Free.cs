/*
 * Free daily product that gives either coins or wood, chosen at random on each store reset and
 * persisted in givenCurrency. Refresh computes the amount as the fraction r_qty of the last boat's
 * cost in that currency, and Buy grants it once per reset, queues a reward popup, then confirms.
 */
using Belnoren;
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_Free : StoreProduct
{
    public Text receiveText;
    public GameObject[] item;
    public GameObject button, check;

    public Color coinColor, woodColor;

    static ServerFloat r_qty;

    /// <summary>
    /// Starts at -1 until the first StoreReset; 0 means coins and 1 means wood.
    /// </summary>
    public PrefInt m_givenCurrency;
    PrefInt givenCurrency
    {
        get
        {
            if ((original as StoreProduct_Free).m_givenCurrency == null)
            {
                (original as StoreProduct_Free).m_givenCurrency = new PrefInt(original.productID + "_currency", Pref.MergeType.Local, -1);
            }
            return (original as StoreProduct_Free).m_givenCurrency;
        }
    }

    /// <summary>
    /// Computed in Refresh, so Buy grants whatever amount the last Refresh produced.
    /// </summary>
    int given = 0;

    public override void Buy()
    {
        base.Buy();
        if (purchasesThisReset.content <= 0)
        {
            // Only 0 gives coins; any other value, including the initial -1, takes the wood
            // branch.
            if (givenCurrency.content == 0)
            {
                GeneralStats.AddCoins(given);

                UIController.instance.queue.Add(() =>
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup pop = PopupPool.Instance.ReusePopup<FishingPopup>();
                    pop.Money(given, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                    {
                        // The reward popup draws 100 orders above the market canvas when a market
                        // exists.
                        pop.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                    }
                });
            }
            else
            {
                GeneralStats.AddWood(given);

                UIController.instance.queue.Add(() =>
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup pop = PopupPool.Instance.ReusePopup<FishingPopup>();
                    pop.Wood(given, FishingPopup.RewardLocation.Purchase);
                    if (Market.instance != null)
                    {
                        pop.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                    }
                });
            }

            

            Refresh();
            // Confirm raises the purchase count, which blocks another grant until the next reset.
            Confirm();
        }
    }

    public override void Refresh()
    {
        if (r_qty == null)
        {
            // Read once and shared across instances, with 0.1 passed as the default.
            r_qty = ServerConfigs.GetVar("product_free_qty", 0.1f);
        }

        // Cost times fraction, truncated: a coin cost of 500 with 0.1 gives 50, and a cost of 45
        // gives 4.5, which truncates to 4.
        given = (int)((givenCurrency.content == 1 ? GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts : GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts)[Market.lastBoat.content].content * r_qty.content);

        receiveText.color = givenCurrency.content == 0 ? coinColor : woodColor;

        item[0].SetActive(givenCurrency.content == 0);
        item[1].SetActive(givenCurrency.content == 1);

        bool boughtState = purchasesThisReset.content <= 0;
        if (button.activeSelf != boughtState)
        {
            button.SetActive(boughtState);
        }
        if (check.activeSelf != !boughtState)
        {
            check.SetActive(!boughtState);
        }

        receiveText.text = given.ToString();
    }


    public override void StoreReset()
    {
        base.StoreReset();

        // Coins or wood with equal chance on each reset.
        givenCurrency.SetValue(UnityEngine.Random.value < 0.5f ? 0 : 1);
    }
}
