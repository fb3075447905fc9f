/*
 * Shows a timer and refill controls over the lead cat once the current zone's fish limit reaches
 * zero. Update runs every frame: it places the widget, shows the time bar, a bobbing arrow until
 * the first fix, and then either the video button or the hard-coin button, never both. Video plays
 * a rewarded ad whose success callback refills the zone. Hard charges hard coins or opens the
 * store. The first hard-coin fix is free, and Update and Hard compute the price the same way.
 */
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

public class FishLimitCatUI : MonoBehaviour
{
    public GameObject timeBar;
    public GameObject videoButton;
    public GameObject hardButton;
    public Image progressBar;
    public Text timeLeft;
    public Text hardCoinCost;
    public GameObject arrow;

    /// <summary>
    /// Static and shared; while true, the time bar stays hidden, and so do the arrow and both
    /// buttons, since they all depend on it.
    /// </summary>
    public static bool tutorialWait = false;

    /// <summary>
    /// Runs only from the rewarded-ad success callback. Setting fishLimitVideo to true keeps Update
    /// from showing the video button while that flag stays true.
    /// </summary>
    static void SeenFixVideo()
    {
        Fishing.RefillZone(GeneralStats.currentZone.content);
        Fishing.fishLimitVideo.SetValue(true);

        StaticAnalytics.SeenVideo(StaticAnalytics.VideoLocation.ResetZone, 0);
        DailySystem.QuestEvent(QuestType.FixRod, 1);
        
        GeneralStats.firstFixDone.SetValue(true);

        StaticAnalytics.FixRodVideo((RelicMeta.Zone) GeneralStats.currentZone.content, Fishing.CurrentTriesPerZone());

        Fishing.instance.DoRefillFX();

        GCenter.CalcPercents(2);
    }

    public void Video()
    {
        // The three callbacks run in order: the first refills the zone, the second shows a veil
        // with a 5 second timer, and the third removes the veil.
        Publi.ShowRewardedAd((()=> {
            SeenFixVideo();
        }),
        (() => {
            Veil.instance.ActiveVeilWithTimer(5f);
        }),
        (() => {
            Veil.instance.DisableVeil();
        }));
        MelvovexAudio.WEvent("button", 0, 1, 1);
    }

    public void Hard()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        int price = Tools.Power2(Fishing.fishLimitRefills.content);
        // The first hard-coin fix is free, so the affordability check below passes whenever the
        // balance is not negative.
        if(!GeneralStats.firstHardCoinFixDone.content)
        {
            price = 0;
        }

