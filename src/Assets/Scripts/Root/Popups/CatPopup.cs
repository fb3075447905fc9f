/*
 * Shows one cat or skin in a popup, in one of three modes: an owned cat with an editable name plus
 * share and closet buttons (PrepareForCat), a locked cat (PrepareForLockedCat), or a locked skin
 * with a hint on how to unlock it (PrepareForLockedSkin). Each Prepare call borrows a Cat from
 * SailorPool and parents it under catContainer, one sorting order above the canvas. Back or
 * Collection hands it back. Share hides the share elements and passes ShareCallback to HShare; the
 * callback shows them again and pays any pending reward. OnPopupReuse resets the layout, sorting
 * and background that an earlier use may have changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatPopup : Popup
{
    /// <summary>
    /// Set in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static CatPopup instance;

    public Text bottomText;
    public InputField titleText;
    public Transform catContainer;
    public Canvas canvas;
    public GameObject shell;
    public Transform shareButtonTranform;
    public GameObject closetButton;
    public GameObject shareButton;
    public Button hopCheckButton;
    public Text hopCheckButtonText;
    public Button socialButton;
    public Text socialButtonText;
    public Image socialButtonIconImage;
    public Image socialButtonBaseImage;
    public Sprite[] socialButtonIconSprites;
    public Color[] socialButtonBackgorundColors;
    public CatMeta lockedCat;
    /// <summary>
    /// One-shot callback; Back runs it and then clears it, so it cannot fire again on a later
    /// reuse.
    /// </summary>
    public Action onClosed;
    public GameObject closetMenu;
    public GameObject[] shareElements;
    public Image editButton;
    public HorizontalLayoutGroup layoutGroup;
    public Image background;
    public Color backgroundColor;
    public Image editNameIcon;

    /// <summary>
    /// Holds only the share elements that Share itself turned off, so ShareCallback turns those
    /// back on and leaves alone any that were already hidden.
    /// </summary>
    List<GameObject> shareElementsDisabled;
    CatMeta meta;
    /// <summary>
    /// Controls the pulsing share button in Update, the confetti, and the share reward. Share
    /// clears it once the reward has been flagged.
    /// </summary>
    bool newCat;
    bool closetButtonActive;
    /// <summary>
    /// The canvas order captured in Awake. It is restored on reuse because ForceSortingOrder can
    /// change it.
    /// </summary>
    int initialSorting;
    Cat cat;
    /// <summary>
    /// Only PrepareForLockedSkin sets this; the cat paths leave it null. It goes back to SailorPool
    /// together with cat.
    /// </summary>
    Skin skin;
    bool forceConfetti;

    /// <summary>
    /// Static flag set by the cloud check button. Nothing in this class clears it.
    /// </summary>
    public static bool checkingCloud;

    public ParticleSystem confeti;
    /// <summary>
    /// True only while PrepareForCat has started the idle background; Back closes that background,
    /// and Collection passes the flag on.
    /// </summary>
    bool patusasBackground;

    public override void OnPopupReuse()
    {
        ForceSortingOrder(initialSorting);
        // The shell stays visible until the daily share reward has been claimed.
        shell.SetActive(!DailySystem.shareDone.content);
        if (confeti.gameObject.activeSelf)
            confeti.gameObject.SetActive(false);

        forceConfetti = false;

        // Puts back the default text box size, which the locked modes enlarge.
        bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
        bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 134.64f);

        shareButton.SetActive(true);

        background.color = backgroundColor;

        patusasBackground = false;

        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order)
    {
        canvas.sortingOrder = order;
    }

    public override void Suscribe()
    {
        // Putting the popup on the Android back stack lets the hardware back button reach Back.
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        if (onClosed != null)
        {
            onClosed();
            onClosed = null;
        }

        // The cleanup order matters: the pooled cat and skin are returned and cleared before the
        // object is deactivated, so a later Prepare call starts with nothing borrowed.
        MelvovexAudio.WEvent("button");
        UIController.UnRegisterCoinsController(canvas);
        Tutorial.instance.CatPopupClosed();
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        ClosetPager.isOnPopup = false;
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        if (ClosetPager.instance != null)
        {
            ClosetPager.instance.isShowingPopup = false;
        }
        active = false;
        this.gameObject.SetActive(false);

        if (patusasBackground)
        {
            patusasBackground = false;
            BackgroundPatusas.instance.CloseBackgorund();
        }

        // This runs only when exactly one normal cat is owned and this popup showed that cat as
        // new, so it triggers once, right after the first cat.
        if (GeneralStats.NormalCatsObtained() == 1 && newCat)
        {
            NewTutorial.instance.PrepareFor(20);
        }
        base.Back();
    }

    void Awake()
    {
        instance = this;
        // The canvas renders through the main camera, which lets the cat sprites and the canvas
        // share sorting layers.
        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
        // A new SubmitEvent replaces onEndEdit as a whole, so any listener assigned before Awake
        // is dropped and only OnEditEnd runs.
        InputField.SubmitEvent se = new InputField.SubmitEvent();
        se.AddListener(OnEditEnd);
        titleText.onEndEdit = se;
    }

    public void OnEditEnd(string _name)
    {
        Debug.Log("NEW NAME: " + _name);
        // A name longer than characterLimit is not stored. In every case the field is then reset
        // to the stored name, so rejected edits visibly revert.
        if (titleText.text.Length <= titleText.characterLimit)//cuando borran los minimos caracteres no se guarda el cambio en el nombre, assi que lo devolvemos a pelo
            meta.catName.SetValue(titleText.text, false);

        titleText.text = meta.GetName();
    }

    public override void Update()
    {
        // PingPong(t*2, 1) rises from 0 to 1 and falls back to 0 every second, and Lerp maps that
        // to a scale between 0.9 and 1.1. At t = 0.25 the PingPong value is 0.5, so the scale is
        // 1.0. Cats that are not new stay at scale 1.
        shareButtonTranform.localScale = Vector3.one * (newCat == true ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);
        base.Update();
    }

    /// <summary>
    /// blockSizeResize keeps the default text box; otherwise a taller box is used for longer unlock
    /// hints. A plain mannequin cat wears the pooled skin, so skin must be returned with it.
    /// </summary>
    public void PrepareForLockedSkin(SkinMeta _meta, bool blockSizeResize = false)
    {
        newCat = false;
        var skinMeta = _meta;

        if (blockSizeResize)
        {
            bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
            bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 134.64f);
        }
        else
        {
            bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -299.61f);
            bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 192.14f);
        }

        // Both action rows are hidden first so that at most the branch for this achievement turns
        // one back on.
        if (hopCheckButton.gameObject.transform.parent.gameObject.activeSelf == true)
            hopCheckButton.gameObject.transform.parent.gameObject.SetActive(false);

        if (socialButton.gameObject.transform.parent.gameObject.activeSelf == true)
            socialButton.gameObject.transform.parent.gameObject.SetActive(false);

        cat = SailorPool.GetManiqui();
        skin = SailorPool.GetSkin(_meta);
        cat.SetupSkin(skin);
        cat.transform.SetParent(catContainer);
        // One order above the canvas draws the cat in front of the popup's own images.
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;

        // Only the Special collection has per-achievement hints. Any other collection shows a
        // generic line naming the skin's collection.
        if (_meta.collection == MetaCategory.Collection.Special)
        {
            if (_meta.achievementType == SkinMeta.Achievement.FindRelics)
            {
                bottomText.text = Localization.GetText("achievement_cats_skins", 1).Replace("{0}", Localization.GetText("zones", skinMeta.unlockTextId));
                cat.SetLocked();
            }
            else if (_meta.achievementType == SkinMeta.Achievement.UpgradeBoat)
            {
                bottomText.text = Localization.GetText("achievement_cats_skins", 2).Replace("{0}", Localization.GetText("boat_names", skinMeta.unlockTextId));
                cat.SetLocked();
            }
            else if (_meta.achievementType == SkinMeta.Achievement.Other)
            {
                bottomText.text = Localization.GetText("achievement_cats_skins", skinMeta.unlockTextId);
                cat.SetLocked();
            }
            else if (_meta.achievementType == SkinMeta.Achievement.InstallHappyHop || _meta.achievementType == SkinMeta.Achievement.InstallKawaiiKitchen)
            {
                bottomText.text = Localization.GetText("achievement_cats_skins", skinMeta.unlockTextId);
                hopCheckButton.onClick.RemoveAllListeners();
                hopCheckButton.onClick.AddListener(delegate () { GameControl.instance.CheckUnlocks(); });
                hopCheckButton.gameObject.transform.parent.gameObject.SetActive(true);
                cat.GreyScale(true);
            }
            else if (_meta.achievementType == SkinMeta.Achievement.Seasonal)
            {
                // During the skin's own month the cat is greyscale; in any other month it is shown
                // as locked.
                if (System.DateTime.Now.Month == _meta.month)
                    cat.GreyScale(true);
                else
                    cat.SetLocked();

                bottomText.text = Localization.GetText("achievement_cats_skins", 15).Replace("{0}", Localization.GetText("months", _meta.month - 1));// * sustract 1 of month because months enum goes from 0 to 11, being january 0 and december 11
            }
            else if (_meta.achievementType == SkinMeta.Achievement.VisitRRSS)
            {
                bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
                bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 150);

                bottomText.text = Localization.GetText("achievement_cats_skins", skinMeta.unlockTextId);

                // Without network reachability the social row stays hidden, but the button is
                // still set up below.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    socialButton.gameObject.transform.parent.gameObject.SetActive(true);
                }

                cat.GreyScale(true);
                SetupSocialButton(_meta.id, skinMeta);
            }
            else if (_meta.achievementType == SkinMeta.Achievement.Cloud)
            {
                bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -267.7f);
                bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 150);

                bottomText.text = Localization.GetText("achievement_cats_skins", skinMeta.unlockTextId);

                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    hopCheckButton.gameObject.transform.parent.gameObject.SetActive(true);
                }

                cat.GreyScale(true);
                hopCheckButton.onClick.RemoveAllListeners();
                // The button sets checkingCloud, shows the veil with a timer of 10, and rechecks
                // unlocks. If that skin's state is still 0, it also initializes GCenter when it is
                // not ready or not logged in.
                hopCheckButton.onClick.AddListener(delegate ()
                {
                    CatPopup.checkingCloud = true;
                    Veil.instance.ActiveVeilWithTimer(10); GameControl.instance.CheckUnlocks();
                    if (GeneralStats.idSkins[171].state.content == 0)
                    {
                        if (!GCenter.ready || !GCenter.logged)
                        {
                            GCenter.Initialize();
                        }
                    }
                });
            }
        }
        else
        {
            bottomText.text = Localization.GetText("achievement_cats_skins", 13).Replace("{0}", Localization.GetText("skin_collections", (int)(skinMeta.collection)));
            cat.SetLocked();
        }

        // A skin name is read-only, so the edit button is hidden and the left padding kept for it
        // is removed.
        titleText.text = skinMeta.GetName();
        layoutGroup.padding.left = 0;
        editButton.gameObject.SetActive(false);
        titleText.interactable = false;

        if (closetButton.activeSelf)
            closetButton.SetActive(false);

        if (shareButton.activeSelf)
            shareButton.SetActive(false);
    }

    /// <summary>
    /// Stores meta, so OnEditEnd and Share would use this cat. The field is made non-interactable,
    /// however, and the share button is hidden. Unlike the other modes, the sorting layer is fixed
    /// to "Popup" rather than taken from the canvas.
    /// </summary>
    public void PrepareForLockedCat(CatMeta _meta)
    {
        newCat = false;
        meta = _meta;

        socialButton.gameObject.transform.parent.gameObject.SetActive(false);

        bottomText.rectTransform.anchoredPosition = new Vector3(0.3f, -299.61f);
        bottomText.rectTransform.sizeDelta = new Vector2(bottomText.rectTransform.rect.width, 192.14f);
        titleText.text = _meta.GetName();
        layoutGroup.padding.left = 0;
        editButton.gameObject.SetActive(false);
        titleText.interactable = false;

        cat = SailorPool.GetCat(_meta);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer("Popup");
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;

        // For a special cat with an achievement type other than the two handled here, this block
        // sets neither a new text nor the locked look.
        if (_meta.special)
        {
            if (_meta.achievementType == CatMeta.Achievement.UnlockZone)
            {
                bottomText.text = Localization.GetText("achievement_cats_skins", 0).Replace("{0}", Localization.GetText("zones", meta.unlockTextId));
                cat.SetLocked();
            }
            else if (_meta.achievementType == CatMeta.Achievement.Other)
            {
                bottomText.text = Localization.GetText("achievement_cats_skins", meta.unlockTextId);
                cat.SetLocked();
            }
        }
        else
        {
            bottomText.text = Localization.GetText("achievement_cats_skins", 12);
            cat.SetLocked();
        }

        if (closetButton.activeSelf)
            closetButton.SetActive(false);

        if (shareButton.activeSelf)
            shareButton.SetActive(false);

        if (hopCheckButton.gameObject.transform.parent.gameObject.activeSelf == true)
            hopCheckButton.gameObject.transform.parent.gameObject.SetActive(false);

        if (socialButton.gameObject.transform.parent.gameObject.activeSelf == true)
            socialButton.gameObject.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks the icon and colour index and the link from unlockTextId. socialButtonIconSprites and
    /// socialButtonBackgorundColors must have enough entries for those indices. An unknown id only
    /// logs a warning, so the previous icon stays and the button has no listener.
    /// </summary>
    private void SetupSocialButton(int id, SkinMeta skinMeta)
    {
        socialButton.onClick.RemoveAllListeners();

        switch (skinMeta.unlockTextId) // * this is the hade out tlanguage text id
        {
            case 8:// follow Patusas on Instagram
                socialButtonIconImage.sprite = socialButtonIconSprites[0];
                socialButtonBaseImage.color = socialButtonBackgorundColors[0];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 17);//* instagram
                socialButton.onClick.AddListener(delegate () {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("instagram");
                });
                break;
            case 9:// follow Patusas on Facebook
                socialButtonIconImage.sprite = socialButtonIconSprites[1];
                socialButtonBaseImage.color = socialButtonBackgorundColors[1];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 16);//* facebook
                socialButton.onClick.AddListener(delegate () {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("facebook");
                });
                break;
            case 10:// follow Patusas on Twitter
                socialButtonIconImage.sprite = socialButtonIconSprites[2];
                socialButtonBaseImage.color = socialButtonBackgorundColors[2];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 17);//* twitter
                socialButton.onClick.AddListener(delegate () {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("twitter");
                });
                break;
            case 19:
                socialButtonIconImage.sprite = socialButtonIconSprites[4];
                socialButtonBaseImage.color = socialButtonBackgorundColors[4];
                socialButtonText.text = Localization.GetText("achievement_cats_skins", 18);//* video
                socialButton.onClick.AddListener(delegate () {
                    MelvovexAudio.WEvent("button");
                    SocialManager.UrlClick("youtube");
                });
                break;
            default:
                Debug.LogWarning("Couldn't find social URL reference.");
                break;
        }
    }


    /// <summary>
    /// A new cat always forces confetti. It registers the coins controller on this canvas so the
    /// share reward can animate here, and keeps the shell visible; a repeat cat hides the shell.
    /// </summary>
    public void PrepareForCat(CatMeta _meta, bool _newCat, bool _closetButtonActive, bool avoidSfx = false, bool _forceConfetti = false, bool _withBackground = false)
    {
        meta = _meta;
        newCat = _newCat;
        closetButtonActive = _closetButtonActive;
        forceConfetti = newCat == true ? true : _forceConfetti;
        bottomText.text = _meta.GetDescription();
        titleText.text = (_meta.GetName());
        // The left padding matches the edit button's width, which keeps the title centred next to
        // the icon.
        layoutGroup.padding.left = (int)editButton.rectTransform.sizeDelta.x;
        editButton.gameObject.SetActive(true);
        titleText.interactable = true;

        cat = SailorPool.GetCat(_meta);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        cat.StartExpression(Cat.CatExpressions.Normal, -1);
        cat.freezeAnims = false;

        if (newCat == false)
        {
            shell.SetActive(false);
        }
        else
        {
            UIController.RegisterCoinsController(canvas, false);
        }

        // With avoidSfx, a new cat plays no sound at all, while a repeat cat plays the plain popup
        // sound instead of the repeat sound.
        if (newCat == true || forceConfetti)
        {
            confeti.gameObject.SetActive(true);
            if (!avoidSfx)
            {
                MelvovexAudio.WEvent("open_gacha");
                MelvovexAudio.WEvent("open_gacha_wee");
                MelvovexAudio.WEvent("open_gacha_new");
            }
        }
        else
        {
            if (!avoidSfx)
            {
                MelvovexAudio.WEvent("open_gacha_repeat");
            }
            else
            {
                MelvovexAudio.WEvent("popup");
            }

            if (confeti.gameObject.activeSelf)
                confeti.gameObject.SetActive(false);
        }

        if (closetButton.activeSelf != closetButtonActive)
            closetButton.SetActive(closetButtonActive);

        if (socialButton.gameObject.transform.parent.gameObject.activeSelf == true)
            socialButton.gameObject.transform.parent.gameObject.SetActive(false);

        if (hopCheckButton.gameObject.transform.parent.gameObject.activeSelf == true)
            hopCheckButton.gameObject.transform.parent.gameObject.SetActive(false);

        if (_withBackground)
        {
            // The popup background becomes fully transparent so that the idle background, started
            // 20 orders below the canvas, shows through.
            background.color = new Color(1, 1, 1, 0);
            BackgroundPatusas.instance.StartIdle(canvas.sortingLayerName, canvas.sortingOrder - 20);
            patusasBackground = true;
        }
    }

    /// <summary>
    /// The reward is flagged only for a new cat when today's share is not done yet. Clearing newCat
    /// then stops the pulse and prevents a second flag. sharedCoin is set before the analytics
    /// call, so the call reports it.
    /// </summary>
    public void Share()
    {
        MelvovexAudio.WEvent("button");
        QuestNotification.instance.FastHideNotification();
        if (newCat == true && DailySystem.shareDone.content == false)
        {
            GeneralStats.sharedCoin.SetValue(true, false);
            newCat = false;
        }

        // The list is reused and cleared, so only this share's hidden elements are recorded.
        if (shareElementsDisabled == null) shareElementsDisabled = new List<GameObject>();
        else shareElementsDisabled.Clear();

        foreach (var se in shareElements)
        {
            if (se != null && se.activeSelf)
            {
                se.SetActive(false);
                shareElementsDisabled.Add(se);
            }
        }

        // The scale, expression and animation are reset and an Update is forced so the shared
        // image shows a neutral cat at normal size. The edit icon is also hidden from it.
        cat.transform.localScale = Vector3.one;
        cat.CleanExpression();
        cat.Update();
        editNameIcon.enabled = false;

        StaticAnalytics.Share(StaticAnalytics.ItemType.Cat, meta.id, GeneralStats.sharedCoin.content);

        HShare.instance.PrepareCatPopup(ShareCallback, meta.GetName());
    }

    /// <summary>
    /// Depends on Share having run first, because shareElementsDisabled is only created there.
    /// </summary>
    public void ShareCallback()
    {
        foreach (var se in shareElementsDisabled)
        {
            se.SetActive(true);
        }

        shareElementsDisabled.Clear();

        // Pays 1 hard currency once, clears the flag and marks today's share as done. If the popup
        // is still active, the coin animates out of the shell. Otherwise a FishingPopup showing
        // the coin is queued on the UIController.
        if (GeneralStats.sharedCoin.content == true)
        {
            GeneralStats.AddHard(1);
            GeneralStats.sharedCoin.SetValue(false, false);
            DailySystem.shareDone.SetValue(true, false);

            if(gameObject.activeSelf)
            {
                UIController.instance.coinsController.StartAnim(0, shell.transform.position, 1, true, true);
                shell.SetActive(false);
            }
            else
            {
                UIController.instance.queue.Add(()=>{
                    MelvovexAudio.WEvent("popup");
                    PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(1);
                });
            }
        }

        editNameIcon.enabled = true;
        // cat can be null here if the popup was closed before the share finished.
        if (cat != null)
        {
            cat.freezeAnims = false;
        }
    }

    /// <summary>
    /// Opens the closet menu 200 orders above this popup and passes meta, newCat, forceConfetti and
    /// patusasBackground so it knows what this popup was showing. The pooled cat is returned, and
    /// the popup is closed through base.Back, which skips this class's Back: onClosed, the tutorial
    /// hooks and closing the background do not run here.
    /// </summary>
    public void Collection()
    {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        UIController.instance.ChangeState(UIState.MenuFullScreen);
        GameObject.Instantiate(closetMenu);
        ClosetPager.instance.ForceOrder(canvas.sortingOrder + 200, canvas.sortingLayerID);
        ClosetPager.instance.OnExitCatPopupMeta(meta, newCat, forceConfetti, patusasBackground);
        ClosetPager.instance.SetInitialPageFor(meta);
        CoinPool.instance.RestartPool();
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        active = false;
        this.gameObject.SetActive(false);
        base.Back();
    }

    public void Close()
    {
        Back();
    }

    public void CloseOutside()
    {
        // While closeCooldown is still positive, outside taps are ignored; this keeps the tap that
        // opened the popup from closing it at once.
        if (closeCooldown <= 0)
        {
            Back();
        }
    }
}
