/*
 * Binds one boat seat's SlotMeta data to its on-screen cat, a pooled speech bubble and a pooled
 * placeholder box, and keeps them in line as the meta changes. Initialize must run first: it
 * stores the meta and seat index, and on the first call of the process it builds the keyed server
 * values from the reward tables. Refresh and SetupCat take a cat from SailorPool and a bubble from
 * BubblePool, and SettleCatTransform pins the cat to the seat; DeleteCat and UnbindCat hand them
 * back. RefreshNPC runs every frame from Update and drives the box, the bubble's icons and the
 * cat's expressions from the meta and the global UI state. CatPressed turns the seat's current
 * state into one action, such as collecting a relic, resetting a state-7 seat, focusing the cat or
 * opening a menu or popup.
 */
using Belnoren;
using UnityEngine;

public class BoatSlot : MonoBehaviour
{
    /// <summary>
    /// Three-entry tables whose values seed the keyed server values built in InitializeAll; the
    /// value at index i feeds the key ending in _i.
    /// </summary>
    static float[] hardProbs = { 0.2973f, 0.2613f, 0.2253f };
    static float[] woodProbs = { 0.2973f, 0.2613f, 0.2253f };
    static float[] coinProbs = { 0.2973f, 0.2613f, 0.2253f };
    static float[] relicProbs = { 0.108f, 0.216f, 0.324f };
    static int[] baseWood = { 216, 432, 648 };
    static int[] baseCoin = { 108, 216, 324 };
    static int[] baseHard = { 3, 6, 9 };

    /// <summary>
    /// Sorting layer and order applied to every cat settled here; the placeholder box is drawn at
    /// renderOrder + 3.
    /// </summary>
    public string renderLayer = "Default";
    public int renderOrder;
    /// <summary>
    /// Seat index given by Initialize; it stays -1 until then, and RefreshNPC never wants a
    /// placeholder box while it is -1. It is also passed to BoxPopup on a press.
    /// </summary>
    private int index = -1;
    /// <summary>
    /// Passed to Cat.SunkLevel each time a cat is settled into this seat.
    /// </summary>
    public float sunk = 10f;
    /// <summary>
    /// Marks the seat that never gets a bubble and whose cat's expression follows fishing progress
    /// in RefreshNPC.
    /// </summary>
    public bool main;
    /// <summary>
    /// Seat sprite that RefreshNPC shows in the Main state and hides during Animation while
    /// unequipped cats exist.
    /// </summary>
    public SpriteRenderer rend;
    /// <summary>
    /// Parent for the pooled bubble, which sits at its local origin.
    /// </summary>
    public Transform bubblePos;
    [HideInInspector]
    public SlotMeta meta;
    public Cat cat;
    public Cat secondaryCat;
    [HideInInspector]
    public bool isShowingCatPreview;
    [HideInInspector]
    public bool isShowingSkinPreview;
    private float mohinoProb = 0.6f;
    public Bubble bubble;
    public Cat.CatExpressions fishingExperssion;


    /// <summary>
    /// Keyed server-backed counterparts of the static tables, filled once by InitializeAll and
    /// shared by every seat.
    /// </summary>
    private static ServerFloat[] r_hardProbs;
    private static ServerFloat[] r_woodProbs;
    private static ServerFloat[] r_coinProbs;
    private static ServerFloat[] r_relicProbs;
    private static ServerInt[] r_baseWood;
    private static ServerInt[] r_baseCoin;
    private static ServerInt[] r_baseHard;

    private static ServerInt r_woodPerLevel;
    private static ServerInt r_coinPerLevel;
    private static ServerInt r_hardPerLevel;

    /// <summary>
    /// Cat used for expression changes: the seat's own cat, or secondaryCat when no cat is bound.
    /// </summary>
    public Cat animCat
    {
        get
        {
            if (cat == null)
            {
                return secondaryCat;
            }

            return cat;
        }
    }

