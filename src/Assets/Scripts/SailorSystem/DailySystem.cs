/*
 * Keeps the daily quests and the once-per-cycle flags in local prefs, and rolls them over when the
 * clock enters a new cycle. LoadPrefs must run first. It sets the static instance and every pref
 * the other members read, then either rolls a first cycle or checks the stored one.
 * SetNewStartTimeAndCheckIfMustUpdateQuests compares the stored cycle start with the current one;
 * on a change it rolls new quests and resets the market. Game code reports progress through
 * QuestEvent, which also queues a notification, and ApplyRewardQuest pays a finished quest once.
 */
using UnityEngine;

// Daily quests (one per level, three a cycle) and the once-per-cycle flags. A cycle lasts 12 hours and turns at 12:00 and 24:00.
public class DailySystem : ScriptableObject
{

    /// <summary>
    /// Cycle length in seconds, 12 × 3600.
    /// </summary>
    const long cycleDuration = 43200;

    public static DailySystem instance;
    public static PrefLong startTime;
    /// <summary>
    /// Per level, the index of the rolled quest in that level's pool, not a QuestType value.
    /// </summary>
    public static PrefInt[] quests;
    public static PrefInt[] questAmount;
    static PrefBool[] questCollected;
    public static PrefInt hardResetTimes;
    /// <summary>
    /// Crew multiplier captured when the cycle began.
    /// </summary>
    public static PrefInt startingSlots;
    public static PrefBool spinDone;
    public static PrefBool videoSpinDone;
    public static PrefBool shareDone;
    public static PrefBool firstTierOneBottleDone;
    public static PrefBool firstBottleWithSkinDone;

    // Quest pools, one per level (QuestsBoard shows 2 icons for level 0, 4 for the others)
    public DailyMeta[] level0Quests;
    public DailyMeta[] level1Quests;
    public DailyMeta[] level2Quests;
    // Reward of each level; coins and wood grow with the crew (NPC multiplier)
    public GeneralStats.RewardType[] rewardTypes;
    public int[] rewardQty;

    public void LoadPrefs(){

        // Set before NewCycle can run, because NewCycle reads instance.Pool.
        instance = this;

        startTime = new PrefLong("dailyStartTime", Pref.MergeType.Local, 0, true);
        hardResetTimes = new PrefInt("dailyHardResetTimes", Pref.MergeType.Local, 0, true);
        startingSlots = new PrefInt("dailyStartingSlots", Pref.MergeType.Local, 1, true);
        spinDone = new PrefBool("spinDone", Pref.MergeType.Local, false, true);
        videoSpinDone = new PrefBool("videoSpinDone", Pref.MergeType.Local, false, true);
        shareDone = new PrefBool("shareDone", Pref.MergeType.Local, false, true);
        firstTierOneBottleDone = new PrefBool("firstTierOneBottleDone", Pref.MergeType.Local, false, true);
        firstBottleWithSkinDone = new PrefBool("firstBottleWithSkinDone", Pref.MergeType.Local, false, true);

        quests = new PrefInt[3];
        questAmount = new PrefInt[3];
        questCollected = new PrefBool[3];
        for (int i = 0; i < quests.Length; i++){

            // The default of -1 marks a slot that was never rolled, and the check below catches
            // it.
            quests[i] = new PrefInt("quest" + i, Pref.MergeType.Local, (int)QuestType.NULL, true);
            questAmount[i] = new PrefInt("questAmount" + i, Pref.MergeType.Local, 0, true);
            questCollected[i] = new PrefBool("questCollected" + i, Pref.MergeType.Local, false, true);
        }

        // Rolls a fresh cycle on the first run or when slot 0 was never rolled; otherwise it rolls
        // only if the stored cycle is out of date.
        if (!GeneralStats.firstQuestsReset.content || quests[0].content < 0){

            GeneralStats.firstQuestsReset.SetValue(true, false);
            NewCycle(CycleStart());
        }
        else
            SetNewStartTimeAndCheckIfMustUpdateQuests();
    }

    static long CycleStart(){

        long now = Belnoren.Tools.NowSeconds();
        // Rounds down to a multiple of cycleDuration: now = 100000 gives 100000 - 13600 = 86400.
        return now - now % cycleDuration;
    }

    public static void SetNewStartTimeAndCheckIfMustUpdateQuests(){

        // Null until LoadPrefs has run, so there is nothing to compare yet.
        if (startTime == null)
            return;

        long cycle = CycleStart();
        if (startTime.content != cycle)
        {

            NewCycle(cycle);

            // With a Market open, both its stock and its listing are reset; otherwise Director's
            // market reference is reset, if there is one.
            if (Market.instance != null){

                Market.instance.Reset();
                Market.instance.ResetMarket();
            }
            else if (Director.instance != null && Director.instance.market != null)
                Director.instance.market.Reset();
        }
    }

