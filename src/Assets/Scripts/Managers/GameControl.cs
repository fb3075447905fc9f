/*
 * Central singleton controller for the fishing scene. It loads the current zone's background and
 * boat prefabs from Resources, seats cats and skins in boat slots, and keeps the boat and zone
 * placed each frame. It also trickles NPC wood and coins over time, pays out offline NPC income,
 * schedules when NPC cats turn sad, and grants unlockable skins behind queued popups. Initialize
 * is the entry point: it clamps the saved zone and builds the zone and boat through RefreshZone
 * and ChangeBoat, then runs CheckUnlocks, CheckMohinos and CheckResourcesNPCs in that order. Most
 * slot methods index the shared boat field, so a boat must already be loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Belnoren;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake, so it is only valid after this component has awoken;
    /// OpenStore also reads the zone through it.
    /// </summary>
    public static GameControl instance;

    #region properties

    /// <summary>
    /// The live Boat instance for the loaded zone, replaced by ChangeBoat; every slot and cat
    /// method below dereferences it without a null check except LateUpdate's last branch.
    /// </summary>
    [HideInInspector]
    public Boat boat; //prefab de barco

    /// <summary>
    /// The instantiated zone prefab; on a zone change the new one is created first and the old one
    /// destroyed afterwards.
    /// </summary>
    [HideInInspector]
    public GameObject background; //prefab de fondo

    /// <summary>
    /// Zone whose background is loaded; RefreshZone compares its index to skip reloading the same
    /// zone. loadedBoatZone is only assigned for unlocked zones, so after a locked zone it still
    /// points at the last unlocked one.
    /// </summary>
    [HideInInspector]
    public ZoneMeta loadedZone;
    [HideInInspector]
    public ZoneMeta loadedBoatZone;
    [HideInInspector]
    public Zone currentZone;

    public Fishing fishing;
    public CraftSmokeFX craftSmoke;

    /// <summary>
    /// Cat seated in slot 0 of the current boat, or null when there is no boat or slot 0 is null;
    /// ChangeBoat uses it to decide whether the rod is shown.
    /// </summary>
    public Cat leadCat
    {
        get
        {
            if (boat != null && boat.slots[0] != null)
            {
                return boat.slots[0].cat;
            }

            return null;
        }
    }

    public BoatSlot mainSlot
    {
        get
        {
            if (boat != null && boat.slots[0] != null)
            {
                return boat.slots[0];
            }
            return null;
        }
    }

    /// <summary>
    /// Prefab handed to SailorPool.Initialize, which must happen before the first ChangeBoat
    /// because ChangeBoat returns cats to that pool.
    /// </summary>
    public GameObject maniquiPrefab;

    /// <summary>
    /// Read at index (month - 1) * 2 plus 0 with reduced filters or 1 without, so each month has
    /// two entries; March with reduced filters reads index 4, without them index 5.
    /// </summary>
    public SkinMeta[] seasonalSkins;
    /// <summary>
    /// Indexed by the currency code given to NotifyFishedNPC: 1 for coins and 2 for wood.
    /// </summary>
    public Sprite[] currencies;
    /// <summary>
    /// One floating notification per NPC slot, indexed by boat slot minus one; a hidden sprite is
    /// parked at (30, 30, 0).
    /// </summary>
    public SpriteRenderer[] npcFishedNotif;
    /// <summary>
    /// Its _Line value is set to the zone's sunkLevel plus 0.2 whenever a zone is built.
    /// </summary>
    public Material sunkenNetMaterial;

    GameObject bottleSlots;
    /// <summary>
    /// Created from Resources on the first zone build and then only reset on later zone changes.
    /// </summary>
    BubblePool bubblePool;
    public GameObject storeMenu;

    float shellTimer = 5f;

    #endregion

    #region main

    public void Awake()
    {
        // When more than one instance awakes, the last one wins.
        instance = this;
    }

    void OnGUI()
    {
        // Runs on every GUI event, which can be several times per frame.
        RelicSystem.GUITool(); //"Importate en build para tool!
    }

    #region focus

    /// <summary>
    /// Time in seconds when focus was last lost; OnApplicationFocus compares the time of regaining
    /// focus against it.
    /// </summary>
    long rTime;
    /// <summary>
    /// Remakes notifications on every focus change once Director is initialized. On regaining
    /// focus, an absence over 150 s goes through Octahedron.CheckUnlocks with CheckUnlocks as
    /// callback, while a shorter one calls CheckUnlocks directly. An absence over 15 minutes (900
    /// s) counts as a new session. While rTime is still 0 the difference equals the current time,
    /// so both thresholds are passed.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(Director.initialized) NotificationsManager.Remake();

        if (focus && Director.initialized)
        {
            if (Tools.NowSeconds() - rTime > 150)
            {
                Octahedron.CheckUnlocks(CheckUnlocks);
            }
            else
            {
                CheckUnlocks();
            }

            if (Tools.NowSeconds() - rTime > 15 * 60)
            {
                GeneralStats.sessionCount.Add(1);
            }
        }
        else
        {
            rTime = Tools.NowSeconds();
        }
    }

    /// <summary>
    /// Grants reward skins whose state is still 0 once their condition holds. Each block calls
    /// AddUnique, then tells the player in one of three ways: if the closet page is open it
    /// refreshes it and raises a ClosetPager flag; else if the options board is active it raises an
    /// OptionsBoard flag; else it queues a SkinPopup. Repeated calls re-enter a block only while
    /// that skin's state stays 0.
    /// </summary>
    public void CheckUnlocks()
    {
        if (GeneralStats.wasFacebookLiked.content && GeneralStats.idSkins[170].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[170];
            skin.AddUnique();
            if(ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.facebookFlag = true;
            }
            else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf)
            {
                OptionsBoard.facebookFlag = true;
            }
            else
            {
                UIController.instance.queue.Add(delegate {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                });
            }
        }

        if (GeneralStats.wasTwitterLiked.content && GeneralStats.idSkins[169].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[169];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.twitterFlag = true;
            }
            else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf)
            {
                OptionsBoard.twitterFlag = true;
            }
            else
            {
                UIController.instance.queue.Add(delegate {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                });
            }
        }

        if (GeneralStats.wasYoutubeLiked.content && GeneralStats.idSkins[173].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[173];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.youtubeFlag = true;
            }
            else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf)
            {
                OptionsBoard.youtubeFlag = true;
            }
            else
            {
                UIController.instance.queue.Add(delegate {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                });
            }
        }

        if (GeneralStats.wasInstagramLiked.content && GeneralStats.idSkins[168].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[168];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.instagramFlag = true;
            }
            else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf)
            {
                OptionsBoard.instagramFlag = true;
            }
            else
            {
                UIController.instance.queue.Add(delegate {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                });
            }
        }

        // This skin needs no social flag, only a gc_id of at least four characters. Outside the
        // closet it calls CleanNew instead of showing any popup.
        if (GeneralStats.idSkins[171].state.content == 0 && !string.IsNullOrEmpty(Octahedron.gc_id.content) && Octahedron.gc_id.content.Length >= 4)
        {
            SkinMeta skin = GeneralStats.idSkins[171];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.cloudFlag = true;
            }
            else
            {
                skin.CleanNew();
            }
        }

        // Install-flag skin: the popup is shown only from the second session on (sessionCount >=
        // 2); in the first session CleanNew is called instead.
        if (GeneralStats.wasHopInstalled.content && GeneralStats.idSkins[73].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[73];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.hopFlag = true;
            }
            else if (GeneralStats.sessionCount.content >= 2)
            {
                // If the social popup for this same offer is open, the skin popup is inserted at
                // the front of the queue before that popup closes, so it comes next rather than
                // after earlier queued items.
                if(SocialCatPopup.instance != null && SocialCatPopup.instance.gameObject.activeSelf && SocialCatPopup.instance.actual == SocialCatPopup.PopupType.Hop)
                { 
                    UIController.instance.queue.Insert(0,delegate
                    {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                    });
                    SocialCatPopup.instance.Close();
                }
                else
                {
                    UIController.instance.queue.Add(delegate
                    {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                    });
                }
            }
            else
            {
                skin.CleanNew();
            }
        }

        if (GeneralStats.wasKawaiiInstalled.content && GeneralStats.idSkins[183].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[183];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.kawaiiFlag = true;
            }
            else if (GeneralStats.sessionCount.content >= 2)
            {
                if (SocialCatPopup.instance != null && SocialCatPopup.instance.gameObject.activeSelf && SocialCatPopup.instance.actual == SocialCatPopup.PopupType.Kawaii)
                {
                    // The analytics event is sent only when kawaiiKitchenPopupState is 1; its name
                    // ends in A for panel 0 and B for any other panel.
                    if(GeneralStats.kawaiiKitchenPopupState.content == 1)
                    {
                        StaticAnalytics_GameAnalytics.SendGameAnalytics("SCPopup:Descargado" + (GeneralStats.kawaiiKitchenPopupPanel.content == 0 ? "A" : "B"), GeneralStats.kawaiiKitchenPopupShowed.content);
                    }
                    UIController.instance.queue.Insert(0,delegate
                    {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                    });
                    SocialCatPopup.instance.Close();
                }
                else
                {
                    UIController.instance.queue.Add(delegate
                    {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                    });
                }
            }
            else
            {
                skin.CleanNew();
            }
        }

        if (GeneralStats.wasRateMade.content && GeneralStats.idSkins[172].state.content == 0)
        {
            SkinMeta skin = GeneralStats.idSkins[172];
            skin.AddUnique();
            if (ClosetPager.instance != null && ClosetPager.instance.usedPageFillerCloset != null)
            {
                ClosetPager.instance.usedPageFillerCloset.UpdatePage();
                ClosetPager.rateFlag = true;
            }
            else if (OptionsBoard.instance != null && OptionsBoard.instance.gameObject.activeSelf)
            {
                OptionsBoard.rateFlag = true;
            }
            else
            {
                UIController.instance.queue.Add(delegate {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, true, true, false);
                });
            }
        }

        // Checks eight zones and grants each zone's relic skin when RelicsLeftZone returns false
        // and the skin is still locked.
        for (int i = 0; i < 8; i++)
        {
            if(!RelicSystem.RelicsLeftZone(i) && GeneralStats.zoneMetas[i].relicSkin.IsLocked())
            {
                // A per-iteration copy for the delegate; the loop variable i is shared across
                // iterations, so a captured i would read 8 when the queued popup runs.
                int zoneIndex = i;
                GeneralStats.zoneMetas[i].relicSkin.AddUnique();
                UIController.instance.queue.Add(delegate {
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.zoneMetas[zoneIndex].relicSkin, true, true, false, false, false, false, true, 2, zoneIndex);
                });
            }
        }
    }

    #endregion

    /// <summary>
    /// The three branches, in priority order: an open editor with a positive editOffset lifts the
    /// boat and zone; a full-screen menu moves the boat away; otherwise both are reset to the
    /// origin unless a chest prize or an animation, fade, intro or pre-game state is active, in
    /// which case they are left where they are.
    /// </summary>
    void LateUpdate()
    {
        if((EditorController.instance != null || CatEditorController.instance != null || SkinEditorController.instance != null) && boat.editOffset > 0.0f)
        {
            float offset = 0.0f;
            if (EditorController.instance != null)
            {
                offset = EditorController.instance.container.position.y;
            }
            else if (CatEditorController.instance != null)
            {
                offset = CatEditorController.instance.container.position.y;
            }
            else if (SkinEditorController.instance != null)
            {
                offset = SkinEditorController.instance.container.position.y;
            }
            
            // The lift is editOffset plus the editor container's y, clamped to 0–20; editOffset 3
            // with container y -5 gives 0, and with y 2 gives 5.
            float desOffAux = Mathf.Clamp(boat.editOffset + offset, 0.0f, 20.0f);
            boat.transform.position = Vector3.up * desOffAux;
            currentZone.transform.position = Vector3.up * desOffAux;
        }
        else if (UIController.uiState == UIState.MenuFullScreen)
        {
            // Moves only the boat, to (50, 50, 50); the zone keeps its position.
            boat.transform.position = Vector3.one * 50.0f;
        }
        else
        {
            if(!UIController.chestPrize && UIController.uiState != UIState.Animation && UIController.uiState != UIState.AnimationStatic && 
                UIController.uiState != UIState.Fade && UIController.uiState != UIState.IntroFX && UIController.uiState != UIState.PreGame)
            {
                if(boat != null) boat.transform.position = Vector3.zero;
                currentZone.transform.position = Vector3.zero;
            }
        }
    }


    #region Mohino en NPCs

    /// <summary>
    /// Kept as fields and cleared at the start of each CheckMohinos call, so every call reuses the
    /// same two lists.
    /// </summary>
    private List<SlotMeta> posibleSlotsAux;
    private List<SlotMeta> sickedSlotsAux;

    /// <summary>
    /// Schedules when NPC cats in slots 1 and up of unlocked zones turn sad. Relic slots are forced
    /// Happy with no schedule. Occupied slots due within 8 days 16 hours (748800 s) keep their
    /// schedule. Occupied slots due later are cleared and rescheduled, together with unscheduled
    /// occupied slots. At most three slots get a random sad state; the rest get Bored.
    /// </summary>
    public void CheckMohinos()
    {
        int sickCount = 0;
        // Starts at now and becomes the latest kept schedule, so new schedules are chained after
        // every existing one.
        long sickTime = Tools.NowSeconds();

        if (posibleSlotsAux == null)
        {
            posibleSlotsAux = new List<SlotMeta>();
            sickedSlotsAux = new List<SlotMeta>();
        }

        posibleSlotsAux.Clear();
        sickedSlotsAux.Clear();

        for (int i = 0; i < GeneralStats.GetZonesUnlocked(); i++)
        {
            for (int j = 1; j < GeneralStats.zoneMetas[i].boat.slots.Length; j++)
            {
                bool hadRelic = GeneralStats.zoneMetas[i].boat.slots[j].hasRelic;

                if (hadRelic)
                {
                    GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.SetValue(-1);
                    GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.SetValue((int)SlotMeta.SlotState.Unknown);
                    GeneralStats.zoneMetas[i].boat.slots[j].state.SetValue((int)SlotMeta.SlotState.Happy);
                }

                // A slot is kept when it is occupied, scheduled (value > 0) and due less than
                // 748800 s from now, which includes times already in the past.
                if (GeneralStats.zoneMetas[i].boat.slots[j].getState != (int)SlotMeta.SlotState.Free && GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content > 0 && (GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content - Tools.NowSeconds()) < (8 * 24 * 60 * 60 + 16 * 60 * 60))
                {
                    // States 4, 5 and 6, current or pending, are counted toward the limit of three
                    // sick cats.
                    if (GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.content == 4 || GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.content == 6 || GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.content == 5
                        || GeneralStats.zoneMetas[i].boat.slots[j].state.content == 4 || GeneralStats.zoneMetas[i].boat.slots[j].state.content == 6 || GeneralStats.zoneMetas[i].boat.slots[j].state.content == 5)
                    {
                        sickCount++;
                    }
                    else if (GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.content < 0)
                    {
                        GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.SetValue((int)SlotMeta.SlotState.Bored);
                    }

                    sickedSlotsAux.Add(GeneralStats.zoneMetas[i].boat.slots[j]);
                    sickTime = sickTime > GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content ? sickTime : GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content;
                }
                else if (GeneralStats.zoneMetas[i].boat.slots[j].getState != (int)SlotMeta.SlotState.Free && GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content > 0)
                {
                    GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.SetValue(-1);
                    GeneralStats.zoneMetas[i].boat.slots[j].nextSickStatePref.SetValue((int)SlotMeta.SlotState.Unknown);

                    if(!hadRelic) posibleSlotsAux.Add(GeneralStats.zoneMetas[i].boat.slots[j]);
                }
                else if (GeneralStats.zoneMetas[i].boat.slots[j].getState != (int)SlotMeta.SlotState.Free && !hadRelic)
                {
                    posibleSlotsAux.Add(GeneralStats.zoneMetas[i].boat.slots[j]);
                }
            }
        }

        // Ascending by scheduled time, so the earliest pending slots claim the remaining sad-state
        // places first.
        sickedSlotsAux.Sort(delegate (SlotMeta x, SlotMeta y) {
            if (x.nextSickPref.content == y.nextSickPref.content) return 0;
            else if (x.nextSickPref.content < y.nextSickPref.content) return -1;
            else return 1;
        });

        if (sickCount < 3)
        {
            foreach (var mohino in sickedSlotsAux)
            {
                // Only slots still in the future and not already pending 4, 5 or 6 are given a
                // random Bored, Dirty or Hungry state; past-due ones keep theirs.
                if (sickCount < 3 && mohino.nextSickPref.content > Tools.NowSeconds()
                    && mohino.nextSickStatePref.content != 4 && mohino.nextSickStatePref.content != 6 && mohino.nextSickStatePref.content != 5)
                {
                    SlotMeta.SlotState[] sad = { SlotMeta.SlotState.Bored, SlotMeta.SlotState.Dirty, SlotMeta.SlotState.Hungry };
                    int sadState = UnityEngine.Random.Range(0, sad.Length);

                    mohino.nextSickStatePref.SetValue((int)sad[sadState]);
                    sickCount++;
                }
            }
        }

        // Picks the remaining slots in random order and spaces them by mohino_delay. With no
        // existing schedules, start time T and three slots, they get T+D, T+2D and T+3D. If one
        // cat already counts as sick, the first two picked get a random sad state and the third
        // gets Bored.
        while (posibleSlotsAux.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, posibleSlotsAux.Count);
            posibleSlotsAux[index].nextSickPref.SetValue(sickTime + GeneralStats.mohino_delay.content);
            sickTime += GeneralStats.mohino_delay.content;

            if (sickCount < 3)
            {
                SlotMeta.SlotState[] sad = { SlotMeta.SlotState.Bored, SlotMeta.SlotState.Dirty, SlotMeta.SlotState.Hungry };
                int sadState = UnityEngine.Random.Range(0, sad.Length);

                posibleSlotsAux[index].nextSickStatePref.SetValue((int)sad[sadState]);
                sickCount++;
            }
            else
            {
                posibleSlotsAux[index].nextSickStatePref.SetValue((int)SlotMeta.SlotState.Bored);
            }

            posibleSlotsAux.RemoveAt(index);
        }
    }
    #endregion

    #region npc

    /// <summary>
    /// A permutation of 0–23 where value / 3 is the zone and 1 + value % 3 the NPC slot; 16 maps to
    /// zone 5, slot 2, and 7 to zone 2, slot 2.
    /// </summary>
    int[] slotOrder = { 16,7,19,6,0,15,22,4,21,5,1,13,12,11,23,10,9,17,14,20,18,2,3,8 };
    /// <summary>
    /// Position in slotOrder, wrapping after the last of the 24 entries.
    /// </summary>
    int npcCounter;

    float npcTimer;

    /// <summary>
    /// Visits one NPC slot per call in slotOrder sequence, across every zone whether loaded or not.
    /// A Happy cat yields one wood when a random value falls below wood_npc / (wood_npc +
    /// coins_npc), otherwise one coin. The floating notice is shown only for the zone on screen.
    /// lastUpdateNPC is stamped on every call, so offline income later counts only from the last
    /// tick.
    /// </summary>
    void CheckNextNPC()
    {
        int slotIndex = slotOrder[npcCounter];
        int zoneToCheck = slotIndex / 3;
        int zoneSlot = 1 + (slotIndex % 3);

        if (GeneralStats.allBoats[zoneToCheck].slots[zoneSlot].getState == (int)SlotMeta.SlotState.Happy)
        {
            if (UnityEngine.Random.value < (GeneralStats.wood_npc.content / (GeneralStats.wood_npc.content + GeneralStats.coins_npc.content)))
            {
                GeneralStats.AddWood(1);

                if (zoneToCheck == GeneralStats.currentZone.content)
                {
                    NotifyFishedNPC(zoneSlot, 2);
                }
            }
            else
            {
                GeneralStats.AddCoins(1);

                if (zoneToCheck == GeneralStats.currentZone.content)
                {
                    NotifyFishedNPC(zoneSlot, 1);
                }
            }
        }

        GeneralStats.lastUpdateNPC.SetValue(Belnoren.Tools.NowSeconds());
        npcCounter = (npcCounter + 1) % slotOrder.Length;
    }

    #endregion

    /// <summary>
    /// Per-frame loop: shoal timing outside a fishing round, sailor pool, server checks in Menu
    /// state, NPC income, music volume easing, notifications and the NPC notice sprites.
    /// </summary>
    public void Update()
    {
        if (!Fishing.ingame)
        {
            ShoalSystem.CheckTime();
        }

        SailorPool.Update();

        #region manejo de manager de efectos y octahedron
        if (UIController.uiState == UIState.Menu)
        {
            Octahedron.Check(false);
            ServerConfigs.TryConnect();
        }

        #endregion

        #region npc
        npcTimer += Time.deltaTime;
        // The tick interval is one day divided by the daily yield, then by the 24 slots. With wood
        // and coins summing to 48, each tick comes every 75 s, so each slot is visited every 1800
        // s, which is 48 times a day. The timer resets to 0, so any excess over the interval is
        // dropped.
        if (npcTimer > (86400f / (GeneralStats.coins_npc.content + GeneralStats.wood_npc.content)) / slotOrder.Length)
        {
            CheckNextNPC();
            npcTimer = 0.0f;
        }
        #endregion
        
        // Eases toward 1 when the music option is on and no video or interstitial ad is playing,
        // otherwise toward 0, at a rate of 2.5 per second.
        MelvovexAudio.musicVolume = Mathf.Lerp(MelvovexAudio.musicVolume, (Options.music.content && !Publi.onVideo && !Publi.onInterstitial) ? 1f : 0f, Time.deltaTime * 2.5f);

        NotificationsManager.Update(Time.deltaTime);

        for (int i = 0; i < timerNotifNPC.Length; i++)
        {
            if(timerNotifNPC[i] > 0.0f)
            {
                // Drifts toward its target while the notice is live; during animation, intro or
                // pre-game states it is parked at (30, 30, 0) instead, though its timer still runs
                // down.
                npcFishedNotif[i].transform.position = (UIController.uiState != UIState.Animation && UIController.uiState != UIState.AnimationStatic && UIController.uiState != UIState.IntroFX && UIController.uiState != UIState.PreGame) ?
                    Vector3.Lerp(npcFishedNotif[i].transform.position, npcNotifTarget[i], Time.deltaTime * 2.0f) : new Vector3(30.0f, 30.0f, 0.0f);

                timerNotifNPC[i] -= Time.deltaTime;
                if (timerNotifNPC[i] <= 0.0f)
                {
                    npcFishedNotif[i].transform.position = new Vector3(30.0f, 30.0f, 0.0f);
                }
            }
        }
    }

    #region FX del NPC
    /// <summary>
    /// One timer and one target per NPC slot, matching npcFishedNotif; a timer at or below 0 means
    /// the notice is hidden.
    /// </summary>
    float[] timerNotifNPC = new float[3];
    Vector3[] npcNotifTarget = new Vector3[3];
    /// <summary>
    /// Cancels all live NPC notices; a timer of -1 makes Update skip them until NotifyFishedNPC
    /// sets a new one.
    /// </summary>
    private void FinishCoinAnims()
    {
        for (int i = 0; i < timerNotifNPC.Length; i++)
        {
            timerNotifNPC[i] = -1.0f;
            npcFishedNotif[i].transform.position = new Vector3(30.0f, 30.0f, 0.0f);
        }
    }
    /// <summary>
    /// slotIndex is a boat slot from 1 up, mapped to notice index slotIndex - 1. Out-of-range
    /// indexes and animation, intro or pre-game states are silently ignored. The sprite starts 0.5
    /// above the slot, drifts to 2 above it for 1.5 s, and sorts three orders above the slot.
    /// </summary>
    public void NotifyFishedNPC(int slotIndex, int currency)
    {
        if(UIController.uiState != UIState.Animation && UIController.uiState != UIState.AnimationStatic && UIController.uiState != UIState.IntroFX && UIController.uiState != UIState.PreGame && 
            slotIndex > 0 && slotIndex < boat.slots.Length && (slotIndex-1)>=0 && (slotIndex - 1) < npcFishedNotif.Length && (slotIndex - 1) < npcNotifTarget.Length)
        {
            BoatSlot aux = boat.slots[slotIndex];

            timerNotifNPC[slotIndex - 1] = 1.5f;
            npcFishedNotif[slotIndex - 1].sprite = currencies[currency];
            npcFishedNotif[slotIndex - 1].sortingOrder = aux.renderOrder + 3;
            npcFishedNotif[slotIndex - 1].transform.position = aux.transform.position + new Vector3(0.0f, 0.5f, 0.0f);
            npcNotifTarget[slotIndex - 1] = aux.transform.position + new Vector3(0.0f, 2.0f, 0.0f);

            // The cat shows Surprise for 2 unless the player is focused on this very cat in a HUD
            // status other than main.
            if (!UIController.instance.focused || CatUIController.instance.actualCat != aux.cat || CatUIController.instance.status == CatUIController.CatHUDStatus.main)
            {
                aux.cat.StartExpression(Cat.CatExpressions.Surprise, 2);
            }
        }
    }
    #endregion

    #region criticars metodos

    /// <summary>
    /// The order matters here. SailorPool is set up before RefreshZone so ChangeBoat can return
    /// cats to it. The saved zone is clamped to the last unlocked one, so 3 unlocked with 5 saved
    /// becomes 2. CheckResourcesNPCs then reads the sick times CheckMohinos has just written.
    /// </summary>
    public void Initialize()
    {
        GeneralStats.tutorialPhase.SetValue((int)Tutorial.TutorialPhases.Done);

        SailorPool.Initialize(transform, maniquiPrefab);

        if (GeneralStats.currentZone.content >= GeneralStats.GetZonesUnlocked())
        {
            GeneralStats.currentZone.SetValue(GeneralStats.GetZonesUnlocked() - 1);
        }

        RefreshZone(GeneralStats.currentZone.content);

        BottleSlots.instance.Initialize();

        // Each completed Octahedron action drops the cloud-check veil if one is up and reruns
        // CheckUnlocks.
        Octahedron.actionEnd += (success) =>
        {
            if (CatPopup.checkingCloud)
            {
                CatPopup.checkingCloud = false;
                Veil.instance.DisableVeil();
            }
            CheckUnlocks();
        };

        GeneralStats.sessionCount.Add(1);

        CheckUnlocks();

        // Pays the shared-coin reward once: the flag is cleared before one hard currency is added
        // and its popup queued.
        if (GeneralStats.sharedCoin.content)
        {
            GeneralStats.sharedCoin.SetValue(false);
            GeneralStats.AddHard(1);

            UIController.instance.queue.Add(delegate {
                MelvovexAudio.WEvent("popup");
                PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(1, false, false);
            });
        }

        SpecialEventPopup.NewMonth();
        Debug.Log(GeneralStats.openedBottles.content >= (GraphicManager.ReducedFilters ? SpecialEventPopup.minBottlesEvent_lowq : SpecialEventPopup.minBottlesEvent_original));
        Debug.Log(Tools.NowDays() != GeneralStats.lastSessionDaySpecialEvent.content);
        Debug.Log(seasonalSkins[(DateTime.Now.Month - 1)*2+ (GraphicManager.ReducedFilters ? 0 : 1)].state.content == 0);
        // The monthly event popup is queued only when all of these hold: enough bottles have been
        // opened for the current quality level; the event was not already counted today; this
        // month's seasonal skin has an absolute state below 4; and progression has not reached the
        // prize count.
        if (GeneralStats.openedBottles.content >= (GraphicManager.ReducedFilters ? SpecialEventPopup.minBottlesEvent_lowq : SpecialEventPopup.minBottlesEvent_original) && Tools.NowDays() != GeneralStats.lastSessionDaySpecialEvent.content)
        {
            if(Mathf.Abs(seasonalSkins[(DateTime.Now.Month - 1) * 2 + (GraphicManager.ReducedFilters ? 0 : 1)].state.content) < 4)
            {
                if (GeneralStats.specialEventProgression.content < (GraphicManager.ReducedFilters ? SpecialEventPopup.prizesQty_lowq.Length : SpecialEventPopup.prizesQty_original.Length))
                {
                    UIController.instance.queue.Add(delegate {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SpecialEventPopup>().Initialize();
                    });
                }
            }
        }

        CheckMohinos();

        CheckResourcesNPCs();
    }

    /// <summary>
    /// Pays NPC income for time spent away. For each occupied NPC slot whose nextSickPref is after
    /// lastUpdateNPC, it sums the seconds since that update during which the cat was still fine: up
    /// to now if the sick time is still ahead, otherwise up to the sick time. An unset
    /// lastUpdateNPC (negative) is first seeded with now, which yields nothing.
    /// </summary>
    private void CheckResourcesNPCs()
    {
        if (GeneralStats.lastUpdateNPC.content < 0)
        {
            GeneralStats.lastUpdateNPC.SetValue(Tools.NowSeconds());
        }

        long secPassed = Tools.NowSeconds() - GeneralStats.lastUpdateNPC.content;

        if (secPassed > 0)
        {
            long sickSecPassed = 0;

            for (int i = 0; i < GeneralStats.GetZonesUnlocked(); i++)
            {
                for (int j = 1; j < GeneralStats.zoneMetas[i].boat.slots.Length; j++)
                {
                    //Verificar si el gato estaba bien y contar el tiempo válido
                    if (GeneralStats.zoneMetas[i].boat.slots[j].getState != (int)SlotMeta.SlotState.Free && GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content > 0 && GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content > GeneralStats.lastUpdateNPC.content)
                    {
                        if (GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content > Tools.NowSeconds())
                        {
                            sickSecPassed += Tools.NowSeconds() - GeneralStats.lastUpdateNPC.content;
                        }
                        else
                        {
                            sickSecPassed += GeneralStats.zoneMetas[i].boat.slots[j].nextSickPref.content - GeneralStats.lastUpdateNPC.content;
                        }
                    }
                }
            }

            // Productive seconds become resources at the daily rate; two cats productive for 43200
            // s each at 48 a day give 86400 / 1800 = 48.
            int timeResources = Mathf.RoundToInt((float)sickSecPassed / (86400f / (GeneralStats.wood_npc.content + GeneralStats.coins_npc.content)));

            // A random 0–10% slice is taken out, floored: 7.3% of 48 floors to 3, leaving 45. The
            // rest is split by the wood share, with wood floored and the remainder going to coins.
            // The slice then goes wholly to wood or wholly to coins on a coin flip.
            int randomTime = Mathf.FloorToInt((UnityEngine.Random.Range(0f, 10f) / 100f) * timeResources);
            timeResources -= randomTime;

            int totalWood = Mathf.FloorToInt((GeneralStats.wood_npc.content / (GeneralStats.wood_npc.content + GeneralStats.coins_npc.content)) * timeResources);
            int totalCoins = timeResources - totalWood;

            if (UnityEngine.Random.value < .5f)
            {
                totalWood += randomTime;
            }
            else
            {
                totalCoins += randomTime;
            }

            GeneralStats.AddWood(totalWood);
            GeneralStats.AddCoins(totalCoins);

            if (totalWood > 0 || totalCoins > 0)
            {
                // The popup is inserted at the front of the queue only when the absence exceeds
                // r_minResourcesTime; the resources are added either way.
                if (Tools.NowSeconds() - GeneralStats.lastUpdateNPC.content > GeneralStats.r_minResourcesTime.content)
                {
                    UIController.instance.queue.Insert(0, delegate {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<ResourcesPopup>().PrepareFor(totalCoins, totalWood, ResourcesPopup.RewardLocation.Code);
                    });
                }

                // Advanced only when something was earned, so short absences that round to zero
                // keep accumulating toward the next call.
                GeneralStats.lastUpdateNPC.SetValue(Tools.NowSeconds());
            }
        }
    }

    /// <summary>
    /// Builds a zone with no boat, used for locked zones. ChangeBoat(null, -1) returns the seated
    /// cats and destroys the current boat without creating another. Unlike the unlocked branch of
    /// RefreshZone, it leaves loadedBoatZone and the sleeping list alone.
    /// </summary>
    private void ChangeScenario(int _newZone)
    {
        Fishing.instance.LoadZone();

        UIController.instance.boatConfetti.Stop();
        UIController.instance.boatConfetti.Clear();

        loadedZone = GeneralStats.zoneMetas[_newZone];

        if (bubblePool == null)
        {
            bubblePool = GameObject.Instantiate(Resources.Load("Proto/BubblePool") as GameObject).GetComponent<BubblePool>();
        }

        bubblePool.ResetPool();

        GameObject tmpBackground = background;
        // Prefab path is "Zones/" plus the zone meta's name; the old background is destroyed only
        // after the new one exists.
        background = GameObject.Instantiate(Resources.Load("Zones/" + loadedZone.name) as GameObject);
        this.currentZone = background.GetComponent<Zone>();
        background.transform.position = Vector3.zero;
        if (tmpBackground != null)
        {
            GameObject.Destroy(tmpBackground);
        }

        ChangeBoat(null, -1);
        sunkenNetMaterial.SetFloat("_Line", currentZone.sunkLevel + 0.2f);
        fishing.ShowMain();

        BottleSystem.instance.ZoneChanged();
        FinishCoinAnims();
        UIController.instance.RefreshMenuNotifications();
    }

    /// <summary>
    /// Does nothing when the requested zone is already loaded, unless _force is set. A locked zone
    /// (state below 0) switches the UI to LockedZone and builds a boatless scenario. An unlocked
    /// zone hides the veil, rebuilds the background, loads that zone's boat at its equipped state,
    /// and refreshes the HUD only while in Menu state.
    /// </summary>
    public void RefreshZone(int _newZone, bool _force = false)
    {
        #region control
        if (loadedZone == null || loadedZone.index != _newZone || _force)
        {
            Fishing.hasFishedInThisZone = false;

            BubbleNotificationManager.instance.ChangedZone();

            int zoneAux = _newZone;
            if (GeneralStats.zoneMetas[zoneAux].state.content < 0)
            {
                UIController.uiState = UIState.LockedZone;
                // The veil is prepared from the saved current zone, not from _newZone.
                UIController.instance.lockedVeil.PrepareFor(GeneralStats.currentZone.content);

                ChangeScenario(zoneAux);
                Fishing.instance.SetShoalsScenario();
                return;
            }
            else
            {
                Fishing.instance.LoadZone();

                if (UIController.instance.lockedVeil.gameObject.activeSelf)
                {
                    UIController.instance.lockedVeil.gameObject.SetActive(false);
                }

                CatExpressionsCentral.instance.sleeping.Clear();

                UIController.instance.boatConfetti.Stop();
                UIController.instance.boatConfetti.Clear();

                loadedZone = GeneralStats.zoneMetas[zoneAux];

                if (bubblePool == null)
                {
                    bubblePool = GameObject.Instantiate(Resources.Load("Proto/BubblePool") as GameObject).GetComponent<BubblePool>();
                }

                bubblePool.ResetPool();

                GameObject tmpBackground = background;
                background = GameObject.Instantiate(Resources.Load("Zones/" + loadedZone.name) as GameObject);
                this.currentZone = background.GetComponent<Zone>();

                background.transform.position = Vector3.zero;

                sunkenNetMaterial.SetFloat("_Line", currentZone.sunkLevel + 0.2f);

                loadedBoatZone = loadedZone;
                BoatMeta meta = loadedBoatZone.boat;

                ChangeBoat(meta, meta.equipedState.content);

                if (tmpBackground != null)
                {
                    GameObject.Destroy(tmpBackground);
                }

                if (UIController.instance != null && UIController.uiState == UIState.Menu)
                {
                    UIController.instance.coinsController.Initialize();
                    UIController.instance.RefreshTopHUD();
                }

                fishing.ShowMain();

                BottleSystem.instance.ZoneChanged();
                FinishCoinAnims();
                UIController.instance.RefreshMenuNotifications();
            }
            #endregion
        }
    }

    /// <summary>
    /// Scatters dirt on the equipped boat level. Dirt due is elapsed time since lastDirt divided by
    /// r_timeBetweenDirt, capped at r_maxBoatDirt. A negative spritesIndex marks an empty spot; any
    /// other value counts toward the existing total, and additions stop at the cap. With a cap of
    /// 5, two existing and four due, three are added.
    /// </summary>
    private void AddDirt(BoatMeta boatMeta, Boat boat)
    {
        int dirtQty = Mathf.Min((int)((Tools.NowSeconds() - boatMeta.lastDirt.content) / GeneralStats.r_timeBetweenDirt.content), GeneralStats.r_maxBoatDirt.content);
        if (dirtQty > 0)
        {
            // Reset to now whenever at least one is due, even when no free spot takes it, so the
            // partial interval is discarded; while nothing is due the time keeps accumulating.
            boatMeta.lastDirt.SetValue(Tools.NowSeconds());
        }

        List<System.Tuple<int, int>> possibleIndexes = new List<System.Tuple<int, int>>();
        int clearQty = 0;

        // The equipedState bound check skips the scan entirely when the equipped level index is
        // out of range, leaving no spots to fill.
        for (int i = 0; boatMeta.equipedState.content < boatMeta.boatLevels.Length && i < boatMeta.boatLevels[boatMeta.equipedState.content].categories.Length; i++)
        {
            for (int k = 0; k < boatMeta.boatLevels[boatMeta.equipedState.content].categories[i].spritesIndex.Length; k++)
            {
                if (boatMeta.boatLevels[boatMeta.equipedState.content].categories[i].spritesIndex[k].content < 0)
                {
                    possibleIndexes.Add(new System.Tuple<int, int>(i, k));
                }
                else
                {
                    clearQty++;
                }
            }
        }

        dirtQty = Mathf.Clamp(dirtQty, 0, GeneralStats.r_maxBoatDirt.content - clearQty);

        while (dirtQty > 0 && possibleIndexes.Count > 0)
        {
            int chosenIndex = UnityEngine.Random.Range(0, possibleIndexes.Count);
            // The sprite count comes from the instantiated boat's category images, while the
            // choice is saved into the meta. Rotation is a whole number from 0 to 359.
            int spriteSelection = UnityEngine.Random.Range(0, boat.categories[possibleIndexes[chosenIndex].Item1].img.Length);
            boatMeta.boatLevels[boatMeta.equipedState.content].categories[possibleIndexes[chosenIndex].Item1].spritesIndex[possibleIndexes[chosenIndex].Item2].SetValue(spriteSelection);
            boatMeta.boatLevels[boatMeta.equipedState.content].categories[possibleIndexes[chosenIndex].Item1].spritesRotation[possibleIndexes[chosenIndex].Item2].SetValue(UnityEngine.Random.Range(0, 360));

            possibleIndexes.RemoveAt(chosenIndex);
            dirtQty--;
        }
    }

    /// <summary>
    /// Replaces the boat. It hides the rod and resets bubbles, returns each seated cat to
    /// SailorPool and clears its slot before destroying the old boat object. A null _meta leaves no
    /// new boat. Otherwise it loads "Boats/" plus BoatFileName(_state), writes dirt into _meta
    /// before boat.Initialize(_meta), and then shows the rod only if a lead cat is seated.
    /// </summary>
    public void ChangeBoat(BoatMeta _meta, int _state)
    {
        fishing.HideRod();
        BubblePool.instance.ResetPool();

        if (boat != null)
        {
            foreach (var slot in boat.slots)
            {
                if (slot.cat != null)
                {
                    SailorPool.ReturnCat(slot.cat);
                    slot.cat = null;
                }
            }   
            GameObject.Destroy(boat.gameObject);
        }

        if (_meta != null)
        {
            boat = GameObject.Instantiate(Resources.Load("Boats/" + _meta.BoatFileName(_state)) as GameObject).GetComponent<Boat>();

            AddDirt(_meta, boat);

            boat.transform.position = Vector3.zero;
            boat.Initialize(_meta);
            boat.Refresh();
        }

        if (leadCat != null)
        {
            fishing.GrabRod();
        }
        else
        {
            fishing.HideRod();
        }
    }

    /// <summary>
    /// Seats a cat for good. An occupied slot's old cat is removed with DeleteCat(true), and the
    /// skin it returns is put on the new cat. The slot is then saved and the next relic cat
    /// recomputed.
    /// </summary>
    public void SetCat(Cat _cat, int _slotIndex)
    {
        Skin oldSkin = null;
        if (boat.slots[_slotIndex].cat != null)
        {
            oldSkin = boat.slots[_slotIndex].DeleteCat(true);
        }

        boat.slots[_slotIndex].SetupCat(_cat);
        _cat.meta.Equipped();

        if (oldSkin != null)
        {
            _cat.SetupSkin(oldSkin, boat.slots[_slotIndex]);
        }

        boat.slots[_slotIndex].SaveSailor();

        RelicSystem.RefreshNextRelicCat();
    }

    /// <summary>
    /// Preview only: the cat is placed at the slot without SetupCat, the seated cat is hidden, and
    /// its skin is moved onto the preview cat. CancelCatPreview restores the seated cat.
    /// </summary>
    public void SetCatPreview(Cat _cat, int _slotIndex)
    {
        boat.slots[_slotIndex].SettleCatTransform(_cat);

        if (boat.slots[_slotIndex].cat != null)
        {
            boat.slots[_slotIndex].HideCat();

            if (boat.slots[_slotIndex].cat.skin != null)
            {
                boat.slots[_slotIndex].cat.skin.SetupCat(_cat);
            }
        }
    }

    /// <summary>
    /// Both cats are read before either is moved, so each preview lands in the other's slot; empty
    /// slots are skipped by SwapCatPreview.
    /// </summary>
    public void SwapCatsPreview(int i, int j)
    {
        SwapCatPreview(boat.slots[i].cat, j);
        SwapCatPreview(boat.slots[j].cat, i);
    }

    public void SwapCats(int i, int j)
    {
        // Saved before slot j is overwritten by the first SwapCat call, so slot i still gets the
        // original occupant of j.
        Cat changeCat = boat.slots[j].cat;

        // When either slot is empty, the occupied slot is unbound first, so its cat simply moves
        // into the empty slot and null is set into the other one.
        if (boat.slots[j].cat == null)
        {
            boat.slots[i].UnbindCat();
        }

        if (boat.slots[i].cat == null)
        {
            boat.slots[j].UnbindCat();
        }

        SwapCat(boat.slots[i].cat, j);
        SwapCat(changeCat, i);

        RelicSystem.CheckRelicIntegrity(SaveCentral.SyncState.Same);
    }

    /// <summary>
    /// Moves a cat to a slot's position and reapplies its own skin with no slot; a null cat is
    /// ignored.
    /// </summary>
    public void SwapCatPreview(Cat _cat, int _slotIndex)
    {
        if(_cat != null)
        {
            boat.slots[_slotIndex].SettleCatTransform(_cat);

            if (_cat.skin != null)
            {
                _cat.SetupSkin(_cat.skin, null);
            }
        }
    }

    /// <summary>
    /// _cat may be null when swapping with an empty slot; the slot is saved either way.
    /// </summary>
    private void SwapCat(Cat _cat, int _slotIndex)
    {
        boat.slots[_slotIndex].SetupCat(_cat);
        boat.slots[_slotIndex].SaveSailor();
    }

    /// <summary>
    /// Persists the skin id on the loaded zone's boat meta before swapping the visual; it needs a
    /// seated cat, since it calls MiniHappy on it.
    /// </summary>
    public void SetSkin(Skin _skin, int _slotIndex)
    {
        loadedZone.boat.SetSlotSkin(_skin.meta.id, _slotIndex);

        boat.slots[_slotIndex].DeletePreviousSkin();
        boat.slots[_slotIndex].SetupSkin(_skin);
        boat.slots[_slotIndex].cat.MiniHappy();
    }

    public void SetSkinPreview(Skin _skin, int _slotIndex)
    {
        // Visual only; nothing is persisted, and CancelSkinPreview reverts it.
        boat.slots[_slotIndex].SetupSkin(_skin);
    }

    public void CancelSkinPreview(int _slotIndex)
    {
        boat.slots[_slotIndex].CancelSkinPreview();
    }

    public void CancelCatPreview(int _slotIndex)
    {
        if (boat.slots[_slotIndex].cat != null)
        {
            boat.slots[_slotIndex].RestoreCat();
        }
    }

    public void DeleteCatFromSlot(int _slotIndex)
    {
        // Relic integrity and the next relic cat are rechecked because the removed cat may have
        // mattered to them.
        boat.slots[_slotIndex].DeleteCat();
        
        RelicSystem.CheckRelicIntegrity(SaveCentral.SyncState.Same);
        RelicSystem.RefreshNextRelicCat();
    }

    public void DeleteSkinFromSlot(int _slotIndex)
    {
        boat.slots[_slotIndex].DeleteSkin();
    }

    public Cat InstantiateCat(CatMeta _catMeta)
    {
        // Loads "Cats/" plus the meta name and links the meta; the caller decides where the
        // instance goes.
        Cat returnCat = GameObject.Instantiate(Resources.Load("Cats/" + _catMeta.name) as GameObject).GetComponent<Cat>();
        returnCat.meta = _catMeta;

        return returnCat;
    }

    public Skin InstantiateSkin(SkinMeta _skinMeta)
    {
        Skin returnSkin = GameObject.Instantiate(Resources.Load("Skins/" + _skinMeta.name) as GameObject).GetComponent<Skin>();
        returnSkin.meta = _skinMeta;

        return returnSkin;
    }

    /// <summary>
    /// Keeps a single store. When one is already open, it is returned as is and _source is not
    /// applied. Otherwise the source is set, the UI changes to Market, storeMenu is instantiated
    /// and opened at the source, and the zone is hidden.
    /// </summary>
    public Market OpenStore(Market.MarketSource _source)
    {
        if (Market.instance == null)
        {
            Market.currentSource = _source;
            MelvovexAudio.WEvent("popup");
            UIController.instance.ChangeState(UIState.Market);
            Market storeAux = GameObject.Instantiate(storeMenu).GetComponent<Market>();

            storeAux.GoTo(_source, true);

            instance.currentZone.gameObject.SetActive(false);

            return storeAux;
        }

        return Market.instance;
    }


    /// <summary>
    /// Sets the Fade state, then after a 1.5 flash does the switch: entering the animation, loading
    /// the target zone, starting its reward animation and resetting every seated cat to the Normal
    /// expression with duration -1.
    /// </summary>
    public void StartBottleAnimation(int _rewardType, int _extraInfo, int _zone)
    {
        UIController.uiState = UIState.Fade;

        UIController.instance.flash.Fade(1.5f, delegate {
            UIController.instance.EnterAnim();
            fishing.HideRod();
            RefreshZone(_zone);

            currentZone.StartAnim(_rewardType, _extraInfo);
            Fishing.instance.SetShoalsScenario();

            //Cat animation
            CatExpressionsCentral.instance.sleeping.Clear();
            UIController.instance.boatConfetti.Stop();
            UIController.instance.boatConfetti.Clear();

            for (int i = 0; i < boat.slots.Length; i++)
            {
                if (boat.slots[i].cat != null)
                {
                    boat.slots[i].cat.StartExpression(Cat.CatExpressions.Normal, -1);
                }
            }
        });
    }

    /// <summary>
    /// Squash-and-stretch pulse. The caller stores the returned phase and passes it back each
    /// frame. The phase wraps at 2π, and because the sine uses five times the phase, the wrap
    /// causes no jump. With base 1, min 0.9 and max 1.1 at the sine peak, x is 0.9 and y is 1.1.
    /// </summary>
    public float Idle(GameObject GO, float _baseScale, float idleTime, float minScale, float maxScale, float speed)
    {
        //Start out with 'idleTime' set to zero, and keep passing it into the function
        idleTime += UnityEngine.Time.deltaTime * speed; //Watch the speed
        if (idleTime > Mathf.PI * 2)
        {
            idleTime %= Mathf.PI * 2;
        }

        float interpolation = (Mathf.Sin(idleTime * 5.0f) + 1f) / 2f;
        Vector3 desSize = new Vector3(_baseScale * Mathf.Lerp(maxScale, minScale, interpolation), _baseScale * Mathf.Lerp(minScale, maxScale, interpolation), _baseScale);


        GO.transform.localScale = desSize;

        return idleTime;
    }
    #endregion
    #endregion
}