    /// <summary>
    /// Pooled placeholder box shown on an empty seat; this seat holds it until RefreshNPC returns
    /// it to BoxCatPool.
    /// </summary>
    [HideInInspector]
    public BoxCatInstance boxCat;    

    /// <summary>
    /// Static guard so the server values are built only on the first Initialize, however many seats
    /// exist.
    /// </summary>
    private static bool initialised = false;

    /// <summary>
    /// Must run before Refresh or RefreshNPC rely on meta and index.
    /// </summary>
    public void Initialize(SlotMeta _meta, int _index)
    {
        meta = _meta;
        index = _index;
        InitializeAll();
    }

    /// <summary>
    /// Keys follow the pattern bottle_&lt;kind&gt;_&lt;index&gt;, and each takes the static value
    /// at the same index with ProviderType.Any.
    /// </summary>
    private static void InitializeAll()
    {
        if (!initialised)
        {
            r_baseWood = new ServerInt[baseWood.Length];
            r_baseWood[0] = new ServerInt("bottle_basewood_0", baseWood[0], ServerConfigs.ProviderType.Any);
            r_baseWood[1] = new ServerInt("bottle_basewood_1", baseWood[1], ServerConfigs.ProviderType.Any);
            r_baseWood[2] = new ServerInt("bottle_basewood_2", baseWood[2], ServerConfigs.ProviderType.Any);
            r_baseHard = new ServerInt[baseHard.Length];
            r_baseHard[0] = new ServerInt("bottle_basehard_0", baseHard[0], ServerConfigs.ProviderType.Any);
            r_baseHard[1] = new ServerInt("bottle_basehard_1", baseHard[1], ServerConfigs.ProviderType.Any);
            r_baseHard[2] = new ServerInt("bottle_basehard_2", baseHard[2], ServerConfigs.ProviderType.Any);
            r_baseCoin = new ServerInt[baseCoin.Length];
            r_baseCoin[0] = new ServerInt("bottle_basecoin_0", baseCoin[0], ServerConfigs.ProviderType.Any);
            r_baseCoin[1] = new ServerInt("bottle_basecoin_1", baseCoin[1], ServerConfigs.ProviderType.Any);
            r_baseCoin[2] = new ServerInt("bottle_basecoin_2", baseCoin[2], ServerConfigs.ProviderType.Any);
            r_woodProbs = new ServerFloat[woodProbs.Length];
            r_woodProbs[0] = new ServerFloat("bottle_probwood_0", woodProbs[0], ServerConfigs.ProviderType.Any);
            r_woodProbs[1] = new ServerFloat("bottle_probwood_1", woodProbs[1], ServerConfigs.ProviderType.Any);
            r_woodProbs[2] = new ServerFloat("bottle_probwood_2", woodProbs[2], ServerConfigs.ProviderType.Any);
            r_hardProbs = new ServerFloat[hardProbs.Length];
            r_hardProbs[0] = new ServerFloat("bottle_probhard_0", hardProbs[0], ServerConfigs.ProviderType.Any);
            r_hardProbs[1] = new ServerFloat("bottle_probhard_1", hardProbs[1], ServerConfigs.ProviderType.Any);
            r_hardProbs[2] = new ServerFloat("bottle_probhard_2", hardProbs[2], ServerConfigs.ProviderType.Any);
            r_coinProbs = new ServerFloat[coinProbs.Length];
            r_coinProbs[0] = new ServerFloat("bottle_probcoin_0", coinProbs[0], ServerConfigs.ProviderType.Any);
            r_coinProbs[1] = new ServerFloat("bottle_probcoin_1", coinProbs[1], ServerConfigs.ProviderType.Any);
            r_coinProbs[2] = new ServerFloat("bottle_probcoin_2", coinProbs[2], ServerConfigs.ProviderType.Any);
            r_relicProbs = new ServerFloat[relicProbs.Length];
            r_relicProbs[0] = new ServerFloat("bottle_probrelic_0", relicProbs[0], ServerConfigs.ProviderType.Any);
            r_relicProbs[1] = new ServerFloat("bottle_probrelic_1", relicProbs[1], ServerConfigs.ProviderType.Any);
            r_relicProbs[2] = new ServerFloat("bottle_probrelic_2", relicProbs[2], ServerConfigs.ProviderType.Any);
            // Set only after all seven arrays are filled.
            initialised = true;
        }
    }

