using UnityEngine;

public class RelicMeta : Meta
{

    // Zone indexes 0..7 (GeneralStats.maxZones), in map order
    public enum Zone
    {

        Lake,
        Sea,
        Japan,
        Desert,
        Steampunk,
        Arctic,
        Jungle,
        Abyss
    }

    // Relics found (all zones) needed to unlock zone i + 1
    public static ServerInt[] r_relicsToZone;

    public Zone zone;

    // Relic counts and zone thresholds, ready before any zone check (also at boot, before RelicSystem.Initialize)
    public static void Initialize(){

        RelicSystem.RecountRelics();

        // Thresholds are created once, but relics are recounted on every call.
        if (r_relicsToZone != null)
            return;

        r_relicsToZone = new ServerInt[GeneralStats.maxZones - 1];
        // The default is 3 more per zone: zone 1 needs 3 and zone 2 needs 6. Zone 0 needs none,
        // hence maxZones - 1 entries.
        for (int i = 0; i < r_relicsToZone.Length; i++)
            r_relicsToZone[i] = new ServerInt("relicsToZone_" + i, (i + 1) * 3, ServerConfigs.ProviderType.Any);
    }

    public string GetName(){

        return Localization.GetText("relicnames", index);
    }

    public string GetDescription(){

        return Localization.GetText("relicdescriptions", index);
    }

    // Found: 0 -> 2 (found, new; the album sets 1 once seen); recounts the relics and unlocks the zones they open
    public void AddOne(){

        // Only a relic that has never been found changes, so finding it again neither resets the
        // "new" mark nor recounts.
        if (state.content != 0)
            return;

        state.SetValue(2);
        RelicSystem.RecountRelics();
        GeneralStats.RefreshSkinUsage();
    }
}
