/*
 * Rating prompt that shows a posed mannequin cat, with buttons to rate, to close, or to never show
 * the prompt again. Prepare records when the prompt was shown and borrows the cat and skin from
 * SailorPool. Back returns them and clears the closet popup flags, and the close actions all pass
 * through Back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RatePopup : Popup
{
    public static RatePopup instance;

    public Transform catContainer1;
    public Canvas canvas;
    public CatMeta blondie;

    public SpriteRenderer[] items;
    private Cat cat1;
    private Skin skin1;
    /// <summary>
    /// Canvas sorting order captured in Awake and restored on each reuse.
    /// </summary>
    private int initialSorting;

    public ParticleSystem confeti;

    public GameObject rateButton;

    public override void OnPopupReuse()
    {
        ForceSortingOrder(initialSorting);
        base.OnPopupReuse();
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);
        UIController.instance.ClosedMenu();
        CoinPool.instance.RestartPool();

        SailorPool.ReturnSailor(cat1, skin1);
        cat1 = null;
        skin1 = null;

        ClosetPager.isOnPopup = false;
        if(ClosetPager.instance != null)
        {
            ClosetPager.instance.isShowingPopup = false;
        }

        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void ForceSortingOrder(int order)
    {
        canvas.sortingOrder = order;

        // Sprites sit just under the canvas, and the first one sits one step lower. Example:
        // canvas 50 puts item 0 at 48 and the others at 49, while Prepare draws the cat at 51.
        for (int i = 0; i < items.Length; i++)
        {
            items[i].sortingLayerName = canvas.sortingLayerName;
            items[i].sortingOrder = canvas.sortingOrder - 1;
            if (i == 0)
            {
                items[i].sortingOrder = canvas.sortingOrder - 2;
            }
        }
    }

    void Awake()
    {
        instance = this;

        canvas.worldCamera = Camera.main;
        initialSorting = canvas.sortingOrder;
    }

    public override void Update()
    {
        rateButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
        if (closeCooldown > 0f)
        {
            // Counts down the cooldown that CloseOutside waits for, so a tap outside the popup
            // right after it opens does not close it.
            closeCooldown -= Time.deltaTime;
        }
        base.Update();
    }

    public void Prepare()
    {
        GeneralStats.lastRateShowed.SetValue(Belnoren.Tools.NowSeconds());
        skin1 = SailorPool.GetSkin(GeneralStats.idSkins[172]);
        cat1 = SailorPool.GetManiqui();
        cat1.enabled = true;
        cat1.SetupSkin(skin1);
        cat1.transform.SetParent(catContainer1);
        cat1.SetupOrder(canvas.sortingOrder + 1);
        cat1.SetupLayer(canvas.sortingLayerName);
        cat1.transform.localScale = Vector3.one;
        cat1.transform.localPosition = Vector3.zero;
        cat1.freezeAnims = false;
    }

    public void DontShowAgain()
    {
        GeneralStats.dontShowAgainRate.SetValue(true);
        Close();
    }
    public void Rate()
    {
        // The rate link opens only with network access, but the popup closes either way.
        if(Application.internetReachability != NetworkReachability.NotReachable)
            SocialManager.UrlClick("rate");
        Close();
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
}