    /// <summary>
    /// Settles a cat assigned in the editor so it starts at the seat origin with this seat's order,
    /// layer and sink level.
    /// </summary>
    void Start ()
    {
        if (cat != null)
        {
            SettleCatTransform(cat);
        }
    }

    /// <summary>
    /// Brings the view in line with meta.cat: an emptied meta sends the cat back to SailorPool, and
    /// a different one swaps it for a pooled cat bound to the new meta.
    /// </summary>
    public void Refresh()
    {
        if (meta.cat == null)
        {
            if (cat != null)
            {
                SailorPool.ReturnCat(cat);
                cat = null;
            }
        }
        else
        {
            // Compares by meta identity, so a seat that already shows the right cat keeps it.
            if (cat == null || cat.meta != meta.cat)
            {
                if (cat != null)
                {
                    SailorPool.ReturnCat(cat);
                    cat = null;
                }
                cat = SailorPool.GetCat(meta.cat);
                // Clears freezeAnims so the fetched cat animates in this seat.
                cat.freezeAnims = false;
                SettleCatTransform(cat);
            }
            // Only non-main seats get a bubble; one is fetched from BubblePool when the seat has
            // none, and RefreshNPC then updates its icons.
            if (!main && meta.cat != null)
            {
                if (bubble == null)
                {
                    bubble = BubblePool.instance.GetBubble();
                    bubble.gameObject.transform.SetParent(bubblePos);
                    bubble.transform.localPosition = Vector3.zero;
                    bubble.transform.localRotation = Quaternion.identity;
                    bubble.transform.localScale = Vector3.one;
                    bubble.slot = this;
                    // The bubble starts hidden while either editing state is active or the seat
                    // holds no relic; RefreshNPC later sets canvas visibility from
                    // BubblePool.hideAll and meta.cat.
                    if (UIController.uiState == UIState.Editing || UIController.uiState == UIState.EditingBoat || !meta.hasRelic)
                    {
                        bubble.canvas.enabled = false;
                    }
                }
                RefreshNPC();
            }
        }
        if (cat != null)
        {
            // Runs for an unchanged cat too, so every Refresh lets the cat update itself against
            // this seat.
            cat.Refresh(this);
        }
    }

    /// <summary>
    /// Parents the cat to the seat with identity local position, rotation and scale, so it moves
    /// and scales with the seat, then applies render order, layer, sink level and any current skin.
    /// </summary>
    public void SettleCatTransform (Cat _cat)
    {
        if (_cat != null)
        {
            _cat.transform.SetParent(transform);
            _cat.transform.localPosition = Vector3.zero;
            _cat.transform.localRotation = Quaternion.identity;
            _cat.transform.localScale = Vector3.one;
            _cat.SetupOrder(renderOrder, this);
            _cat.SetupLayer(renderLayer);
            _cat.SunkLevel(sunk);

            if (_cat.skin != null)
            {
                _cat.SetupSkin(_cat.skin, this);
            }
        }
    }

    /// <summary>
    /// Binds a cat handed over directly rather than fetched from SailorPool; a null cat only clears
    /// the seat reference, leaving bubble and meta untouched.
    /// </summary>
    public void SetupCat(Cat _cat)
    {
        cat = _cat;
        if (_cat != null)
        {
            _cat.MiniHappy(true);
            SettleCatTransform(cat);
            if (cat.skin != null)
            {
                cat.SetupSkin(cat.skin, this);
            }

            if (meta != null && !main)
            {
                if (bubble == null)
                {
                    bubble = BubblePool.instance.GetBubble();
                    bubble.gameObject.transform.SetParent(bubblePos);
                    bubble.transform.localPosition = Vector3.zero;
                    bubble.transform.localRotation = Quaternion.identity;
                    bubble.transform.localScale = Vector3.one;
                    bubble.slot = this;
                    if (UIController.uiState == UIState.Editing || UIController.uiState == UIState.EditingBoat || !meta.hasRelic)
                    {
                        bubble.canvas.enabled = false;
                    }
                }

                if (meta.state.content == 0)
                {
                    meta.SetIdle();
                }
                // UpdateTimer refreshes the box and bubble at once instead of waiting for the next
                // frame.
                UpdateTimer();
            }
        }
    }

