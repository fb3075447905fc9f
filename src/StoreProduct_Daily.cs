/*
 * Daily real-money product: Buy starts a purchase of sku only when nothing has been bought since
 * the last store reset, and Refresh shows the localized price and swaps the buy button for a check
 * mark once bought.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_Daily : StoreProduct
{
    public string sku = "sailorcats.daily1";
    public Text price;
    public GameObject button, check;
    public override void Buy()
    {
        base.Buy();
        if (purchasesThisReset.content <= 0)
        {
            Purchases.instance.Buy(sku);
        }
    }

    public override void Refresh()
    {
        price.text = Purchases.instance.GetPrice(sku);

        // True while still buyable, meaning the count since the last reset is zero or less.
        bool boughtState = purchasesThisReset.content <= 0;
        if (button.activeSelf != boughtState)
        {
            button.SetActive(boughtState);
        }
        if (check.activeSelf != !boughtState)
        {
            check.SetActive(!boughtState);
        }
    }
}
