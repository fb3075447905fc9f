/*
 * Base class for market products: it holds a product id and UI handles, counts purchases since the
 * last store reset in a persisted PrefInt, and offers virtual Buy, Confirm, Refresh and StoreReset
 * hooks for subclasses. An instance can point original at another one, so that copies share that
 * instance's counter.
 */
using Belnoren;
using UnityEngine;

public class StoreProduct : MonoBehaviour
{
    public string productID;
    public CanvasGroup canvasGroup;
    public Canvas canvas;

    StoreProduct m_original;
    /// <summary>
    /// Falls back to this instance the first time it is read, if nothing was assigned.
    /// </summary>
    public StoreProduct original
    {
        get
        {
            if (m_original == null)
            {
                m_original = this;
            }
            return m_original;
        }
        set
        {
            m_original = value;
        }
    }

    PrefInt m_purchasesThisReset;
    public PrefInt purchasesThisReset
    {
        get
        {
            if (original.m_purchasesThisReset == null)
            {
                // Created lazily on the original, keyed by productID, starting at 0, so every copy
                // reads the same counter.
                original.m_purchasesThisReset = new PrefInt(productID + "_purchasesThisReset", Pref.MergeType.Local, 0);
            }
            return original.m_purchasesThisReset;
        }
    }

    public virtual void StoreReset()
    {
        original.purchasesThisReset.SetValue(0);
    }

    public enum Currency
    {
        Coins, Shells, RealMoney, Wood,
        BaitBigger, BaitSlower, BaitDouble

    }
    public virtual void Confirm()
    {
        // Counts the purchase first, so the market refresh and the analytics that follow see the
        // new count.
        original.purchasesThisReset.Add(1);

        if (Market.instance != null)
        {
            Market.instance.Refresh();
        }

        SendAnalytics();
    }

    public virtual void SendAnalytics()
    {
        StaticAnalytics.GotStoreProduct(productID);
    }

    public virtual void Refresh()
    {
        //override
    }

    public virtual void Buy()
    {
        // Returns early while the market is spinning.
        if (Market.instance != null && Market.instance.spinning)
            return;    
        //override
    }

    public void PrepareDaily()
    {
    }

    public virtual void Close()
    {

    }
}
