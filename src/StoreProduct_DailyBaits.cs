/*
 * Daily product whose refresh also fills the description with three localized market lines joined
 * by newlines.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_DailyBaits : StoreProduct_Daily
{
    public Text description;

    public override void Refresh()
    {
        base.Refresh();
        description.text = Localization.GetText("market", 7) + "\n" + Localization.GetText("market", 8) + "\n" + Localization.GetText("market", 9);
    }
}
