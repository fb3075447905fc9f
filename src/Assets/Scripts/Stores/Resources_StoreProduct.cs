/*
 * Store tile that exchanges one currency for another at the current zone and boat level. Refresh
 * derives the currencies and amounts from index and the Market state, then updates the texts and
 * icons. Buy only checks the balance and opens Market's exchange popup. ConfirmBuy checks the
 * balance again, subtracts the price, credits the reward, queues a reward popup and records
 * analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class Resources_StoreProduct : StoreProduct
{
    /// <summary>
    /// 0 trades wood for coins, 1 trades coins for wood, and any higher value trades shells for the
    /// currency chosen by Market.shellsExchangeProduct.
    /// </summary>
    public int index;

    public Text spendText;
    public Text receiveText;
    public GameObject[] currencyIcons;
    public Sprite[] extraSprites;
    public Image[] extraImages;
    private Currency spend;
    private Currency receive;
    private int price;
    private int given;

    /// <summary>
    /// No currency moves here: an affordable trade only opens the confirmation popup, and an
    /// unaffordable one does nothing beyond base.Buy.
    /// </summary>
    public override void Buy()
    {
        base.Buy();
        switch (spend)
        {
            case Currency.Coins:
                if(GeneralStats.coins.content >= price)
                {
                    Market.instance.ExchangePopup(this, spend, receive, price, given);
                }
            break;
            case Currency.Shells:
                if(GeneralStats.hardCoins.content >= price)
                {
                    Market.instance.ExchangePopup(this, spend, receive, price, given);
                }
            break;
            case Currency.Wood:
                if(GeneralStats.wood.content >= price)
                {
                    Market.instance.ExchangePopup(this, spend, receive, price, given);
                }
            break;
        }
    }

    /// <summary>
    /// Wraps the current text in red when the balance is short; Refresh writes the plain price
    /// first so the wrap applies once.
    /// </summary>
    public void RefreshStateText()
    {
        bool no = false;

        switch (spend)
        {
            case Currency.Coins:
                if(GeneralStats.coins.content < price)
                {
                    no = true;
                }
            break;
            case Currency.Wood:
                if(GeneralStats.wood.content < price)
                {
                    no = true;
                }
            break;
            case Currency.Shells:
                if(GeneralStats.hardCoins.content < price)
                {
                    no = true;
                }
            break;
        }

        if(no)
        {
            spendText.text = "<color=#FF0004>" + spendText.text + "</color>";
        }
        else
        {
            spendText.text = spendText.text;
        }
    }

    /// <summary>
    /// The balance is checked again because it may have changed since Buy opened the confirmation.
    /// </summary>
    public void ConfirmBuy()
    {
        base.Buy();
        bool doTransaction = false;
        switch (spend)
        {
            case Currency.Coins:
                if(GeneralStats.coins.content >= price)
                {
                    GeneralStats.AddCoins(-price);
                    doTransaction = true;
                }
            break;
            case Currency.Wood:
                if(GeneralStats.wood.content >= price)
                {
                    GeneralStats.AddWood(-price);
                    doTransaction = true;
                }
            break;
            case Currency.Shells:
                if(GeneralStats.hardCoins.content >= price)
                {
                    GeneralStats.AddHard(-price);
                    doTransaction = true;
                }
            break;
        }

        if(doTransaction)
        {
            switch (receive)
            {
                case Currency.Coins:
                    GeneralStats.AddCoins(given);
                    // The reward popup is queued rather than shown, and is drawn 100 sorting
                    // orders above the Market canvas when the Market exists.
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                        FishingPopup fp = PopupPool.Instance.ReusePopup<FishingPopup>();
                        fp.Money(given, FishingPopup.RewardLocation.Purchase);
                        if(Market.instance != null)
                        {
                            fp.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                        }
                    });
                break;
                case Currency.Wood:
                    GeneralStats.AddWood(given);
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                        FishingPopup fp = PopupPool.Instance.ReusePopup<FishingPopup>();
                        fp.Wood(given, FishingPopup.RewardLocation.Purchase);
                        if(Market.instance != null)
                        {
                            fp.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                        }
                    });
                break;
                case Currency.Shells:
                    GeneralStats.AddHard(given);
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                        FishingPopup fp = PopupPool.Instance.ReusePopup<FishingPopup>();
                        fp.HardMoney(given, false);
                        if(Market.instance != null)
                        {
                            fp.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                        }
                    });
                break;
            }

            DoAnalytics();
            // Analytics and Confirm run only after a successful transaction; if the balance is
            // short, the whole call changes nothing beyond base.Buy.
            Confirm();
        }
    }

    private void DoPopup()
    {
        MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
        FishingPopup fp = PopupPool.Instance.ReusePopup<FishingPopup>();
        switch (receive)
        {
            case Currency.Coins:
                fp.Money(given, FishingPopup.RewardLocation.Purchase);
            break;
            case Currency.Wood:
                fp.Wood(given, FishingPopup.RewardLocation.Purchase);
            break;
            case Currency.Shells:
                fp.HardMoney(given, false);
            break;
        }
        fp.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
    }

    public override void Refresh()
    {
        if(index < 2)
        {
            receive = index == 0 ? Currency.Coins : Currency.Wood;
            spend = receive == Currency.Coins ? Currency.Wood : Currency.Coins;

            // The price is 10% of the next boat cost in the currency being spent, and the player
            // receives half of that. Example: a wood cost of 1000 gives a price of 100 wood for 50
            // coins.
            price = (int)((receive == Currency.Coins ? GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts : GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts)[Market.lastBoat.content].content * 0.1f);
            given = (int)(price * 0.5f);
        }   
        else
        {
            receive = Market.shellsExchangeProduct.content == 0 ? Currency.Coins : Currency.Wood;
            // Shell trades always cost 10 shells and give 10% of the boat cost in the received
            // currency. Example: a coin cost of 2000 gives 200 coins.
            given = (int)((Market.shellsExchangeProduct.content == 0 ? GeneralStats.zoneMetas[Market.lastZone.content].boat.r_coinCosts : GeneralStats.zoneMetas[Market.lastZone.content].boat.r_woodCosts)[Market.lastBoat.content].content * 0.1f);
            spend = Currency.Shells;
            price = 10;
        }

        spendText.text = price.ToString();
        receiveText.text = given.ToString();
        
        PrepareResource();
        RefreshStateText();
    }

    private void PrepareResource()
    {
        // n is the index of the currencyIcons entry that stays active: 0 for coins, 1 for wood, 2
        // for shells. extraSprites follows the same order.
        int n = 0;
        switch (spend)
        {
            case Currency.Coins:
                extraImages[0].sprite = extraSprites[0];
                n = 0;
            break;
            case Currency.Shells:
                extraImages[0].sprite = extraSprites[2];
                n = 2;
            break;
            case Currency.Wood:
                extraImages[0].sprite = extraSprites[1];
                n = 1;
            break;
        }

        switch (receive)
        {
            case Currency.Coins:
                extraImages[1].sprite = extraSprites[0];
                // The plain number set by Refresh is replaced by the amount followed by a
                // localized currency label.
                receiveText.text = given + " " + Localization.GetText("store_canvas", 0); 
            break;
            case Currency.Shells:
                extraImages[1].sprite = extraSprites[2];
                receiveText.text = given + " " + Localization.GetText("store_canvas", 1);
            break;
            case Currency.Wood:
                extraImages[1].sprite = extraSprites[1];
                receiveText.text = given + " " + Localization.GetText("store_canvas", 6);
            break;
        }

        for(int i = 0; i < currencyIcons.Length; i++)
        {
            if(currencyIcons[i].gameObject.activeSelf != (i == n))
            {
                currencyIcons[i].gameObject.SetActive((i == n));
            }
        }
    }

    private void DoAnalytics()
    {
        // Only the four trades the tile can produce send an event; any other pairing sends
        // nothing.
        switch(spend)
        {
            case Currency.Coins:
                if(receive == Currency.Wood)
                    StaticAnalytics.TradeCoinToWood(price, given);
            break;
            case Currency.Wood:
                if(receive == Currency.Coins)
                    StaticAnalytics.TradeWoodToCoin(price, given);
            break;
            case Currency.Shells:
                if(receive == Currency.Coins)
                    StaticAnalytics.TradeShellToCoin(price, given);
                else if(receive == Currency.Wood)
                    StaticAnalytics.TradeShellToWood(price, given);
            break;
        }
    }
}
