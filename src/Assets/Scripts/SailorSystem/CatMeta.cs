/*
 * A collectible cat whose persisted state encodes ownership by magnitude and "new" by a negative
 * sign. maxQty caps both the owned count and used at 1. The add methods keep the state within
 * -1..1, and CleanNew turns a new cat into a plain owned one.
 */
using UnityEngine;

public class CatMeta : Meta
{

    public enum Achievement
    {

        None,
        Other,
        UnlockZone
    }

    new public bool special;
    const int maxQty = 1;
    [System.NonSerialized]
    public int used;
    [System.NonSerialized]
    public bool isDirty;
    public int unlockTextId;
	public Achievement achievementType;
    public PrefString catName;

    new public string GetName(){

        // A non-empty custom name wins; otherwise the localized name for this index is used.
        return catName != null && !string.IsNullOrEmpty(catName.content) ? catName.content : Localization.GetText("catnames", index);
    }

    new public string GetDescription(){

        return Localization.GetText("catdescriptions", index);
    }

    new public int left {
        get {
            // The sign is ignored, so a new cat with state -1 and used 0 has 1 left.
            return Mathf.Abs(state.content) - used;
        }
    }

    new public void Removed(){
        
        // used stays within 0..maxQty, so repeated removals cannot go below zero.
        used = Mathf.Clamp(used - 1, 0, maxQty);
    }

    new public void Equipped()
    {
        
        used = Mathf.Clamp(used + 1, 0, maxQty);
    }
    new public void AddOne() {

        int newState = state.content;
        // For example, 0 becomes -1, -1 stays -1 (the clamp stops -2) and 1 stays 1. Adding a cat
        // never pushes the state past ±maxQty.
        if (newState <= 0)
            newState = Mathf.Clamp(newState - 1, -1, 0);
        else
            newState = Mathf.Clamp(Mathf.Abs(newState) + 1, 0, maxQty);
        state.SetValue(newState);
        UIController.checkCatNotif = true;
        GeneralStats.NormalCatsLeft(true);
    }
    new public void AddUnique(){

        // Same transitions as AddOne.
        int newState = state.content;
        if (newState <= 0)
            newState = Mathf.Clamp(newState - 1, -1, 0);
        else
            newState = Mathf.Clamp(Mathf.Abs(newState) + 1, 0, maxQty);
        state.SetValue(newState);
        UIController.checkCatNotif = true;
        GeneralStats.NormalCatsLeft(true);
    }

    public void CleanNew(){

        // A new cat is marked as seen, e.g. -1 becomes 1; zero and positive states are unchanged.
        if (state.content < 0)
            state.SetValue(state.content * -1);
    }
}