        if (price <= GeneralStats.hardCoins.content)
        {
            if (!GeneralStats.firstHardCoinFixDone.content)
            {
                GeneralStats.firstHardCoinFixDone.SetValue(true);
            }
            DailySystem.QuestEvent(QuestType.FixRod, 1);
            // The refill count goes up before the charge, but the charge uses the price computed
            // from the old count, so the next price comes from the new count.
            Fishing.fishLimitRefills.Add(1);
            GeneralStats.hardCoins.Add(-price);
            Fishing.RefillZone(GeneralStats.currentZone.content);
            StaticAnalytics.FixRodHard((RelicMeta.Zone)GeneralStats.currentZone.content, Fishing.CurrentTriesPerZone(), price);

            GeneralStats.firstFixDone.SetValue(true);
            
            GCenter.CalcPercents(2);

            Fishing.instance.DoRefillFX();
        }
        else
        {
            // If the player cannot pay, the store opens and nothing is refilled.
            GameControl.instance.OpenStore(Market.MarketSource.MoreShells);
        }
    }

    /// <summary>
    /// Both caches start at -1, so the first drawn frame writes the text unless the real value is
    /// also -1.
    /// </summary>
    int prevHardCost = -1;
    int prevTimeLeft = -1;
    private void Update()
    {
        // The widget follows the lead cat only in the Main UI state; otherwise it is parked at
        // UIController.ifcHidden.
        if (GameControl.instance.leadCat != null && UIController.uiState == UIState.Main)
        {
            transform.position = GameControl.instance.leadCat.transform.position;
        }
        else
        {
            transform.position = UIController.ifcHidden;
        }

        int zone = GeneralStats.currentZone.content;
        bool drawTimeBar = Fishing.fishLimit.prefs[zone].content <= 0 && GameControl.instance.leadCat != null && !tutorialWait;
        // SetActive is called only when the state changes, not every frame.
        if (timeBar.activeSelf != drawTimeBar)
        {
            timeBar.SetActive(drawTimeBar);
        }

        if (drawTimeBar)
        {
            // The fill is inverted, so the bar fills up as the zone's remaining time shrinks.
            progressBar.fillAmount = 1 - Fishing.GetZoneTimeLeftProg(zone);
            int left = Fishing.GetZoneTimeLeft(zone);
            if(prevTimeLeft != left)
            {
                timeLeft.text = GeneralStats.TimeLeftToString(left);
                prevTimeLeft = left;
            }
        }

        if (!GeneralStats.firstFixDone.content && drawTimeBar)
        {
            arrow.SetActive(true);
            // PingPong(t*2, 1) swings from 0 to 1 and back each second, so the arrow moves between
            // y 0 and y -75; for example, t = 0.25 gives 0.5 and y = -37.5.
            arrow.transform.localPosition = new Vector3(0, -Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1) * 75, 0);
        }
        else if(arrow.activeSelf)
        {
            arrow.SetActive(false);
        }

        // The video option needs the time bar, an unused video refill, a ready ad and a completed
        // first hard fix.
        bool drawControls = drawTimeBar && !Fishing.fishLimitVideo.content && Publi.ready && GeneralStats.firstHardCoinFixDone.content;
        if (videoButton.activeSelf != drawControls)
        {
            videoButton.SetActive(drawControls);
        }

        if (drawControls)
        {
            videoButton.transform.localScale = Vector3.one * Mathf.Lerp(.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
        }

        // Whenever the bar is drawn, exactly one of the video and hard buttons is shown.
        bool drawHard = drawTimeBar && !drawControls;
        if (hardButton.activeSelf != drawHard)
        {
            if(drawHard)
            {
                bool anyNoEmpty = false;
                // The loop stops at the first unlocked zone with progress above zero.
                for(int a = 0; !anyNoEmpty && a < GeneralStats.GetZonesUnlocked(); a ++)
                {
                    if(Fishing.GetZoneProg(a) > 0)
                    {
                        anyNoEmpty = true;
                    }
                }

                // The CoinFix tutorial is prepared at most once, because tutorialSeen is set
                // before it starts, and only after the first hard fix when some zone has progress.
                if (!drawControls && GeneralStats.firstHardCoinFixDone.content && !Fishing.tutorialSeen.content && anyNoEmpty)
                {
                    Fishing.tutorialSeen.SetValue(true);
                    NewTutorial.instance.PrepareFor((int)NewTutorial.Tut.CoinFix);
                }
            }
            hardButton.SetActive(drawHard);
        }

        if(drawHard)
        {
            int price = Tools.Power2(Fishing.fishLimitRefills.content);
            if (!GeneralStats.firstHardCoinFixDone.content)
            {
                price = 0;
            }

            // The text is rebuilt only when the price changes.
            if (prevHardCost != price)
            {
                hardCoinCost.text = price.ToString();    
                prevHardCost = price;
            }
            hardCoinCost.color = price <= GeneralStats.hardCoins.content ? Color.white : Color.red;
            // When affordable, the button pulses between 0.71712 and 0.87648; otherwise it holds
            // 0.7968, the midpoint of that range.
            hardButton.transform.localScale = Vector3.one * ((price <= GeneralStats.hardCoins.content) ? Mathf.Lerp(.71712f, .87648f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : .7968f);
        }
    }
}
