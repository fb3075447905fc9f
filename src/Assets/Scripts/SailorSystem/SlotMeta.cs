/*
 * One boat slot holding a cat and skin by persisted ids, plus a persisted slot state. Refresh
 * resolves the ids into metas. Reading getState can itself change the state: a relic forces Idle,
 * and once the next-sick time has passed while the UI is unfocused, the slot moves to its stored
 * next state.
 */
using UnityEngine;

public class SlotMeta
{
    public PrefParent slotPref;
    public PrefInt catIdPref;
    public PrefInt skinIdPref;
    public CatMeta cat;
    public SkinMeta skin;
    public PrefInt state;
    public PrefInt mission;
    public PrefLong nextSickPref;
    public PrefInt nextSickStatePref;

    [System.NonSerialized]
    public int absoluteIndex;

    long idleDurationBase = 3600;

    public SlotMeta(int _absoluteIndex){

        absoluteIndex = _absoluteIndex;
    }

    public enum SlotState
    {

        /// <summary>
        /// Free and Happy are aliases for Empty (0) and Idle (1); Hungry is pinned to 4, directly
        /// after Sick (3).
        /// </summary>
        Unknown = -1,
        Empty,
        Idle,
        Paused,
        Sick,
        Hungry = 4,
        Bored,
        Dirty,
        Sleepy,
        Free = Empty,
        Happy = Idle
    }

    new public bool hasRelic {
        get {

            // This getter has side effects. For a matching relic, zone is absoluteIndex / 4 (e.g.
            // slot 9 gives zone 2). If RelicsLeftZone is false for that zone, the entry is reset
            // to -1, CleanImpossibles runs and false is returned.
            if (RelicSystem.givenRelics != null)
                foreach (PrefInt item in RelicSystem.givenRelics)
                    if (item.content == absoluteIndex){

                        if (!RelicSystem.RelicsLeftZone(absoluteIndex / 4))
                        {

                            item.SetValue(-1);
                            RelicSystem.CleanImpossibles();
                            return false;
                        }
                        return true;
                    }
            return false;
        }
    }

	new public int getState{
		get {

			// A negative cat id reports Empty regardless of the stored state.
			if (catIdPref.content >= 0)
			{

                if (hasRelic)
                {
                    // Only writes when the state differs, avoiding a redundant SetValue.
                    if (state.content != (int)SlotState.Idle)
                    {

                        state.SetValue((int)SlotState.Idle);
                    }
                }
                else if ((UIController.instance != null && !UIController.instance.focused) && state.content == (int)SlotState.Idle && nextSickPref.content > 0 && nextSickPref.content <= Belnoren.Tools.NowSeconds()){

                    SetMohino();
                }

				return state.content;
			}

			return (int)SlotState.Empty;
		}
	}

    new public void SetSailor(Cat _cat) {

        // A null cat stores -1 for both ids.
        catIdPref.SetValue(_cat != null ? _cat.meta.id : -1, false);
        skinIdPref.SetValue(_cat != null && _cat.skin != null ? _cat.skin.meta.id : -1, false);
        if (_cat != null)
        {

            _cat.CancelPreviousSkin();
        }
        Refresh();
    }

    new public void Refresh() {

        // Ids that are negative or not registered resolve to null instead of throwing.
        if (catIdPref.content >= 0 && GeneralStats.idCats.ContainsKey(catIdPref.content))
        {

            cat = GeneralStats.idCats[catIdPref.content];
        } else {

            cat = null;
        }
        if (skinIdPref.content >= 0 && GeneralStats.idSkins.ContainsKey(skinIdPref.content)) {

            skin = GeneralStats.idSkins[skinIdPref.content];
        } else {

            skin = null;
        }
    }
    new public void PauseSlot(){

        nextSickPref.SetValue(-1);
    }
    new public void SetIdle(){

        state.SetValue((int)SlotState.Idle);
    }
    new public void SetMohino(){

        // The state never drops below Idle: a stored next state of 0 gives Idle, and 4 gives
        // Hungry.
        state.SetValue(Mathf.Max((int)SlotState.Idle, nextSickStatePref.content));
    }
}
