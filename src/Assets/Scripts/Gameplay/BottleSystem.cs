/*
 * Spawns, animates and retires a floating bottle, using timestamps kept in saved preferences and
 * server-tunable durations. About once a second, Update compares the saved start and finish times
 * with those durations. A live bottle older than its lifetime is flagged to finish, and once
 * enough time has passed since the last finish a new tier is rolled and StartAnim starts the
 * bottle. While active, Update sweeps the bottle back and forth across the screen, bobbing it on a
 * cosine while the foam tracks it at the waterline. TapBottle hands the bottle to BottleSlots and
 * stamps the finish time that restarts the wait.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Belnoren;

public class BottleSystem : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake only while still null, so the first BottleSystem to wake keeps the slot.
    /// </summary>
    public static BottleSystem instance;

    public SpriteRenderer bottle;
    public Sprite[] bottlesSprites;
    /// <summary>
    /// Each sweep runs from worldLimit + 1 to -(worldLimit + 1), or the reverse. For example,
    /// worldLimit 5 gives x from 6 to -6.
    /// </summary>
    public float worldLimit;

    public GameObject foam;
    public float xSpeed;
    public float ySpeed;
    public float yAmplitude;
    /// <summary>
    /// These three shift and squash the foam in step with the bob: its x moves by cos(angle) *
    /// yAmplitude * xFoamCorrection + xFoamOffset.
    /// </summary>
    public float xFoamCorrection;
    public float xScaleFoamCorrection;
    public float xFoamOffset;

    /// <summary>
    /// Counts completed sweeps; its parity picks the direction of the next one.
    /// </summary>
    private int pongs = 0;
    /// <summary>
    /// Foam x scale captured in Start; Update scales relative to it.
    /// </summary>
    private float xFoamScaleRef;

    /// <summary>
    /// Vertical centre of the bob, set to the sunk level + 0.05 in StartAnim.
    /// </summary>
    private float yPosRef = 0f;

    float sunkLevel;

    /// <summary>
    /// Null until InitVars creates them, so InitVars must run before any of these is read.
    /// bottleStart is -1 while no bottle is live; bottleStart and bottleFinish are compared against
    /// Tools.NowSeconds.
    /// </summary>
    PrefInt bottleType;
    PrefInt bottleCycle;
    PrefLong cycleStart;
    PrefLong bottleStart;
    PrefLong bottleFinish;

    /// <summary>
    /// Static, so they are created once by the first InitVars and shared by every BottleSystem; the
    /// array entries are indexed by cycle or tier.
    /// </summary>
    public static ServerInt[] r_timeBetweenBottles;
    public static ServerInt r_bottleCycleTime;
    public static ServerInt r_bottleLifeTime;
    public static ServerInt r_timeBetweenBottlesFreeSlot;
    public static ServerInt[] r_bottleMinTimes;
    public static ServerInt[] r_bottleMaxTimes;
    public static ServerFloat r_bottlePriceMult;
    /// <summary>
    /// Cumulative thresholds for tiers 0 and 1; whatever is left over goes to tier 2. With 0.8 and
    /// 0.175, a roll below 0.8 gives tier 0, below 0.975 gives tier 1, and otherwise tier 2.
    /// </summary>
    public static ServerFloat[] r_tierProbs;
    public static ServerFloat[] r_tierProbsAlt;

    /// <summary>
    /// Indexed by bottlesFishedTotal; replaces the random tier for the first eight bottles.
    /// </summary>
    int[] tutorialTiers = new int[] {
        0,0,0,1,0,0,0,2
    };

    /// <summary>
    /// Indexed by bottlesFishedTotal; TapBottle passes this value instead of the min/max roll for
    /// the first ten bottles.
    /// </summary>
    public static readonly long[] bottleTutorialTimes = new long[] {
        5L,
        60L,
        60L,
        120L,
        120L,
        300L,
        360L,
        540L,
        900L,
        1800L
    };

    private void Awake() {
            if(instance == null)
            {
                instance = this;
            }
    }

    void Start()
    {
        xFoamScaleRef = foam.transform.localScale.x;
    }

    /// <summary>
    /// Hides a bottle that is still animating after its start was cleared to a negative value, and
    /// stamps the finish time. It reads bottleStart without calling InitVars first.
    /// </summary>
    public void RefreshState()
    {
        if (bottleStart.content < 0 && active)
        {
            foam.transform.position = new Vector3(30f, 30f, foam.transform.position.z);
            bottle.transform.position = new Vector3(30f, 30f, bottle.transform.position.z);
            active = false;
            bottleStart.SetValue(-1);
            bottleFinish.SetValue(Tools.NowSeconds());
        }
    }

    /// <summary>
    /// Safe to call repeatedly: each block runs only while its fields are still null.
    /// </summary>
    public void InitVars()
    {
        if(bottleType == null){

          bottleType = new PrefInt("bottleType", Pref.MergeType.Local, 0, false);
          bottleCycle = new PrefInt("bottleCycle", Pref.MergeType.Local, 0, false);
          cycleStart = new PrefLong("cycleStart", Pref.MergeType.Greater, -1L);
          bottleStart = new PrefLong("bottleStart", Pref.MergeType.Local, -1L);
          bottleFinish = new PrefLong("bottleFinish", Pref.MergeType.Local, Tools.NowSeconds());
        }

        if(r_timeBetweenBottles == null){

          r_timeBetweenBottles = new ServerInt[2];
          r_timeBetweenBottles[0] = new ServerInt("timeBetweenBottles0",                   120);
          r_timeBetweenBottles[1] = new ServerInt("timeBetweenBottles1",                   360);
          r_timeBetweenBottlesFreeSlot = new ServerInt("timeBetweenBottlesFreeSlot", 10);
          r_bottleCycleTime = new ServerInt("bottleCycleTime",                             3600);
          r_bottleLifeTime = new ServerInt("bottleLifeTime",                               30);
          r_bottleMinTimes = new ServerInt[3];
          r_bottleMinTimes[0] = new ServerInt("bottleMinTimes0",                           3600);
          r_bottleMinTimes[1] = new ServerInt("bottleMinTimes1",                           3600 * 3);
          r_bottleMinTimes[2] = new ServerInt("bottleMinTimes2",                           3600 * 5);
          r_bottleMaxTimes = new ServerInt[3];
          r_bottleMaxTimes[0] = new ServerInt("r_bottleMaxTimes0",                         3600 * 2);
          r_bottleMaxTimes[1] = new ServerInt("r_bottleMaxTimes1",                         3600 * 4);
          r_bottleMaxTimes[2] = new ServerInt("r_bottleMaxTimes2",                         3600 * 6);
          r_bottlePriceMult = new ServerFloat("r_bottlePriceMult",                         6f );
          r_tierProbs = new ServerFloat[2];
          r_tierProbs[0] = new ServerFloat("r_tierProbs0",                                 0.8f );
          r_tierProbs[1] = new ServerFloat("r_tierProbs1",                                 0.175f );
          r_tierProbsAlt = new ServerFloat[2];
          r_tierProbsAlt[0] = new ServerFloat("r_tierProbsAlt0",                           0.75f );
          r_tierProbsAlt[1] = new ServerFloat("r_tierProbsAlt1",                           0.2f );
        // Runs only when the static server values are first created: it stamps the finish time as
        // now and resets the cycle, so the first bottle waits a full interval.
        bottleFinish.SetValue(Tools.NowSeconds());
        bottleCycle.SetValue(0);
        }

    }

    /// <summary>
    /// Hides the bottle, then restarts its animation if the saved bottle is still within its
    /// lifetime. For example, a start of 1000 with a lifetime of 30 resumes only while now &lt;
    /// 1030.
    /// </summary>
    public void ZoneChanged()
    {
        InitVars();
        active = false;
        foam.transform.position = new Vector3(30f, 30f, foam.transform.position.z);
        bottle.transform.position = new Vector3(30f, 30f, bottle.transform.position.z);
        if(bottleStart.content > 0 && Tools.NowSeconds() < bottleStart.content + r_bottleLifeTime.content){
          StartAnim(GameControl.instance.currentZone.sunkLevel, bottleType.content);
        }
    }

    /// <summary>
    /// _type indexes bottlesSprites here and r_bottleMinTimes/r_bottleMaxTimes in TapBottle, so it
    /// must be 0 to 2. The "_Line" material value is set to the sunk level and the sweep state is
    /// reset.
    /// </summary>
    public void StartAnim(float _sunkLevel, int _type)
    {
        InitVars();
        bottle.sprite = bottlesSprites[_type];
        bottle.material.SetFloat("_Line", _sunkLevel);
        yPosRef = _sunkLevel + 0.05f;
        sunkLevel = _sunkLevel;
        bottleType.SetValue(_type);
        pongs = 0;
        angle = 0f;
        xLerp = 0f;
        foam.transform.position = new Vector3(foam.transform.position.x, _sunkLevel, foam.transform.position.z);
        active = true;
        finish = false;

        // The patusa hint shows only while the player has not yet fished a bottle.
        if(GeneralStats.bottlesFished.prefs[0].content <= 0){
            patusa.enabled = true;
        }else{
            patusa.enabled = false;
        }
    }

    /// <summary>
    /// angle is the phase of the cosine bob; xLerp is progress from 0 to 1 through the current
    /// sweep.
    /// </summary>
    float angle = 0f;
    float xLerp = 0f;

    bool active = false;

    /// <summary>
    /// Set when the lifetime expires; Update clears active only when the current sweep ends, so the
    /// bottle leaves the screen instead of vanishing.
    /// </summary>
    bool finish = false;

    /// <summary>
    /// Accumulates frame time so the timing checks below run about once per second.
    /// </summary>
    private float auxTimer = 0f;

    public SpriteRenderer patusa;

    /// <summary>
    /// Makes sure PrepareFor(5) is requested at most once per component.
    /// </summary>
    bool preparedTutorial = false;

    // Update is called once per frame
    void Update()
    {
        if(patusa.enabled){
          patusa.transform.localPosition = new Vector3(patusa.transform.localPosition.x, -Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f) * 75 * 0.3049333f * 0.3049333f * 0.5f, patusa.transform.localPosition.z);
        }

        if (active) {
            // Movement pauses during IntroFX or Animation states, while a credits board exists, or
            // during a chest prize; while paused the bottle is parked.
            if(UIController.uiState != UIState.IntroFX && UIController.uiState != UIState.Animation && CreditsBoard.instance == null && !UIController.chestPrize){
              angle += Time.deltaTime * ySpeed;
              // Even sweeps interpolate with 1 - xLerp and so run right to left; odd sweeps run
              // left to right.
              float x = Mathf.Lerp(-worldLimit - 1, worldLimit + 1, pongs % 2 == 0 ? 1 - xLerp : xLerp);
              // Before the first bottle is fished, x is held at 0, so the bottle waits at the
              // centre rather than crossing into negative x.
              if(GeneralStats.bottlesFished.prefs[0].content <= 0 && x < 0){
                x = 0f;
              }
              xLerp += Time.deltaTime * xSpeed;

              // The tutorial is prepared once the bottle has moved inside worldLimit - 1, and only
              // from the Main UI state.
              if(x < worldLimit - 1 && patusa.enabled == true && !preparedTutorial && UIController.uiState == UIState.Main){
                NewTutorial.instance.PrepareFor(5);
                preparedTutorial = true;
              }

              // End of a sweep: flip the direction and, if finish was flagged, stop here.
              if (xLerp > 1) {
                  pongs++;
                  xLerp = 0;
                  if (finish) {
                      active = false;
                  }
              }


              float y = (Mathf.Cos(angle) * yAmplitude) + yPosRef;
              bottle.transform.position = new Vector3(x, y, bottle.transform.position.z);
              // The foam stays on the waterline (sunkLevel) and only its x follows the bob.
              foam.transform.position = new Vector3(x + (Mathf.Cos(angle) * yAmplitude) * xFoamCorrection + xFoamOffset, sunkLevel, foam.transform.position.z);
              // At cos = 1 the scale equals xFoamScaleRef; at cos = -1 it shrinks by 2 *
              // yAmplitude * xScaleFoamCorrection.
              foam.transform.localScale = new Vector3(xFoamScaleRef + (Mathf.Cos(angle) - 1) * yAmplitude * xScaleFoamCorrection, foam.transform.localScale.y, foam.transform.localScale.z);
            }else{
              foam.transform.position = new Vector3(30f, 30f, foam.transform.position.z);
              bottle.transform.position = new Vector3(30f, 30f, bottle.transform.position.z);
            }
        }

        this.auxTimer += Time.deltaTime;
        if(this.auxTimer > 1f && UIController.instance.gameObject.activeSelf){
          InitVars();

          // A live bottle past its lifetime is flagged to finish and its start is cleared; it
          // keeps animating until the current sweep ends.
          if(bottleStart.content > 0 && bottleStart.content + r_bottleLifeTime.content < Tools.NowSeconds()){
            finish = true;
          bottleStart.SetValue(-1);
          bottleFinish.SetValue(Tools.NowSeconds());
          }else if(bottleStart.content <= 0 && bottleFinish.content > 0 && !active && BottleSlots.instance.FreeSlot() && GeneralStats.timesFished.content > 0 && BottleSlots.instance.popup.activeSelf == false){

            // Free-slot branch: only r_timeBetweenBottlesFreeSlot (10 by default) must pass since
            // the last finish, and the cycle resets to 0. Because the branches are else-if, the
            // longer waits below are not checked while this branch's conditions hold.
            if(bottleFinish.content + r_timeBetweenBottlesFreeSlot.content < Tools.NowSeconds()){
              // A roll of 0.9 falls past 0.8 but below 0.975 and gives tier 1.
              float rand = UnityEngine.Random.value;
              int randType = 0;
              if(rand < r_tierProbs[0].content){
                randType = 0;
              }else if(rand < r_tierProbs[0].content + r_tierProbs[1].content){
                randType = 1;
              }else{
                randType = 2;
              }

              if(GeneralStats.bottlesFishedTotal.content < tutorialTiers.Length)
                randType = tutorialTiers[GeneralStats.bottlesFishedTotal.content];

              bottleStart.SetValue(Tools.NowSeconds());
              bottleType.SetValue(randType);
                bottleCycle.SetValue(0);

              StartAnim(GameControl.instance.currentZone.sunkLevel, bottleType.content);
            }
          }else if(bottleStart.content <= 0 && bottleFinish.content > 0 && bottleFinish.content + r_timeBetweenBottles[Mathf.Min(bottleCycle.content, r_timeBetweenBottles.Length - 1)].content < Tools.NowSeconds() && !active && GeneralStats.timesFished.content > 0 && BottleSlots.instance.popup.activeSelf == false){
            float rand = UnityEngine.Random.value;
            int randType = 0;
            // The Alt thresholds (0.75 and 0.2, leaving 0.05 for tier 2) apply when FreeSlot is
            // false.
            if(rand < (BottleSlots.instance.FreeSlot() ? r_tierProbs[0].content : r_tierProbsAlt[0].content)){
              randType = 0;
            }else if(rand < (BottleSlots.instance.FreeSlot() ? r_tierProbs[0].content + r_tierProbs[1].content : r_tierProbsAlt[0].content + r_tierProbsAlt[1].content)){
              randType = 1;
            }else{
              randType = 2;
            }

            if(GeneralStats.bottlesFishedTotal.content < tutorialTiers.Length)
              randType = tutorialTiers[GeneralStats.bottlesFishedTotal.content];

            bottleStart.SetValue(Tools.NowSeconds());
            bottleType.SetValue(randType);
            // Each bottle spawned here advances the cycle, which selects the longer wait next
            // time.
            bottleCycle.SetValue(bottleCycle.content + 1);

            StartAnim(GameControl.instance.currentZone.sunkLevel, bottleType.content);
          }

          // Every r_bottleCycleTime (3600 by default) the cycle and its window restart. cycleStart
          // starts at -1, so the first check resets it.
          if(cycleStart.content + r_bottleCycleTime.content < Tools.NowSeconds()){
                bottleCycle.SetValue(0);
            cycleStart.SetValue(Tools.NowSeconds());
          }

          this.auxTimer = 0;
        }

    }

    /// <summary>
    /// The duration comes from the tutorial table for the first ten bottles, otherwise from
    /// Random.Range over the tier's min/max. The + 1 makes the max reachable, because the int
    /// overload excludes its upper bound. Afterwards the bottle is hidden and the finish stamp
    /// restarts the spawn wait.
    /// </summary>
    public void TapBottle(){

            BottleSlots.instance.BottleFished(bottleType.content, GeneralStats.bottlesFishedTotal.content < bottleTutorialTimes.Length ? bottleTutorialTimes[GeneralStats.bottlesFishedTotal.content] : UnityEngine.Random.Range(r_bottleMinTimes[bottleType.content].content, r_bottleMaxTimes[bottleType.content].content + 1), GeneralStats.NPCsMultiplier());


        foam.transform.position = new Vector3(30f, 30f, foam.transform.position.z);
        bottle.transform.position = new Vector3(30f, 30f, bottle.transform.position.z);
        active = false;
        bottleStart.SetValue(-1);
        bottleFinish.SetValue(Tools.NowSeconds());
    }

    /// <summary>
    /// Restamping the finish time as now restarts the wait before the next bottle.
    /// </summary>
    public void BottleSpedUp(){
        bottleFinish.SetValue(Tools.NowSeconds());
    }

    public bool Active() {
        return this.active;
    }

    /// <summary>
    /// Measures from the foam, not the bottle, to the pointer in world space; Vector2 drops z.
    /// </summary>
    public float Distance() {
        return Vector2.Distance(this.foam.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    /// <summary>
    /// Treats the negated world x of the screen's left edge as the right edge, which holds when the
    /// camera is centred on x = 0.
    /// </summary>
    public bool OnScreen() {
        float outerXArea = Camera.main.ScreenToWorldPoint(new Vector2(0,0)).x;
        return this.foam.transform.position.x > outerXArea && this.foam.transform.position.x < -outerXArea;
    }
}
