/*
 * Shows one sliding notification bubble for the highest-priority entry gathered from three
 * controllers. Each allowed frame, Update rebuilds the list, advances any slide animation, and
 * switches bubbles when the shown one disappears from the list. It then spawns or despawns based
 * on two timestamps. The event with the later timestamp wins: a spawn needs nextTimeToSpawn to be
 * past and later than nextTimeToDeSpawn, and a despawn needs the reverse. When the current zone
 * has a notification of its own, nextTimeToSpawn is set to float.MaxValue, which stops automatic
 * spawning.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

public class BubbleNotificationManager : MonoBehaviour
{
    [SerializeField] private RectTransform bubbleRecTransform;
    [SerializeField] private RectTransform bubbleSpriteRectTransform;
    [SerializeField] private GameObject subObject;
    [SerializeField] private Image bubbleThumbnailRenderer;
    [SerializeField] private RectTransform canvasRect;
    /// <summary>
    /// This is the box that PrepareBubble fits thumbnails into while keeping their aspect ratio.
    /// </summary>
    [SerializeField] private Vector2 bubbleSpriteMaxSizeDelta = new Vector2(144.17f, 160.4f);

    [Header("Notification Sprites Thumbnails"), Space]
    [SerializeField] private Sprite[] notificationUpgradeThumbnail;
    [SerializeField] private Sprite notificationRelicThumbnail;

    [SerializeField] private Sprite notificationRelicShoalThumbnail;
    [SerializeField] private Sprite notificationShellShoalThumbnail;
    [SerializeField] private Sprite notificationCoinShoalThumbnail;
    [SerializeField] private Sprite notificationWoodShoalThumbnail;

    /// <summary>
    /// These entries are used as the thumbnail's x scale, indexed by notification kind: 0 upgrade,
    /// 1 relic, 2 to 5 shoal subtypes.
    /// </summary>
    [SerializeField] private int[] orientationValue;

    [Header("Animation Variables"), Space]
    [SerializeField] private float spawnAnimatonTime = 0.75f;
    [SerializeField] private float despawnAnimationTime = 0.75f;
    [SerializeField] private float timeBetweenNotifications = 5f;
    [SerializeField] private float timeToStartDespawn = 0.5f;

    [SerializeField] private AnimationCurve spawnTransition;

    private BubbleNotificationController[] bubbleNotificationControllers;
    private List<BubbleNotification> bubblesToAdd = new List<BubbleNotification>();

    private float timetoMove;
    public List<BubbleNotification> allBubbleNotifications;

    bool moveBubble;
    float animTime;

    float nextTimeToSpawn;
    float nextTimeToDeSpawn;

    bool bubbleOnScreen;
    bool enqueuedNotifications;

    bool spawnfromLeft;
    float initialSpawn;

    /// <summary>
    /// An order of -1 or lower marks that no bubble has been chosen yet.
    /// </summary>
    BubbleNotification actualBubble = new BubbleNotification();

    Sprite spriteBubbleToSet;
    public static bool dontShowBubbles;
    public static bool changeSideBubble;
    int rotationValue;
    bool zoneNotificationEnabled;

    bool prevZoneHadShoal = true;

    float shakeAnimTime;

    Vector3 bubbleNotificationZonePosition;

    public static BubbleNotificationManager instance;

    private void Awake()
    {
        if (instance == null) instance = this;
    }

    private void Start()
    {
        // Add every Notification Controller you create
        bubbleNotificationControllers = new BubbleNotificationController[] { BubbleNotification_shipUpgrade.instance, BubbleNotification_relics.instance, BubbleNotification_shoals.instance };
        allBubbleNotifications = new List<BubbleNotification>();
        nextTimeToSpawn = Time.time + timeBetweenNotifications;
    }

    public void ChangedZone()
    {
        bool hasShoals = ZoneHasNotif();

        // The schedule changes only when the previous or the new zone has a notification. Entering
        // such a zone suppresses automatic spawns. Leaving one waits twice the interval. Moving
        // between two zones that have none leaves the schedule as it is.
        if (prevZoneHadShoal || hasShoals)
            nextTimeToSpawn = hasShoals ? float.MaxValue : Time.time + (timeBetweenNotifications) * 2;

        prevZoneHadShoal = hasShoals;
    }

    public void ClearedNotif()
    {
        // Once the zone no longer has a notification, normal spawning resumes after one interval.
        if(!ZoneHasNotif()) nextTimeToSpawn = Time.time + timeBetweenNotifications;
    }

    public void Fished()
    {
        bool hasShoals = ZoneHasNotif();

        if (hasShoals && bubbleOnScreen)
            DespawnNotification();
    }

    bool ZoneHasNotif()
    {
        // Returns true when the current zone has a shoal, an affordable boat upgrade, or an
        // unlocked relic.
        int currentZone = GeneralStats.currentZone.content;

        if (ShoalSystem.HasShoal(currentZone))
            return true;

        // The upgrade counts only if the boat state still indexes into the cost arrays, the zone
        // state is at least 0, and both the coin and wood costs are strictly below the player's
        // stock.
        if (GeneralStats.allBoats[currentZone].state.content <= GeneralStats.allBoats[currentZone].r_coinCosts.Length - 1
            && GeneralStats.zoneMetas[currentZone].state.content >= 0
            && GeneralStats.allBoats[currentZone].r_coinCosts[GeneralStats.allBoats[currentZone].state.content].content < GeneralStats.coins.content
            && GeneralStats.allBoats[currentZone].r_woodCosts[GeneralStats.allBoats[currentZone].state.content].content < GeneralStats.wood.content)
                return true;

        for (int i = 0; i < RelicSystem.givenRelics.Length; i++)
        {
            // Each zone holds four relic values, so a value of 9 maps to zone 2. Only positive
            // values in unlocked zones count.
            int relicZone = RelicSystem.givenRelics[i].content / 4;
            if (relicZone == currentZone && RelicSystem.givenRelics[i].content > 0 && relicZone <= GeneralStats.GetZonesUnlocked() - 1)
                return true;
        }

        return false;
    }

    private void Update()
    {
        // When bubbles are disabled, the zone is missing or inactive, or a static UI animation is
        // playing, the bubble object is deactivated instead.
        if (!dontShowBubbles && GameControl.instance != null && GameControl.instance.currentZone != null && GameControl.instance.currentZone.gameObject.activeSelf && UIController.uiState != UIState.AnimationStatic)
        {
            if (!bubbleRecTransform.gameObject.activeSelf)
                bubbleRecTransform.gameObject.SetActive(true);

            CheckQueuePriority();

            bool hasShoals = ZoneHasNotif();

            if (moveBubble)
            {
                AnimateBubbleSpawn();

                // Clamp01 makes animTime land exactly on 1 or 0, so these equality checks end the
                // animation.
                if (bubbleOnScreen && animTime == 1)
                {
                    moveBubble = false;
                }
                else if(!bubbleOnScreen && animTime == 0)
                {
                    moveBubble = false;
                    // After a hide finishes, the next spawn waits twice the interval, or never
                    // while the zone has its own notification.
                    nextTimeToSpawn = hasShoals ? float.MaxValue : Time.time + (timeBetweenNotifications) * 2;
                }
            }
            else if (allBubbleNotifications.Count > 0)
            {
                enqueuedNotifications = true;

                if (actualBubble.order <= -1)
                    actualBubble.Initialize(allBubbleNotifications[0].order, allBubbleNotifications[0].zone, allBubbleNotifications[0].type, allBubbleNotifications[0].subtype, allBubbleNotifications[0].additionalInfo, allBubbleNotifications[0].suborder);

                // When the list head has changed and the shown bubble's zone/type/subtype entry is
                // gone, the bubble is hidden and retargeted at the new head.
                if (!actualBubble.Compare(allBubbleNotifications[0]) && bubbleOnScreen)
                {
                    if (Find(allBubbleNotifications, actualBubble.zone, actualBubble.type, actualBubble.subtype) == null)
                    {
                        nextTimeToDeSpawn = Time.time + timeToStartDespawn;

                        DespawnNotification();
                        actualBubble.Initialize(allBubbleNotifications[0].order, allBubbleNotifications[0].zone, allBubbleNotifications[0].type, allBubbleNotifications[0].subtype, allBubbleNotifications[0].additionalInfo, allBubbleNotifications[0].suborder);
                    }
                }
            }
            else if(bubbleOnScreen && enqueuedNotifications)
            {
                nextTimeToDeSpawn = Time.time + timeToStartDespawn;
                DespawnNotification();
                enqueuedNotifications = false;
            }

            if (changeSideBubble)
            {
                if (bubbleOnScreen)
                {
                    DespawnNotification();
                    // The re-spawn is scheduled 0.1 s after the despawn time, which keeps it later
                    // than nextTimeToDeSpawn so the spawn check below can pass. The static flag is
                    // cleared either way.
                    nextTimeToSpawn = nextTimeToDeSpawn + 0.1f;
                }

                changeSideBubble = false;
            }

            if (!bubbleOnScreen && nextTimeToSpawn < Time.time && allBubbleNotifications.Count > 0 && nextTimeToSpawn > nextTimeToDeSpawn)
            {
                // The bubble enters from the left when its zone index is lower than the current
                // zone's.
                spawnfromLeft = GeneralStats.currentZone.content > actualBubble.zone;
                SpawnNotification(spawnfromLeft);
            }
            else if (bubbleOnScreen && nextTimeToDeSpawn < Time.time && nextTimeToDeSpawn > nextTimeToSpawn)
            {
                DespawnNotification();
            }
        }
        else if(bubbleRecTransform.gameObject.activeSelf)
        {
            bubbleRecTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds allBubbleNotifications in controller order. The list is not sorted here.
    /// </summary>
    public void CheckQueuePriority()
    {
        allBubbleNotifications.Clear();

        // Collect the notifications of all controllers
        for (int i = 0; i < bubbleNotificationControllers.Length; i++)
            foreach (BubbleNotification tempBubble in bubbleNotificationControllers[i].GetNotifications())
                allBubbleNotifications.Add(tempBubble);
    }

    void AnimateBubbleSpawn()
    {
        // animTime moves toward 1 while showing and toward 0 while hiding. With timetoMove 0.75 it
        // changes by about 1.33 per second.
        animTime = Mathf.Clamp01(animTime + Time.deltaTime * (((bubbleOnScreen) ? 1 : -1) / timetoMove));
        // The bubble moves from half its width outside initialSpawn to half its width inside it,
        // in the direction given by spawnfromLeft and shaped by spawnTransition. Y is kept
        // unchanged.
        bubbleRecTransform.anchoredPosition = Vector3.Lerp(new Vector3(initialSpawn + (spawnfromLeft ? -1 : 1) * bubbleRecTransform.sizeDelta.x * 0.5f, bubbleRecTransform.anchoredPosition.y, 0f), new Vector3(initialSpawn + (spawnfromLeft ? 1 : -1) * bubbleRecTransform.sizeDelta.x * 0.5f, bubbleRecTransform.anchoredPosition.y, 0f), spawnTransition.Evaluate(animTime));
    }

    public void SpawnNotification(bool fromLeft = true)
    {
        bubbleOnScreen = true;
        moveBubble = true;

        CheckQueuePriority();

        if (allBubbleNotifications.Count > 0 && !actualBubble.Compare(allBubbleNotifications[0]))
        {
            actualBubble.Initialize(allBubbleNotifications[0].order, allBubbleNotifications[0].zone, allBubbleNotifications[0].type, allBubbleNotifications[0].subtype, allBubbleNotifications[0].additionalInfo, allBubbleNotifications[0].suborder);
            fromLeft = GeneralStats.currentZone.content > actualBubble.zone;
            spawnfromLeft = fromLeft;
        }

        // The left edge starts at 0, and the right edge starts at the canvas width.
        initialSpawn = !fromLeft ? canvasRect.sizeDelta.x : 0;

        PrepareBubble();

        timetoMove = spawnAnimatonTime;
    }

    void PrepareBubble()
    {
        // A negative x scale mirrors the whole bubble when it enters from the right.
        bubbleRecTransform.localScale = new Vector3(spawnfromLeft ? 1 : -1, 1, 1);

        if (subObject.activeSelf)
            subObject.SetActive(false);

        switch (actualBubble.type)
        {
            case BubbleNotificationType.Upgrade:
                // Each zone has three upgrade thumbnails; zone 2 with additionalInfo 1 selects
                // index 7.
                spriteBubbleToSet = notificationUpgradeThumbnail[(3 * actualBubble.zone) + (actualBubble.additionalInfo)];
                rotationValue = orientationValue[0];

                if (!subObject.activeSelf)
                    subObject.SetActive(true);
                break;
            case BubbleNotificationType.Shoal:
                switch (actualBubble.subtype)
                {
                    // An Empty subtype keeps the previous sprite and rotation.
                    case BubbleNotificationSubType.Empty:
                        break;
                    case BubbleNotificationSubType.Shell:
                        spriteBubbleToSet = notificationShellShoalThumbnail;
                        rotationValue = orientationValue[3];
                        break;
                    case BubbleNotificationSubType.Relic:
                        spriteBubbleToSet = notificationRelicShoalThumbnail;
                        rotationValue = orientationValue[2];
                        break;
                    case BubbleNotificationSubType.Coin:
                        spriteBubbleToSet = notificationCoinShoalThumbnail;
                        rotationValue = orientationValue[4];
                        break;
                    case BubbleNotificationSubType.Wood:
                        spriteBubbleToSet = notificationWoodShoalThumbnail;
                        rotationValue = orientationValue[5];
                        break;
                }
                break;
            case BubbleNotificationType.Relic:
                spriteBubbleToSet = notificationRelicThumbnail;
                rotationValue = orientationValue[1];
                break;
            default:
                // The default case keeps the previous rotationValue.
                spriteBubbleToSet = notificationUpgradeThumbnail[0];
                break;
        }

        bubbleThumbnailRenderer.sprite = spriteBubbleToSet;
        // The thumbnail is fitted by its longer side. A 200×100 sprite becomes 144.17 × 72.085.
        if (spriteBubbleToSet.rect.size.x > spriteBubbleToSet.rect.size.y)
            bubbleSpriteRectTransform.sizeDelta = new Vector2(bubbleSpriteMaxSizeDelta.x, bubbleSpriteMaxSizeDelta.x * (spriteBubbleToSet.rect.size.y / spriteBubbleToSet.rect.size.x));
        else
            bubbleSpriteRectTransform.sizeDelta = new Vector2(bubbleSpriteMaxSizeDelta.y * (spriteBubbleToSet.rect.size.x / spriteBubbleToSet.rect.size.y), bubbleSpriteMaxSizeDelta.y);

        bubbleSpriteRectTransform.localScale = new Vector3(rotationValue, 1, 1);
    }

    public void DespawnNotification()
    {
        moveBubble = true;
        bubbleOnScreen = false;

        timetoMove = despawnAnimationTime;
    }

    public void GoToNotificationZone()
    {
        // Taps are ignored while the bubble slides. A zone change happens only for a zone of 0 or
        // more, but the tap is logged either way.
        if (!moveBubble)
        {
            if (actualBubble.zone >= 0)
                UIController.instance.ChangeZone(actualBubble.zone);

            StaticAnalytics.TapNotif();
        }
    }

    /// <summary>
    /// Returns the first entry matching all six fields, or null.
    /// </summary>
    public BubbleNotification Find(List<BubbleNotification> list, int _order, int _zone, BubbleNotificationType _type, BubbleNotificationSubType _subtype, int _additionalInfo, int _suborder)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].order == _order && list[i].zone == _zone && list[i].type == _type && list[i].subtype == _subtype && list[i].additionalInfo == _additionalInfo && list[i].suborder == _suborder) return list[i];
        }

        return null;
    }

    /// <summary>
    /// Matches only zone, type and subtype, ignoring order, additionalInfo and suborder. Returns
    /// the first match or null.
    /// </summary>
    public BubbleNotification Find(List<BubbleNotification> list, int _zone, BubbleNotificationType _type, BubbleNotificationSubType _subtype)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].zone == _zone && list[i].type == _type && list[i].subtype == _subtype) return list[i];
        }

        return null;
    }
}
