/*
 * Runs the store screen: it shows shell-pack prices, trades 1000 wood or 25 shells for 250 coins
 * through a confirmation popup, and closes through the Android back stack. Code that opens the
 * store can add UnityEvents to callbackList, and Back invokes and clears them when the whole board
 * closes. The wood and shells texts turn red whenever that balance is below its exchange cost.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class StoreBoard : Interface
{
    /// <summary>
    /// Awake assigns this, so it points at the most recently created board.
    /// </summary>
    public static StoreBoard instance;

    public Canvas canvas;

    public GameObject popup;
    public GameObject shellsPopupItems;
    public GameObject woodsPopupItems;

    public Text shellsText;
    public Text woodsText;

    public Color redTextColor;
    public Text[] buttonsPrice;

    public CoinsController coinsController;

    private bool shellsPopup;

    private const int hardCost = 25;
    private const int woodCost = 1000;
    private const int coinGain = 250;

    [HideInInspector]
    public System.Collections.Generic.List<UnityEvent> callbackList = new System.Collections.Generic.List<UnityEvent>();


    /// <summary>
    /// This starts at 1, but Start calls Suscribe, which resets it to 0.5. Update counts it down,
    /// and CloseOutside ignores taps until it reaches zero.
    /// </summary>
    float closeCooldown = 1f;

    private void Awake()
    {
        instance = this;

        // The text is red when the exchange is unaffordable; for example, 20 shells is below 25,
        // so the shells text turns red.
        shellsText.color = (GeneralStats.hardCoins.content < hardCost) ? redTextColor : Color.white;
        woodsText.color = (GeneralStats.wood.content < woodCost) ? redTextColor : Color.white;
    }

    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);
        base.Suscribe();
        closeCooldown = 0.5f;
    }

    /// <summary>
    /// When the popup is open, back only closes the popup. Otherwise it runs and clears the
    /// callbacks, tells UIController the menu closed, and destroys the board. CloseButton and
    /// ClosePopup both route here, so the popup state decides which of these happens.
    /// </summary>
    public override void Back()
    {
        if (popup.activeSelf == false)
        {
            MelvovexAudio.WEvent("button");
            foreach(UnityEvent callback in callbackList)
                callback.Invoke();

            callbackList.Clear();
            UIController.instance.ClosedMenu();
            Destroy(gameObject);
            base.Back();
        }
        else
        {
            MelvovexAudio.WEvent("button");
            popup.SetActive(false);
        }
    }

    private void Start()
    {
        Suscribe();

        canvas.worldCamera = Camera.main;

        for (int i = 0; i < buttonsPrice.Length; i++)
        {
            // Button i shows the price text for pack i from Purchases, so the order of
            // buttonsPrice must match the pack order.
            buttonsPrice[i].text = Purchases.instance.GetShellPackPrice(i);
        }
    }

    void Update()
    {
        if (closeCooldown > 0f)
            closeCooldown -= Time.deltaTime;
    }

    public void ForceOrder(int order)
    {
        canvas.sortingOrder = order;
    }

    public void TestShells(int _qty)
    {
        GeneralStats.AddHard(_qty);
        shellsText.color = (GeneralStats.hardCoins.content < hardCost) ? redTextColor : Color.white;
    }

    public void BuyShells(int i)
    {
        MelvovexAudio.WEvent("button");
        Purchases.instance.BuyStars(i);
    }

    public void CheckColor()
    {
        shellsText.color = (GeneralStats.hardCoins.content < hardCost) ? redTextColor : Color.white;
    }

    public void ChangeWood()
    {
        if (GeneralStats.wood.content >= woodCost)
        {
            MelvovexAudio.WEvent("button");
            MelvovexAudio.WEvent("popup");
            popup.SetActive(true);
            woodsPopupItems.SetActive(true);
            shellsPopupItems.SetActive(false);

            // This records which exchange the shared popup is for, and Exchange reads it.
            shellsPopup = false;
        }
    }

    public void ChangeShells()
    {
        if (GeneralStats.hardCoins.content >= hardCost)
        {
            MelvovexAudio.WEvent("button");
            MelvovexAudio.WEvent("popup");
            popup.SetActive(true);
            woodsPopupItems.SetActive(false);
            shellsPopupItems.SetActive(true);

            shellsPopup = true;
        }

    }

    public void CloseButton()
    {
        Back();
    }

    public void ClosePopup()
    {
        Back();
    }

    public void CloseOutside()
    {
        if(closeCooldown <= 0f)
            Back();
    }

    /// <summary>
    /// Exchange does not check balances itself; ChangeWood and ChangeShells open the popup only
    /// when the balance covers the cost. The literals -1000 and -25 equal woodCost and hardCost.
    /// </summary>
    public void Exchange()
    {
        if (!shellsPopup)
        {
            StaticAnalytics.ChangeWood(woodCost, coinGain);
            GeneralStats.AddCoins(coinGain);
            GeneralStats.AddWood(-1000);
        }
        else
        {
            StaticAnalytics.ChangeHard(hardCost, coinGain);
            GeneralStats.AddCoins(coinGain);
            GeneralStats.AddHard(-25);
        }

        MelvovexAudio.WEvent("buy");

        shellsText.color = (GeneralStats.hardCoins.content < hardCost) ? redTextColor : Color.white;
        woodsText.color = (GeneralStats.wood.content < woodCost) ? redTextColor : Color.white;

        popup.SetActive(false);
        UIController.instance.PurchasedPopUp(false, coinGain);
    }
}
