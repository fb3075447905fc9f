/*
 * Sells one daily skin for hard currency and shows it on a mannequin cat. StoreReset picks a
 * random skin and saves its id in a persisted pref. Refresh reads the server price, swaps the
 * button for a check once the skin can no longer be bought, and fetches a pooled skin for the
 * mannequin whenever the saved id changes. Buy charges the price, grants one copy and queues a
 * popup, and Close returns the pooled skin. Buy reads r_price, which is only created inside
 * Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreProduct_Skin : StoreProduct {
    public Text spendText;
    public Cat maniqui;
    public GameObject button;
    public GameObject check;

    private static ServerInt r_price;
    private static PrefInt m_dailySkinID;

    /// <summary>
    /// Created on first access; reads -1 when no daily skin has been stored.
    /// </summary>
    public static PrefInt dailySkinID {
        get {
            if (m_dailySkinID == null)
                m_dailySkinID = new PrefInt("dailySkinID", Pref.MergeType.Local, -1);
            return m_dailySkinID;
        }
    }

    private Skin dailySkin;
    /// <summary>
    /// Starts at -1, so the first LateUpdate normally pushes the sorting order to the mannequin.
    /// </summary>
    private int lastOrder = -1;

    public void LateUpdate() {
        // The mannequin takes the canvas group's alpha, so it fades in and out with the panel.
        maniqui.TintColor(new Color(1, 1, 1, canvasGroup.alpha));

        // The mannequin draws one above the canvas (canvas at 5 gives 6), and SetupOrder runs only
        // when that value changes.
        if (lastOrder != canvas.sortingOrder + 1) {
            lastOrder = canvas.sortingOrder + 1;
            maniqui.SetupOrder(lastOrder);
        }
    }

    public override void Buy() {
        base.Buy();

        SkinMeta skin = GeneralStats.idSkins[dailySkinID.content];
        // All three must hold: enough hard coins, no purchase since the last reset, and a skin
        // state whose absolute value is under 4. For example, a price of 15 with 20 coins passes
        // the first test.
        if (GeneralStats.hardCoins.content >= r_price.content && purchasesThisReset.content <= 0 && Mathf.Abs(skin.state.content) < 4) {
            GeneralStats.AddHard(-r_price.content);
            skin.AddOne();
            // The popup goes into the UI queue instead of showing at once; it reads the skin state
            // after AddOne has run.
            UIController.instance.queue.Add(delegate {
                MelvovexAudio.WEvent("popup");
                SkinPopup sp = PopupPool.Instance.ReusePopup<SkinPopup>();
                if (Market.instance != null) sp.ForceSortingOrder(Market.instance.canvas.sortingOrder + 100, Market.instance.canvas.sortingLayerName);
                sp.PrepareFor(skin, skin.state.content == -1, false, false);
            });
            Confirm();
            Refresh();
        }
    }

    public void RefreshStateText() {
        // Refresh calls this right after writing the bare price, so the red tag wraps a fresh
        // string on each refresh.
        if (GeneralStats.hardCoins.content < r_price.content)
            spendText.text = "<color=#FF0004>" + spendText.text + "</color>";
        else
            spendText.text = spendText.text;
    }

    public override void Refresh() {
        if (r_price == null)
            r_price = new ServerInt("product_skin_price", 15);

        spendText.text = r_price.content.ToString();

        SkinMeta skin = GeneralStats.idSkins[dailySkinID.content];

        // The button and the check are shown for opposite cases, and SetActive is called only when
        // a state actually changes.
        bool skinButtonActive = purchasesThisReset.content <= 0 && Mathf.Abs(skin.state.content) < 4;
        if (button.activeSelf != skinButtonActive)
            button.SetActive(skinButtonActive);

        if (check.activeSelf != !skinButtonActive)
            check.SetActive(!skinButtonActive);

        // The mannequin is rebuilt only when it has no skin or the saved id has moved; the old
        // skin goes back to the pool first.
        if (dailySkin == null || dailySkin.meta.id != dailySkinID.content) {
            if (dailySkin != null) {
                SailorPool.ReturnSkin(dailySkin);
                dailySkin = null;
            }
            maniqui.freezeAnims = true;
            dailySkin = SailorPool.GetSkin(GeneralStats.idSkins[dailySkinID.content]);
            dailySkin.SetupLayer("Market");
            maniqui.SetupSkin(dailySkin);
            // Stores the order it applies so the next LateUpdate sees no change.
            lastOrder = canvas.sortingOrder + 1;
            maniqui.SetupOrder(lastOrder);
        }

        RefreshStateText();
    }

    public override void StoreReset() {
        base.StoreReset();
        SkinMeta meta = GeneralStats.GetRandomSkin();
        // GetRandomSkin can return null, and then -1 is stored.
        dailySkinID.SetValue(meta == null ? -1 : meta.id);
    }

    public override void Close() {
        // Restores opaque white and frees the pooled skin; with dailySkin null, the next Refresh
        // fetches a new one.
        maniqui.TintColor(Color.white);

        if (dailySkin != null) {
            SailorPool.ReturnSkin(dailySkin);
            dailySkin = null;
        }
    }
}
