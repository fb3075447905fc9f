/*
 * Shows one skin on a pooled cat preview and lets the player cycle through unlocked cats, share
 * the skin for a once-per-day reward, or jump to the closet. PrepareFor runs for each showing: it
 * stores the flags that Share, Collection and Back read later, starts at the saved lastPreviewCat,
 * and sets the text, confetti and sounds. SetPreviewCat swaps the maniquin between pooled cats,
 * and Back or Collection return it to SailorPool before hiding the popup. OnPopupReuse restores
 * the sorting order and background colour captured in Awake.
 */
using DG.Tweening;
using Belnoren;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkinPopup : Popup
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened popup.
    /// </summary>
    public static SkinPopup instance;

    public Canvas canvas;
    public SpriteRenderer[] additionalRenderers;
    public GameObject popupClose;
    public GameObject belltButtonGO;
    public Transform catContainer;
    public Text popupTitle;
    public Text popupDescription;
    public Text bellButtonCounter;
    public GameObject closetMenu;
    public Image[] UIArrows;
    public SpriteRenderer[] GOArrows;
    public Image icon;
    public Sprite[] icons;
    public Image background;

    /// <summary>
    /// Pooled cat shown in catContainer; it is null after Back or Collection has returned it to
    /// SailorPool.
    /// </summary>
    Cat maniquin;
    /// <summary>
    /// Canvas order captured in Awake and reapplied on every reuse.
    /// </summary>
    int sortingOrder;
    Color initialBackGround;
    bool forceConfetti;

    public GameObject[] shareElements;
    /// <summary>
    /// Holds only the share elements that Share actually hid, so ShareCallback re-enables exactly
    /// those.
    /// </summary>
    List<GameObject> shareElementsDisabled;
    SkinMeta openedSkin;
    bool newSkin;
    bool closetButtonActive;
    public bool openingGachas;
    bool fondoPatusas;
    int type;
    int extraInfo;
    /// <summary>
    /// Index into unlockedCats, not a cat id.
    /// </summary>
    int actualPreviewCat;
    Skin previewSkin;
    List<CatMeta> unlockedCats;

    public GameObject rightPreviewArrow, leftPreviewArrow;
    public ParticleSystem confeti;
    public ParticleSystemRenderer confetiRend;
    public GameObject shell;
    public GameObject closetButton;
    public Transform shareButton;

    public override void OnPopupReuse()
    {
        icon.sprite = icons[0];
        // Renderers are shifted relative to the canvas's current order, so restoring the captured
        // order also undoes any offset a caller forced earlier.
        ForceSortingOrder(sortingOrder, "Popup");
        // The shell stays visible only while today's share reward is unclaimed.
        shell.SetActive(!DailySystem.shareDone.content);
        UIController.RegisterCoinsController(canvas, false);

        if (confeti.gameObject.activeSelf)
        {
            confeti.gameObject.SetActive(false);
        }

        background.color = initialBackGround;
        forceConfetti = false;
        fondoPatusas = false;

        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order, string layer = "Popup")
    {
        foreach (SpriteRenderer rend in additionalRenderers)
        {
            // Keeps each renderer's offset from the canvas: a renderer at 12 on a canvas at 10,
            // moved to 50, ends at 52. This must run before the canvas order is changed below,
            // because it reads the old value.
            rend.sortingOrder = rend.sortingOrder - canvas.sortingOrder + order;
            rend.sortingLayerName = layer;
        }

        canvas.sortingOrder = order;
        canvas.sortingLayerName = layer;

        // Confetti draws 26 orders above the canvas, in front of the cat, which draws at 5 above.
        confetiRend.sortingOrder = canvas.sortingOrder + 26;
        confetiRend.sortingLayerName = layer;
    }

    void Awake()
    {
        instance = this;
        canvas.worldCamera = Camera.main;
        sortingOrder = canvas.sortingOrder;
        initialBackGround = background.color;
    }

    public override void Update()
    {
        // While newSkin is set, the share button pulses between 0.9 and 1.1 scale, one full cycle
        // per second; otherwise it stays at 1.
        shareButton.localScale = Vector3.one * (newSkin ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1);
        base.Update();
    }

    public void PrepareFor(SkinMeta _skin, bool _newSkin, bool _closetButtonActive, bool _openingGachas, bool noBackground = false, bool avoidSfx = false, bool _forceConfetti = false, bool _fondoPatusas = false, int _type = 0, int _extraInfo = 0)
    {
        newSkin = _newSkin;
        openedSkin = _skin;
        closetButtonActive = _closetButtonActive;
        openingGachas = _openingGachas;
        // A new skin always gets confetti, whatever _forceConfetti says.
        forceConfetti = newSkin ? true : _forceConfetti;
        fondoPatusas = _fondoPatusas;
        type = _type;
        extraInfo = _extraInfo;

        _skin.isHidden = false;

        if (!popupClose.activeSelf)
        {
            popupClose.SetActive(true);
        }

        if (belltButtonGO.activeSelf)
        {
            belltButtonGO.SetActive(false);
        }

        // The list is rebuilt on every call, and the preview starts at index 0 unless the saved
        // cat id is found.
        unlockedCats = GeneralStats.UnlockedCats();
        actualPreviewCat = 0;

        previewSkin = SailorPool.GetSkin(openedSkin);

        // A saved id of -1 means none. Otherwise, with saved id 7 sitting at index 2, the preview
        // starts at index 2.
        if (GeneralStats.lastPreviewCat.content > -1)
        {
            for (int i = 0; i < unlockedCats.Count; i++)
            {
                if (unlockedCats[i].id == GeneralStats.lastPreviewCat.content)
                {
                    actualPreviewCat = i;
                    break;
                }
            }
        }

        // Needs unlockedCats and previewSkin set first.
        SetPreviewCat(actualPreviewCat);

        popupTitle.text = openedSkin.GetName();
        // 0 shows the generic text, with an extra prefix for new skins; 1 uses the boat name at
        // extraInfo; 2 uses the zone name. Any other type leaves the previous description in
        // place.
        switch (type)
        {
            case 0:
                popupDescription.text = (newSkin ? Localization.GetText("interface", 13) + " " : string.Empty) + Localization.GetText("interface", 14);
                break;
            case 1:
                popupDescription.text = Localization.GetText("interface", 25).Replace("{0}", Localization.GetText("boat_names", extraInfo));
                break;
            case 2:
                popupDescription.text = Localization.GetText("interface", 26).Replace("{0}", Localization.GetText("zones", extraInfo));
                break;
        }

        if (newSkin || forceConfetti)
        {
            confeti.gameObject.SetActive(true);

            // With avoidSfx the confetti branch is silent, while the non-confetti branch below
            // plays "popup" instead of the repeat sound.
            if (!avoidSfx)
            {
                MelvovexAudio.WEvent("open_gacha", 0, 1, 1);
                MelvovexAudio.WEvent("open_gacha_wee", 0, 1, 1);
                MelvovexAudio.WEvent("open_gacha_new", 0, 1, 1);
            }
        }
        else
        {
            if (!avoidSfx)
            {
                MelvovexAudio.WEvent("open_gacha_repeat", 0, 1, 1);
            }
            else
            {
                MelvovexAudio.WEvent("popup", 0, 1, 1);
            }

            if (confeti.gameObject.activeSelf)
            {
                confeti.gameObject.SetActive(false);
            }
        }

        // For a skin that is not new, the shell is hidden and coins are unregistered, so the share
        // reward is offered only on new skins.
        if (!newSkin)
        {
            shell.SetActive(false);
            UIController.UnRegisterCoinsController(canvas);
        }

        if (closetButton.activeSelf != closetButtonActive)
        {
            closetButton.SetActive(closetButtonActive);
        }

        // noBackground and fondoPatusas both make the background fully transparent; fondoPatusas
        // also starts BackgroundPatusas 10 orders below the canvas.
        if (noBackground)
        {
            background.color = new Color(1, 1, 1, 0);
        }

        if (fondoPatusas)
        {
            background.color = new Color(1, 1, 1, 0);
            BackgroundPatusas.instance.StartIdle(canvas.sortingLayerName, canvas.sortingOrder - 10);

        }
    }

    public void Share()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        QuestNotification.instance.FastHideNotification();
        // Marks the reward as pending only for a new skin before today's share. Clearing newSkin
        // stops the button pulse and keeps a second share from marking it again.
        if (newSkin && !DailySystem.shareDone.content)
        {
            GeneralStats.sharedCoin.SetValue(true, false);
            newSkin = false;
        }

        if (shareElementsDisabled == null)
        {
            shareElementsDisabled = new List<GameObject>();
        }
        else
        {
            shareElementsDisabled.Clear();
        }

        // Only elements that are currently active are hidden and recorded, so anything already
        // hidden stays hidden after the share.
        foreach (var gameObject in shareElements)
        {
            if (gameObject != null && gameObject.gameObject.activeSelf)
            {
                gameObject.gameObject.SetActive(false);
                shareElementsDisabled.Add(gameObject);
            }
        }

        // Resets the cat to unit scale and a neutral expression, and updates it, before HShare
        // prepares the share.
        maniquin.transform.localScale = Vector3.one;
        maniquin.CleanExpression();
        maniquin.Update();
        StaticAnalytics.Share(StaticAnalytics.ItemType.Skin, openedSkin.id, GeneralStats.sharedCoin.content);
        // HShare calls ShareCallback when it finishes.
        HShare.instance.PrepareSkinPopup(ShareCallback, openedSkin.GetName());
    }

    public void ShareCallback()
    {
        foreach(GameObject gameObject in shareElementsDisabled)
        {
            gameObject.SetActive(true);
        }
        shareElementsDisabled.Clear();
        // Pays once: one hard currency, then shareDone is set and sharedCoin cleared, so a later
        // callback pays nothing.
        if (GeneralStats.sharedCoin.content)
        {
            GeneralStats.AddHard(1);
            DailySystem.shareDone.SetValue(true, false);
            GeneralStats.sharedCoin.SetValue(false, false);
            // If the popup is still visible, the coin animation starts from the shell; otherwise a
            // reward popup is queued.
            if (gameObject.activeSelf)
            {
                UIController.instance.coinsController.StartAnim(0, shell.transform.position, 1, false, false);
                shell.SetActive(false);
            }
            else
            {
                UIController.instance.queue.Add(() =>
                {
                    MelvovexAudio.WEvent("popup", 0, 1, 1);
                    FishingPopup pop = PopupPool.Instance.ReusePopup<FishingPopup>();
                    pop.HardMoney(1);
                });
            }
        }

        // The cat may already have been returned to the pool by Back.
        if (maniquin != null)
        {
            maniquin.freezeAnims = false;
        }
    }

    public void Collection()
    {
        // The active flag makes repeated taps run this only once.
        if (active)
        {
            active = false;
            MelvovexAudio.WEvent("button", 0, 1, 1);
            UIController.instance.ClosedMenu();
            UIController.instance.ChangeState(UIState.MenuFullScreen);
            Instantiate(closetMenu);
            // The closet draws 200 orders above this popup and receives this popup's state so it
            // can show the skin again on exit.
            ClosetPager.instance.ForceOrder(canvas.sortingOrder + 200, canvas.sortingLayerID);
            ClosetPager.instance.OnExitSkinPopupMeta(openedSkin, openingGachas, newSkin, forceConfetti, fondoPatusas, type, extraInfo);
            ClosetPager.instance.SetInitialPageFor(openedSkin);
            CoinPool.instance.RestartPool();
            SailorPool.ReturnCat(maniquin);
            maniquin = null;
            gameObject.SetActive(false);
            // Calls Popup.Back directly, so this class's Back override, with its save of
            // lastPreviewCat and background cleanup, does not run here.
            base.Back();
        }
    }

    public void RightPreviewArrow()
    {
        // No wrap-around; the right arrow is also hidden at the last cat.
        if (unlockedCats.Count - 1 > actualPreviewCat)
        {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            actualPreviewCat += 1;
            SetPreviewCat(actualPreviewCat);
            // The id is stored here and written out by the Save call in Back.
            GeneralStats.lastPreviewCat.SetValue(unlockedCats[actualPreviewCat].id, true);
        }
    }

    public void LeftPreviewArrow()
    {
        if (actualPreviewCat > 0)
        {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            actualPreviewCat -= 1;
            SetPreviewCat(actualPreviewCat);
            GeneralStats.lastPreviewCat.SetValue(unlockedCats[actualPreviewCat].id, true);
        }
    }

    void SetPreviewCat(int index)
    {
        // The old cat is kept so the new one can inherit its idle time and rotation.
        Cat oldCat = maniquin;

        maniquin = SailorPool.GetCat(unlockedCats[index]);
        maniquin.transform.SetParent(catContainer);
        maniquin.transform.localScale = Vector3.one;
        maniquin.transform.localPosition = Vector3.zero;
        maniquin.Update();
        maniquin.SetupSkin(previewSkin);
        maniquin.SetupOrder(canvas.sortingOrder + 5);
        maniquin.SetupLayer(canvas.sortingLayerName);
        maniquin.StartExpression(Cat.CatExpressions.Normal, -1, false);
        maniquin.freezeAnims = false;
        if (oldCat != null)
        {
            maniquin.ForceIdleTime(oldCat.GetIdleTime());
            maniquin.transform.localScale = Vector3.one;
            maniquin.transform.localPosition = Vector3.zero;
            maniquin.transform.localRotation = oldCat.transform.localRotation;
            maniquin.Update();
            // The old cat's skin is cleared before it goes back to the pool. If the pool handed
            // back the same instance, that also clears the new cat's skin, which is why the skin
            // is applied again below.
            oldCat.SetupSkin(null);

            if (oldCat.GetInstanceID() != maniquin.GetInstanceID())
            {
                SailorPool.ReturnCat(oldCat);
                oldCat = null;
            }
            maniquin.SetupSkin(previewSkin);
        }


        CheckArrows();
    }
    /// <summary>
    /// Hides each arrow at its end of the list: with 3 cats at index 2, only the left arrow shows.
    /// SetActive is called only when the state changes.
    /// </summary>
    void CheckArrows()
    {
        if (actualPreviewCat > 0 )
        {
            if (!leftPreviewArrow.activeSelf)
            {
                leftPreviewArrow.SetActive(true);
            }
        }
        else
        {
            if (leftPreviewArrow.activeSelf)
            {
                leftPreviewArrow.SetActive(false);
            }
        }

        if (actualPreviewCat < unlockedCats.Count - 1)
        {
            if (!rightPreviewArrow.activeSelf)
            {
                rightPreviewArrow.SetActive(true);
            }
        }
        else
        {
            if (rightPreviewArrow.activeSelf)
            {
                rightPreviewArrow.SetActive(false);
            }
        }
    }

    public void BellButton()
    {
        Back();
    }

    public void ClosePopupButton()
    {
        Back();
    }

    public override void Suscribe()
    {
        // Registers this popup on the Android back stack before the base subscription.
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public void CloseOutside()
    {
        // Taps outside are ignored until closeCooldown is at or below zero.
        if (closeCooldown <= 0)
        {
            Back();
        }
    }

    public override void Back()
    {
        // The active guard keeps repeated calls from returning the cat or calling base.Back twice.
        if (active)
        {
            active = false;
            ClosetPager.isOnPopup = false;
            MelvovexAudio.WEvent("button", 0, 1, 1);
            if (newSkin)
            {
                confeti.gameObject.SetActive(false);
            }

            UIController.UnRegisterCoinsController(canvas);
            // Persists the preview cat id set by the arrow handlers.
            GeneralStats.lastPreviewCat.Save();
            UIController.instance.ClosedMenu();
            CoinPool.instance.RestartPool();
            if (maniquin != null)
            {
                SailorPool.ReturnCat(maniquin);
                maniquin = null;
            }
            if (ClosetPager.instance != null)
            {
                ClosetPager.instance.isShowingPopup = false;
            }
            active = false;
            gameObject.SetActive(false);
            closetButtonActive = false;
            if (fondoPatusas)
            {
                // Closes the BackgroundPatusas background that PrepareFor started for this mode.
                BackgroundPatusas.instance.CloseBackgorund();
            }
            base.Back();
        }
    }
}
