/*
 * Panel for a locked map zone. PrepareFor stores the 1-based zone and fills its name, relic
 * progress and unlock price. UnlockNow opens the unlock popup when the player can afford it;
 * otherwise it opens the store and re-colours the price when the store fires its callback. Update
 * pulses the unlock button while affordable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class LockedVeil : Interface
{
	public Text zoneText;
	public Text relicTimeBarText;
	public Image relicTimeBarImage;
	public Text buyNowButtonText;
	public GameObject popupUnlockNowButton;

	private bool popupButtonBlink = false;
	private int zone = -1;

	public void PrepareFor(int _zone)
	{
		zone = _zone;
		gameObject.SetActive(true);

		MapController.Initialize();
		
		zoneText.text = Localization.GetText("zones", zone);
		relicTimeBarText.text = RelicSystem.TotalRelics() + "/" + RelicMeta.r_relicsToZone[zone - 1].content;
		// The bar scales by relics owned over relics required, so 3 of 10 gives 0.3; it exceeds 1
		// when the player has more than required.
		relicTimeBarImage.transform.localScale = new Vector3((float)RelicSystem.TotalRelics() / RelicMeta.r_relicsToZone[zone - 1].content, 1f, 1f);

		SetTextColor();
		buyNowButtonText.text = "" + MapController.r_zonePrices[zone - 1].content;
	}
	
	public void UnlockNow()
	{
		if (MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content)
		{
			MapPopup mapPopup = PopupPool.Instance.ReusePopup<MapPopup>();
			mapPopup.PreparePopupForZone(zone);
			mapPopup.ForceSortingOrder(UIController.instance.canvas.sortingOrder + 1);
		}
		else
		{
			Market market = GameControl.instance.OpenStore(Market.MarketSource.MoreShells);
			UnityEvent callback = new UnityEvent();
			callback.AddListener(SetTextColor);
			market.callbackList.Add(callback);
		}
	}
	
	public void SetTextColor()
	{
		// The price turns white and the button starts pulsing only when hard coins cover it.
		popupButtonBlink = MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content;
		buyNowButtonText.color = popupButtonBlink ? Color.white : Color.red;
	}

	private void Update()
	{
		// PingPong over twice the level time swings the scale from 0.9 to 1.1 and back once per
		// second.
		popupUnlockNowButton.transform.localScale = Vector3.one * (popupButtonBlink ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);
	}
}