    /// <summary>
    /// Writes the bound cat into the meta; with no cat bound it passes null to SetSailor.
    /// </summary>
    public void SaveSailor()
    {
        meta.SetSailor(cat);
    }

    /// <summary>
    /// Parks the cat at world position (50, 50, 50) without deactivating it; needs a bound cat, and
    /// RestoreCat puts it back.
    /// </summary>
    public void HideCat()
    {
        cat.transform.position = Vector3.one * 50;
    }
    public void RestoreCat()
    {
        if (cat != null)
        {
            SettleCatTransform(cat);
            if (cat.skin != null)
            {
                cat.SetupSkin(cat.skin, this);
            }
        }
    }

    /// <summary>
    /// Gives the bubble back: clears its active flag, reparents it under its pool object and parks
    /// it at (-30, -30), then drops the reference so the next Refresh or SetupCat fetches a fresh
    /// one.
    /// </summary>
    public void UnbindCat()
    {
        if (bubble != null)
        {
            bubble.active = false;
            bubble.transform.SetParent(bubble.pool.transform);
            bubble.transform.position = new Vector3(-30f, -30f, 0f);
            bubble = null;
        }
    }

    public void PauseTimer()
    {
        meta.PauseSlot();
    }

    /// <summary>
    /// Empties the seat and returns the cat's skin when asked to spare it, otherwise null. The
    /// order matters: release the cat id, detach or delete the skin while the cat is still bound
    /// (DeleteSkin acts only then), refresh the meta, return the cat to SailorPool, then give back
    /// the bubble.
    /// </summary>
    public Skin DeleteCat(bool _spareSkin = false)
    {
        Skin toReturn = null;

        // A negative catIdPref means no cat id is held; otherwise that id's GeneralStats entry is
        // marked removed and the pref reset to -1.
        if (meta.catIdPref.content >= 0)
        {
            GeneralStats.idCats[meta.catIdPref.content].Removed();
            meta.catIdPref.SetValue(-1,false);
        }

        // Folding and detaching the skin keeps it out of DeleteSkin and off the pooled cat, so the
        // caller receives it.
        if (_spareSkin && cat.skin != null)
        {
            toReturn = cat.skin;
            cat.skin.Fold();
            cat.skin = null;
        }
        else
        {
            DeleteSkin();
        }

        meta.Refresh();

        if (cat != null)
        {
            SailorPool.ReturnCat(cat);
            cat = null;
        }

        UnbindCat();

        return toReturn;
    }

    public void SetupSkin (Skin _skin)
    {
        cat.SetupSkin(_skin, this);
    }

    public void DeletePreviousSkin ()
    {
        if (cat != null)
        {
            cat.DeletePreviousSkin();
        }
    }

    /// <summary>
    /// Acts only with a bound cat: releases the skin id in GeneralStats, refreshes the meta,
    /// deletes the cat's skin and cancels any pending previous skin.
    /// </summary>
    public void DeleteSkin ()
    {
        if (cat != null)
        {
            if (meta.skinIdPref.content >= 0)
            {
                GeneralStats.idSkins[meta.skinIdPref.content].Removed();
                meta.skinIdPref.SetValue(-1, false);
            }
            meta.Refresh();
            cat.DeleteSkin();
            meta.skinIdPref.SetValue(-1,false);
            cat.CancelPreviousSkin();
        }
    }

