/*
 * Drives one zone's card on the map, choosing between an unlocked and a locked view from the
 * zone's state. PrepareForZone treats a state of 0 or more as unlocked; 1 also means newly
 * unlocked and makes the name pulse. Below 0, the card shows the price and relic bar, greyed out
 * unless the zone is next in unlock order. The unlocked view shows a countdown while fishing
 * progress is at or below zero, plus an upgrade marker when the boat's next level is affordable.
 * Update runs the pulses, refreshes the countdown about once a second and keeps the progress bar
 * filled every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Belnoren;

public class MapZoneUI : MonoBehaviour
{
    public GameObject lockedUI;
    public Text lockedName;
    public Image relicsBar;
    public Text relicsBarText;
    public GameObject unlockButton;
    public Text unlockPrice;

    public GameObject unlockedUI;
    public Transform nameTransform;
    public Transform nameShadowTransform;
    public Text unlockedName;
    public GameObject timer;
    public Image timerTimeBar;
    public Text timerText;
    public GameObject clockImage;
    public GameObject upgradeImage;
    public Image buyButtonBackground;
    public Image buyButtonShell;
    public Color normalBackgroundColor;
    public Color blockedBackgroundColor;
    public Color blockedTextColor;
    public Material blockedMaterial;

    public Image progressBar;

    private int zone;
    private bool newZone;

    private bool timerActive;
    private bool upgradeAvailable;

    private bool blinkBuy;

    public void PrepareForZone(int _zone)
    {
        zone = _zone;

        newZone = GeneralStats.zoneMetas[zone].state.content == 1;

        unlockedName.text = Localization.GetText("zones", zone);
        lockedName.text = Localization.GetText("zones", zone);

        if (GeneralStats.zoneMetas[zone].state.content >= 0)
        {
            lockedUI.SetActive(false);
            unlockedUI.SetActive(true);

            // The countdown is shown only while the zone's fishing progress is zero or less.
            timerActive = Fishing.GetZoneProg(zone) <= 0f;
            timer.SetActive(timerActive);
            clockImage.SetActive(timerActive);

            if (timerActive) {
                UpdateTimer();
            }

            BoatMeta b = GeneralStats.allBoats[zone];

            // Boat states below 3 have a next level; costs are indexed by the current state, and
            // both coins and wood must cover them.
            if (b.state.content < 3)
                upgradeAvailable = ((b.r_coinCosts[b.state.content].content <= GeneralStats.coins.content) && !(b.r_woodCosts[b.state.content].content > GeneralStats.wood.content));
            else
                upgradeAvailable = false;

            upgradeImage.SetActive(upgradeAvailable);
        }
        else
        {
            lockedUI.SetActive(true);
            unlockedUI.SetActive(false);
            timerActive = false;

            // Only the next zone in order is buyable: if GetZonesUnlocked returns 2, only zone 2's
            // card is active, and zone 0 never is.
            bool accesible = _zone != 0 && GeneralStats.GetZonesUnlocked() == _zone;

            

            unlockPrice.text = "" + MapController.r_zonePrices[zone - 1].content;

            if (accesible)
            {
                blinkBuy = MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content;

                unlockPrice.color = MapController.r_zonePrices[zone - 1].content <= GeneralStats.hardCoins.content ? Color.white : Color.red;

                buyButtonBackground.color = normalBackgroundColor;
                buyButtonShell.material = null;
            }
            else
            {
                blinkBuy = false;
                unlockPrice.color = blockedTextColor;

                buyButtonBackground.color = blockedBackgroundColor;
                buyButtonShell.material = blockedMaterial;
            }

            // Relic bar shows held over target, as in the popup, filled for every zone except 0.
            if (_zone != 0)
            {
                relicsBar.rectTransform.localScale = new Vector3((float)RelicSystem.TotalRelics() / (float)RelicMeta.r_relicsToZone[zone - 1].content, 1f, 1f);
                relicsBarText.text = RelicSystem.TotalRelics() + "/" + RelicMeta.r_relicsToZone[zone - 1].content;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each pulse swings around its resting scale: the button by ±0.05 around 0.5133135, the
        // name by ±0.4 and its shadow by ±0.04.
        unlockButton.transform.localScale = Vector3.one * (blinkBuy ? Mathf.Lerp(0.46331346f, 0.5633135f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 0.5133135f);
        nameTransform.localScale = Vector3.one * (newZone ? Mathf.Lerp(3.9765248f, 4.776525f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 4.376525f);
        nameShadowTransform.localScale = Vector3.one * (newZone ? Mathf.Lerp(0.39776012f, 0.4777601f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 0.4377601f);

        if (timerActive)
        {
            // Time is accumulated so UpdateTimer runs once the total passes one second, not every
            // frame.
            timerTimer += Time.deltaTime;
            if (timerTimer > 1f)
            {
                UpdateTimer();
                timerTimer = 0f;
            }
        }

        progressBar.fillAmount = Fishing.GetZoneProg(zone);
    }

    private float timerTimer;

    private void OnEnable()
    {
        // Sets the fill immediately so the bar is correct before the first Update.
        progressBar.fillAmount = Fishing.GetZoneProg(zone);
    }

    private void UpdateTimer()
    {
        timerTimeBar.gameObject.transform.localScale = new Vector3(1f - Fishing.GetZoneTimeLeftProg(zone), 1f, 1f);

        timerText.text = GeneralStats.TimeLeftToString(Fishing.GetZoneTimeLeft(zone));

        // Once progress rises above zero, the countdown hides and stops updating until
        // PrepareForZone runs again.
        timerActive = Fishing.GetZoneProg(zone) <= 0f;

        if (!timerActive) {
            timer.SetActive(timerActive);
            clockImage.SetActive(timerActive);
        }
    }
}
