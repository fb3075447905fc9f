/*
 * Shows one boat level in the upgrade pager and handles that level's button. PrepareForLvl
 * compares the level with boatMeta.state to treat it as unlocked, next to upgrade, or locked, and
 * sets the icons, colors, cost bars and equip controls to match. BoatButton equips an unlocked
 * level, spends wood and coins on an affordable next level, or opens the store with a callback
 * that reruns PrepareForLvl when the store closes. Update pulses the boat button while
 * upgradeAvailable is true, and BoatButton and EquipButton end by asking UpgradePager to refresh
 * the panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanel : MonoBehaviour
{
    public GameObject[] panels;
    public GameObject equipButton;
    public GameObject equipedText;
    public Text[] barTexts;
    public Transform[] barsTransform;
    public Image[] timeBarImages;
    public Color timeBarNormalColor;
    public Color timeBarCompletedColor;
    public Color backgroundNormalColor;
    public Color blockedColor;
    public Color blockedShipIconColor;

    public Image ship;
    public Image background;
    public Image check;
    public Image upgradeIcon;
    public Text upgradeText;

    public Text popupDescription;
    public Color redTextColor;

    public Transform boatButtonTransform;
    public Image[] catSlots;

    public Image[] currencyIcons;
    public Image lockedIcon;
    public Material greyScale;

    /// <summary>
    /// This is the level last passed to PrepareForLvl, and BoatButton, UpdateLvl and EquipButton
    /// all act on it.
    /// </summary>
    int actualLvl;
    /// <summary>
    /// PrepareForLvl sets this to true only for the next level, and only when every nonzero cost is
    /// met. It drives the pulse in Update.
    /// </summary>
    bool upgradeAvailable;

    public void PrepareForLvl(int lvl)
    {
        actualLvl = lvl;
        BoatMeta boatMeta = GameControl.instance.boat.meta;

        ship.sprite = boatMeta.icons[lvl];

        upgradeAvailable = false;

        ship.material = null;

        for (int c = 0; c < catSlots.Length; c++)
        {
            // Slots 0 up to lvl are opaque and the rest are half transparent; for example, lvl 1
            // with four slots gives alphas 1, 1, 0.5, 0.5.
            catSlots[c].color = new Color(1f, 1f, 1f, (c <= lvl) ? 1f : 0.5f);
        }

        // Any lvl up to state is treated as owned, state + 1 is the level that can be bought next,
        // and anything above that is locked.
        if (lvl <= boatMeta.state.content)        //Boat unlocked
        {
            ship.color = Color.white;
            lockedIcon.enabled = false;

            if (lvl == boatMeta.equipedState.content)   //Boat equiped
            {
                //Panels
                foreach (GameObject panel in panels)
                    panel.SetActive(false);

                //Buttons
                equipButton.SetActive(false);
                equipedText.SetActive(true);

                //Icon
                check.color = new Color(check.color.r, check.color.g, check.color.b, 1f);

                //background
                background.color = backgroundNormalColor;
                upgradeIcon.color = new Color(1f, 1f, 1f, 0f);
                upgradeText.color = new Color(1f, 1f, 1f, 0f);
            }
            else                                        //Bout not equiped
            {
                //Panels
                foreach (GameObject panel in panels)
                    panel.SetActive(false);

                //Buttons
                equipButton.SetActive(true);
                equipedText.SetActive(false);

                //Icon
                check.color = new Color(check.color.r, check.color.g, check.color.b, 0f);

                //background
                background.color = backgroundNormalColor;
                upgradeIcon.color = new Color(1f, 1f, 1f, 0f);
                upgradeText.color = new Color(1f, 1f, 1f, 0f);
            }

        }
        else if (lvl == boatMeta.state.content + 1)     //Boat to upgrade
        {
            ship.color = Color.black;

            equipButton.SetActive(false);
            equipedText.SetActive(false);

            // The flag starts true and is cleared if any cost check in the loop below fails.
            upgradeAvailable = true;

            lockedIcon.enabled = false;

            ship.material = null;

            for (int i = 0; i < 2; i++)
            {
                currencyIcons[i].material = null;
                int currentValue = 0;
                int toReachValue = 0;

                switch (i)
                {
                    case 0:
                        // Costs are indexed by level minus one, so the cost of reaching level 3 is
                        // at index 2. In this branch actualLvl - 1 equals state, which is the same
                        // index BoatButton spends from.
                        toReachValue = GameControl.instance.boat.meta.r_woodCosts[actualLvl - 1].content;
                        currentValue = GeneralStats.wood.content;
                        break;
                    case 1:
                        toReachValue = GameControl.instance.boat.meta.r_coinCosts[actualLvl - 1].content;
                        currentValue = GeneralStats.coins.content;
                        break;
                }

                // A zero cost hides that currency's panel and leaves upgradeAvailable unchanged.
                panels[i].SetActive(toReachValue != 0);
                barTexts[i].color = Color.white;

                if (toReachValue > 0)
                {
                    barTexts[i].text = currentValue + "/" + toReachValue;

                    if (currentValue < toReachValue)
                    {
                        upgradeAvailable = false;
                        timeBarImages[i].color = timeBarNormalColor;
                    }
                    else
                    {
                        timeBarImages[i].color = timeBarCompletedColor;
                    }

                    // The bar width is progress clamped to the range 0 to 1. For example, 300 wood
                    // out of 500 gives the text "300/500" and a scale of 0.6, while 700 out of 500
                    // caps at 1 and uses the completed color.
                    barsTransform[i].localScale = new Vector3(Mathf.Clamp01((float)currentValue / (float)toReachValue), barsTransform[i].localScale.y, barsTransform[i].localScale.z);
                }
            }

            if (upgradeAvailable)
            {
                background.color = timeBarNormalColor;
                check.color = new Color(check.color.r, check.color.g, check.color.b, 0f);
                upgradeIcon.color = new Color(1f, 1f, 1f, 1f);
                upgradeText.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                check.color = new Color(check.color.r, check.color.g, check.color.b, 0f);
                background.color = backgroundNormalColor;
                upgradeIcon.color = new Color(1f, 1f, 1f, 0f);
                upgradeText.color = new Color(1f, 1f, 1f, 0f);
            }
        }
        else                                            //Boat locked
        {
            // A locked level is drawn with the greyscale material on the ship and the currency
            // icons, and its costs appear as plain numbers on full bars in the blocked color.
            ship.color = blockedShipIconColor;
            ship.material = greyScale;

            equipButton.SetActive(false);
            equipedText.SetActive(false);

            upgradeAvailable = false;

            for (int i = 0; i < 2; i++)
            {
                int toReachValue = 0;
                int currentValue = 0;

                currencyIcons[i].material = greyScale;

                switch (i)
                {
                    case 0:
                        toReachValue = GameControl.instance.boat.meta.r_woodCosts[actualLvl - 1].content;
                        currentValue = GeneralStats.wood.content;
                        break;
                    case 1:
                        toReachValue = GameControl.instance.boat.meta.r_coinCosts[actualLvl - 1].content;
                        currentValue = GeneralStats.coins.content;
                        break;
                }

                panels[i].SetActive(toReachValue != 0);
                barTexts[i].color = Color.white;

                // Shows only the required amount, not the player's progress toward it.
                barTexts[i].text = "" + toReachValue;
                timeBarImages[i].color = blockedColor;

                barsTransform[i].localScale = new Vector3(1f, barsTransform[i].localScale.y, barsTransform[i].localScale.z);
            }

            check.color = new Color(check.color.r, check.color.g, check.color.b, 0f);
            background.color = blockedColor;

            upgradeIcon.color = new Color(1f, 1f, 1f, 0f);
            upgradeText.color = new Color(1f, 1f, 1f, 0f);

            lockedIcon.enabled = true;
        }
    }

    private void Update()
    {
        // PingPong(t * 2, 1) goes from 0 to 1 and back once per second, so the scale swings
        // between 0.9 and 1.1; when no upgrade is available it stays at 1.
        boatButtonTransform.localScale = Vector3.one * ((upgradeAvailable) ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1f);
    }

    /// <summary>
    /// For the level that is already equipped, the only effect is refreshing the pager.
    /// </summary>
    public void BoatButton()
    {
        var boatMeta = GameControl.instance.boat.meta;
        int counter = actualLvl;

        if (counter <= boatMeta.state.content)        //Boat unlocked
        {
            if (counter != boatMeta.equipedState.content)   //Boat not equiped
            {
                EquipButton();
            }
        }
        else if (counter == boatMeta.state.content + 1) //Boat to upgrade
        {
            // Affordability is recomputed here from the current balances rather than taken from
            // the field, which this local variable hides.
            bool upgradeAvailable = true;

            for (int i = 0; i < 2; i++)
            {
                int toReachValue = 0;
                int currentValue = 0;

                switch (i)
                {
                    case 0:
                        toReachValue = GameControl.instance.boat.meta.r_woodCosts[actualLvl - 1].content;
                        currentValue = GeneralStats.wood.content;
                        break;
                    case 1:
                        toReachValue = GameControl.instance.boat.meta.r_coinCosts[actualLvl - 1].content;
                        currentValue = GeneralStats.coins.content;
                        break;
                }
                if (toReachValue > 0 && currentValue < toReachValue)
                    upgradeAvailable = false;
            }

            if (upgradeAvailable)
            {
                MelvovexAudio.WEvent("buy");
                Tutorial.instance.BoatUpgrading();
                // state.content indexes the next level's cost, which is the same as the actualLvl
                // - 1 index checked above.
                GeneralStats.AddWood(-GameControl.instance.boat.meta.r_woodCosts[GameControl.instance.boat.meta.state.content].content);
                GeneralStats.AddCoins(-GameControl.instance.boat.meta.r_coinCosts[GameControl.instance.boat.meta.state.content].content);
                UIController.instance.UpgradeActive(true,false);
                UpgradeController.instance.Back();
                UIController.instance.Open();
            }
            else
            {
                MelvovexAudio.WEvent("button");

                // StoreBoard.Back invokes callbackList when the store closes, so UpdateLvl then
                // redraws this panel with the new balances.
                UnityEngine.Events.UnityEvent _callback = new UnityEngine.Events.UnityEvent();
                _callback.AddListener(UpdateLvl);
                GameControl.instance.OpenStore(Market.MarketSource.MoreResources).callbackList.Add(_callback);
            }
        }

        // This runs in every branch, including the equipped case where nothing else happens.
        UpgradePager.instance.UpdateUpgradePanels();
    }

    public void UpdateLvl()
    {
        PrepareForLvl(actualLvl);
    }

    public void ClosePopup()
    {
        UpgradeController.instance.Back();
    }

    /// <summary>
    /// Stores this level as equipped, swaps the boat through GameControl, fills it with free cats,
    /// and checks relic integrity before refreshing all panels.
    /// </summary>
    public void EquipButton()
    {
        MelvovexAudio.WEvent("button");
        GameControl.instance.boat.meta.equipedState.SetValue(actualLvl, false);
        GameControl.instance.ChangeBoat(GameControl.instance.boat.meta, actualLvl);
        GameControl.instance.boat.FillWithFreeCats();
        RelicSystem.CheckRelicIntegrity(SaveCentral.SyncState.Same);


        UpgradePager.instance.UpdateUpgradePanels();
    }
}
