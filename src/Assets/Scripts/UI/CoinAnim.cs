/*
 * Holds one batch of flying coins: its pooled coins, launch and landing counts, currency index,
 * cadence timer and per-coin value.
 */
using System.Collections.Generic;

public class CoinAnim
{
    public List<Coin> animCoins;
    public int coinsLeft;
    public int coinsFinished;
    public int qty;
    public int type;

    public float cadenceTimer;

    public bool forceCenter;

    public float coinValue;

    public void Cancel()
    {
        foreach (Coin animCoin in animCoins)
        {
            animCoin.active = false;
        }
    }
}