    static void NewCycle(long _start){

        startTime.SetValue(_start, false);
        startingSlots.SetValue(GeneralStats.NPCsMultiplier(), false);
        hardResetTimes.SetValue(0, false);
        spinDone.SetValue(false, false);
        videoSpinDone.SetValue(false, false);
        shareDone.SetValue(false, false);
        firstTierOneBottleDone.SetValue(false, false);
        firstBottleWithSkinDone.SetValue(false, false);

        for (int i = 0; i < quests.Length; i++){

            // Random.Range with ints excludes the upper bound, so the index is 0..Length-1.
            quests[i].SetValue(Random.Range(0, instance.Pool(i).Length), false);
            questAmount[i].SetValue(0, false);
            questCollected[i].SetValue(false, false);
        }
    }

    DailyMeta[] Pool(int _level){

        // Any level other than 0 or 1 reads level2Quests.
        return _level == 0 ? level0Quests : _level == 1 ? level1Quests : level2Quests;
    }

    public static DailyMeta CurrentQuest(int _level){

        DailyMeta[] pool = instance.Pool(_level);
        // Clamped so that a stored index past the end of a shrunken pool still picks a quest.
        return pool[Mathf.Clamp(quests[_level].content, 0, pool.Length - 1)];
    }

    public static bool QuestFinished(int _level){

        return questAmount[_level].content >= CurrentQuest(_level).targetQuantityFinal;
    }

    public static bool QuestCollected(int _level){

        return questCollected[_level].content;
    }

    public static float QuestProgress(int _level){

        // For example, 3 toward a target of 10 gives 0.3; the result is clamped to 0..1.
        return Mathf.Clamp01((float)questAmount[_level].content / CurrentQuest(_level).targetQuantityFinal);
    }

    // A reward of this cycle was already collected: the tutorial has no quest left to teach
    public static bool QuestCompleted(){

        for (int i = 0; i < quests.Length; i++)
            if (QuestCollected(i))
                return true;
        return false;
    }

    public static void QuestEvent(QuestType _type, int _qty){

        if (quests == null)
            return;

        for (int i = 0; i < quests.Length; i++){

            DailyMeta quest = CurrentQuest(i);
            if (quest.quest != _type || QuestFinished(i))
                continue;

            // Progress is capped at the target: an amount of 8 plus 5 toward 10 stores 10.
            questAmount[i].SetValue(Mathf.Min(questAmount[i].content + _qty, quest.targetQuantityFinal), false);

            // Copy of i for the closure; a for loop shares one variable, so without the copy the
            // delegate would see its final value.
            int level = i;
            if (UIController.instance != null && QuestNotification.instance != null)
                UIController.instance.notificationQueue.Add(delegate {

                    // Filled in when the queue runs it, so the text and counts are read at that
                    // time, not when the event fired.
                    QuestNotification notif = QuestNotification.instance;
                    notif.index = level;
                    notif.descriptionText.text = CurrentQuest(level).GetDescription();
                    notif.quantityText.text = questAmount[level].content + "/" + CurrentQuest(level).targetQuantityFinal;
                    notif.isComplete = QuestFinished(level);
                    UIController.instance.delayedNotifications = true;
                    notif.LaunchNotification();
                });
        }
    }

    public void ApplyRewardQuest(int _level){

        if (!QuestFinished(_level) || QuestCollected(_level))
            return;

        // Marked collected before paying, so a second call returns at the guard above.
        questCollected[_level].SetValue(true, false);

        int qty = rewardQty[_level];
        FishingPopup popup = PopupPool.Instance.ReusePopup<FishingPopup>();
        MelvovexAudio.WEvent("popup");
        switch (rewardTypes[_level])
        {
            case GeneralStats.RewardType.Coins:
                // Coins and wood scale with the crew: a rewardQty of 100 with a multiplier of 3
                // pays 300.
                qty *= GeneralStats.NPCsMultiplier();
                GeneralStats.AddCoins(qty);
                popup.Money(qty, FishingPopup.RewardLocation.Quest);
                break;
            case GeneralStats.RewardType.Wood:
                qty *= GeneralStats.NPCsMultiplier();
                GeneralStats.AddWood(qty);
                popup.Wood(qty, FishingPopup.RewardLocation.Quest);
                break;
            // Every other reward type pays rewardQty as hard currency, unscaled.
            default:
                GeneralStats.AddHard(qty);
                popup.HardMoney(qty, false);
                break;
        }

        if (Tutorial.instance != null)
            Tutorial.instance.GetQuestReward();
    }
}
