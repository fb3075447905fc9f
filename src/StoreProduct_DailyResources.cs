/*
 * Daily product whose refresh also shows the coin and wood costs of the boat at Market.lastBoat in
 * the zone at Market.lastZone.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_DailyResources : StoreProduct_Daily
{
    public Text resource1, resource2;

    public override void Refresh()
    {
        base.Refresh();

        resource1.text = GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts[Market.lastBoat.content].content.ToString();
        resource2.text = GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts[Market.lastBoat.content].content.ToString();
    }
}
