/*
 * Gives hard currency for watching a rewarded ad, up to a server-set count per store reset.
 * Refresh loads the amount and the limit from ServerConfigs and sets the button or check. Buy
 * shows the ad, and its callback GivePrize credits the coins, queues a popup, confirms the
 * purchase, refreshes the view and reports the video by purchase count. Update pulses the button
 * while it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_Video : StoreProduct {
    public Text receiveText;
    public Text videosText;
    private static ServerInt r_qty;
    private static ServerInt r_max;
    public GameObject button;
    public GameObject check;
    private int given;

    public override void Buy() {
        base.Buy();
        // r_max is loaded in Refresh.
        if (purchasesThisReset.content < r_max.content) {
            Belnoren.Publi.ShowRewardedAd(delegate {
                // Unity's overloaded equality makes this false if the object was destroyed while
                // the ad was playing, so no prize is given then.
                if (this != null) GivePrize();
            });
        }
    }

    private void GivePrize() {
        GeneralStats.AddHard(r_qty.content);

        UIController.instance.queue.Add(delegate {
            MelvovexAudio.WEvent("popup");
            FishingPopup fp = PopupPool.Instance.ReusePopup<FishingPopup>();
            fp.HardMoney(r_qty.content, false);
            if (Market.instance != null) fp.ForceOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
        });
        Confirm();
        Refresh();
        // Runs after Confirm and Refresh. Purchase counts 1 to 3 map to Daily1 to Daily3, and any
        // other count keeps Daily1.
        StaticAnalytics.VideoLocation location = StaticAnalytics.VideoLocation.Daily1;

        switch (purchasesThisReset.content) {
        case 1:
            location = StaticAnalytics.VideoLocation.Daily1;
            break;
        case 2:
            location = StaticAnalytics.VideoLocation.Daily2;
            break;
        case 3:
            location = StaticAnalytics.VideoLocation.Daily3;
            break;
        }
        StaticAnalytics.SeenVideo(location, 0);
    }

    public override void SendAnalytics() {
        // The store product event is sent only for the first purchase in a reset, while the daily
        // video event is sent every time with the current count.
        if (purchasesThisReset.content == 1)
            StaticAnalytics.GotStoreProduct(productID);

        StaticAnalytics.DailyVideo(purchasesThisReset.content);

    }

    public override void Refresh() {
        if (r_qty == null) {
            // Both values are loaded together behind the r_qty check, and each defaults to 1.
            r_qty = ServerConfigs.GetVar("product_video_qty", 1);
            r_max = ServerConfigs.GetVar("product_video_max", 1);
        }
        videosText.text = string.Empty;

        // With a limit of 3 and 3 purchases, the button hides and the check shows.
        bool buttonActive = purchasesThisReset.content < r_max.content;
        
        if (button.activeSelf != buttonActive)
            button.SetActive(buttonActive);

        if (check.activeSelf != !buttonActive)
            check.SetActive(!buttonActive);

        receiveText.text = r_qty.content.ToString();
    }

    void Update() {
        if (button.activeSelf) {
            // PingPong on twice the elapsed time completes a 0→1→0 cycle each second, so the scale
            // swings between 0.9 and 1.1 once per second.
            button.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
        }
    }
}
