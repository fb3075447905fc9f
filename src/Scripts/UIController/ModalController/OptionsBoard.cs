/*
 * Runs an options modal. Start registers it on the Android back stack, and UpdateOptionsBoard then
 * fills every toggle, label and visibility from Options, GCenter, Belnoren.Legal and a server
 * config. Each button handler plays a click sound and hands the change to Options or
 * Options.instance. The social and rate buttons open a locked-skin or rate popup while the linked
 * skin entry's state is 0, and otherwise send a key to ExternalWebPlayerInteraction. Update polls
 * public static flags, handling at most one per frame, and replaces the open popup with a
 * SkinPopup drawn above this board. Back destroys optionsCanvas, and outside taps only close the
 * board after closeCooldown runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsBoard : Interface
{
    /// <summary>
    /// Set in Awake, so the most recently awakened board is the one reachable statically.
    /// </summary>
    public static OptionsBoard instance;

    public Canvas canvas;

    public Color onColor;
    public Color offColor;

    public GameObject optionsCanvas;
    public GameObject creditsCanvas;
    public GameObject consent;
    public Image consentColor;

    public SliderButton sfxSliderButton;
    public SliderButton musicSliderButton;
    public SliderButton notificationsSliderButton;
    public SliderButton GPASliderButton;
    public LocalizedText languageSelectedLocalizedText;
    public Text idText;
    public Text versionText;
    public Text gamecenterText;

    // Announments
    public GameObject rateStars;

    /// <summary>
    /// Fetched lazily on the first read of rateStarsConfig, with false as default and any provider;
    /// because it is static, the cached object outlives this board.
    /// </summary>
    static ServerBool m_rateStarsConfig;
    public static ServerBool rateStarsConfig
    {
        get
        {
            if (m_rateStarsConfig == null) m_rateStarsConfig = ServerConfigs.GetVar("rateStars", false, ServerConfigs.ProviderType.Any);
            return m_rateStarsConfig;
        }
    }

    /// <summary>
    /// Last popup this board opened; Update closes it if it is still active before opening a new
    /// one, and the button handlers overwrite it.
    /// </summary>
    Popup popup;

    /// <summary>
    /// Update checks these in the order facebook, twitter, youtube, instagram, rate and handles
    /// only the first one that is set, so several flags set together are served on successive
    /// frames.
    /// </summary>
    public static bool facebookFlag = false;
    public static bool instagramFlag = false;
    public static bool twitterFlag = false;
    public static bool youtubeFlag = false;
    public static bool rateFlag = false;

    private void Awake()
    {
        instance = this;
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);

        base.Suscribe();
        // Runs after base.Suscribe and overrides the field's initial 1, so outside taps are
        // ignored for half a second after Start.
        closeCooldown = 0.5f;
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button");
        // The menu is reported closed and the base Back runs before optionsCanvas is destroyed;
        // afterwards every LocalizedText is refreshed.
        UIController.instance.ClosedMenu();

        base.Back();
        Destroy(optionsCanvas.gameObject);

        LocalizedText.RefreshAll();
    }

    public void DebugText()
    {
        Belnoren.DebugMenu.TickOpen();
    }

    /// <summary>
    /// Counts down in Update and may go below zero; CloseOutside acts only once it is 0 or less.
    /// </summary>
    float closeCooldown = 1;

    public void Update()
    {
        if (closeCooldown > 0) closeCooldown -= Time.deltaTime;

        if (facebookFlag)
        {
            // Closing the previous popup first means only one popup from this board is open before
            // another is taken from the pool.
            if (popup != null && popup.gameObject.activeSelf) popup.Back();

            // Clearing the flag at once stops the same popup from being reopened on the next
            // frame.
            facebookFlag = false;
            LocalizedText.RefreshAll();
            SkinPopup sp = PopupPool.Instance.ReusePopup<SkinPopup>();
            // Places the popup 150 sorting steps above this board's canvas, e.g. order 10 gives
            // 160.
            sp.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
            sp.PrepareFor(GeneralStats.idSkins[170], true, false, false, false, true, false, false, 0, 0);
            popup = sp;
        }

        else if (twitterFlag)
        {
            if (popup != null && popup.gameObject.activeSelf) popup.Back();

            twitterFlag = false;
            LocalizedText.RefreshAll();
            SkinPopup sp = PopupPool.Instance.ReusePopup<SkinPopup>();
            sp.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
            sp.PrepareFor(GeneralStats.idSkins[169], true, false, false, false, true, false, false, 0, 0);
            popup = sp;
        }

        else if (youtubeFlag)
        {
            if (popup != null && popup.gameObject.activeSelf) popup.Back();

            youtubeFlag = false;
            LocalizedText.RefreshAll();
            SkinPopup sp = PopupPool.Instance.ReusePopup<SkinPopup>();
            sp.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
            sp.PrepareFor(GeneralStats.idSkins[173], true, false, false, false, true, false, false, 0, 0);
            popup = sp;
        }

        else if (instagramFlag)
        {
            if (popup != null && popup.gameObject.activeSelf) popup.Back();

            instagramFlag = false;
            LocalizedText.RefreshAll();
            SkinPopup sp = PopupPool.Instance.ReusePopup<SkinPopup>();
            sp.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
            sp.PrepareFor(GeneralStats.idSkins[168], true, false, false, false, true, false, false, 0, 0);
            popup = sp;
        }

        else if (rateFlag)
        {
            if (popup != null && popup.gameObject.activeSelf) popup.Back();

            rateFlag = false;
            LocalizedText.RefreshAll();
            SkinPopup sp = PopupPool.Instance.ReusePopup<SkinPopup>();
            sp.ForceSortingOrder(canvas.GetComponent<Canvas>().sortingOrder + 150, "Popup");
            sp.PrepareFor(GeneralStats.idSkins[172], true, false, false, false, true, false, false, 0, 0);
            popup = sp;
        }
    }

    public void CloseOutside()
    {
        // Ignored while closeCooldown is still positive, e.g. with 0.2 seconds left the tap does
        // nothing.
        if (closeCooldown <= 0) Back();
    }

    void Start()
    {
        // Subscribing first sets closeCooldown to 0.5 before the board's contents are filled.
        Suscribe();
        UpdateOptionsBoard();
    }

    public void Consent()
    {
        MelvovexAudio.WEvent("button");
        LocalizedText.RefreshAll();
        // Assigning with = replaces any earlier handler, so only this board re-syncs when the
        // consent flow ends.
        Belnoren.Consent.onEnded = new Action(UpdateOptionsBoard);
        Belnoren.SceneCore.instance.ShowConsent();
    }

    public void UpdateOptionsBoard()
    {
        // Rebuilds every control from current state and can be called again at any time, as
        // Consent does when the consent flow ends.
        gamecenterText.text        = Options.Gcen();
        UpdateSFXSliderButton();
        UpdateMusicSliderButton();
        UpdateNotificationsSliderButton();
        UpdateLanguageSelected();
        UpdateGPASliderButton();
        FillVersionText();
        FillIDText();

        // SetActive is only called when the wanted state differs; the consent row shows when
        // hideConsent is false.
        if (consent.activeSelf != !Belnoren.Legal.hideConsent) consent.SetActive(!Belnoren.Legal.hideConsent);
        // The rate row follows the server value; the first read here triggers the lazy fetch.
        if (rateStars.activeSelf != rateStarsConfig.content) rateStars.SetActive(rateStarsConfig.content);
        // Tints the consent control onColor when consent has been given, offColor otherwise.
        consentColor.color = Belnoren.Legal.consented ? onColor : offColor;
    }

    void UpdateSFXSliderButton()
    {
        if (Options.sfx.content)
        {
            sfxSliderButton.SwitchOnButton();
        }
        else
        {
            sfxSliderButton.SwitchOffButton();
        }
    }

    void UpdateMusicSliderButton()
    {
        if (Options.music.content)
        {
            musicSliderButton.SwitchOnButton();
        }
        else
        {
            musicSliderButton.SwitchOffButton();
        }
    }

    void UpdateNotificationsSliderButton()
    {
        if (Options.notificationsEnabled.content)
        {
            notificationsSliderButton.SwitchOnButton();
        }
        else
        {
            notificationsSliderButton.SwitchOffButton();
        }
    }

    void UpdateLanguageSelected()
    {
        // A stored language of -1 falls back to Localization.GetLang(); any other value is used as
        // the id directly.
        languageSelectedLocalizedText.id = Options.language.content == -1 ? Localization.GetLang() : Options.language.content;
        Localization.Initialize();
    }

    void UpdateGPASliderButton()
    {
        // Shows on only when GCenter is both ready and logged; if either is false the switch shows
        // off.
        if (GCenter.ready && GCenter.logged)
        {
            GPASliderButton.SwitchOnButton();
        }
        else
        {
            GPASliderButton.SwitchOffButton();
        }
    }

    public void ToggleSFXVolume()
    {
        MelvovexAudio.WEvent("button");
        Options.instance.ToggleSFXVolume();
    }

    public void ToggleMusicVolume()
    {
        MelvovexAudio.WEvent("button");
        Options.instance.ToggleMusicVolume();
    }

    public void ToggleNotifications()
    {
        MelvovexAudio.WEvent("button");
        Options.instance.ToggleNotifications();
    }

    public void LerpToNextLanguage()
    {
        MelvovexAudio.WEvent("button");
        Options.instance.NextLanguage();
        // Unlike UpdateLanguageSelected, the stored value is copied without the -1 fallback, and
        // only options texts are refreshed, not all of them.
        languageSelectedLocalizedText.id = Options.language.content;
        LocalizedText.RefreshOptions();
    }

    public void LerpToPreviousLanguage()
    {
        MelvovexAudio.WEvent("button");
        Options.instance.PreviousLanguage();
        languageSelectedLocalizedText.id = Options.language.content;
        LocalizedText.RefreshOptions();
    }

    public void ToggleGPALog()
    {
        MelvovexAudio.WEvent("button");
        Options.instance.ToggleGPALog();
    }

    public void OpenMoreGamesURL()
    {
        MelvovexAudio.WEvent("button");
        Options.OpenMoreGamesURL();
    }
    public void OpenRanking()
    {
        MelvovexAudio.WEvent("button");
        Options.ShowRankings();
    }

    public void RateApp()
    {
        MelvovexAudio.WEvent("button");
        // State 0 opens a RatePopup above this board; any other state sends the "rate" key out
        // instead.
        if (GeneralStats.idSkins[172].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<RatePopup>();
            (popup as RatePopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as RatePopup).Prepare();
        }
        else
        {
            ExternalWebPlayerInteraction("rate");
        }
    }

    public void LikeTwitter()
    {
        MelvovexAudio.WEvent("button");
        // Same pattern as RateApp, but a CatPopup shows idSkins[169] as a locked skin while its
        // state is 0.
        if (GeneralStats.idSkins[169].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[169], true);
        }
        else
        {
            ExternalWebPlayerInteraction("twitter");
        }
    }

    public void LikeFacebook()
    {
        MelvovexAudio.WEvent("button");
        // Same locked-skin check, for idSkins[170] and the "facebook" key.
        if (GeneralStats.idSkins[170].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[170], true);
        }
        else
        {
            ExternalWebPlayerInteraction("facebook");
        }
    }

    public void LikeInstagram()
    {
        MelvovexAudio.WEvent("button");
        // Same locked-skin check, for idSkins[168] and the "instagram" key.
        if (GeneralStats.idSkins[168].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[168], true);
        }
        else
        {
            ExternalWebPlayerInteraction("instagram");
        }
    }

    /// <summary>
    /// Static, so it can be called without an instance; it never opens a popup.
    /// </summary>
    public static void LikeWeb()
    {
        MelvovexAudio.WEvent("button");
        ExternalWebPlayerInteraction("web");
    }

    /// <summary>
    /// Same steps as LikeTwitter.
    /// </summary>
    public void OptionsLikeTwitter()
    {
        MelvovexAudio.WEvent("button");
        if (GeneralStats.idSkins[169].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[169], true);
        }
        else
        {
            ExternalWebPlayerInteraction("twitter");
        }
    }

    /// <summary>
    /// Same steps as LikeFacebook.
    /// </summary>
    public void OptionsLikeFacebook()
    {
        MelvovexAudio.WEvent("button");
        if (GeneralStats.idSkins[170].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[170], true);
        }
        else
        {
            ExternalWebPlayerInteraction("facebook");
        }
    }

    /// <summary>
    /// Same steps as LikeInstagram.
    /// </summary>
    public void OptionsLikeInstagram()
    {
        MelvovexAudio.WEvent("button");
        if (GeneralStats.idSkins[168].state.content == 0)
        {
            LocalizedText.RefreshAll();
            MelvovexAudio.WEvent("popup");
            popup = PopupPool.Instance.ReusePopup<CatPopup>();
            (popup as CatPopup).ForceSortingOrder(canvas.sortingOrder + 150);
            (popup as CatPopup).PrepareForLockedSkin(GeneralStats.idSkins[168], true);
        }
        else
        {
            ExternalWebPlayerInteraction("instagram");
        }
    }

    /// <summary>
    /// Same as LikeWeb, but as an instance method.
    /// </summary>
    public void OptionsLikeWeb()
    {
        MelvovexAudio.WEvent("button");
        ExternalWebPlayerInteraction("web");
    }

    public static void ExternalWebPlayerInteraction(string likeURL)
    {
        // When offline the call does nothing and gives the player no feedback.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            SocialManager.UrlClick(likeURL);
        }
    }

    public void OpenCredits()
    {
        MelvovexAudio.WEvent("button");
        // Moves the boat to (50, 50, 1) and hides the current zone before the credits canvas is
        // created.
        GameControl.instance.boat.transform.position = new Vector3(50, 50, 1);
        GameControl.instance.currentZone.gameObject.SetActive(false);
        GameObject cCG = Instantiate(creditsCanvas);
        // The credits board receives this board's own GameObject in its optionsCanvas field, while
        // this board's optionsCanvas is deactivated rather than destroyed.
        cCG.GetComponent<CreditsBoard>().optionsCanvas = gameObject;
        optionsCanvas.SetActive(false);
        LocalizedText.RefreshAll();
    }

    public void FillVersionText()
    {
        versionText.text = Options.ApplicationVersion();
    }

    public void FillIDText()
    {
        idText.text = Options.ControlString();
    }

    public void CloseButton()
    {
        // Unlike CloseOutside, this closes at once and ignores closeCooldown.
        Back();
    }
}
