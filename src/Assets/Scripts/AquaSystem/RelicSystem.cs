/*
 * Tracks the relics (slot-bound rewards) waiting to be handed out, on a timer, to equipped boat
 * slots across 8 zones. Each pending relic is stored as a code zone * 4 + slot in the givenRelics
 * prefs, and -1 marks an empty entry. Initialize must run first: it creates the prefs, reads
 * server limits, hooks save-merge events and then calls Recheck. Recheck and Refill fill empty
 * entries with nextCat once the saved time point plus a random offset has passed. GetNextSlot
 * picks the next code at random, while CleanImpossibles and CheckRelicIntegrity drop codes that no
 * longer fit the zone counts or boat slots.
 */
using System.Collections.Generic;
using Belnoren;
using UnityEngine;

public static class RelicSystem
{
    /// <summary>
    /// Random offset in seconds added to initialPoint; a relic is due once the current time passes
    /// initialPoint + randomSecond.
    /// </summary>
    public static PrefInt randomSecond;
    /// <summary>
    /// Code (zone * 4 + slot) of the relic that the next free entry will receive, or -1 when no
    /// slot qualifies.
    /// </summary>
    public static PrefInt nextCat;
    /// <summary>
    /// Spacing in seconds between relics, read from server config with 43200 as the default.
    /// </summary>
    private static ServerInt relicDelay;
    public static PrefInt[] givenRelics;
    private static ServerInt relicQtyGiven;
    /// <summary>
    /// Second of the last Recheck, so that Recheck does work at most once per second unless it is
    /// forced.
    /// </summary>
    private static long lastCheck;

    /// <summary>
    /// Reused buffers for GetNextSlot, kept between calls so that each call does not allocate new
    /// lists.
    /// </summary>
    private static List<int> possibleZones;
    private static List<int> possibleSlots;

    public const int relicsPerZone = 24;
    /// <summary>
    /// Per-zone count of relics whose state is above zero, rebuilt by RecountRelics and read by the
    /// zone helpers.
    /// </summary>
    public static int[] totalRelics;
    private static List<RelicMeta> locked;

    public static PrefLong initialPoint = null;

    public static void GUITool()
    {
    }

    public static void Initialize()
    {
        // The null check makes this run only once; Recheck calls Initialize again, but that inner
        // call returns at once because initialPoint is already set.
        if(initialPoint == null)
        {
            initialPoint = new PrefLong("initialPoint", Pref.MergeType.Local, -1);
            randomSecond = new PrefInt("randomSecond", Pref.MergeType.Local, -1);
            nextCat = new PrefInt("nextCat", Pref.MergeType.Local, -1);
            relicDelay = new ServerInt("relicDelay", 43200, ServerConfigs.ProviderType.Any);
            // A negative value means no save exists yet, so the timer starts now with an offset of
            // at least 60 seconds.
            if(initialPoint.content < 0)
            {
                initialPoint.SetValue(Tools.NowSeconds());
                randomSecond.SetValue(Random.Range(60, relicDelay.content));
            }

            relicQtyGiven = new ServerInt("relicQtyGiven", 3, ServerConfigs.ProviderType.Any );
            // The array is rebuilt whenever the server-configured count changes. Each entry is
            // keyed "givenRelics" + index, so existing keys keep their saved values.
            if(givenRelics == null || givenRelics.Length != relicQtyGiven.content)
            {
                givenRelics = new PrefInt[relicQtyGiven.content];
                for(int i = 0; i < relicQtyGiven.content; i++)
                {
                    givenRelics[i] = new PrefInt("givenRelics" + i.ToString(), Pref.MergeType.Local, -1);
                }
            }

            // After a save merge, stale codes are checked and the zone counts rebuilt, because
            // merged data can change both boats and relic states.
            SaveCentral.onMerge += CheckRelicIntegrity;
            SaveCentral.onMerge += RecountRelics;
            RecountRelics();

            if(nextCat.content < 0)
            {
                RefreshNextRelicCat();
            }

            Recheck();
            CheckRelicIntegrity();
        }
    }

    public static void RemoveRelicGiven(int _index)
    {
        // all is computed before any entry is cleared, so it records whether every entry was full
        // at the moment of removal.
        bool all = true;
        foreach (PrefInt p in givenRelics)
        {
            if(p.content == -1)
                all = false; 
        }

        foreach (PrefInt p in givenRelics)
        {
            if(p.content == _index)
            {
                p.SetValue(-1, false); 
            }
        }

        // When the list was full, or no next code is queued, a new code is picked and the timer
        // restarts from now.
        if(all || nextCat.content < 0)
        {
            RefreshNextRelicCat();
            initialPoint.SetValue(Tools.NowSeconds(), false);
            randomSecond.SetValue(Random.Range(0, relicDelay.content), false);
        }
    }

