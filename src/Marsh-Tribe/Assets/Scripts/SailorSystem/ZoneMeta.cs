using UnityEngine;

public class ZoneMeta : Meta
{

    public enum States
    {

        LOCKED = -1,
        UNLOCKED = 0,
        NEW = 1
    }

    public BoatMeta boat;
    public CatMeta zoneCat;
    public RelicMeta zonerelic;
    public SkinMeta relicSkin;
    [System.NonSerialized]
    public PrefParent zonePref;
}