    public void CancelSkinPreview()
    {
        if (cat != null)
        {
            cat.CancelSkinPreview();
        }
    }

    /// <summary>
    /// Seconds counted by Update since its last UpdateTimer call.
    /// </summary>
    private float timer = 0f;

    /// <summary>
    /// For non-main seats with meta and bubble, calls UpdateTimer once the timer reaches 1 second,
    /// at 60 fps about 60 frames of 0.0167 s each. RefreshNPC also runs every frame for every seat.
    /// </summary>
    void Update ()
    {
        if (meta != null && bubble != null && !main)
        {
            if (timer >= 1f)
            {
                UpdateTimer();
                // Reset before this frame's delta is added, so the next count starts at deltaTime
                // rather than 0.
                timer = 0;
            }
            timer += Time.deltaTime;
        }

        RefreshNPC();
    }

    private void UpdateTimer ()
    {
        RefreshNPC();
    }

    public Transform bubbleBarPos;

    /// <summary>
    /// Per-frame pass over the placeholder box, the main cat's expression, the bubble's icons and
    /// canvas, the timed SetMohino switch and excited mode.
    /// </summary>
    private void RefreshNPC ()
    {
        // A box is wanted only on an initialised, empty seat with no box yet while
        // NormalCatsLeft(false) is positive.
        bool showBox = (cat == null && boxCat == null && GeneralStats.NormalCatsLeft(false) > 0 && index != -1);
        if (showBox)
        {
            // With unequipped cats the seat sprite stands in for a box: enabled on entering Main,
            // disabled during Animation, otherwise left as is.
            if (GeneralStats.NormalCatsUnnequiped() > 0)
            {

                if (!rend.enabled && UIController.uiState == UIState.Main)
                {
                    rend.enabled = true;
                }
                else if (UIController.uiState == UIState.Animation)
                {
                    rend.enabled = false;
                }

            }
            else
            {
                // No unequipped cats: take a box from BoxCatPool and pin it at the seat origin.
                boxCat = BoxCatPool.instance.GetBox();
                boxCat.instance.transform.SetParent(transform);
                boxCat.instance.transform.localPosition = Vector3.zero;
                boxCat.instance.transform.localScale = Vector3.one;
                boxCat.instance.transform.localRotation = Quaternion.identity;

                // A box that arrives inactive is activated unless the cat or skin editor is open;
                // one that arrives active is deactivated.
                if (!boxCat.instance.activeSelf )
                {
                    if (CatEditorController.instance != null || SkinEditorController.instance != null)
                    {
                        boxCat.instance.SetActive(false);

                    }
                    else
                    {
                        boxCat.instance.SetActive(true);
                    }
                }else if (boxCat.instance.activeSelf)
                {
                    boxCat.instance.SetActive(false);
                }
            }
        }
        else
        {
            // Box present while an editor is open: hide it but keep it.
            bool showSail = (boxCat != null && (CatEditorController.instance != null || SkinEditorController.instance != null));
            if (showSail)
            {
                if (boxCat.instance.activeSelf)
                {
                    boxCat.instance.SetActive(false);
                }
            }
            else if ((cat != null || GeneralStats.NormalCatsLeft(false) <= 0 || GeneralStats.NormalCatsUnnequiped() > 0) && boxCat != null)
            {
                // The box is no longer wanted once a cat sits here, no cats are left, or
                // unequipped cats exist, so it goes back to the pool.
                BoxCatPool.instance.ReturnBox(boxCat);
                boxCat = null;
            }
            else if (boxCat != null && !boxCat.instance.activeSelf)
            {
                // Otherwise a kept but hidden box is shown and re-pinned; its render position is
                // set once, so renderOrder 10 gives order 13 on the Default layer.
                boxCat.instance.SetActive(true);
                boxCat.instance.transform.SetParent(transform);
                boxCat.instance.transform.localPosition = Vector3.zero;
                boxCat.instance.transform.localScale = Vector3.one;
                boxCat.instance.transform.localRotation = Quaternion.identity;

                if (!boxCat.controller.renderSetted)
                {
                    boxCat.controller.SetRenderPosition("Default", renderOrder + 3);
                }

            }

        }

        // Main seat only, in the Main state and not while the cat's previous expression is
        // Minihappy: Normal with positive zone progress from Fishing, CryAnim at zero or below.
        if (main && cat != null && UIController.uiState == UIState.Main && cat.prevExpression != Cat.CatExpressions.Minihappy)
        {
            if (Fishing.GetCurrentZoneProg() > 0f)
            {
                cat.StartExpression(Cat.CatExpressions.Normal, -1);
            }
            else
            {
                cat.StartExpression(Cat.CatExpressions.CryAnim, -1);
            }         
        }

        // Everything below needs a bubble, so the main seat and unbound seats stop here.
        if (bubble == null || meta == null)
        {
            return;
        }

        // The canvas shows only when the bubble pool is not hiding all bubbles and the meta holds
        // a cat.
        bool enableCanvas = !BubblePool.hideAll && meta != null && meta.cat != null;

        if (enableCanvas)
        {
            // The state icon shows for states 4, 5 and 6 when the seat holds no relic, mapping
            // them to sprite index 0, 1 and 2 in both arrays; a relic or any other state hides it.
            if (!meta.hasRelic && (meta.getState == 5 || meta.getState == 6 || meta.getState == 4))
            {
                bubble.stateBubble.SetActive(true);
                switch (meta.getState)
                {
                    case 4:
                        bubble.state.sprite = bubble.stateSprites[0];
                        bubble.state2.sprite = bubble.stateSprites2[0];

                        break;
                    case 5:
                        bubble.state.sprite = bubble.stateSprites[1];
                        bubble.state2.sprite = bubble.stateSprites2[1];
                        break;

                    case 6:
                        bubble.state.sprite = bubble.stateSprites[2];
                        bubble.state2.sprite = bubble.stateSprites2[2];
                        break;
                }

                // The second image is hidden when its array holds no sprite for this state.
                bubble.state2.enabled = bubble.state2.sprite != null;
                // Flips local x whenever world x scale is negative, so the icon is not mirrored on
                // a flipped parent: with parent x -1 and local x 1, world x is -1, local becomes
                // -1 and world x is 1 from then on.
                bubble.state.transform.localScale = bubble.state.transform.lossyScale.x < 0 ? new Vector3(-bubble.state.transform.localScale.x, bubble.state.transform.localScale.y, bubble.state.transform.localScale.z) : new Vector3(bubble.state.transform.localScale.x, bubble.state.transform.localScale.y, bubble.state.transform.localScale.z);
            }
            else
            {
                bubble.stateBubble.SetActive(false);
            }
            // The relic notice is opaque only when the seat has a relic and no state icon is
            // shown.
            bubble.relicNotification.alpha = (!bubble.stateBubble.activeSelf && meta.hasRelic) ? 1 : 0;

        }

        // Written only on change, so the check can run every frame without reassigning the canvas.
        if (bubble.canvas.enabled != enableCanvas)
        {
            bubble.canvas.enabled = enableCanvas;
        }

        // When the UI is not focused and the seat is in state 1, a positive nextSickPref at or
        // before the current time in seconds switches the meta via SetMohino.
        if (!UIController.instance.focused && meta.getState == 1 && meta.nextSickPref.content > 0 && meta.nextSickPref.content <= Tools.NowSeconds())
        {
            //Mohinize
            meta.SetMohino();
        }

        // Excited mode runs for non-main seats in Main or Focused with the seat's relic flag,
        // unless the last expression is Minihappy, and for the main seat only in Main with the
        // relic flag passed as false.
        if(animCat != null)
        {
            if(!main)
            {
                if (UIController.uiState == UIState.Main || UIController.uiState == UIState.Focused)
                {
                    if (animCat.prevExpression != Cat.CatExpressions.Minihappy)
                    {
                        animCat.ExcitedMode(meta.hasRelic, meta.getState, this);
                    }
                    
                }
            }else
            { 
                if(UIController.uiState == UIState.Main)
                {
                    animCat.ExcitedMode(false, meta.getState, this);
                }
            }

        }
        
    }

