/*
 * Skin asset whose saved state packs ownership into one int. Its size is the number of copies
 * owned, up to maxQty, and a negative sign marks copies not yet seen. used counts the copies
 * equipped at runtime, so left is how many can still be equipped.
 */
using UnityEngine;

public class SkinMeta : Meta
{

    public enum Achievement
    {

        None,
        Other,
        FindRelics,
        UpgradeBoat,
        InstallHappyHop,
        InstallKawaiiKitchen,
        Seasonal,
        VisitRRSS,
        Cloud,
        Rate
    }

    public bool special;
    const int maxQty = 4;
    [System.NonSerialized]
    public int used;
    [System.NonSerialized]
    public bool isDirty;
    [System.NonSerialized]
    public bool isHidden;
    public MetaCategory.Collection collection;
    public Achievement achievementType;
    public int unlockTextId;
    public int month;
    public Vector3 skinOffset;

    public string GetName(){

        return Localization.GetText("skinnames", index);
    }

    public int left {
        get {
            return Mathf.Abs(state.content) - used;
        }
    }

    public void Removed(){

        used = Mathf.Clamp(used - 1, 0, maxQty);
    }

    public void Equipped()
    {

        used = Mathf.Clamp(used + 1, 0, maxQty);
    }

    public void AddOne() {

        int newState = state.content;
        // A new skin stays negative and grows away from zero (0 gives -1, -2 gives -3), while a
        // seen skin grows upward (2 gives 3); both stop at 4.
        if (newState <= 0)
            newState = Mathf.Clamp(newState - 1, -maxQty, 0);
        else
            newState = Mathf.Clamp(newState + 1, 0, maxQty);
        state.SetValue(newState);
    }

    public void AddUnique(){

        // Unlocks with one new copy only if the skin is not owned; an owned skin is left as it is.
        if (state.content == 0)
            state.SetValue(-1);
    }

    public void CleanNew(){

        // Clears the new mark and keeps the count: -3 becomes 3.
        if (state.content < 0)
            state.SetValue(state.content * -1);
    }

    public bool IsLocked(){

        return state.content == 0;
    }

    // Kawaii Kitchen's skin is listed only while its promotion is on (server-side A/B test) or once owned
    public bool CanShowThisSkin(){

        return achievementType != Achievement.InstallKawaiiKitchen || state.content != 0 || GeneralStats.kawaiiKitchenPopupState.content > 0;
    }
}
