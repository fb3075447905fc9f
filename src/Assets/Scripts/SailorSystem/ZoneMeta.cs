/*
 * Zone asset linking its boat, cat, relic and relic skin.
 */
using UnityEngine;

public class ZoneMeta : Meta
{

    public enum States
    {

        UNLOCKED = 0
    }

    public BoatMeta boat;
    public CatMeta zoneCat;
    public RelicMeta zonerelic;
    public SkinMeta relicSkin;
    /// <summary>
    /// Runtime only, not saved with the asset.
    /// </summary>
    [System.NonSerialized]
    public PrefParent zonePref;
}
