/*
 * Holds references to a store entry's quantity texts, currency icons, offer items, offer text and
 * buy button, plus the StoreProduct it displays.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class StoreButton : MonoBehaviour
{
    public GameObject currencyQty;
    public GameObject normalQty;
    public Text currencyQtyText;
    public Text normalQtyText;

    public GameObject coinsCurrency, shellsCurrency, woodCurrency;

    public GameObject[] offerItems;
    public Text offerText;

    public GameObject buyButton;

    StoreProduct product;

    public void ApplyProduct(StoreProduct p,bool starterPack = false)
    {
    }

    public void BuyButton()
    {
    }

}
