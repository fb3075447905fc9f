/*
 * Keeps the game's global progress as static fields: currency and counters stored in Pref objects
 * registered with SaveCentral, catalogs of relics, cats and skins keyed by a number parsed from
 * each asset name, and server-tunable values. Initialize must run first. It stores the meta lists
 * and builds the id dictionaries, which LoadPrefs then walks to attach a persisted state pref to
 * each relic, cat and skin. LoadPrefs also builds the world as nested PrefParents (zone, then
 * boat, then four slots) and loads Market and the daily system. It then seeds the first zone's cat
 * and calls RefreshSkinUsage, which recounts usage, repairs slots and unlocks zones. The remaining
 * methods query these structures: random cat and skin picks, counts and time-left text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All state is static and starts null, so nothing here can be read before Initialize and then
/// LoadPrefs have run, in that order.
/// </summary>
public static class GeneralStats {
  public enum RewardType {
    Wood,
    Coins,
    Shell,
    Skin,
    Cat
  }

  // A meta's state when not owned.
  public enum State {
    FREE = 0
  }

  /// <summary>
  /// Set by Initialize. LoadPrefs uses it only to load the daily system's prefs after the world is
  /// built.
  /// </summary>
  static DailySystem dailySystem;

  /// <summary>
  /// Set by Initialize. The position of a meta in allMetas becomes its index field, which
  /// lastSkinId and firstFishedSkins store instead of the id.
  /// </summary>
  public static MetaList relicMetaList;
  public static MetaList catMetaList;
  public static MetaList skinMetaList;

  /// <summary>
  /// Keyed by the integer before the first underscore of the asset name, so an asset named
  /// "12_name" is stored under key 12. Filled by LoadDict.
  /// </summary>
  public static Dictionary<int, RelicMeta> idRelics;
  public static Dictionary<int, CatMeta> idCats;
  public static Dictionary<int, SkinMeta> idSkins;

  /// <summary>
  /// Each parent holds a count child "s" plus one state child per catalog id. Built in LoadPrefs.
  /// </summary>
  private static PrefParent relicsPref;
  private static PrefParent catsPref;
  private static PrefParent skinsPref;

  /// <summary>
  /// Zone metas in order. Each zone's position becomes its index and feeds the global slot
  /// numbering.
  /// </summary>
  private static MetaList worldMeta;
  private static PrefParent worldPref;

  /// <summary>
  /// Index i of zoneMetas and of allBoats refer to the same zone, because LoadZone appends each
  /// zone's boat as the zone is loaded.
  /// </summary>
  public static ZoneMeta[] zoneMetas;
  public static List<BoatMeta> allBoats;

  /// <summary>
  /// LoadPrefs resets a stored value outside 0 to maxZones - 1 to 0.
  /// </summary>
  public static PrefInt currentZone;
  public static PrefInt coins;
  public static PrefInt hardCoins;
  public static PrefInt wood;
  /// <summary>
  /// Created with 8 entries.
  /// </summary>
  public static PrefIntArray bottlesFished;
  public static PrefInt bottlesFishedTotal;
  /// <summary>
  /// Created with 12 entries. Unlike most prefs here, it is not passed to SaveCentral.AddPref.
  /// </summary>
  public static PrefBoolArray seasonalPopupsShowed;
  public static PrefInt newCycleBottlesFished;
  public static PrefLong lastThrow;

  /// <summary>
  /// Holds a count child "s" and three child parents keyed "0" to "2", each with its own unlocked,
  /// tier and timing prefs.
  /// </summary>
  public static PrefParent bottleSlots;

  public static PrefBool sharedCoin;
  public static PrefBool firstQuestsReset;
  public static PrefBool firstCatCared;
  public static PrefBool firstHardCoinFixDone;
  public static PrefBool fixSkins;
  /// <summary>
  /// Stores a skin's index in skinMetaList, not its id. It defaults to -1, meaning no last skin.
  /// GetLockedSkinFromCollection avoids this skin while other candidates exist.
  /// </summary>
  public static PrefInt lastSkinId;
  public static PrefInt lastPreviewCat;
  /// <summary>
  /// Uses the Tutorial merge type and starts at -1.
  /// </summary>
  public static PrefInt tutorialPhase;
  public static PrefInt openedBottles;
  public static PrefInt catsSaved;
  public static PrefInt timesFished;
  public static PrefInt wheelSpinCount;

  public static PrefInt lastMonthSpecialEvent;
  public static PrefInt specialEventProgression;
  public static PrefLong lastSessionDaySpecialEvent;

  /// <summary>
  /// Its default is the current time in seconds when the pref is first created, not zero.
  /// </summary>
  public static PrefLong lastHardCoinUpdate;

  public static PrefBool firstFixDone;
  public static PrefBool firstTimeEditSkins;
  public static PrefBool firstTimeSkinPlaced;
  public static PrefBool firstSpecialShoal;
  public static PrefBool firstSkinGotThisMonth;
  public static PrefBoolArray tutorialBaitsGiven;
  public static PrefBoolArray firstBaitsUsed;
  public static PrefBoolArray firstsCollectionGachaOpent;
  public static PrefBoolArray firstQuestsCompleted;
  /// <summary>
  /// Six entries that default to -1. While the last entry is still negative, fishing picks skip the
  /// skin indexes already recorded here, and GetRandomLockedSkin leaves out the Sweaters and
  /// SpecialEdition collections.
  /// </summary>
  public static PrefIntArray firstFishedSkins;
  public static PrefBool wasTwitterLiked;
  public static PrefBool wasYoutubeLiked;
  public static PrefBool wasFacebookLiked;
  public static PrefBool wasInstagramLiked;
  public static PrefBool wasHopInstalled;
  public static PrefBool wasKawaiiInstalled;
  public static PrefBool wasRateMade;
  public static PrefLong lastRateShowed;

  public static PrefInt newCatsAndSkins;
  public static PrefLong lastUpdateNPC;
  public static PrefBool firstCoinsFished;
  public static PrefBool firstWoodFished;
  public static PrefInt sessionCount;
  public static PrefBool dontShowAgainHop;
  public static PrefBool dontShowAgainRate;
  public static PrefBool dontShowAgainKawaii;
  // Kawaii Kitchen Popup
  public static PrefInt kawaiiKitchenPopupState;
  public static PrefInt kawaiiKitchenPopupPanel;
  public static PrefInt kawaiiKitchenPopupShowed;
  public static PrefBool kawaiiKitchenPopupDownloaded;

  /// <summary>
  /// Remote-config values whose fallback defaults are assigned near the end of LoadPrefs.
  /// </summary>
  public static ServerFloat coins_npc;
  public static ServerFloat wood_npc;
  public static ServerFloat relic_npc;
  public static ServerFloat skins_bottle;
  public static ServerFloat skins_reward;
  public static ServerFloat bottles_day;
  public static ServerFloat fishes_day;
  /// <summary>
  /// Holds a duration in seconds. Its default is 4 * 60 * 60 = 14400.
  /// </summary>
  public static ServerInt mohino_delay;
  public static ServerInt r_minResourcesTime;
  public static ServerInt relicCycleDuration;
  /// <summary>
  /// RefreshSkinUsage reads zoneMetas up to index maxZones - 1, so the world list needs at least
  /// this many zones.
  /// </summary>
  public const int maxZones = 8;
  /// <summary>
  /// Slot ids are global: zone index * slotsPerBoat + slot index, so slot 3 of zone 2 gets id 11.
  /// </summary>
  public const int slotsPerBoat = 4;
  [NonSerialized]
  public static ServerInt r_timeBetweenDirt;
  public static ServerInt r_maxBoatDirt;

  public static int normalCatsObtained;
  /// <summary>
  /// Reused by GetRandomSkin. The list is cleared between calls instead of being allocated again.
  /// </summary>
  private static List<int> possibles;
  /// <summary>
  /// Cached result of NormalCatsLeft, with -1 meaning not yet computed. Once set, it goes stale
  /// until a caller passes _force after cat states change.
  /// </summary>
  static int m_normalCatsLeft = -1;
  /// <summary>
  /// Must run before LoadPrefs, which iterates the dictionaries built here and calls into the
  /// stored daily system. Calling it again replaces allBoats and all three dictionaries.
  /// </summary>
  public static void Initialize(MetaList _relicMetaList, MetaList _catMetaList,
    MetaList _skinMetaList, MetaList _worldMeta, DailySystem _dailySystem) {

    relicMetaList = _relicMetaList;
    catMetaList = _catMetaList;
    skinMetaList = _skinMetaList;
    worldMeta = _worldMeta;
    dailySystem = _dailySystem;

    allBoats = new List<BoatMeta>(50);

    LoadDict();
  }

  /// <summary>
  /// Analytics receives the raw delta before clamping. The stored total never goes below zero: with
  /// 5 coins and a delta of -8, the call stores and returns 0.
  /// </summary>
  public static int AddCoins(int _delta) {
    StaticAnalytics.AddCoins(_delta);
    int _newVal = (coins.content + _delta);
    _newVal = Mathf.Clamp(_newVal, 0, Int32.MaxValue);
    coins.SetValue(_newVal, false);
    return _newVal;
  }

  /// <summary>
  /// Uses the same pattern as AddCoins for hard currency. It reports the raw delta, then clamps the
  /// new total at zero and stores it.
  /// </summary>
  public static int AddHard(int _delta) {
    StaticAnalytics.AddHard(_delta);
    int _newVal = (hardCoins.content + _delta);
    _newVal = Mathf.Clamp(_newVal, 0, Int32.MaxValue);
    hardCoins.SetValue(_newVal, false);
    return _newVal;
  }

  /// <summary>
  /// Uses the same pattern as AddCoins for wood.
  /// </summary>
  public static int AddWood(int _delta) {
    StaticAnalytics.AddWood(_delta);
    int _newVal = (wood.content + _delta);
    _newVal = Mathf.Clamp(_newVal, 0, Int32.MaxValue);
    wood.SetValue(_newVal, false);
    return _newVal;
  }

  /// <summary>
  /// For each meta, it parses the text before the first underscore of the name as the id. An asset
  /// named "7_name" gets id 7 and index i. Names without a numeric prefix are left out of the
  /// dictionary and keep their old id and index. index is the position in allMetas even when
  /// earlier entries were skipped. Two assets with the same prefix make Dictionary.Add throw. An
  /// entry of the wrong type casts to null and fails on .name.
  /// </summary>
  private static void LoadDict() {
    idRelics = new Dictionary<int, RelicMeta>(200);
    for (int i = 0; i < relicMetaList.allMetas.Length; i++) {
      RelicMeta _relic = relicMetaList.allMetas[i] as RelicMeta;

      string[] _splits = _relic.name.Split('_');
      string _numText = _splits[0];
      int _num = -1;
      if (int.TryParse(_numText, out _num)) {
        idRelics.Add(_num, _relic);
        _relic.id = _num;
        _relic.index = i;
      }
    }

    // Follows the same parsing rule for cats.
    idCats = new Dictionary<int, CatMeta>(50);
    for (int i = 0; i < catMetaList.allMetas.Length; i++) {
      CatMeta _cat = catMetaList.allMetas[i] as CatMeta;
      string[] _splits = _cat.name.Split('_');
      string _numText = _splits[0];
      int _num = -1;
      if (int.TryParse(_numText, out _num)) {
        idCats.Add(_num, _cat);
        _cat.id = _num;
        _cat.index = i;
      }
    }

    // Follows the same parsing rule for skins.
    idSkins = new Dictionary<int, SkinMeta>(200);
    for (int i = 0; i < skinMetaList.allMetas.Length; i++) {
      SkinMeta _skin = skinMetaList.allMetas[i] as SkinMeta;
      string[] _splits = _skin.name.Split('_');
      string _numText = _splits[0];
      int _num = -1;
      if (int.TryParse(_numText, out _num)) {
        idSkins.Add(_num, _skin);
        _skin.id = _num;
        _skin.index = i;
      }
    }
  }

  /// <summary>
  /// The order of steps matters. Catalog state prefs need the dictionaries from Initialize,
  /// LoadWorld needs cat states for the zone cats, and the post-processing needs zoneMetas and
  /// every slot pref.
  /// </summary>
  public static void LoadPrefs() {
    // This local, not the static field of the same name, holds this one-time flag. On the first
    // run it resets SaveCentral.saveCount to 0 and then marks itself, so the reset happens once
    // per save.
    var fixSkins = new PrefBool("fixSkins", Pref.MergeType.Greater, false, true);
    if (!fixSkins.content) {
      SaveCentral.saveCount.SetValue(0, false);
      fixSkins.SetValue(true, false);
    }
    // Registered for syncing but not kept in any field here.
    SaveCentral.AddPref(new PrefBool("noads", Pref.MergeType.Greater, false, true));
    currentZone = new PrefInt("currentZone", Pref.MergeType.Local, 0, true);
    SaveCentral.AddPref(currentZone);
    if (currentZone.content < 0 || currentZone.content >= maxZones) {
      currentZone.SetValue(0, false);
    }

    // A new save starts with 20 coins, 0 hard coins and 20 wood.
    coins = new PrefInt("coins", Pref.MergeType.Greater, 20, true);
    SaveCentral.AddPref(coins);

    hardCoins = new PrefInt("hardCoins", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(hardCoins);

    wood = new PrefInt("wood", Pref.MergeType.Greater, 20, true);
    SaveCentral.AddPref(wood);

    lastThrow = new PrefLong("lastThrow", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(lastThrow);

    bottlesFished = new PrefIntArray("bottlesFished", Pref.MergeType.Greater, 0, 8, true);
    SaveCentral.AddPref(bottlesFished);

    bottlesFishedTotal = new PrefInt("bottlesFishedTotal", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(bottlesFishedTotal);

    seasonalPopupsShowed = new PrefBoolArray("seasonalPopupsShowed", Pref.MergeType.Local, false, 12, true);

    newCycleBottlesFished = new PrefInt("newCycleBottlesFished", Pref.MergeType.Lower, 0, true);
    SaveCentral.AddPref(newCycleBottlesFished);

    sharedCoin = new PrefBool("sharedCoin", Pref.MergeType.Local, false, true);
    SaveCentral.AddPref(sharedCoin);

    firstQuestsReset = new PrefBool("firstQuestsReset", Pref.MergeType.Local, false, true);
    SaveCentral.AddPref(firstQuestsReset);

    firstCatCared = new PrefBool("firstCatCared", Pref.MergeType.Greater, false, true);
    SaveCentral.AddPref(firstCatCared);

    // lastSkinId and lastPreviewCat are created but not passed to SaveCentral.AddPref.
    lastSkinId = new PrefInt("lastSkinId", Pref.MergeType.Greater, -1, true);

    lastPreviewCat = new PrefInt("lastPreviewCat", Pref.MergeType.Greater, -1, true);

    tutorialPhase = new PrefInt("tutorialPhase", Pref.MergeType.Tutorial, -1, true);
    SaveCentral.AddPref(tutorialPhase);

    openedBottles = new PrefInt("openedBottles", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(openedBottles);

    catsSaved = new PrefInt("catsSaved", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(catsSaved);

    timesFished = new PrefInt("timesFished", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(timesFished);

    wheelSpinCount = new PrefInt("wheelSpinCount", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(wheelSpinCount);

    lastMonthSpecialEvent = new PrefInt("lastMonthSpecialEvent", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(lastMonthSpecialEvent);

    specialEventProgression = new PrefInt("specialEventProgression", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(specialEventProgression);

    lastSessionDaySpecialEvent = new PrefLong("lastSessionDaySpecialEvent", Pref.MergeType.Greater, 0, true);
    SaveCentral.AddPref(lastSessionDaySpecialEvent);

    firstFixDone = new PrefBool("firstFixDone", Pref.MergeType.Greater, false, true);
    SaveCentral.AddPref(firstFixDone);
    firstTimeEditSkins = new PrefBool("firstTimeEditSkins", Pref.MergeType.Greater, false, true);
    SaveCentral.AddPref(firstTimeEditSkins);

    firstHardCoinFixDone = new PrefBool("firstHardCoinFix", Pref.MergeType.Greater, false, true);
    SaveCentral.AddPref(firstHardCoinFixDone);

    firstTimeSkinPlaced = new PrefBool("firstTimeSkinPlaced", Pref.MergeType.Greater, false, true);
    SaveCentral.AddPref(firstTimeSkinPlaced);

    firstSkinGotThisMonth = new PrefBool("firstSkinGotThisMonth", Pref.MergeType.Greater, true, true);
    SaveCentral.AddPref(firstSkinGotThisMonth);

    firstSpecialShoal = new PrefBool("firstSpecialShoal", Pref.MergeType.Lower, true, true);
    SaveCentral.AddPref(firstSpecialShoal);

    // BoatLower merge. Its default is the creation time, so a new save does not count hard-coin
    // time from the epoch.
    lastHardCoinUpdate = new PrefLong("lastHardCoinUpdate", Pref.MergeType.BoatLower,
      Belnoren.Tools.NowSeconds(), true);
    SaveCentral.AddPref(lastHardCoinUpdate);

    firstBaitsUsed = new PrefBoolArray("firstBaitsUsed", Pref.MergeType.Greater, false, 3, true);
    SaveCentral.AddPref(firstBaitsUsed);

    tutorialBaitsGiven = new PrefBoolArray("tutorialBaitsGiven", Pref.MergeType.Greater, false, 3, true);
    SaveCentral.AddPref(tutorialBaitsGiven);

    // These prefs use Local merge and are not added to SaveCentral.
    kawaiiKitchenPopupState = new PrefInt("kawaiiKitchenPopupState", Pref.MergeType.Local, 0);
    kawaiiKitchenPopupPanel = new PrefInt("kawaiiKitchenPopupPanel", Pref.MergeType.Local, -1);
    kawaiiKitchenPopupShowed = new PrefInt("kawaiiKitchenPopupShowed", Pref.MergeType.Local, 0);
    kawaiiKitchenPopupDownloaded = new PrefBool("kawaiiKitchenPopupDownloaded", Pref.MergeType.Local, false);

    #region BOAT SLOTS
    // BOAT SLOTS
    bottleSlots = new PrefParent("bottleSlots", true);
    SaveCentral.AddPref(bottleSlots);
    // A value of -1 means the count pref was just created. It is set to 1 so later loads see an
    // existing value. The relic, cat and skin parents repeat this pattern.
    var slotsCount = new PrefInt("s", Pref.MergeType.Greater, -1, true, bottleSlots.key);
    if (slotsCount.content == -1) {
      slotsCount.SetValue(1, false);
    }
    bottleSlots.Register(slotsCount);

    // Builds three bottle slots. Their parents are not stored in fields and are reached through
    // bottleSlots by the keys "0", "1" and "2".
    for (int i = 0; i < 3; i++) {
      PrefParent _slot = new PrefParent(i.ToString(), false);
      bottleSlots.Register(_slot);

      var _unlocked = new PrefBool("unlocked", Pref.MergeType.Greater, false);
      var _tier = new PrefInt("tier", Pref.MergeType.Greater, -1);
      var _timeStart = new PrefLong("timeStart", Pref.MergeType.BoatLower, -1);
      var _temp = new PrefLong("temp", Pref.MergeType.BoatLower, -1);
      var _originalSlots = new PrefInt("originalSlots", Pref.MergeType.Greater, -1);
      var _speedUpVideo = new PrefBool("speedUpVideo", Pref.MergeType.Greater, false);

      _slot.Register(_unlocked);
      _slot.Register(_tier);
      _slot.Register(_temp);
      _slot.Register(_timeStart);
      _slot.Register(_originalSlots);
      _slot.Register(_speedUpVideo);
    }
    #endregion BOAT SLOTS

    #region RELIC STATE
    // RELIC STATE
    relicsPref = new PrefParent("relics", true);
    SaveCentral.AddPref(relicsPref);
    var relicsCount = new PrefInt("s", Pref.MergeType.Greater, -1, true, relicsPref.key);
    if (relicsCount.content == -1) {
      relicsCount.SetValue(1, false);
    }
    relicsPref.Register(relicsCount);

    // Adds one state pref per relic, keyed by the id text under the relics parent. It is also
    // attached to the meta, so other code reads relic state through RelicMeta.state.
    foreach (var _inc in idRelics) {
      var _state = new PrefInt(_inc.Key.ToString(), Pref.MergeType.Greater, 0, false, relicsPref.key);
      relicsPref.Register(_state);

      _inc.Value.state = _state;
    }
    #endregion RELIC STATE

    #region CAT STATE
    // CAT STATE
    catsPref = new PrefParent("cats", true);
    SaveCentral.AddPref(catsPref);
    var catsCount = new PrefInt("s", Pref.MergeType.Greater, -1, true, catsPref.key);
    if (catsCount.content == -1) {
      catsCount.SetValue(1, false);
    }
    catsPref.Register(catsCount);

    // Each cat gets a state pref with the AbsoluteGreaterCat merge and a local-only name pref
    // keyed "<id>_name". Both are attached to the CatMeta.
    foreach (var _inc in idCats) {
      var _state = new PrefInt(_inc.Key.ToString(), Pref.MergeType.AbsoluteGreaterCat, 0, false, catsPref.key);
      catsPref.Register(_state);
      var _name = new PrefString(_inc.Key.ToString() + "_name", Pref.MergeType.Local, string.Empty, false, catsPref.key);
      catsPref.Register(_name);
      _inc.Value.state = _state;
      _inc.Value.catName = _name;
    }
    #endregion CAT STATE

    #region SKIN STATE
    // SKIN STATE
    skinsPref = new PrefParent("skins", true);
    SaveCentral.AddPref(skinsPref);
    var skinsCount = new PrefInt("s", Pref.MergeType.Greater, -1, true, skinsPref.key);
    if (skinsCount.content == -1) {
      skinsCount.SetValue(1, false);
    }
    skinsPref.Register(skinsCount);

    // The skin queries treat a state magnitude of 4 or more as no longer obtainable, so this value
    // counts up toward 4.
    foreach (var _inc in idSkins) {
      var _state = new PrefInt(_inc.Key.ToString(), Pref.MergeType.AbosuleGreater, 0, false, skinsPref.key);
      skinsPref.Register(_state);
      _inc.Value.state = _state;
    }
    #endregion SKIN STATE

    Fishing.Initialize();

    #region EXTRA
    // Three bait counters with the Incremental merge. They are assigned after Fishing.Initialize
    // returns.
    Fishing.baitsQty = new PrefIntArray("baitsQty", Pref.MergeType.Incremental, 0, 3, true);
    SaveCentral.AddPref(Fishing.baitsQty);

    // Local-only flags that are not added to SaveCentral.
    wasFacebookLiked = new PrefBool("wasFacebookLiked", Pref.MergeType.Local, false);
    wasTwitterLiked = new PrefBool("wasTwitterLiked", Pref.MergeType.Local, false);
    wasYoutubeLiked = new PrefBool("wasYoutubeLiked", Pref.MergeType.Local, false);
    wasInstagramLiked = new PrefBool("wasInstagramLiked", Pref.MergeType.Local, false);
    wasHopInstalled = new PrefBool("wasHopInstalled", Pref.MergeType.Local, false);
    wasKawaiiInstalled = new PrefBool("wasKawaiiInstalled", Pref.MergeType.Local, false);
    dontShowAgainHop = new PrefBool("dontShowAgainHop", Pref.MergeType.Local, false);
    dontShowAgainKawaii = new PrefBool("dontShowAgainKawaii", Pref.MergeType.Local, false);
    dontShowAgainRate = new PrefBool("dontShowAgainRate", Pref.MergeType.Local, false);
    wasRateMade = new PrefBool("wasRateMade", Pref.MergeType.Local, false);

    firstCoinsFished = new PrefBool("firstCoinsFished", Pref.MergeType.Greater, false);
    SaveCentral.AddPref(firstCoinsFished);

    firstWoodFished = new PrefBool("firstWoodFished", Pref.MergeType.Greater, false);
    SaveCentral.AddPref(firstWoodFished);

    lastRateShowed = new PrefLong("lastRateShowed", Pref.MergeType.Local, 0);

    newCatsAndSkins = new PrefInt("newCatsAndSkins", Pref.MergeType.Local, 0);
    lastUpdateNPC = new PrefLong("lastUpdateNPC", Pref.MergeType.Local, -1);
    sessionCount = new PrefInt("sessionCount", Pref.MergeType.Local, 0);

    // Five entries, one per skin collection.
    firstsCollectionGachaOpent = new PrefBoolArray("firstsCollectionGachaOpent", Pref.MergeType.Greater, false, 5, true);
    SaveCentral.AddPref(firstsCollectionGachaOpent);

    firstQuestsCompleted = new PrefBoolArray("firstQuestsCompleted", Pref.MergeType.Greater, false, 3, false);
    SaveCentral.AddPref(firstQuestsCompleted);

    firstFishedSkins = new PrefIntArray("firstFishedSkins", Pref.MergeType.Greater, -1, 6, false);
    SaveCentral.AddPref(firstFishedSkins);
    #endregion EXTRA

    #region SERVER CONFIGS
    // Durations are in seconds: 1800 is 30 minutes, 2 * 60 * 60 is 7200 and 3 * 24 * 60 * 60 is
    // 259200. These are the fallbacks when the server gives no value.
    r_timeBetweenDirt = new ServerInt("timeBetweenDirt", 1800);
    r_maxBoatDirt = new ServerInt("maxBoatDirt", 4);
    coins_npc = new ServerFloat("coins_npc", 1000f);
    wood_npc = new ServerFloat("wood_npc", 1000f);
    relic_npc = new ServerFloat("relic_npc", 0.3f);
    skins_reward = new ServerFloat("skins_reward", 0.3f);
    fishes_day = new ServerFloat("fishes_day", 100f);
    mohino_delay = new ServerInt("mohino_delay", 4 * 60 * 60);
    r_minResourcesTime = new ServerInt("r_minResourcesTime", 2 * 60 * 60);
    relicCycleDuration = new ServerInt("relicCycleDuration", 3 * 24 * 60 * 60);
    #endregion SERVER CONFIGS

    // Runs after cat states exist because LoadZone may call AddUnique on a zone cat. Market and
    // the daily system load after the world is built.
    LoadWorld();
    Market.LoadPrefs();
    dailySystem.LoadPrefs();

    #region POST PROCESSING
    // A first-zone cat still at state 0 marks a fresh save. The zone gets state 0 (unlocked, by
    // GetZonesUnlocked's rule), the cat is marked obtained, and the cat is seated in slot 0 of the
    // zone's boat.
    if (zoneMetas[0].zoneCat.state.content == 0) {
      zoneMetas[0].state.SetValue(0, false);
      zoneMetas[0].zoneCat.state.SetValue(1, false);
      zoneMetas[0].boat.SetSlotCat(zoneMetas[0].zoneCat.id, 0);
    }
    // Recounts usage and repairs slots only after every slot and catalog pref has been loaded.
    RefreshSkinUsage();
    #endregion POST PROCESSING
  }

  /// <summary>
  /// Counts non-special cats whose state is 0. The count is computed once and then served from
  /// m_normalCatsLeft until _force is true. For example, 10 such cats give 10 on every later call,
  /// even after one is obtained, unless the call is forced.
  /// </summary>
  public static int NormalCatsLeft(bool _force = false) {
    if (m_normalCatsLeft < 0 || _force) {
      int c = 0;
      foreach (KeyValuePair<int, CatMeta> _catPair in GeneralStats.idCats) {
        if (Mathf.Abs(_catPair.Value.state.content) == 0 && !_catPair.Value.special) {
          c++;
        }
      }
      m_normalCatsLeft = c;
    }
    return m_normalCatsLeft;
  }

  /// <summary>
  /// Computed fresh on each call. Any nonzero state, positive or negative, counts as obtained.
  /// </summary>
  public static int NormalCatsObtained() {
    int c = 0;
    foreach (KeyValuePair<int, CatMeta> _catPair in GeneralStats.idCats) {
      if (Mathf.Abs(_catPair.Value.state.content) > 0 && !_catPair.Value.special) {
        c++;
      }
    }
    return c;
  }

  /// <summary>
  /// Unlike the two counters above, this also counts special cats. It counts obtained cats whose
  /// used count from RefreshSkinUsage is zero.
  /// </summary>
  public static int NormalCatsUnnequiped() {
    int c = 0;
    foreach (KeyValuePair<int, CatMeta> _catPair in GeneralStats.idCats) {
      if (Mathf.Abs(_catPair.Value.used) == 0 && Mathf.Abs(_catPair.Value.state.content) > 0) {
        c++;
      }
    }
    return c;
  }


  /// <summary>
  /// The world parent holds one child parent per zone. Each zone meta takes its list position as
  /// index before LoadZone runs, because LoadBoat uses that index to number slots.
  /// </summary>
  private static void LoadWorld() {
    worldPref = new PrefParent("world", true, string.Empty, true);
    SaveCentral.AddPref(worldPref);

    zoneMetas = new ZoneMeta[worldMeta.allMetas.Length];
    for (int i = 0; i < zoneMetas.Length; i++) {
      zoneMetas[i] = worldMeta.allMetas[i] as ZoneMeta;
      zoneMetas[i].index = i;
      LoadZone(zoneMetas[i]);
    }
  }

  /// <summary>
  /// Zone state defaults to -1, and GetZonesUnlocked counts a zone only when its state is 0 or
  /// more. The zone's boat is appended to allBoats here, which keeps allBoats aligned with
  /// zoneMetas.
  /// </summary>
  private static void LoadZone(ZoneMeta _zone) {
    var _zonePref = new PrefParent(_zone.name, true, string.Empty, true);
    worldPref.Register(_zonePref);
    _zone.zonePref = _zonePref;

    var _state = new PrefInt("state", Pref.MergeType.Greater, -1);
    _zone.zonePref.Register(_state);
    _zone.state = _state;

    if (_zone.state.content == (int)ZoneMeta.States.UNLOCKED) {
      _zone.zoneCat.AddUnique();
    }

    allBoats.Add(_zone.boat);
    _zone.boat.index = 0;
    LoadBoat(_zone.boat, _zone);
  }

  /// <summary>
  /// lastDirt is keyed by boat name and not registered under the boat parent. The sprite prefs get
  /// flat keys such as "&lt;boat&gt;_dirtSlotIndex_level1_category0_sprite2", one index and one
  /// rotation per slot of each category in each level. The boat's Initialize runs last, after its
  /// four slots exist.
  /// </summary>
  private static void LoadBoat(BoatMeta _boat, ZoneMeta _zone) {
    var _boatPref = new PrefParent(_boat.name, true, string.Empty, true);
    _zone.zonePref.Register(_boatPref);
    _boat.boatPref = _boatPref;

    var _state = new PrefInt("state", Pref.MergeType.Local, 0);
    _boat.boatPref.Register(_state);
    _boat.state = _state;

    var _equipedState = new PrefInt("equipedState", Pref.MergeType.UploadChangesFirst, 0);
    _boat.boatPref.Register(_equipedState);
    _boat.equipedState = _equipedState;

    var _lastDirt = new PrefLong(_boat.name + "_lastDirt", Pref.MergeType.BoatLower, 0, true);
    _boat.lastDirt = _lastDirt;

    for (int i = 0; i < _boat.boatLevels.Length; i++) {
      for (int j = 0; j < _boat.boatLevels[i].categories.Length; j++) {
        _boat.boatLevels[i].categories[j].spritesIndex =
          new PrefInt[_boat.boatLevels[i].categories[j].slots];
        _boat.boatLevels[i].categories[j].spritesRotation =
          new PrefInt[_boat.boatLevels[i].categories[j].slots];

        for (int k = 0; k < _boat.boatLevels[i].categories[j].spritesIndex.Length; k++) {
          _boat.boatLevels[i].categories[j].spritesIndex[k] = new PrefInt(_boat.name
            + "_dirtSlotIndex_level" + i + "_category" + j + "_sprite" + k, Pref.MergeType.Local, -1, true);
          _boat.boatLevels[i].categories[j].spritesRotation[k] = new PrefInt(_boat.name
            + "_dirtSlotRotation_level" + i + "_category" + j + "_sprite" + k, Pref.MergeType.Local, -1, true);
        }
      }
    }

    _boat.slots = new SlotMeta[slotsPerBoat];
    for (int i = 0; i < _boat.slots.Length; i++) {
      // The global slot number comes from the zone index, so zone 1 gets slots 4 to 7.
      _boat.slots[i] = new SlotMeta((_zone.index * slotsPerBoat) + i);
      LoadSlot(i, _boat);
    }
    _boat.Initialize(_zone);
  }

  /// <summary>
  /// catID and skinID default to -1 for an empty slot. state defaults to -100, the marker
  /// RefreshSkinUsage uses for a slot that was never initialised. nextSickState takes a full
  /// prefixed key and is not registered under the slot parent. Refresh runs after every pref is
  /// attached.
  /// </summary>
  private static void LoadSlot(int _slotIndex, BoatMeta _boat) {
    var _slotPref = new PrefParent("slot_" + _slotIndex.ToString(), true, string.Empty, true);
    _boat.boatPref.Register(_slotPref);
    _boat.slots[_slotIndex].slotPref = _slotPref;

    var _catIdPref = new PrefInt("catID", Pref.MergeType.UploadChangesFirst, -1);
    _slotPref.Register(_catIdPref);
    _boat.slots[_slotIndex].catIdPref = _catIdPref;

    var _skinIdPref = new PrefInt("skinID", Pref.MergeType.UploadChangesFirst, -1);
    _slotPref.Register(_skinIdPref);
    _boat.slots[_slotIndex].skinIdPref = _skinIdPref;

    var _state = new PrefInt("state", Pref.MergeType.Local, -100);
    _slotPref.Register(_state);
    _boat.slots[_slotIndex].state = _state;

    var _mission = new PrefInt("mission", Pref.MergeType.UploadChanges, 0);
    _slotPref.Register(_mission);
    _boat.slots[_slotIndex].mission = _mission;

    var _nextSickPref = new PrefLong("nextSickPref", Pref.MergeType.BoatLower, -1);
    _slotPref.Register(_nextSickPref);
    _boat.slots[_slotIndex].nextSickPref = _nextSickPref;

    var _nextSickStatePref = new PrefInt(_slotPref.prefix + _slotPref.key +
      "_nextSickState", Pref.MergeType.Local, -1);
    _boat.slots[_slotIndex].nextSickStatePref = _nextSickStatePref;

    _boat.slots[_slotIndex].Refresh();
  }

  #region ZONE HELP
  /// <summary>
  /// Locked zones keep the default state of -1, so this counts zones whose state is 0 or above.
  /// </summary>
  public static int GetZonesUnlocked() {
    int _count = 0;
    for (int i = 0; i < zoneMetas.Length; i++) {
      if (zoneMetas[i].state.content >= 0) {
        _count++;
      }
    }
    return _count;
  }

  /// <summary>
  /// Returns true for any index up to and including the count. With 3 zones unlocked, indexes 0 to
  /// 3 return true.
  /// </summary>
  public static bool GetZoneUnlocked(int _index) {
    return _index <= GetZonesUnlocked();
  }
  #endregion ZONE HELP

  #region FORMATTED TEXT
  /// <summary>
  /// Splits seconds into days, hours, minutes and seconds. Minutes show only when there are no
  /// days, and seconds only when there are no days and no hours. 90061 gives "1d 1h ", 3725 gives
  /// "1h 2m ", 65 gives "1m 5s", and 0 gives an empty string.
  /// </summary>
  public static string TimeLeftToString(long timeLeft) {
    int days = (int)timeLeft / (24 * 3600);

    timeLeft = timeLeft % (24 * 3600);

    int hours = (int)timeLeft / 3600;

    timeLeft = timeLeft % (3600);

    int mins = (int)timeLeft / 60;

    timeLeft = timeLeft % 60;

    int segs = (int)timeLeft;

    string time = (string.Empty + (days > 0 ? days + "d " : string.Empty)
      + (hours > 0 ? hours + "h " : string.Empty) +
      ((days <= 0 || hours <= 0) && (mins > 0 && days <= 0) ? mins + "m " : string.Empty)
      + ((days <= 0 || hours <= 0) && (hours <= 0 || mins <= 0) && (segs > 0
      && days <= 0 && hours <= 0) ? segs + "s" : string.Empty));

    return time;
  }

  /// <summary>
  /// Uses colon separators. Minutes show whenever they are nonzero, and seconds whenever there are
  /// no days. 3725 gives "1h:2m:5s" and 90061 gives "1d:1h:1m".
  /// </summary>
  public static string TimeLeftToStringLong(long timeLeft) {
    int days = (int)timeLeft / (24 * 3600);

    timeLeft = timeLeft % (24 * 3600);

    int hours = (int)timeLeft / 3600;

    timeLeft = timeLeft % (3600);

    int mins = (int)timeLeft / 60;

    timeLeft = timeLeft % 60;

    int segs = (int)timeLeft;

    string time = (string.Empty + (days > 0 ? days + (hours > 0 ? "d:" : "d") : string.Empty) +
      (hours > 0 ? hours + (mins > 0 ? "h:" : "h") : string.Empty) +
      (mins > 0 ? mins + ((days <= 0 || hours <= 0 || mins <= 0) && (segs > 0 &&
      days <= 0) ? "m:" : "m") : string.Empty) +
      ((days <= 0 || hours <= 0 || mins <= 0) && (segs > 0 && days <= 0) ? segs + "s" : string.Empty));

    return time;
  }
  #endregion FORMATTED TEXT

  #region GETTERS
  /// <summary>
  /// Returns random cat, that was never unlocked
  /// </summary>
  public static CatMeta GetRandomCat() {
    // Candidates are non-special cats with state exactly 0. The pick is uniform over them, and
    // null is returned when there are none.
    List<CatMeta> _allCats = GeneralStats.idCats.Values.ToList();
    List<CatMeta> _allDisponibleCats = new List<CatMeta>();

    foreach (CatMeta _cat in _allCats) {
      if (Mathf.Abs(_cat.state.content) == 0 && !_cat.special) {
        _allDisponibleCats.Add(_cat);
      }
    }

    if (_allDisponibleCats.Count == 0) {
      return null;
    }

    int _randomCat = UnityEngine.Random.Range(0, _allDisponibleCats.Count);
    return _allDisponibleCats[_randomCat];
  }

  // Returns unlocked cat with items
  public static CatMeta GetFreeUnlockedCat() {
    // Returns the first cat, in dictionary enumeration order, with a nonzero state and left above
    // zero, or null if no cat matches.
    List<CatMeta> _allCats = GeneralStats.idCats.Values.ToList();

    foreach (CatMeta _cat in _allCats) {
      if (_cat.state.content != 0 && _cat.left > 0) {
        return _cat;
      }
    }

    return null;
  }

  /// <summary>
  /// Returns random skin, that was never unlocked
  /// </summary>
  /// <param name="collection">Optional collection: search skins in this collection only</param>
  public static SkinMeta GetLockedSkinFromCollection(MetaCategory.Collection collection, bool fishing = false,
    bool forceNew = false) {
    // A candidate must be in the given collection and must not be the skin at lastSkinId. With
    // forceNew it needs state exactly 0, otherwise a state magnitude below 4. When fishing and the
    // first-fished list is still open, skins already recorded in it are skipped.
    List<SkinMeta> _allSkins = GeneralStats.idSkins.Values.ToList();
    List<SkinMeta> _allDisponibleSkins = new List<SkinMeta>();

    foreach (SkinMeta _skin in _allSkins) {
      if (_skin.collection == collection) {
        if (forceNew ? _skin.state.content == 0 : Mathf.Abs(_skin.state.content) < 4) {
          if (lastSkinId.content != _skin.index) {
            if (fishing && firstFishedSkins.prefs[5].content < 0) {
              bool _isFirstFishedSkin = false;
              foreach (PrefInt _skinPref in firstFishedSkins.prefs) {
                if (_skinPref.content > 0 && _skinPref.content == _skin.index) {
                  _isFirstFishedSkin = true;
                  break;
                }
              }

              if (_isFirstFishedSkin) {
                continue;
              }
            }

            _allDisponibleSkins.Add(_skin);
          }
        }
      }
    }

    // Without forceNew, the last skin becomes the fallback when nothing else qualifies and it is
    // still in this collection below magnitude 4. This means lastSkinId only blocks a repeat while
    // alternatives exist.
    if (_allDisponibleSkins.Count == 0 && !forceNew && lastSkinId.content >= 0 &&
      (skinMetaList.allMetas[lastSkinId.content] as SkinMeta).collection == collection &&
      Mathf.Abs((skinMetaList.allMetas[lastSkinId.content] as SkinMeta).state.content) < 4) {
      return skinMetaList.allMetas[lastSkinId.content] as SkinMeta;
    } else if (_allDisponibleSkins.Count == 0) {
      return null;
    }

    int _randomSkin = UnityEngine.Random.Range(0, _allDisponibleSkins.Count);
    return _allDisponibleSkins[_randomSkin];
  }

  /// <summary>
  /// Returns random skin, that was never unlocked
  /// </summary>
  public static SkinMeta GetNewSkinFromCollection(MetaCategory.Collection collection) {
    // Only skins in the collection with state exactly 0 qualify, picked uniformly, or null when
    // none.
    List<SkinMeta> _allSkins = GeneralStats.idSkins.Values.ToList();
    List<SkinMeta> _allDisponibleSkins = new List<SkinMeta>();

    foreach (SkinMeta _skin in _allSkins) {
      if (_skin.collection == collection && _skin.state.content == 0) {
        _allDisponibleSkins.Add(_skin);
      }
    }

    if (_allDisponibleSkins.Count == 0) {
      return null;
    }

    int _randomSkin = UnityEngine.Random.Range(0, _allDisponibleSkins.Count);
    return _allDisponibleSkins[_randomSkin];
  }

  /// <summary>
  /// Returns a new list of random skins from the collection
  /// </summary>
  public static List<SkinMeta> GetRandomSkinsFromCollection(MetaCategory.Collection collection, int qty) {
    // Draws without replacement from every skin in the collection, whatever its state. Asking for
    // more than the collection holds returns an empty list, not a partial one.
    List<SkinMeta> _allSkins = GeneralStats.idSkins.Values.ToList();
    List<SkinMeta> _allDisponibleSkins = new List<SkinMeta>();
    List<SkinMeta> _returnSkins = new List<SkinMeta>();

    foreach (SkinMeta _skin in _allSkins) {
      if (_skin.collection == collection) {
        _allDisponibleSkins.Add(_skin);
      }
    }

    if (qty <= _allDisponibleSkins.Count) {
      for (int i = 0; i < qty; i++) {
        int _randomSkin = UnityEngine.Random.Range(0, _allDisponibleSkins.Count);
        _returnSkins.Add(_allDisponibleSkins[_randomSkin]);
        _allDisponibleSkins.RemoveAt(_randomSkin);
      }
    }

    return _returnSkins;
  }

  /// <summary>
  /// Returns a random skin, weighted on the percentage that each collection
  /// represents in relation to the complete list
  /// </summary>
  public static SkinMeta GetRandomLockedSkin(bool fishing = false, bool tryNew = false) {
    // Base weights for collections 0 to 4 add up to 1.0. The array is indexed by the collection's
    // enum value, so the first five enum values must line up with these entries.
    float[] _percentages = {
      0.25f,
      0.25f,
      0.20f,
      0.20f,
      0.10f
    };

    var _notGettingCollections = new List<MetaCategory.Collection>();
    var _gettingCollections = new List<MetaCategory.Collection>();

    // A collection is eligible when it still has skins left and either the first-fished list is
    // complete or it is neither Sweaters nor SpecialEdition.
    for (int i = 0; i < 5; i++) {
      if (SkinsLeftFromCollection((MetaCategory.Collection)i, tryNew) > 0) {
        if (firstFishedSkins.prefs[5].content >= 0 ||
          (i != (int)MetaCategory.Collection.Sweaters && i != (int)MetaCategory.Collection.SpecialEdition)) {
          _gettingCollections.Add((MetaCategory.Collection)i);
          continue;
        }
      }

      _notGettingCollections.Add((MetaCategory.Collection)i);
    }

    // When no collection has a brand-new skin, it retries once without tryNew. The retry passes
    // false, so it cannot recurse again.
    if (tryNew && _gettingCollections.Count == 0) {
      return GetRandomLockedSkin(fishing, false);
    }

    // Fix percentages
    foreach (MetaCategory.Collection _nCollection in _notGettingCollections) {
      foreach (MetaCategory.Collection _gCollection in _gettingCollections) {
        _percentages[(int)_gCollection] += _percentages[(int)_nCollection] /
          _gettingCollections.Count;
      }
    }


    // Walks the cumulative weights until they reach the roll. The last eligible collection is
    // taken anyway, so float rounding cannot leave nothing chosen. With no eligible collection the
    // loop never runs, and Kigurumis is searched, which may return null.
    float _random = UnityEngine.Random.value;
    MetaCategory.Collection _seekedCollection = MetaCategory.Collection.Kigurumis;
    bool _found = false;
    float _check = 0;
    for (int i = 0; i < _gettingCollections.Count && !_found; i++) {
      _check += _percentages[(int)_gettingCollections[i]];
      if (_random <= _check || i == (_gettingCollections.Count - 1)) {
        _seekedCollection = _gettingCollections[i];
        _found = true;
      }
    }

    // The final lookup always passes true for its fishing flag and tryNew as forceNew.
    return GetLockedSkinFromCollection(_seekedCollection, true, tryNew);
  }

  /// <summary>
  /// Returns random skin that is not fully unlocked
  /// </summary>
  public static SkinMeta GetRandomSkin() {
    // Uses non-special skins outside the Special collection whose state magnitude is below 4,
    // picked uniformly by id, or null if none.
    if (possibles == null) {
      possibles = new List<int>(512);
    } else {
      possibles.Clear();
    }

    foreach (KeyValuePair<int, SkinMeta> _skin in idSkins) {
      if (!_skin.Value.special && _skin.Value.collection
        != MetaCategory.Collection.Special && Mathf.Abs(_skin.Value.state.content) < 4) {
        possibles.Add(_skin.Key);
      }
    }

    if (possibles.Count > 0) {
      return idSkins[possibles[UnityEngine.Random.Range(0, possibles.Count)]];
    }
    return null;
  }
  #endregion GETTERS

  #region STATISTICS
  /// <summary>
  /// Each matching skin adds 4 minus its state magnitude. Skins with states 0, 2 and -1 add up to 4
  /// + 2 + 3 = 9. With newSkins, only state-0 skins count, adding 4 each.
  /// </summary>
  public static int SkinsLeftFromCollection(MetaCategory.Collection collection, bool newSkins = false) {
    List<SkinMeta> _allSkins = GeneralStats.idSkins.Values.ToList();
    List<SkinMeta> _returnSkins = new List<SkinMeta>();

    int _skinsLeft = 0;

    foreach (SkinMeta _skin in _allSkins) {
      if (_skin.collection == collection) {
        if (newSkins ? _skin.state.content == 0
          : Mathf.Abs(_skin.state.content) < 4) {
          _skinsLeft += 4 - Mathf.Max(Mathf.Abs(_skin.state.content), 0);
        }
      }
    }

    return _skinsLeft;
  }

  /// <summary>
  /// Includes special cats. Any nonzero state, positive or negative, counts.
  /// </summary>
  public static List<CatMeta> UnlockedCats() {
    List<CatMeta> _allCats = GeneralStats.idCats.Values.ToList();
    List<CatMeta> _returnCats = new List<CatMeta>();

    foreach (CatMeta _cat in _allCats) {
      if (_cat.state.content != 0) {
        _returnCats.Add(_cat);
      }
    }

    return _returnCats;
  }

  /// <summary>
  /// Filters on the special flag only, whatever the cat's state.
  /// </summary>
  public static List<CatMeta> NormalCats() {
    List<CatMeta> _allCats = GeneralStats.idCats.Values.ToList();
    List<CatMeta> _returnCats = new List<CatMeta>();

    foreach (CatMeta _cat in _allCats) {
      if (!_cat.special) {
        _returnCats.Add(_cat);
      }
    }

    return _returnCats;
  }
  #endregion STATISTICS

  #region GLOBAL CHANGES
  /// <summary>
  /// Rebuilds the used counts from the slots, then repairs cat states and slot states, then unlocks
  /// zones earned by relic totals. LoadPrefs runs it last, and it may also be called again later.
  /// </summary>
  public static void RefreshSkinUsage() {
    // Reset
    foreach (var _skin in idSkins) {
      _skin.Value.used = 0;
    }

    foreach (var _cat in idCats) {
      _cat.Value.used = 0;
    }

    #region Set usage count
    foreach (BoatMeta _boat in allBoats) {
      for (int i = 0; i < _boat.slots.Length; i++) {

        // A slot counts its cat only when the id is known. A slot whose cat is unknown or empty
        // has its skin cleared, so a skin counts only on a slot that holds a known cat.
        if (_boat.slots[i].catIdPref.content >= 0 && idCats.ContainsKey(_boat.slots[i].catIdPref.content)) {
          idCats[_boat.slots[i].catIdPref.content].used++;
        } else if (_boat.slots[i].skinIdPref.content >= 0) {
          _boat.slots[i].skinIdPref.SetValue(-1, false);
        }

        if (_boat.slots[i].skinIdPref.content >= 0 && idSkins.ContainsKey(_boat.slots[i].skinIdPref.content)) {
          idSkins[_boat.slots[i].skinIdPref.content].used++;
          firstTimeSkinPlaced.SetValue(true, false);
        }
      }
    }
    #endregion Set usage count

    #region Repair cats
    // Clamps every cat state into -1 to 1, so a stored 3 becomes 1. Every entry in catMetaList is
    // cast to CatMeta here.
    foreach (CatMeta _catMeta in catMetaList.allMetas) {
      _catMeta.state.SetValue(Mathf.Clamp(_catMeta.state.content, -1, 1), false);
    }

    // When a cat is counted in more than one slot, each other slot holding it gets a free unlocked
    // cat or is paused and emptied, and the cat's used count drops by one. The inner loop uses
    // this boat's slot count for every boat, which holds because every boat has slotsPerBoat
    // slots.
    foreach (BoatMeta _boat in allBoats) {
      for (int i = 0; i < _boat.slots.Length; i++) {
        if (_boat.slots[i].catIdPref.content >= 0 &&
          GeneralStats.idCats.ContainsKey(_boat.slots[i].catIdPref.content) &&
          GeneralStats.idCats[_boat.slots[i].catIdPref.content].used > 1) {
          foreach (BoatMeta _boat2 in allBoats) {
            for (int j = 0; j < _boat.slots.Length; j++) {
              if (!_boat2.slots[j].Equals(_boat.slots[i]) &&
                _boat.slots[i].catIdPref.content == _boat2.slots[j].catIdPref.content) {
                var freeCat = GetFreeUnlockedCat();

                if (freeCat != null) {
                  _boat2.slots[j].catIdPref.SetValue(freeCat.id, false);
                  freeCat.Equipped();
                } else {
                  _boat2.slots[j].PauseSlot();
                  _boat2.slots[j].SetSailor(null);
                }
                GeneralStats.idCats[_boat.slots[i].catIdPref.content].used--;
              }
            }
          }
        }

        // -100 is LoadSlot's default. A slot still holding it goes idle if it has a cat id above
        // 0, otherwise it is set to state 0.
        if (_boat.slots[i].getState == -100) {
          if (_boat.slots[i].catIdPref.content > 0) {
            _boat.slots[i].SetIdle();
          } else {
            _boat.slots[i].state.SetValue(0, false);
          }
        }

        // Free slots that hold a cat, and all Paused and Sick slots, are passed to SetIdle.
        if (_boat.slots[i].state.content == (int)SlotMeta.SlotState.Free &&
          _boat.slots[i].catIdPref.content > 0) {
          _boat.slots[i].SetIdle();
        }

        if (_boat.slots[i].state.content == (int)SlotMeta.SlotState.Paused) {
          _boat.slots[i].SetIdle();
        }

        if (_boat.slots[i].state.content == (int)SlotMeta.SlotState.Sick) {
          _boat.slots[i].SetIdle();
        }
      }

      // A lastDirt of 0 is the pref's default and is replaced by the current time.
      if (_boat.lastDirt.content == 0) {
        _boat.lastDirt.SetValue(Belnoren.Tools.NowSeconds(), false);
      }
    }
    #endregion Repair cats

    // Runs before the unlock loop, which reads RelicMeta.r_relicsToZone.
    RelicMeta.Initialize();
    #region Update boats

    // Threshold i unlocks zone i + 1. With thresholds of 10 and 25 and a total of 12 relics, only
    // zone 1 unlocks in this pass. Zones already at state 0 or above are left alone.
    for (int i = 0; i < GeneralStats.maxZones - 1; i++) {
      if (RelicSystem.TotalRelics() >= RelicMeta.r_relicsToZone[i].content &&
        zoneMetas[i + 1].state.content < 0) {
        Tutorial.instance.LvlUp();
        zoneMetas[i + 1].state.SetValue(1, false);

        // A per-iteration copy, because a C# for-loop variable is shared by all closures and the
        // popup would otherwise see its final value.
        int _newZone = i + 1;
        UIController.instance.queue.Add(() => {

          MelvovexAudio.WEvent("popup", 0, 1.0f, 1.0f);
          PopupPool.Instance.ReusePopup<LevelPopup>().Zone(_newZone);
        });

        GCenter.CalcPercents(3); //Achievement level up
      }
    }

    #endregion Update boats
  }


  /// <summary>
  /// Counts the zone's relics with state above 0 and divides by the zone's relic total minus one. 3
  /// caught out of 11 gives 3 / 10 * 100 = 30.
  /// </summary>
  public static float RelicPercentage(int zone) {
    float _catched = 0;
    float _total = 0;

    foreach (var _inf in idRelics) {
      if (_inf.Value.state.content > 0) {
        if ((int)_inf.Value.zone == zone)
          _catched++;
      }

      if ((int)_inf.Value.zone == zone)
        _total++;
    }

    return (_catched / (_total - 1) * 100);
  }

  /// <summary>
  /// Calls Refresh on every slot of every zone's boat, in zone order.
  /// </summary>
  public static void RefreshSlots() {
    for (int i = 0; i < GeneralStats.zoneMetas.Length; i++) {
      for (int j = 0; j < GeneralStats.zoneMetas[i].boat.slots.Length; j++) {
        GeneralStats.zoneMetas[i].boat.slots[j].Refresh();
      }
    }
  }
  #endregion GLOBAL CHANGES

  #region SPECIALS
  /// <summary>
  /// Never returns less than 1, even when no slots are unlocked.
  /// </summary>
  public static int NPCsMultiplier() {
    return Mathf.Max(1, SlotsUnlocked());
  }

  /// <summary>
  /// Adds up the positive state values of all boats. Boats with a state of 0 or below add nothing.
  /// </summary>
  public static int SlotsUnlocked() {
    int _slots = 0;

    for (int i = 0; i < allBoats.Count; i++) {
      if (allBoats[i].state.content > 0) {
        _slots += allBoats[i].state.content;
      }
    }

    return _slots;
  }

  /// <summary>
  /// Adds the number of unlocked zones to the boat sum. Boat states 2 and 1 with 2 zones unlocked
  /// give 5.
  /// </summary>
  public static int CatSlotsUnlocked() {
    int _slots = 0;

    for (int i = 0; i < allBoats.Count; i++) {
      if (allBoats[i].state.content > 0) {
        _slots += allBoats[i].state.content;
      }
    }

    _slots += GeneralStats.GetZonesUnlocked();

    return _slots;
  }
  #endregion SPECIALS
}
