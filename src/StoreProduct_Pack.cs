/*
 * Time-limited real-money pack, open for hoursForPack hours from Market.timePack, with a purchased
 * flag that is persisted through SaveCentral and set on Confirm. Update rechecks the time once a
 * second and refreshes when the countdown text changes or the window opens or closes. LoadPrefs
 * must run before purchased is read, because the getter does not create the flag.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_Pack : StoreProduct
{
    public string sku = "sailorcats.pack1";
    /// <summary>
    /// Length of the purchase window in hours.
    /// </summary>
    public int hoursForPack = 12;
    public Text price;
    public GameObject button, check, notification;

    public Text title;
    public Text time;

    PrefBool m_purchased;
    public PrefBool purchased
    {
        get
        {
            return (original as StoreProduct_Pack).m_purchased;
        }
    }
    public void LoadPrefs()
    {
        (original as StoreProduct_Pack).m_purchased = new PrefBool(productID + "_purchased", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(purchased);
    }

    public override void Buy()
    {
        base.Buy();
        if (!purchased.content)
        {
            Purchases.instance.Buy(sku);
        }
    }

    public override void Confirm()
    {
        base.Confirm();
        purchased.SetValue(true);
    }

    //****************TIME****************
    string lastTime;
    bool inTime = false;
    void CheckTime(bool _inRefresh = false)
    {
        // Seconds left in the window: with 12 hours (43200 s) and 43000 s elapsed, 200 remain.
        long diff = hoursForPack * 60 * 60 - (Belnoren.Tools.NowSeconds() - Market.timePack.content);
        bool changed = false;

        // A remaining time of exactly zero still counts as inside the window.
        bool newState = diff >= 0;

        if (inTime != newState)
        {
            inTime = newState;

            changed = true;
            if (!inTime)
            {
                // When the window closes, the whole market refreshes.
                Market.instance.Refresh();
            }
        }

        if (inTime)
        {
            string newString = SecondsToText((int)diff);

            if (newString != lastTime)
            {
                lastTime = newString;
                changed = true;
            }
        }

        // Refresh calls this with _inRefresh set, which keeps it from calling Refresh again in a
        // loop.
        if (changed && !_inRefresh)
        {
            Refresh();
        }
    }

    public static string SecondsToText(int _seconds)
    {
        string r = string.Empty;

        // 3725 s gives 1 hour, then 2 minutes, then 5 s, shown as "1:02:05"; hours are not
        // zero-padded.
        int hours = _seconds / 3600;
        _seconds -= hours * 60 * 60;
        int minutes = _seconds / 60;
        _seconds -= minutes * 60;

        r += hours.ToString("0") + ":";
        r += minutes.ToString("00") + ":";
        r += _seconds.ToString("00");
        return r;
    }

    float ntime = 0;
    void Update()
    {
        // A one-second timer; since ntime starts at 0, the first check runs on the first frame.
        ntime -= Time.deltaTime;
        if (ntime <= 0)
        {
            CheckTime();
            ntime = 1;
        }

        button.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
    }

    public override void Refresh()
    {
        if (notification.activeSelf != Market.instance.newPack)
        {
            notification.SetActive(Market.instance.newPack);
        }

        CheckTime(true);
        price.text = Purchases.instance.GetPrice(sku);

        bool buyState = !purchased.content;
        if (button.activeSelf != buyState)
        {
            button.SetActive(buyState);
        }
        if (check.activeSelf != !buyState)
        {
            check.SetActive(!buyState);
        }

        // The countdown shows only while the window is open and the pack is unbought; lastTime was
        // just updated by CheckTime(true) above.
        if (time.gameObject.activeSelf != (inTime && !purchased.content))
        {
            time.gameObject.SetActive(inTime && !purchased.content);
        }

        if (time.gameObject.activeSelf)
        {
            time.text = lastTime;
        }
    }
}