    public static void Recheck(bool _force = false)
    {
        long myForce = Tools.NowSeconds();
        // Several calls within the same second are throttled to one, unless _force is set.
        if(lastCheck == myForce && !_force)
            return;
            
        lastCheck = myForce;

        Initialize();

        // A start point later than now is pulled back to now with a new offset, so the wait cannot
        // stretch past one delay.
        if(initialPoint.content > myForce)
        {
            initialPoint.SetValue(myForce);
            randomSecond.SetValue(Random.Range(0, relicDelay.content));
        }

        Refill();
    }

    /// <summary>
    /// Stale codes are cleaned first, so the empty entries seen below are accurate.
    /// </summary>
    private static void Refill()
    {
        CleanImpossibles();
        for(int i = 0; i < givenRelics.Length; i++)
        {
            // The condition is tested again on each pass with the advanced initialPoint, so a long
            // absence can fill several entries in one call. Example: initialPoint 1000,
            // randomSecond 500, now 1600 fills one entry and moves initialPoint to 44200 with the
            // default delay.
            if(Tools.NowSeconds() > initialPoint.content + randomSecond.content)
            {
                if(givenRelics[i].content < 0)
                {
                    int test = nextCat.content;
                    givenRelics[i].SetValue(test);
                    initialPoint.SetValue(initialPoint.content + relicDelay.content);
                    randomSecond.SetValue(Random.Range(0, relicDelay.content));

                    RefreshNextRelicCat();
                }
            }
        }
    }

    public static void RefreshNextRelicCat()
    {
        nextCat.SetValue(GetNextSlot());
    }

    private static int GetNextSlot()
    {
        // Returns -1 at once when every entry already holds a code.
        bool full = true;
        for(int g = 0; g < givenRelics.Length; g++)
        {
            if(givenRelics[g].content <= -1)
                full = false;
        }
        if(full)
            return -1;

        if(possibleZones == null)
        {
            possibleZones = new List<int>(8 * 2);
            possibleSlots = new List<int>(8);
        }
        else
        {
            possibleZones.Clear();
            possibleSlots.Clear();
        }

        // A zone qualifies when it still has relics left, has fewer pending codes than equipped
        // slots with a cat id, has spare relics after pending ones, has a boat whose state is
        // above zero, and is not skipped.
        for(int i = 0; i < 8; i++)
        {
            if(RelicsLeftZone(i))
            {
                int left = GetAvailableRelicsForZone(i);
                int relicCount = 0;
                for(int r = 0; r < givenRelics.Length; r++)
                {
                    if(givenRelics[r].content >= 0 && givenRelics[r].content / 4 == i)
                        relicCount++;
                }
                bool skip = false;
                bool isTreasure = ShoalSystem.TypeShoal(i) == ShoalSystem.ShoalType.Relic && ShoalSystem.UsesShoal(i) > 0;
                // A zone whose shoal is of Relic type and still has uses is skipped when only 2 or
                // fewer relics remain.
                if(isTreasure)
                    skip = left <= 2;
                int equipedSlots = 0;
                for(int k = 1; k <= GeneralStats.allBoats[i].equipedState.content; k++)
                {
                    if(GeneralStats.allBoats[i].slots[k].catIdPref.content >= 0)
                        equipedSlots++;
                }
                if(equipedSlots > 0 && relicCount < equipedSlots && left > 0 && GeneralStats.allBoats[i].state.content > 0 && !skip)
                    possibleZones.Add(i);
            }
        }

        if(possibleZones.Count > 0)
        {
            int zone = possibleZones[Random.Range(0, possibleZones.Count)];
            
            for(int s = 1; s <= GeneralStats.allBoats[zone].equipedState.content; s++)
            {
                // Example: zone 2, slot 3 gives code 11, and 11 / 4 recovers zone 2 elsewhere in
                // this class.
                int answer = zone * 4 + s;
                // The flag stays true only when no entry already holds this code and the slot has
                // a cat.
                bool isInGiven = true;
                foreach(PrefInt p in givenRelics)
                {
                    if(p.content == answer)
                    {
                        isInGiven = false;
                    }
                }
                if(GeneralStats.allBoats[zone].slots[s].cat == null)
                {
                    isInGiven = false;
                }

                if(isInGiven)
                    possibleSlots.Add(answer);
            }
            if(possibleSlots.Count > 0)
            {
                int a = possibleSlots[Random.Range(0, possibleSlots.Count)];
                return a;
            }
        }

        return -1;
    }

 

