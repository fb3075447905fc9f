/// <summary>
/// Daily quest kinds matched by DailySystem.QuestEvent; NULL (-1) is the unrolled slot default.
/// </summary>
public enum QuestType
{

    NULL = -1,
    OpenGoldenChests,
    Fish,
    FishPefect,
    FishCoins,
    FishWood,
    FishShells,
    FishBottle,
    OpenBottle,
    SpeedUpBottle,
    UseBait,
    CareCat,
    CleanBoat,
    UpgradeShip,
    OpenBell,
    FixRod
}