    /// <summary>
    /// Turns a press into one action chosen from meta.cat, meta.getState, main, boxCat and the UI
    /// state; Bubble.Tap calls it.
    /// </summary>
    public void CatPressed()
    {
        // An empty meta is refreshed once more; if it is still empty the seat is cleared with
        // DeleteCat before the branches below.
        if(meta != null && meta.cat == null)
        {
            meta.Refresh(); // we refresh again because we might get a new cat
            if(meta.cat == null)
            {
                DeleteCat();
            }
        }


        if (meta.cat != null && meta.getState != 0)
        {

            // Relic collection needs a non-main seat in state 1 with a relic and a relic available
            // for the current zone.
            RelicMeta toShow = RelicSystem.GetRelicFromZone(GeneralStats.currentZone.content);
            if (!main && meta.getState == 1 && meta.hasRelic && toShow != null)
            {
                // Counts the relic once, clears the one recorded for this seat's absolute index,
                // then opens the relic popup.
                toShow.AddOne();
                RelicSystem.RemoveRelicGiven(meta.absoluteIndex);
                RelicPopup relicPopup = PopupPool.Instance.ReusePopup<RelicPopup>();
                relicPopup.PrepareForRelic(toShow, true, true);


                // When the zone has no relics left, its relic skin is granted and two follow-ups
                // are appended to the UI queue: the skin popup, then a rate prompt.
                if (!RelicSystem.RelicsLeftZone(GeneralStats.currentZone.content))
                {
                    GeneralStats.zoneMetas[GeneralStats.currentZone.content].relicSkin.AddUnique();

                    UIController.instance.queue.Add(delegate ()
                    {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(GeneralStats.zoneMetas[GeneralStats.currentZone.content].relicSkin, true, true, false, false, false, false,true,2, GeneralStats.currentZone.content);
                    });
                                        
                    UIController.instance.queue.Add(delegate ()
                    {
                        // The rate prompt opens only if more than 86400 seconds passed since
                        // lastRateShowed, dontShowAgainRate is false, newCatsAndSkins is at least
                        // 5 and idSkins[172] has state 0.
                        if (GeneralStats.lastRateShowed.content + 86400 < Belnoren.Tools.NowSeconds() && !GeneralStats.dontShowAgainRate.content && GeneralStats.newCatsAndSkins.content >= 5 && GeneralStats.idSkins[172].state.content == 0)
                        {
                            MelvovexAudio.WEvent("popup");
                            PopupPool.Instance.ReusePopup<RatePopup>().Prepare();
                        }
                    });
                }
                BubbleNotificationManager.instance.ClearedNotif();
            }else if(meta.getState == 7)
            {
                // State 7 press: reset both next-sick prefs to -1, set idle, let GameControl
                // recheck, play mini-happy, then RefreshNPC so the bubble updates this frame.
                meta.nextSickPref.SetValue(-1,false);
                meta.nextSickStatePref.SetValue(-1, false);
                meta.SetIdle();
                GameControl.instance.CheckMohinos();
                cat.MiniHappy(true);
                RefreshNPC();
            }else
            {
                // Any other occupied seat with a non-zero state focuses the UI on this seat's cat.
                UIController.instance.FocusToCat(cat, this);
            }
        }else if(UIController.uiState == UIState.Main && meta.cat == null && boxCat == null)
        {
            // An empty seat with no box in Main opens the cat edit menu.
            UIController.instance.ShowEditCatsMenu();
        }else if(UIController.uiState == UIState.Main)
        {
            // Reached in Main when the seat shows a box, or holds a cat in state 0; opens BoxPopup
            // for this seat's index.
            MelvovexAudio.WEvent("popup");
            PopupPool.Instance.ReusePopup<BoxPopup>().Prepare(index);
        }
    }
}
