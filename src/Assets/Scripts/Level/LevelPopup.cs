/*
 * A singleton level-up popup configured in one of two ways: Zone shows the map panel for a newly
 * reached zone, and Currency shows a coin, shell or wood reward. The mode is stored in state, and
 * Back reads it when the popup closes. A half-second delay, reset in OnEnable and counted down in
 * Update, blocks Back during that time. Back plays a sound and closes the menu. In Zone mode it
 * may open the map menu. It then resets the coin pool, deactivates the object and closes the
 * shared background that Zone started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelPopup : Popup
{

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened popup.
    /// </summary>
    public static LevelPopup instance;

    public Text levelText;
    public Canvas canvas;
    public GameObject mapMenu;
    //currency:
    public CanvasGroup map;
    public CanvasGroup currency;
    public Image currencyImage;
    public Text bottomTitle;
    public Image buttonBackground;
    public Text buttonText;
    public Color goBackgroundColor;
    public Color niceBackgroundColor;
    public Text topTitle;
    public Image coins;
    public Image shells;
    public Image wood;
    public Image background;
    public Color backgroundColor;
    public Transform goButtonTransform;

    /// <summary>
    /// Set by Zone or Currency; Back only acts on it in the Zone case. Before either is called it
    /// holds the enum default, Zone.
    /// </summary>
    private State state;
    /// <summary>
    /// Seconds left before Back is allowed to act; OnEnable resets it to 0.5 and Update subtracts
    /// the frame time.
    /// </summary>
    private float delay = .5f;
    public override void OnPopupReuse(){

        // Zone makes the background fully transparent, so reusing the popup restores the
        // configured colour first.
        background.color = backgroundColor;
        base.OnPopupReuse();
    }
    void OnEnable(){

        delay = .5f;
    }

    void Awake(){

        instance = this;
        canvas.worldCamera = Camera.main;
    }

    public override void Suscribe(){

        BackStackAndroid.Stack(this);
        base.Suscribe();
    }

    public override void Back(){

        // Back does nothing until the delay has gone negative, so back presses and button taps in
        // the first half second after enabling are ignored.
        if (delay < 0)
        {

            MelvovexAudio.WEvent("button", 0, 1, 1);
            UIController.instance.ClosedMenu();
            switch(state)
            {
                case State.Zone:{

                    // The map menu opens unless zone 1's state has magnitude 1 and zone 2's state
                    // is negative. Zone uses the same test to switch the button to the alternate
                    // colour and text.
                    if (Mathf.Abs(GeneralStats.zoneMetas[1].state.content) != 1 || GeneralStats.zoneMetas[2].state.content >= 0)
                    {
                        UIController.instance.ChangeState(UIState.MenuFullScreen);
                        Instantiate(mapMenu);
                    }
                    break;
                }
                default:break;

            }
            // These run only after a permitted Back: the coin pool is reset, the object is
            // deactivated, the base close runs, and the background started in Zone is closed.
            CoinPool.instance.RestartPool();
            gameObject.SetActive(false);
            active = false;
            base.Back();
            BackgroundPatusas.instance.CloseBackgorund();
        }
    }

    void Start(){

        MelvovexAudio.WEvent("open_gacha", 0, 1, 1);
        MelvovexAudio.WEvent("open_gacha_wee", 0, 1, 1);
        MelvovexAudio.WEvent("open_gacha_new", 0, 1, 1);
    }

    public override void Update()
    {
        delay -= Time.deltaTime;
        // PingPong(t*2, 1) rises from 0 to 1 and back each second, so the scale pulses between 0.9
        // and 1.1. For example, at t = 0.25 the PingPong value is 0.5 and the scale is 1.0.
        goButtonTransform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f));
        base.Update();
    }

    public void Zone(int level){

        MelvovexAudio.WEvent("new_zone_popup", 0, 1, 1);
        state = State.Zone;
        map.alpha = 1;
        currency.alpha = 0;
        buttonBackground.color = goBackgroundColor;
        buttonText.text = Localization.GetText("levelup_popup", 0);
        // Same zone-state test as in Back; when it holds, the button gets the alternate colour and
        // text id 4.
        if (Mathf.Abs(GeneralStats.zoneMetas[1].state.content) == 1 && GeneralStats.zoneMetas[2].state.content < 0){
            
            buttonBackground.color = niceBackgroundColor;
            buttonText.text = Localization.GetText("levelup_popup", 4);
        }
        bottomTitle.text = Localization.GetText("levelup_popup", 1);
        // The level number replaces the {0} placeholder in the localized title.
        topTitle.text = Localization.GetText("levelup_popup", 2).Replace("{0}", "" + level);
        levelText.text = Localization.GetText("levelup_popup", 5);
        background.color = new Color(1, 1, 1 , 0);
        // The shared background is placed ten sorting orders below this canvas so it renders
        // behind the popup.
        BackgroundPatusas.instance.StartIdle(canvas.sortingLayerName, canvas.sortingOrder - 10);
    }

    /// <summary>
    /// type selects which of the three icons is made opaque: 0 coins, 1 shells, 2 wood. Any other
    /// value leaves the bottom text, level text and icons as they were from the previous use.
    /// </summary>
    public void Currency(int type, int level, int qty){

        MelvovexAudio.WEvent("lvl_popup", 0, 1, 1);

        state = State.Currency;
        map.alpha = 0;
        currency.alpha = 1;
        buttonBackground.color = niceBackgroundColor;
        buttonText.text = Localization.GetText("levelup_popup", 4);
        topTitle.text = Localization.GetText("levelup_popup", 2).Replace("{0}", "" + level);
        switch (type){

            case 0:{

                // The quantity is placed before the lowercased localized word, e.g. qty 50 gives
                // "50 " followed by that word.
                bottomTitle.text = qty + " " + Localization.GetText("fished_popup", 3).ToLower();
                levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);
                coins.color =  new Color(1, 1, 1, 1);
                shells.color =  new Color(1, 1, 1, 0);
                wood.color =  new Color(1, 1, 1, 0);
                break;
            }case 1:{

                bottomTitle.text = qty + " " + Localization.GetText("fished_popup", 4).ToLower();
                levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);
                coins.color =  new Color(1, 1, 1, 0);
                shells.color =  new Color(1, 1, 1, 1);
                wood.color =  new Color(1, 1, 1, 0);
                break;
            }case 2:{

                bottomTitle.text = qty + " " + Localization.GetText("fished_popup", 8).ToLower();
                levelText.text = Localization.GetText("levelup_popup", 3).Replace("{0}", "" + level);
                coins.color =  new Color(1, 1, 1, 0);
                shells.color =  new Color(1, 1, 1, 0);
                wood.color =  new Color(1, 1, 1, 1);
                break;
            }

        }

    }

    enum State{

        Zone,
        Currency
    }

    public void Button(){

        Back();
    }

    public void CloseOutside(){

        // closeCooldown is inherited from Popup. Taps outside are ignored while it is positive,
        // and Back still applies its own delay.
        if (closeCooldown <= 0)
            Back();
    }
}
