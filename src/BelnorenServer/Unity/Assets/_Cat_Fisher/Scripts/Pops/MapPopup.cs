/*
 * Runs a popup that offers to unlock a locked map zone for hard currency, showing the player's
 * relics against the zone's relic target. PreparePopupForZone must run first, because
 * UnlockNowPopup, SetPopupTextColor and the price checks all index per-zone tables with the stored
 * zone minus one. When the player can pay, UnlockNowPopup closes the popup, marks the zone with
 * state 1, deducts the price and reports the unlock. It then either sets up the zone's boat
 * directly or hands the switch to the open map. When the player cannot pay, it opens the store
 * instead, and Update pulses the unlock button while the price is affordable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Belnoren;

public class MapPopup : Popup {

    public static MapPopup instance;
    public Canvas canvas;

    public Text popupTitle;
    public Image popupRelicsBar;
    public Text popupRelicsBarText;
    public Text popupDescriptionText;
    public Text popupUnlockNowQty;
    public GameObject popupUnlockNowButton;

    /// <summary>
    /// Sorting order captured in Awake; OnPopupReuse restores it so an order set through
    /// ForceSortingOrder does not carry over to the next showing.
    /// </summary>
    private int initialSorting;

	private int zone;
    private bool popupButtonBlink;
    public override void OnPopupReuse()
    {
        ForceSortingOrder(initialSorting);
        UIController.RegisterCoinsController(canvas, true);
        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order)
    {
        canvas.sortingOrder = order;
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        UIController.UnRegisterCoinsController(canvas);
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        active = false;
        base.gameObject.SetActive(false);
        base.Back();
    }

    public void PreparePopupForZone(int _zone)
    {
        zone = _zone;

        // Shows relics still needed: a target of 10 with 7 held shows 3, and holding more than the
        // target gives a negative number.
        popupDescriptionText.text = (Localization.GetText("map_canvas", 1).Replace("{0}", "" + (RelicMeta.r_relicsToZone[zone - 1].content - RelicSystem.TotalRelics())));

        // Bar width is held over target, for example 7/10 = 0.7; it is not clamped, so it passes 1
        // above the target.
        popupRelicsBar.rectTransform.localScale = new Vector3((float)RelicSystem.TotalRelics() / (float)RelicMeta.r_relicsToZone[zone - 1].content, 1f, 1f);
        popupRelicsBarText.text = RelicSystem.TotalRelics() + "/" + RelicMeta.r_relicsToZone[zone - 1].content;

        popupUnlockNowQty.text = "" + MapController.r_zonePrices[zone - 1].content;
        SetPopupTextColor();
        popupTitle.text = Localization.GetText("zones", zone);
        popupButtonBlink = MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content;
    }

	public void UnlockNowPopup()
    {
		int cost = MapController.r_zonePrices[zone - 1].content;

        if (cost <= GeneralStats.hardCoins.content)
        {
			// Back runs before the state changes, unregistering the coins controller and hiding
			// the popup.
			Back();

			// State 1 marks the zone as newly unlocked; the branch below reads it and resets it to
			// 0 once the boat is launched.
			GeneralStats.zoneMetas[zone].state.SetValue(1);

			GeneralStats.AddHard(-MapController.r_zonePrices[zone - 1].content);

            StaticAnalytics.PaidZone((RelicMeta.Zone)zone, cost);
            StaticAnalytics.UnlockedZone((RelicMeta.Zone)zone);
            Market.UnlockedZone();

			GCenter.CalcPercents(1);

            MelvovexAudio.WEvent("button");

            // With no map open, the zone is prepared in-game here; otherwise the map controller
            // performs the zone switch.
            if (MapController.instance == null) {
                bool boatLaunch = false;
                // First-time setup: the zone's cat is added, cleared of its new flag and equipped
                // in boat slot 0, the boat's dirt clock starts now, and a shoal is spawned. State
                // returns to 0 so this runs once.
                if (GeneralStats.zoneMetas[zone].state.content == 1) {
                    MelvovexAudio.WEvent("open_boat");
                    GeneralStats.zoneMetas[zone].state.SetValue(0);
                    
                    GeneralStats.zoneMetas[zone].zoneCat.AddUnique();
                    GeneralStats.zoneMetas[zone].zoneCat.CleanNew();
                    GeneralStats.zoneMetas[zone].boat.lastDirt.SetValue(Tools.NowSeconds());
                    GeneralStats.zoneMetas[zone].boat.slots[0].catIdPref.SetValue(GeneralStats.zoneMetas[zone].zoneCat.id);
                    GeneralStats.zoneMetas[zone].boat.slots[0].Refresh();
                    GeneralStats.zoneMetas[zone].zoneCat.Equipped();
                    ShoalSystem.NewShoalAtZone(zone, Tools.NowSeconds());

                    boatLaunch = true;
                }
                GameControl.instance.RefreshZone(zone, true);
                Fishing.ingame = false;
                if (boatLaunch) {
                    GameControl.instance.currentZone.StartMiniAnim();
                }
            }
            else
            {
                MapController.instance.ChangeZoneButton(zone);
            }
        }
        else
        {
            // Not enough currency: the store opens and SetPopupTextColor is queued as a store
            // callback, so colour and blinking update after a purchase.
            Market m = GameControl.instance.OpenStore(Market.MarketSource.MoreShells);
            UnityEvent ev = new UnityEvent();
            ev.AddListener(SetPopupTextColor);

            m.callbackList.Add(ev);
        }
    }

    public override void Update()
    {
        // PingPong over twice the elapsed time goes from 0 to 1 and back each second, swinging the
        // scale between 0.9 and 1.1.
        popupUnlockNowButton.transform.localScale = Vector3.one * (popupButtonBlink ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);
        base.Update();
    }

    private void SetPopupTextColor()
    {
        // White when the price is affordable, red when it is not; the blink flag follows the same
        // test.
        popupUnlockNowQty.color = MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content ? Color.white : Color.red;
        popupButtonBlink = MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content;
    }

    void Awake()
    {
        instance = this;

        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }
}
