/*
 * Popup for buying a random cat with hard coins. BuyCat checks the price, charges it, draws a cat
 * and starts the open sequence. Otherwise it opens the store and refreshes the price when the
 * store closes. Update advances the static phase machine: FromUp for 0.75 s, Charge for 0.8 s,
 * then Explode for 0.1 s. Each phase's setup resets time to 0. At the end of Explode the popup
 * closes and a CatPopup shows the new cat, which is seated in slotIndex when one was given.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BoxPopup : Popup
{
    public static BoxPopup instance;
    public Canvas canvas;
    public Text price;

    public Color redText;
    public Transform buyButton;

    public GameObject box;
    public Transform normalPos;

    public AnimationCurve travelDown;
    public AnimationCurve chargePositionX;
    public AnimationCurve chargeScaleX, chargeScaleY;
    public AnimationCurve explodeScaleX, explodeScaleY;

    public Transform boxScaler;
    public BoxFX boxController;

    public GameObject veil;
    public GameObject arrow;

    int initialSorting;

    private float time = -1;
    private bool available;
    private int slotIndex = -1;
    private CatMeta newCat;

    public enum AnimPhase
    {
        Static, FromUp, Charge, Explode
    }
    /// <summary>
    /// Static, so the animation phase is shared by every BoxPopup instance.
    /// </summary>
    public static AnimPhase phase;
    bool arrowActive;

    public override void OnPopupReuse()
    {
        // Reused popups start from the stored sorting order and the idle pose, with no pending cat
        // or slot.
        ForceSortingOrder(initialSorting);
        UIController.RegisterCoinsController(canvas, true);
        newCat = null;
        IdleSetup();
        veil.SetActive(false);
        slotIndex = -1;

        base.OnPopupReuse();
    }

    public void ForceSortingOrder(int order)
    {
        canvas.sortingOrder = order;
        // Keeps the box renderer one order above the canvas so it draws on top of the popup.
        boxController.SetRenderPosition(canvas.sortingLayerName, order + 1);
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        UIController.UnRegisterCoinsController(canvas);
        Tutorial.instance.CatPopupClosed();
        UIController.instance.ClosedMenu();

        CoinPool.instance.RestartPool();
        ClosetPager.isOnPopup = false;
        if (ClosetPager.instance != null) ClosetPager.instance.isShowingPopup = false;

        active = false;
        gameObject.SetActive(false);
        base.Back();

        // newCat is still set when Back is called at the end of the open sequence, so the pager
        // jumps to the cat just bought.
        if (EditPagerCats.instance != null && newCat != null)
        {
            EditPagerCats.instance.GoTo(newCat);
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
        // PingPong(t × 2, 1) makes the affordable buy button pulse between 0.9 and 1.1 scale once
        // per second.
        buyButton.localScale = Vector3.one * (available ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1);
        time += Time.deltaTime;

        switch (phase)
        {
            case AnimPhase.Charge:
                ChargeUpdate();
                break;
            case AnimPhase.FromUp:
                FromUpUpdate();
                break;
            case AnimPhase.Explode:
                ExplodeUpdate();
                break;
        }

        if (arrowActive)
        {
            arrow.SetActive(true);
            // The arrow bobs downward by up to 75 local units, using the same one-second cycle.
            arrow.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75);
        }
        else
        {
            if (arrow.activeSelf) arrow.SetActive(false);
        }

        base.Update();
    }

    public void Prepare(int _slotIndex = -1)
    {
        slotIndex = _slotIndex;
        price.text = EditPagerCats.GetCatPrice().ToString();
        available = EditPagerCats.GetCatPrice() <= GeneralStats.hardCoins.content;
        price.color = available ? Color.white : redText;
        // The hint arrow shows only when the player has no normal cats yet. A slotIndex of -1
        // means the cat is not seated anywhere.
        arrowActive = GeneralStats.NormalCatsObtained() == 0;
    }

    /// <summary>
    /// Overload used as the store's exit callback: it refreshes the price and affordability but
    /// leaves slotIndex and the arrow alone.
    /// </summary>
    public void Prepare()
    {
        price.text = EditPagerCats.GetCatPrice().ToString();
        available = EditPagerCats.GetCatPrice() <= GeneralStats.hardCoins.content;
        price.color = available ? Color.white : redText;
    }

    public void Close()
    {
        Back();
    }

    public void CloseOutside()
    {
        // Taps outside the popup are ignored while the inherited closeCooldown is still positive.
        if (closeCooldown <= 0) Back();
    }

    public void BuyCat()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        // The price is checked again at purchase, since the coins may have changed after Prepare.
        if (EditPagerCats.GetCatPrice() <= GeneralStats.hardCoins.content)
        {
            GeneralStats.AddHard(-EditPagerCats.GetCatPrice());

            var g = GeneralStats.GetRandomCat();
            g.AddOne();

            GeneralStats.newCatsAndSkins.SetValue(GeneralStats.newCatsAndSkins.content + 1, false);
            newCat = g;

            StartOpenSequence();
        }
        else
        {
            UnityEvent OnExit = new UnityEvent();
            OnExit.AddListener(Prepare);
            GameControl.instance.OpenStore(Market.MarketSource.MoreShells).callbackList.Add(OnExit);
        }
    }

    #region Open Sequence

    private void IdleSetup()
    {
        time = 0;
        phase = AnimPhase.Static;
        BackgroundPatusas.instance.CloseBackgorund();
        boxController.excited = true;

        box.transform.localPosition = Vector3.zero;
        box.transform.localScale = Vector3.one * normalPos.localScale.x;
    }
    private void FromUpSetup()
    {
        time = 0;
        phase = AnimPhase.FromUp;
        boxController.Normal();

        box.transform.localPosition = Vector3.zero;
        box.transform.localScale = Vector3.one * normalPos.localScale.x;
        BackgroundPatusas.instance.StartAnimationFade(canvas.sortingLayerName, canvas.sortingOrder + 10);
    }
    private void FromUpUpdate()
    {
        // a is unclamped and LerpUnclamped lets the travelDown curve overshoot. The switch to
        // Charge happens on the first frame where time reaches 0.75 s.
        float a = time / 0.75f;
        box.transform.position = new Vector3(0, Mathf.LerpUnclamped(normalPos.position.y, 0, travelDown.Evaluate(a)));
        box.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.5f, a);

        // Eases boxScaler toward unit scale each frame; a larger frame time gives a faster
        // approach.
        boxScaler.transform.localScale = Vector3.Lerp(boxScaler.transform.localScale, Vector3.one, Time.deltaTime * 2);

        if (a >= 1) ChargeSetup();
    }

    private void ChargeSetup()
    {
        time = 0;
        phase = AnimPhase.Charge;

        box.transform.position = Vector3.zero;
        box.transform.localScale = Vector3.one * normalPos.localScale.x * 1.5f;
        MelvovexAudio.WEvent("before_gacha", 0, 1, 1);
    }

    private void ChargeUpdate()
    {
        // Clamped so the final charge pose is exactly the curves' values at 1 before Explode
        // starts.
        float a = Mathf.Clamp01(time / 0.8f);

        box.transform.position = Vector3.right * chargePositionX.Evaluate(a);
        box.transform.localScale = new Vector3(chargeScaleX.Evaluate(a) * 1.5f, chargeScaleY.Evaluate(a) * 1.5f, 1.5f) * normalPos.localScale.x;

        if (a >= 1) ExplodeSetup();
    }

    private void ExplodeSetup()
    {
        time = 0;
        phase = AnimPhase.Explode;

        box.transform.position = Vector3.zero;
    }

    private void ExplodeUpdate()
    {
        float a = Mathf.Clamp01(time / 0.1f);

        if (a < 1)
        {
            // Frames inside the 0.1 s window only scale the box; the frame that reaches it runs
            // the close sequence instead.
            box.transform.localScale = new Vector3(explodeScaleX.Evaluate(a) * 1.5f, explodeScaleY.Evaluate(a) * 1.5f, 1.5f) * normalPos.localScale.x;
        }
        else
        {
            // Re-enables Android back navigation, which StartOpenSequence turned off for the
            // length of the animation.
            BackStackAndroid.shouldGoBack = true;
            IdleSetup();
            UIController.instance.flash.Flash();
            Back();

            CatPopup c = PopupPool.Instance.ReusePopup<CatPopup>();
            c.PrepareForCat(newCat, true, true, false, false, true);

            // Only when Prepare got a slot: the new cat is seated there and plays its happy
            // reaction once the CatPopup closes.
            if (slotIndex != -1)
            {
                Cat cat = SailorPool.GetCat(newCat);
                GameControl.instance.SetCat(cat, slotIndex);
                GeneralStats.RefreshSkinUsage();
                Fishing.instance.ShowMain(true);
                c.onClosed = () => { cat.MiniHappy(true, null); }; 
            }
        }
    }

    #endregion
    private void StartOpenSequence()
    {
        // Back navigation stays off until ExplodeUpdate finishes, and the veil stays visible until
        // OnPopupReuse hides it.
        BackStackAndroid.shouldGoBack = false;

        veil.SetActive(true);
        FromUpSetup();
    }
}
