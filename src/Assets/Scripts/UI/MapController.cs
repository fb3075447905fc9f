/*
 * Drives the zone map. Awake greys out zones past the unlocked count and prepares each zone's UI,
 * Start collects the outline point lists, and Update animates markers and turns a released tap
 * into a zone choice. A tap inside an unlocked zone's outline goes to BuyZone, which either
 * switches zone through ChangeZoneButton or opens the purchase popup for the next locked one.
 * Switching and closing both reset menu state and destroy the map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Belnoren;

public class MapController : Interface
{
    public static MapController instance;

    public Canvas canvas;

    public Material defaultMaterial;
    public Material greyScaleMaterial;

    public Color blockedTint;

    public MapZoneController[] zones;

    public Transform[] zone0;
    public Transform[] zone1;
    public Transform[] zone2;
    public Transform[] zone3;
    public Transform[] zone4;
    public Transform[] zone5;
    public Transform[] zone6;
    public Transform[] zone7;

    List<Transform[]> zonesBoundaries;

    /// <summary>
    /// Default zone prices; Initialize wraps each in a ServerInt keyed zonePrices_ plus its index,
    /// once per run since the array is static.
    /// </summary>
    static int[] zonePrices = new int[] { 5, 10, 25, 50, 75, 100, 150};

    public MapZoneUI[] zoneUIs;

    public static ServerInt[] r_zonePrices;

    public Image patusa;

    void Start()
    {
        Suscribe();

        zonesBoundaries = new List<Transform[]>();
        zonesBoundaries.Add(zone0);
        zonesBoundaries.Add(zone1);
        zonesBoundaries.Add(zone2);
        zonesBoundaries.Add(zone3);
        zonesBoundaries.Add(zone4);
        zonesBoundaries.Add(zone5);
        zonesBoundaries.Add(zone6);
        zonesBoundaries.Add(zone7);

        NewTutorial.mapArrow = false;
    }

    float timer;


    public void Awake()
    {
        instance = this;
        canvas.worldCamera = Camera.main;

        Initialize();

        int zonesUnlocked = GeneralStats.GetZonesUnlocked();
        // Indexes zones by the zoneUIs length, so zones needs at least as many entries.
        for (int i = 0; i < zoneUIs.Length; i++)
        {
            zones[i].SetBlocked(i >= zonesUnlocked);
            zoneUIs[i].PrepareForZone(i);
        }
    }

    public static void Initialize()
    {
        if (r_zonePrices == null)
        {
            r_zonePrices = new ServerInt[zonePrices.Length];
            for (int i = 0; i < zonePrices.Length; i++)
                r_zonePrices[i] = new ServerInt("zonePrices_" + i, zonePrices[i], ServerConfigs.ProviderType.Any);
        }
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > 1)
            timer = 0;

        if (GeneralStats.zoneMetas[1].state.content == 1)
        {
            patusa.enabled = true;
            // Bobs the marker down by up to 75 units and back once per second while zone 1's state
            // is 1.
            patusa.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1) * 75, 0);
        }
        else
        {
            patusa.enabled = false;
        }

        for (int i = 0; i < zoneUIs.Length; i++)
        {
            // Pulses between 0.9 and 1.1 while the zone's upgrade image is active, otherwise stays
            // at 1.
            zoneUIs[i].unlockedUI.transform.localScale = Vector3.one*(zoneUIs[i].upgradeImage.activeSelf ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1)): 1f);
        }

        if (Input.GetMouseButtonUp(0) && !UIController.IsPointerOverUIObject())
        {
            int zonesUnlocked = GeneralStats.GetZonesUnlocked();
            Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            int zoneSelected = -1;
            // Only the first zonesUnlocked outlines are tested; when outlines overlap the last
            // match wins.
            for (int i = 0; i < zonesBoundaries.Count && i < zonesUnlocked; i++)
            {
                bool inside = true;
                for (int j = 0; j < zonesBoundaries[i].Length; j++)
                {
                    // The point is inside a convex outline when it lies left of, or on, every
                    // edge; the modulo closes the loop from the last point to the first.
                    if (Sign(zonesBoundaries[i][j].position, zonesBoundaries[i][(j + 1) % zonesBoundaries[i].Length].position, mouse) < 0)
                        inside = false;
                }
                if (inside)
                    zoneSelected = i;
            }
            if (zoneSelected >= 0)
            {
                BuyZone(zoneSelected);
            }
        }
    }
    /// <summary>
    /// Cross product of p1 - p3 and p2 - p3, positive when p3 is left of the edge p1 to p2, so
    /// outline points must run counter-clockwise; p1 (0,0), p2 (1,0), p3 (0,1) gives 0·(-1) -
    /// 1·(-1) = 1.
    /// </summary>
    private float Sign(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        return (p1.x - p3.x) * (p2.y - p3.y) - (p2.x - p3.x) * (p1.y - p3.y);
    }

    public void ChangeZoneButton(int zone)
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        bool focus = false;
        GeneralStats.currentZone.SetValue(zone, false);
        // State 1 gets one-time setup: reset to 0, the zone cat added, seated in boat slot 0 and
        // equipped, and a shoal spawned; focus then plays the mini animation.
        if (GeneralStats.zoneMetas[zone].state.content == 1)
        {
            MelvovexAudio.WEvent("open_boat", 0, 1, 1);
            GeneralStats.zoneMetas[zone].state.SetValue(0, false);
            GeneralStats.zoneMetas[zone].zoneCat.AddUnique();
            GeneralStats.zoneMetas[zone].zoneCat.CleanNew();
            GeneralStats.zoneMetas[zone].boat.lastDirt.SetValue(Belnoren.Tools.NowSeconds(), false);
            GeneralStats.zoneMetas[zone].boat.slots[0].catIdPref.SetValue(GeneralStats.zoneMetas[zone].zoneCat.id, false);
            GeneralStats.zoneMetas[zone].boat.slots[0].Refresh();
            GeneralStats.zoneMetas[zone].zoneCat.Equipped();
            ShoalSystem.NewShoalAtZone(zone, Tools.NowSeconds());
            focus = true;
        }
        UIController.instance.ForceNoMenu();
        UIController.instance.ClosedMenu();
        GameControl.instance.RefreshZone(zone, false);
        MenuController.menuState = MenuState.Hidden;
        // Unity destroys the object at the end of the frame, so the lines after this still run.
        Destroy(gameObject);
        Fishing.ingame = false;
        if (focus)
            GameControl.instance.currentZone.StartMiniAnim();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        MenuController.menuState = MenuState.Hidden;
        UIController.instance.ClosedMenu();
        base.Back();
        Destroy(gameObject);
    }

    public void BuyZone(int zone)
    {
        // A non-negative state switches straight to the zone; a negative one is offered for sale
        // only when its index equals the unlocked count.
        if (GeneralStats.zoneMetas[zone].state.content >= 0)
        {
            ChangeZoneButton(zone);
        }
        else if(GeneralStats.zoneMetas[zone].state.content < 0 && GeneralStats.GetZonesUnlocked() == zone)
        {
            MapPopup popup = PopupPool.Instance.ReusePopup<MapPopup>();
            popup.PreparePopupForZone(zone);
            // Sorts the popup one above the map canvas so it draws on top.
            popup.ForceSortingOrder(canvas.sortingOrder+1);
        }
    }

    public void ClosePopup()
    {
        Back();
    }

    public void CloseButton()
    {
        Back();
    }
}
