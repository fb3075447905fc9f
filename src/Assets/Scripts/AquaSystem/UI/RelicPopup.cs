/*
 * Popup that shows one relic, either unlocked or as a black silhouette, with confetti, a share
 * action and a link to the relic collection. A caller picks the view with PrepareForRelic or
 * PrepareForLockedRelic, and OnPopupReuse resets what the locked view changes. Share hides the
 * share elements, moves the popup and passes ShareCallback to HShare. The callback restores the
 * view and grants one shell if the share earned it. Back and Collection both close the popup, but
 * only Back runs onExit and sets the interstitial flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belnoren;

public class RelicPopup : Popup
{
    public static RelicPopup instance;
    
    public SpriteRenderer relicSR;
    public Text bottomText;
    public Text titleText;
    public Canvas canvas;

    public GameObject shell;
    public Transform shareButton;
    public GameObject collectionButton;
    public GameObject relicMenu;
    public ParticleSystem confeti;
    public GameObject relicContainer;
    public Sprite[] icons;
    public Image icon;

    public GameObject[] shareElements;
    private List<GameObject> shareElementsDisabled;
    /// <summary>
    /// Invoked once by Back and then cleared, so a handler never fires for a later showing.
    /// </summary>
    [HideInInspector] public Action onExit;

    private RelicMeta meta;
    private bool newRelic;
    /// <summary>
    /// True for every new relic, and otherwise only when the caller asks, so confetti can play for
    /// a relic that is already owned.
    /// </summary>
    private bool forceConfetti;

    private float idleTimer;
    /// <summary>
    /// While true, the idle scale animation is held at scale one, as during sharing and the locked
    /// view.
    /// </summary>
    private bool blockIdle = false;

    public RectTransform sharePosition;
    public RectTransform normalPosition;
    public RectTransform popupRect;

    void Awake()
    {
        instance = this;
        canvas.worldCamera = Camera.main;
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        UIController.UnRegisterCoinsController(canvas);
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();

        if(RelicsPager1.instance != null)
        {
            RelicsPager1.instance.isShowingPopup = false;
        }

        gameObject.SetActive(false);
        active = false;
        if(onExit != null)
        {
            onExit();
            onExit = null;
        }
        UIController.doRelicInterstitial = true;
        UIController.interstitialLocation = "lc20";
        base.Back();
    }

    public override void OnPopupReuse()
    {
        // The locked view tints the sprite black, blocks idle and hides the share button, so each
        // reuse restores these.
        icon.sprite = icons[0];
        // The shell object is shown only while the daily share reward is still unclaimed.
        shell.SetActive(!DailySystem.shareDone.content);
        UIController.RegisterCoinsController(canvas, true);
        if(confeti.gameObject.activeSelf)
            confeti.gameObject.SetActive(false);
        forceConfetti = false;
        shareButton.gameObject.SetActive(true);
        blockIdle = false;
        relicSR.color = Color.white;
        base.OnPopupReuse();
    }

    public override void Update()
    {
        // The share button pulses between 0.9 and 1.1 scale only for a new relic.
        shareButton.localScale = Vector3.one * (newRelic ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1f);
        if(blockIdle)
            relicContainer.transform.localScale = Vector3.one;
        else
            idleTimer = GameControl.instance.Idle(relicContainer, relicContainer.transform.localScale.z, idleTimer, 0.98f, 1.05f, 2.5f);
            
        base.Update();
    }

    public void PrepareForRelic(RelicMeta _meta, bool _newRelic, bool collectionButtonActive, bool avoidSfx = false, bool _forceConfetti = false)
    {
        meta = _meta;
        newRelic = _newRelic;
        forceConfetti = newRelic ? true : _forceConfetti;

        bottomText.text = meta.GetDescription() + " <color=#0B3E91>+info</color>";
        titleText.text = meta.GetName();
        relicSR.sprite = meta.sprite;

        // A relic that is already owned offers no share reward, so the shell and the coins display
        // are removed.
        if(!newRelic)
        {
            shell.SetActive(false);
            UIController.UnRegisterCoinsController(canvas);
        }

        if(collectionButton.activeSelf != collectionButtonActive)
            collectionButton.SetActive(collectionButtonActive);

        if(newRelic || forceConfetti)
        {
            confeti.gameObject.SetActive(true);
            if(!avoidSfx)
            {
                MelvovexAudio.WEvent("open_gacha", 0f, 1f, 1f);
                MelvovexAudio.WEvent("open_gacha_wee", 0f, 1f, 1f);
                MelvovexAudio.WEvent("open_gacha_new", 0f, 1f, 1f);
            }
            
            // The particles are advanced 10 seconds before playing, so the confetti is already
            // spread out when the popup appears.
            confeti.Simulate(10f);
            confeti.Play();
        }
        else
        {
            if(confeti.gameObject.activeSelf)
                confeti.gameObject.SetActive(false);
        }
    }

    public void PrepareForLockedRelic(RelicMeta _meta)
    {
        meta = _meta;
        newRelic = false;

        // The locked view shows a localized hint and "????" instead of the relic's real
        // description and name, and disables every reward and navigation control.
        bottomText.text = Localization.GetText("relic_popup", 0, false, false);
        titleText.text = "????";
        relicSR.sprite = meta.sprite;
        relicSR.color = Color.black;
        blockIdle = true;

        shell.SetActive(false);
        UIController.UnRegisterCoinsController(canvas);
        collectionButton.SetActive(false);
        confeti.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
    }

    public void Share()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        QuestNotification.instance.FastHideNotification();
        // The share reward is marked pending only for a new relic on a day with no share yet.
        // newRelic is then cleared, so a second share cannot mark it again.
        if(newRelic && !DailySystem.shareDone.content)
        {
            GeneralStats.sharedCoin.SetValue(true);
            newRelic = false;
        }

        popupRect.anchoredPosition = sharePosition.anchoredPosition;

        if(shareElementsDisabled == null)
        {
            shareElementsDisabled = new List<GameObject>();
        }
        else
        {
            shareElementsDisabled.Clear();
        }

        // Only elements that were active are hidden and remembered, so ShareCallback re-enables
        // exactly those.
        foreach(GameObject gu in shareElements)
        {
            if(gu != null && gu.activeSelf)
            {
                gu.SetActive(false);
                shareElementsDisabled.Add(gu);
            }
        }

        blockIdle = true;
        relicContainer.transform.localScale = Vector3.one;
        StaticAnalytics.Share(StaticAnalytics.ItemType.Cat, meta.id, GeneralStats.sharedCoin.content);

        HShare.instance.PrepareRelicPopup(ShareCallback, meta.GetName());
    }

    public void ShareCallback()
    {
        foreach(GameObject gu in shareElementsDisabled)
        {
            gu.SetActive(true);
        }
        shareElementsDisabled.Clear();

        // The pending flag is turned into one hard coin and marks the daily share done. If the
        // popup has been closed meanwhile, the reward popup is queued instead of animating the
        // shell.
        if(GeneralStats.sharedCoin.content)
        {
            GeneralStats.AddHard(1);
            GeneralStats.sharedCoin.SetValue(false);
            DailySystem.shareDone.SetValue(true);
            if(gameObject.activeSelf)
            {
                UIController.instance.coinsController.StartAnim(0, shell.transform.position, 1, false);
                shell.SetActive(false);
            }
            else
            {
                UIController.instance.queue.Add(() => {
                    MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                    FishingPopup fp = PopupPool.Instance.ReusePopup<FishingPopup>();
                    fp.HardMoney(1, false);
                });
            }
        }
        blockIdle = false;
        popupRect.anchoredPosition = normalPosition.anchoredPosition;
    }

    public void Collection()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        UIController.instance.ClosedMenu();
        UIController.instance.ChangeState(UIState.MenuFullScreen);
        Instantiate(relicMenu);

        // The collection menu receives the relic and its new/confetti flags so that it can show
        // the relic itself.
        RelicsPager1.instance.OnExitPopupMeta(meta, newRelic, forceConfetti);

        CoinPool.instance.RestartPool();

        gameObject.SetActive(false);
        active = false;
        // Calls base.Back directly, skipping this class's Back override, so onExit is not run and
        // no interstitial is set.
        base.Back();
    }

    public void Close()
    {
        Back();
    }
    public void CloseOutside()
    {    
        if(closeCooldown <= 0f)
            Back();
    }
    public void ClickText()
    {
        // The info link opens only for a relic whose state is above zero, using a localized URL
        // indexed by the relic's index.
        if(meta.state.content > 0)
        {
            Application.OpenURL(Localization.GetText("relicurls", meta.index, false, false));
        }
    }
}