    /// <summary>
    /// The optional parameter lets this method subscribe to SaveCentral.onMerge and also be called
    /// directly.
    /// </summary>
    public static void CheckRelicIntegrity(SaveCentral.SyncState _state = SaveCentral.SyncState.Same)
    {
        CleanImpossibles();
        for(int i = 0; i < 8; i++)
        {
            // Slots are walked up to the boat state, so codes for slots past the equipped range
            // are found and reset.
            for(int s = 1; s <= GeneralStats.allBoats[i].state.content; s++)
            {
                int test = i * 4 + s;
                for(int g = 0; g < givenRelics.Length; g++)
                {
                    if(givenRelics[g].content == test)
                    {
                        if (s > GeneralStats.allBoats[i].equipedState.content || GeneralStats.allBoats[i].slots[s].cat == null)
                        {
                            // The entry is cleared before GetNextSlot runs, so that call sees a
                            // free entry and does not return -1 for a full list.
                            givenRelics[g].SetValue(-1);
                            givenRelics[g].SetValue(GetNextSlot());
                        }
                    }
                }
            }
        }

        RefreshNextRelicCat();
    }

    public static void RecountRelics(SaveCentral.SyncState _state = SaveCentral.SyncState.Same)
    {
        // The array is rebuilt on first use or when the merge state is Same. Other merge states
        // keep the existing counts.
        if(totalRelics == null || _state == SaveCentral.SyncState.Same)
        {
            totalRelics = new int[8];
            for(int i = 0; i < totalRelics.Length; i++)
            {
                totalRelics[i] = 0;
            }
            foreach (KeyValuePair<int, RelicMeta> pair in GeneralStats.idRelics)
            {
                if(pair.Value.state.content > 0)
                {
                    totalRelics[(int)pair.Value.zone]++;
                }
            }
        }
    }

    public static int TotalRelicsZone(int _zone)
    {
        return totalRelics[_zone];
    }

    public static bool RelicsLeftZone(int _zone)
    {
        return (relicsPerZone - TotalRelicsZone(_zone)) > 0;
    }

    public static int TotalRelics()
    {
        int a = 0;
        foreach(int b in totalRelics)
            a += b;
        return a;
    }

    /// <summary>
    /// Returns the relics the zone still has left minus the pending codes for that zone. Example:
    /// 24 - 20 found = 4, minus 2 pending = 2.
    /// </summary>
    public static int GetAvailableRelicsForZone(int _zone)
    {
        int total = relicsPerZone - TotalRelicsZone(_zone);
        int used = 0;
        
        for(int i = 0; i < givenRelics.Length; i++)
        {
            if(givenRelics[i].content >= 0)
            {
                if(givenRelics[i].content / 4 == _zone)
                    used++;
            }
        }

        return total - used;
    }

    public static void CleanImpossibles()
    {
        // For each zone, pending codes take the remaining relics in entry order, and entries
        // beyond that number are cleared. Example: with 23 found, real is 1, so the first code in
        // the zone is kept and a second is reset to -1.
        for(int z = 0; z < 8; z ++)
        {
            int real = relicsPerZone - TotalRelicsZone(z);
            for(int i = 0; i < givenRelics.Length; i++)
            {
                if(givenRelics[i].content >= 0 && givenRelics[i].content / 4 == z)
                {
                    if(real <= 0)
                    {
                        givenRelics[i].SetValue(-1);
                    }
                    real--;
                }
            }
        }        
    }

    public static RelicMeta GetRelicFromZone(int zone)
    {
        // The list is reused between calls and cleared each time.
        if(locked == null)
            locked = new List<RelicMeta>(216);
        else
            locked.Clear();

        bool haveAll = true;
        foreach(KeyValuePair<int,RelicMeta> pair in GeneralStats.idRelics)
        {
            // Relics with state 0 are collected as locked. haveAll stays true only if every relic
            // in the zone is locked.
            if(pair.Value.state.content == 0 && (int)pair.Value.zone == zone)
            {
                locked.Add(pair.Value);
            }
            else if((int)pair.Value.zone == zone)
            {
                haveAll = false;
            }
        }

        // Returns null when the zone has no locked relic. When every relic in the zone is locked,
        // it returns the zone's zonerelic; otherwise it returns a random locked one.
        if(locked.Count == 0)
            return null;

        if(haveAll)
            return GeneralStats.zoneMetas[zone].zonerelic;

        int rnd = UnityEngine.Random.Range(0,locked.Count);
        return locked[rnd];
    }

    public static List<int> GetLockRelicListFromZone(int zone)
    {
        List<int> list = new List<int>();

        bool haveAll = true;
        foreach(KeyValuePair<int,RelicMeta> pair in GeneralStats.idRelics)
        {
            if(pair.Value.state.content == 0 && (int)pair.Value.zone == zone)
            {
                list.Add(pair.Value.id);
            }
            else if((int)pair.Value.zone == zone)
            {
                haveAll = false;
            }
        }

        // Returns null instead of an empty list when the zone has no locked relic.
        if(list.Count == 0)
            return null;
        return list;
    }
}
