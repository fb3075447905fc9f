/*
 * Shows a promotional popup in one of two modes, Hop or Kawaii, each with its own panel, a pooled
 * cat wearing a fixed skin and a pulsing download button. A PrepareFor method must run first to
 * set the mode and take a cat and skin from SailorPool, which Back then returns and clears.
 * Download opens a server-configurable store address for the current mode, and DontShowAgain
 * stores a per-mode flag before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SocialCatPopup : Popup
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened popup.
    /// </summary>
    public static SocialCatPopup instance;
    public Text bottomText;
    public Text titleText;
    public Transform catContainer;
    public Canvas canvas;
    public Transform downloadButton;
    public CatMeta catMeta;
    public SkinMeta happyHopSkinMeta;
    /// <summary>
    /// Sprites kept just behind the canvas by ForceSortingOrder.
    /// </summary>
    public SpriteRenderer[] items;


    /*Para formula kawaii*/
    public SkinMeta kawaiiSkinMeta;
    public CatMeta kawaiiCatMeta;
    public Transform catContainerKawaii;
    public Transform downloadButtonKitchen;
    public GameObject[] kawaiiPanels;
    public GameObject hopPanel, kawaiiPanel;
    Cat cat;
    Skin skin;

    /// <summary>
    /// Mode set by the PrepareFor methods; Download and DontShowAgain branch on it.
    /// </summary>
    [HideInInspector]
    public PopupType actual;

    /// <summary>
    /// Canvas order captured in Awake and restored on every reuse.
    /// </summary>
    int initialSorting;

    public ParticleSystem confeti;

    public override void OnPopupReuse()
    {
        ForceSortingOrder(initialSorting);
        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order)
    {
        canvas.sortingOrder = order;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].sortingLayerName = canvas.sortingLayerName;
            // Every item draws one order below the canvas, and item 0 two below, so it sits behind
            // the other items.
            items[i].sortingOrder = canvas.sortingOrder - 1;
            if (i == 0)
            {
                items[i].sortingOrder = canvas.sortingOrder - 2;
            }
        }
    }

    void OnEnable()
    {
        // Reset on every enable, so CloseOutside does nothing until closeCooldown is at or below
        // zero.
        closeCooldown = 0.5f;
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();
        // Returns both the cat and skin taken in PrepareFor; the fields are cleared so they are
        // not returned twice.
        SailorPool.ReturnSailor(cat, skin);
        cat = null;
        skin = null;
        active = false;
        gameObject.SetActive(false);
        base.Back();
    }

    void Awake()
    {
        instance = this;
        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }

    public override void Update()
    {
        // Both download buttons pulse between 0.9 and 1.1 scale, one cycle per second.
        downloadButton.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
        downloadButtonKitchen.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
        base.Update();
    }

    public void CloseOutside()
    {
        if (closeCooldown <= 0)
        {
            Back();
        }
    }

    private void PreprareFor(PopupType type)
    {
        // Shows only the panel that matches the type, calling SetActive only when the state
        // differs.
        if(hopPanel.activeSelf != (type == PopupType.Hop))
        {
            hopPanel.SetActive(type == PopupType.Hop);
        }
        if (kawaiiPanel.activeSelf != (type == PopupType.Kawaii))
        {
            kawaiiPanel.SetActive(type == PopupType.Kawaii);
        }
    }

    public void PrepareForHappyHop()
    {
        actual = PopupType.Hop;
        PreprareFor(actual);
        bottomText.text = Localization.GetText("achievement_cats_skins", 14);
        titleText.text = happyHopSkinMeta.GetName() + "!";
        skin = SailorPool.GetSkin(happyHopSkinMeta);
        // The Hop mode uses the pool's generic maniqui, while Kawaii asks for the specific
        // kawaiiCatMeta.
        cat = SailorPool.GetManiqui();
        cat.enabled = true;
        cat.SetupSkin(skin);
        cat.transform.SetParent(catContainer);
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        cat.freezeAnims = false;
    }

    /*Para formula Kawaii*/
    public void PrepareForKawaii(int panel)
    {
        actual = PopupType.Kawaii;
        PreprareFor(actual);
        // Only the panel at the given index is active; an index outside the array leaves all
        // panels off.
        for(int i = 0; i < kawaiiPanels.Length; i++)
        {
            kawaiiPanels[i].SetActive(i == panel);
        }
        skin = SailorPool.GetSkin(kawaiiSkinMeta);
        cat = SailorPool.GetCat(kawaiiCatMeta);
        cat.enabled = true;
        cat.SetupSkin(skin);
        cat.transform.SetParent(catContainerKawaii);
        cat.SetupOrder(canvas.sortingOrder + 1);
        cat.SetupLayer(canvas.sortingLayerName);
        cat.transform.localScale = Vector3.one;
        cat.transform.localPosition = Vector3.zero;
        cat.freezeAnims = false;
    }

    public void Close()
    {
        Back();
    }

    /// <summary>
    /// Both are created on first use and kept in static fields, shared by every instance.
    /// </summary>
    static ServerString r_happyhopUrl;
    static ServerString r_kawaiikitchenUrl;
    public void Download()
    {
        if (actual == PopupType.Hop)
        {
            if (r_happyhopUrl == null)
            {
                r_happyhopUrl = new ServerString("happyhopUrl", "https://play.google.com/store/apps/details?id=com.fendalor.hop");
            }

            Application.OpenURL(r_happyhopUrl.content);
        }
        else if (actual == PopupType.Kawaii)
        {
            // Sends the analytics event at most once: only before the first recorded download and
            // while the popup state is 1. The event suffix is A for panel 0 and B for any other
            // panel.
            if (!GeneralStats.kawaiiKitchenPopupDownloaded.content
                && GeneralStats.kawaiiKitchenPopupState.content == 1)
            {
                GeneralStats.kawaiiKitchenPopupDownloaded.SetValue(true);
                StaticAnalytics_GameAnalytics.SendGameAnalytics("SCPopup:Pulsado" + (GeneralStats.kawaiiKitchenPopupPanel.content == 0 ? "A" : "B"), GeneralStats.kawaiiKitchenPopupShowed.content);
            }
            
            if (r_kawaiikitchenUrl == null)
            {
                r_kawaiikitchenUrl = new ServerString("kawaiikitchenUrl", "https://play.google.com/store/apps/details?id=com.fendalor.kawaiikitchen");
            }

            Application.OpenURL(r_kawaiikitchenUrl.content);
        }
        MelvovexAudio.WEvent("button", 0, 1, 1);
    }

    public void DontShowAgain()
    {
        if (actual == PopupType.Hop)
        {
            // The flag is stored per mode, so opting out of one mode does not affect the other.
            GeneralStats.dontShowAgainHop.SetValue(true);
        }
        else if (actual == PopupType.Kawaii)
        {
            GeneralStats.dontShowAgainKawaii.SetValue(true);
        }
        MelvovexAudio.WEvent("button", 0, 1, 1);
        Close();
    }

    public enum PopupType
    {
        Hop, Kawaii
    }
}
