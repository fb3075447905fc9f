/*
 * Shows counters for three currencies and animates pooled coins flying into them;
 * InitializeCoinType and the sync loop in Update use index 0 for hardCoins, 1 for coins and 2 for
 * wood. StartAnim lowers a counter by the value still in flight and queues a CoinAnim. Update
 * releases those coins one per cadence, moves them along curves and adds each landed coin's value
 * back to the counter. While a currency has a running animation, or is held through
 * BlockCoinRefresh, Update stops copying its saved total from GeneralStats, so the flying coins
 * alone drive the number. Every shown value subtracts the matching preRemove static.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Belnoren;

public class CoinsController : MonoBehaviour
{
    public static CoinsController instance = null;

    public Canvas canvas;

    private int coins;
    private int hardCoins;
    private int wood;

    /// <summary>
    /// Float mirrors of the counters: a landing coin may carry a fractional value, so the running
    /// sum is kept here and truncated into the int counter.
    /// </summary>
    private float coinsf;
    private float hardCoinsf;
    private float woodf;

    public Text coinsText;
    public Text hardCoinsText;
    public Text woodText;

    public GameObject storeMenu;

    public UnityEvent myEvent;

    public Transform[] coinsTransform;

    public GameObject goMarketIcon;


    /// <summary>
    /// Amounts subtracted from every shown counter; StartAnim lowers the matching one by the
    /// animated quantity, never below 0.
    /// </summary>
    public static int preRemoveCoins;
    public static int preRemoveWood;
    public static int preRemoveShells;


    public static bool lastMarket;

    private List<CoinAnim> coinAnimations;
    private List<CoinAnim> finishedAnims;

    /// <summary>
    /// Per currency: blockCoinsRefresh means an animation was running as of last frame, blockCoins
    /// collects the same for the current frame, and forcedBlockCoinRefresh is set from outside.
    /// </summary>
    private bool[] blockCoinsRefresh = new bool[3] { false, false, false };
    private bool[] blockCoins = new bool[3] { false, false, false };
    private bool[] forcedBlockCoinRefresh = new bool[3] { false, false, false };

    void OnEnable()
    {
        // Only forgets queued animations; coins are handed back to CoinPool in OnDisable.
        if (coinAnimations != null)
            coinAnimations.Clear();
    }
    void OnDisable()
    {
        if (coinAnimations != null)
        {
            // Walks backwards because each animation is removed inside the loop, after its coins
            // go back to the pool.
            for (int i = coinAnimations.Count - 1; i >= 0; i--)
            {
                CoinAnim anim = coinAnimations[i];
                foreach (Coin coin in anim.animCoins)
                {
                    CoinPool.instance.DeactivateCoin(coin);
                }
                CoinPool.instance.CleanList(anim.type);
                coinAnimations.Remove(anim);
            }
        }
    }

    public void StartAnim(int _coinType, Vector3 _origin, int _qty, bool _forceCenter = false, bool keepAnim = false)
    {
        // Syncs just this currency from GeneralStats first, so the subtraction below starts from
        // the saved total.
        InitializeCoinType(_coinType);

        CoinAnim anim = new CoinAnim();

        anim.type = _coinType;
        anim.qty = _qty;
        blockCoinsRefresh[_coinType] = true;
        anim.forceCenter = _forceCenter;
        anim.coinValue = 1;
        // Caps the number of visible coins and spreads the value over them: 250 with maxCoins 50
        // gives 50 coins worth 5 each.
        if (anim.qty > CoinPool.instance.maxCoins)
        {
            anim.coinValue = (float)anim.qty / (float)CoinPool.instance.maxCoins;
            anim.qty = CoinPool.instance.maxCoins;
        }
        // Negative, so Update launches the first coin on its first pass.
        anim.cadenceTimer = -1;
        anim.coinsLeft = anim.qty;
        anim.coinsFinished = 0;

        anim.animCoins = new List<Coin>(anim.qty);
        for (int i = 0; i < anim.qty; i++)
        {
            // Coins start idle with aux false; Update flips aux to true one at a time to launch
            // them.
            Coin coin = CoinPool.instance.NewCoin(_coinType, Random.Range(1f, -1f), _origin, _forceCenter);
            coin.aux = false;
            anim.animCoins.Add(coin);
        }

        coinAnimations.Add(anim);

        // Value still to land for this currency over every queued animation, the new one included;
        // 50 coins worth 5 with none landed add 250.
        int totalValFinished = 0;
        foreach (CoinAnim ar in coinAnimations)
        {
            if (ar.type == _coinType)
                totalValFinished += (int)((float)ar.coinValue * (ar.qty - ar.coinsFinished));
        }

        switch (_coinType)
        {
            case (int)Coin.CoinType.shell:
                preRemoveShells = Mathf.Clamp(preRemoveShells-_qty, 0, int.MaxValue);
                break;
            case (int)Coin.CoinType.coin:
                preRemoveCoins = Mathf.Clamp(preRemoveCoins-_qty, 0, int.MaxValue);
                break;
            case (int)Coin.CoinType.wood:
                preRemoveWood = Mathf.Clamp(preRemoveWood-_qty, 0, int.MaxValue);
                break;
        }

        // Takes the in-flight value off the counter so it climbs back as coins land: 100 coins
        // minus an animation of 20 shows 80, then each landing coin of value 1 adds one.
        if (blockCoinsRefresh[_coinType])
        {
            switch (_coinType)
            {
                case (int)Coin.CoinType.shell:
                    hardCoins -= totalValFinished;
                    hardCoinsf = hardCoins;
                    hardCoinsText.text = (hardCoins - preRemoveShells).ToString();
                    break;
                case (int)Coin.CoinType.coin:
                    coins -= totalValFinished;
                    coinsf = coins;
                    coinsText.text = (coins - preRemoveCoins).ToString();
                    break;
                case (int)Coin.CoinType.wood:
                    wood -= totalValFinished;
                    woodf = wood;
                    woodText.text = (wood - preRemoveWood).ToString();
                    break;
            }
        }
    }

    void Awake()
    {
        instance = this;
        
        coinsText.text = (coins-preRemoveCoins).ToString();
        hardCoinsText.text = (hardCoins - preRemoveShells).ToString();
        woodText.text = (wood - preRemoveWood).ToString();

        coinAnimations = new List<CoinAnim>();
        finishedAnims = new List<CoinAnim>();
    }

    /// <summary>
    /// Refreshes only the counter for type, and nothing while GeneralStats.coins is null;
    /// Initialize does the same for all three.
    /// </summary>
    public void InitializeCoinType(int type)
    {
        if (GeneralStats.coins != null)
        {
            if (coins != GeneralStats.coins.content && type==1)
            {
                coins = GeneralStats.coins.content;
                coinsText.text = (coins - preRemoveCoins).ToString();
            }
            if (hardCoins != GeneralStats.hardCoins.content && type == 0)
            {
                hardCoins = GeneralStats.hardCoins.content;
                hardCoinsText.text = (hardCoins - preRemoveShells).ToString();
            }
            if (wood != GeneralStats.wood.content && type == 2)
            {
                wood = GeneralStats.wood.content;
                woodText.text = (wood - preRemoveWood).ToString();
            }
        }
    }

    public void Initialize()
    {
        if (GeneralStats.coins != null)
        {
            if (coins != GeneralStats.coins.content)
            {
                coins = GeneralStats.coins.content;
                coinsText.text = (coins - preRemoveCoins).ToString();
            }
            if (hardCoins != GeneralStats.hardCoins.content)
            {
                hardCoins = GeneralStats.hardCoins.content;
                hardCoinsText.text = (hardCoins - preRemoveShells).ToString();
            }
            if (wood != GeneralStats.wood.content)
            {
                wood = GeneralStats.wood.content;
                woodText.text = (wood - preRemoveWood).ToString();
            }
        }
    }

    void Update()
    {
        // blockCoins is rebuilt each frame from the animations still running and copied into
        // blockCoinsRefresh at the end.
        blockCoins[0] = false;
        blockCoins[1] = false;
        blockCoins[2] = false;
        finishedAnims.Clear();

        if (goMarketIcon.activeSelf!=marketEnabled)
        {
            goMarketIcon.SetActive(marketEnabled);
        }

        for (int i = 0; coinAnimations!=null && i < coinAnimations.Count; i++)
        {
            // An animation advances only while its currency is blocked or the UI is fading;
            // otherwise it waits in the list.
            if (!blockCoinsRefresh[coinAnimations[i].type] && UIController.uiState!=UIState.Fade)
                continue;
            coinAnimations[i].cadenceTimer -= Time.deltaTime;
            // Launches one idle coin per cadence interval until coinsLeft runs out.
            if (coinAnimations[i].cadenceTimer < 0 && coinAnimations[i].coinsLeft > 0)
            {
                foreach (Coin coin in coinAnimations[i].animCoins)
                {
                    if (!coin.aux)
                    {
                        coin.aux = true;
                        break;
                    }
                }

                coinAnimations[i].cadenceTimer = CoinPool.instance.cadence;
                coinAnimations[i].coinsLeft -= 1;
            }

            // Once coinsFinished reaches qty every coin has landed, and the animation is queued
            // for removal below.
            if (coinAnimations[i].coinsFinished < coinAnimations[i].qty)
            {
                bool focus = false;
                foreach (Coin coin in coinAnimations[i].animCoins)
                {
                    if (!coin.aux)
                        continue;
                    // Lerps from the start point to the counter icon along the speedChange curve;
                    // the target is shifted by (20, 20) when this object sits above y 10.
                    coin.instance.transform.position = Vector3.Lerp(coin.origin, coinsTransform[coinAnimations[i].type].position - (transform.position.y > 10 ? new Vector3(20, 20, 0) : Vector3.zero), CoinPool.instance.speedChange.Evaluate(coin.time));
                    // Adds a sideways bow: (dy, -dx, 1) is roughly perpendicular to the flight
                    // line, scaled by the orthogonalDeviation curve and the coin's randomizer, so
                    // coins arc to either side.
                    coin.instance.transform.position += new Vector3(coin.origin.y - (coinsTransform[coinAnimations[i].type].position.y - (transform.position.y > 10 ? 20 : 0)), -(coin.origin.x - (coinsTransform[coinAnimations[i].type].position.x - (transform.position.y > 10 ? 20 : 0))), 1).normalized * CoinPool.instance.orthogonalDeviation.Evaluate(CoinPool.instance.speedChange.Evaluate(coin.time)) * coin.randomizer;
                    // Scales with the camera's orthographic size relative to 5, so coins keep
                    // their on-screen size when the camera zooms.
                    coin.instance.transform.localScale = CoinPool.instance.coinScale * Camera.main.orthographicSize / 5 * Vector3.one;

                    // A landed coin goes idle, is parked at (30, 30) and adds its value; with
                    // coinValue 2.5 from 80 the float goes 82.5, 85, 87.5 and the counter shows
                    // 82, 85, 87.
                    if (coin.time > 1)
                    {
                        coin.aux = false;
                        coin.instance.transform.position = new Vector3(30,30,0);
                        coinAnimations[i].coinsFinished++;
                        focus = true;

                        switch (coinAnimations[i].type)
                        {
                            case (int)Coin.CoinType.shell:
                                hardCoinsf = hardCoinsf + coinAnimations[i].coinValue;
                                hardCoins = (int)hardCoinsf;
                                hardCoinsText.text = (hardCoins - preRemoveShells).ToString();
                                MelvovexAudio.WEvent("collect_material_shells", 0, 1, 1);
                                break;
                            case (int)Coin.CoinType.coin:
                                coinsf = coinsf + coinAnimations[i].coinValue;
                                coins = (int)coinsf;
                                coinsText.text = (coins - preRemoveCoins).ToString();
                                MelvovexAudio.WEvent("collect_material_coins", 0, 1, 1);
                                break;
                            case (int)Coin.CoinType.wood:
                                woodf = woodf + coinAnimations[i].coinValue;
                                wood = (int)woodf;
                                woodText.text = (wood - preRemoveWood).ToString();
                                MelvovexAudio.WEvent("collect_material", 0, 1, 1);
                                break;
                        }

                        // Pops the counter icon to 1.2; the loop at the end of Update eases it
                        // back to 1.
                        coinsTransform[coinAnimations[i].type].parent.localScale = Vector3.one * 1.2f;
                    }
                    
                    coin.time += Time.deltaTime * CoinPool.instance.speed;
                }

                // CoinPool tidies its list for this currency only when a coin landed this frame.
                if (focus)
                    CoinPool.instance.CleanList(coinAnimations[i].type);

                // Marks the currency busy this frame so the sync loop leaves its counter alone.
                blockCoins[coinAnimations[i].type] = true;
            }
            else
            {
                // Removal waits until after the loop so the indices stay valid.
                finishedAnims.Add(coinAnimations[i]);
            }
        }

        // Copies saved totals into idle counters; skipped per currency while an animation ran,
        // during a fade or while forced blocked.
        for (int i = 0; i < 3; i++)
        {
            if (!blockCoinsRefresh[i] && UIController.uiState != UIState.Fade && !forcedBlockCoinRefresh[i])
            {
                if (coins != GeneralStats.coins.content && i == 1)
                {
                    coins = GeneralStats.coins.content;
                    coinsText.text = (coins - preRemoveCoins).ToString();
                }
                if (hardCoins != GeneralStats.hardCoins.content && i == 0)
                {
                    hardCoins = GeneralStats.hardCoins.content;
                    hardCoinsText.text = (hardCoins - preRemoveShells).ToString();
                }
                if (wood != GeneralStats.wood.content && i == 2)
                {
                    wood = GeneralStats.wood.content;
                    woodText.text = (wood - preRemoveWood).ToString();
                }
            }
        }

        foreach (CoinAnim anim in finishedAnims)
        {
            foreach (Coin coin in anim.animCoins)
            {
                CoinPool.instance.DeactivateCoin(coin);
            }

            CoinPool.instance.CleanList(anim.type);

            coinAnimations.Remove(anim);
        }

        // A currency whose last animation finished this frame is unblocked here and syncs from the
        // next frame.
        for (int i = 0; i < blockCoinsRefresh.Length; i++)
        {
            blockCoinsRefresh[i] = blockCoins[i];
        }
        for (int i = 0; i < coinsTransform.Length; i++)
        {
            coinsTransform[i].parent.localScale = Vector3.Lerp(coinsTransform[i].parent.localScale, Vector3.one, Time.deltaTime * 10f);
        }

    }
    
    /// <summary>
    /// False during tutorial phases 17 and 6 or while lastMarket is false; Update shows the market
    /// icon to match and CoinsButton refuses to open the store.
    /// </summary>
    public static bool marketEnabled
    {
        get { return GeneralStats.tutorialPhase.content != 17 && GeneralStats.tutorialPhase.content != 6 && lastMarket;  }
    }

    public void CoinsButton()
    {
        if (!marketEnabled)
            return;

        // Ignores taps while a box popup is animating or while fishing is in its Prev reduce
        // phase.
        if (BoxPopup.phase != BoxPopup.AnimPhase.Static)
            return;

        if (Fishing.ingame)
        {
            if (Fishing.reducePhase == ReducePhase.Prev)
                return;
        }

        // While playing, fishing is backed out before the store opens.
        if (UIController.uiState == UIState.Playing)
        {
            Fishing.instance.Back();
            Market market = GameControl.instance.OpenStore(Market.MarketSource.CoinController);
            MelvovexAudio.WEvent("button", 0, 1, 1);
            market.callbackList.Add(myEvent);
        }
        else
        {
            // Outside play, a pending chest prize keeps the store closed.
            if (UIController.chestPrize) return;

            Market market = GameControl.instance.OpenStore(Market.MarketSource.CoinController);
            MelvovexAudio.WEvent("button", 0, 1, 1);
            if (UIController.instance.focused)
            {
                CatUIController.instance.Back();
            }

            // Adds refresh callbacks only for panels that exist right now; myEvent goes last in
            // both branches.
            if (QuestsBoard.instance != null)
            {
                UnityEvent coinEvent = new UnityEvent();
                coinEvent.AddListener(QuestsBoard.instance.UpdateCoinsColor);
                market.callbackList.Add(coinEvent);
            }

            if (UpgradePager.instance != null)
            {
                UnityEvent coinEvent = new UnityEvent();
                coinEvent.AddListener(UpgradePager.instance.UpdateUpgradePanels);
                market.callbackList.Add(coinEvent);
            }

            market.callbackList.Add(myEvent);
        }
    }

    /// <summary>
    /// Keeps the Update sync off this currency's counter until ResumeCoinRefresh; animations still
    /// change it.
    /// </summary>
    public void BlockCoinRefresh(int currency)
    {
        forcedBlockCoinRefresh[currency] = true;
    }

    public void ResumeCoinRefresh(int currency)
    {
        forcedBlockCoinRefresh[currency] = false;
    }


}
