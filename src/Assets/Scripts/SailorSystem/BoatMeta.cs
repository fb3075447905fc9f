/*
 * A boat definition asset holding configured costs, icons, skins and per-level slot categories.
 * Initialize binds the owning zone, wraps each cost in a server-configurable value and clamps the
 * stored states to 0..3. The slot setters store a cat or skin id in a slot, notify the equipped
 * item and refresh the slot.
 */
using UnityEngine;

public class BoatMeta : Meta
{

    /// <summary>
    /// One entry per boat level, listing the categories available at that level.
    /// </summary>
    [System.Serializable] public struct BoatCounter
    {

        [SerializeField] public Categories[] categories;
    }
    [System.Serializable] public struct Categories
    {

        [SerializeField] public int slots;
        /// <summary>
        /// Not serialized, so these arrays are filled at runtime.
        /// </summary>
        [System.NonSerialized] public PrefInt[] spritesIndex;
        [System.NonSerialized] public PrefInt[] spritesRotation;
    }

    [System.NonSerialized]
    public SlotMeta[] slots;
    [System.NonSerialized]
    public PrefParent boatPref;
    [System.NonSerialized]
    public PrefLong lastDirt;
    [System.NonSerialized]
    public PrefInt equipedState;
    [System.NonSerialized]
    public ZoneMeta zone;
    public bool special;
    public int[] woodCosts;
    public int[] coinCosts;
    public int[] hardCoinCosts;
    [System.NonSerialized]
    public ServerInt[] r_woodCosts;
    [System.NonSerialized]
    public ServerInt[] r_coinCosts;
    public Sprite[] icons;
    public int nameLocalizationId;
    public SkinMeta finalSkin;
    public int npcSlot = -1;
    public BoatCounter[] boatLevels;

    public void Initialize(ZoneMeta _zone)
    {

        zone = _zone;

        // The loop runs over woodCosts.Length, so coinCosts must be at least that long.
        r_woodCosts = new ServerInt[woodCosts.Length];
        r_coinCosts = new ServerInt[coinCosts.Length];

        for (int i = 0; i < woodCosts.Length; i ++){

            // For example, zone index 2 and i = 1 give the key "boatCost_2_1_wood"; the serialized
            // cost is the default.
            r_woodCosts[i] = new ServerInt("boatCost_" + zone.index + "_" + i + "_wood", woodCosts[i], ServerConfigs.ProviderType.Any);
            r_coinCosts[i] = new ServerInt("boatCost_" + zone.index + "_" + i + "_coin", coinCosts[i], ServerConfigs.ProviderType.Any);
        }
        // state and equipedState must already be assigned. Both are clamped to 0..3, the same
        // range BoatFileName uses.
        state.SetValue(Mathf.Clamp(state.content, 0 ,3), false);
        equipedState.SetValue(Mathf.Clamp(equipedState.content, 0 ,3), false);
    }

    public string BoatFileName(int _state){

        // An out-of-range state is clamped, e.g. state 5 gives name + "_3".
        return name + "_" + Mathf.Clamp(_state, 0, 3).ToString();
    }

    public void SetSlotCat(int _catId, int _slotIndex)
    {

        slots[_slotIndex].catIdPref.SetValue(_catId, false);

        // The stored id must be a key of GeneralStats.idCats. Equipped then raises that cat's used
        // count.
        GeneralStats.idCats[slots[_slotIndex].catIdPref.content].Equipped();
        slots[_slotIndex].Refresh();
    }
    public void SetSlotSkin(int _skinId, int _slotIndex)
    {
        
        slots[_slotIndex].skinIdPref.SetValue(_skinId, false);

        // Same pattern for skins, looked up in GeneralStats.idSkins.
        GeneralStats.idSkins[slots[_slotIndex].skinIdPref.content].Equipped();
        slots[_slotIndex].Refresh();
    }
}
