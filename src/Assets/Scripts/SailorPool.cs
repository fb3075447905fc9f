/*
 * Pools instantiated Cat and Skin objects per meta entry so callers can borrow and return them
 * without loading prefabs again. Initialize must run first: it creates one handler for each cat
 * and skin meta in GeneralStats, along with the dictionaries every other method reads. Update,
 * called each frame, starts asynchronous Resources loads for all handlers and records when they
 * have all finished. The Get methods fall back to synchronous instantiation when no pooled object
 * is ready. Each handler keeps its objects with a borrowed flag; Return resets an object, parks it
 * off-screen under the shared container and marks it free. Mannequins form a separate pool built
 * from one prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



public static class SailorPool
{

  /// <summary>
  /// Keyed by meta; a meta that was not in GeneralStats.idCats at Initialize has no entry, so
  /// indexing it throws KeyNotFoundException.
  /// </summary>
  static Dictionary<CatMeta, CatAsyncHandler> instaCats = null;

  static Dictionary<SkinMeta, SkinAsyncHandler> instaSkins;

  static bool finishedPreloadCats = false;
  static bool finishedPreloadSkins = false;


  public static Transform container;

  /// <summary>
  /// Mannequins keyed by their Cat, with an active flag marking the ones on loan.
  /// </summary>
  static Dictionary<Cat, ManiquiHandler> maniquis;
  static GameObject maniquiPrefab;

  public static void Initialize(Transform _container, GameObject _maniqui)
  {
    container = _container;
    maniquiPrefab = _maniqui;
    instaCats = new Dictionary<CatMeta, CatAsyncHandler>();
    instaSkins = new Dictionary<SkinMeta, SkinAsyncHandler>();
    maniquis = new Dictionary<Cat, ManiquiHandler>();
    foreach (KeyValuePair<int, CatMeta> c in GeneralStats.idCats)
    {

      instaCats.Add(c.Value, new CatAsyncHandler(c.Value));

    }
    foreach (KeyValuePair<int, SkinMeta> s in GeneralStats.idSkins)
    {

      instaSkins.Add(s.Value, new SkinAsyncHandler(s.Value));

    }
  }

  public static Cat GetCat(CatMeta _cat)
  {
      // No loaded check here: CatAsyncHandler.GetCat creates a cat synchronously when none is
      // free.
      CatAsyncHandler handler = instaCats[_cat];
      Cat newCat = handler.GetCat();
      return newCat;

  }

  public static Cat GetManiqui()
  {
    ManiquiHandler handler = null;
    // Takes the first inactive mannequin in dictionary order; the loop keeps going, but the null
    // check stops later matches from replacing it.
    foreach (KeyValuePair<Cat, ManiquiHandler> _cat in maniquis)
    {
      if (handler == null && _cat.Value.active == false)
      {
        handler = _cat.Value;
      }
    }

    // When every mannequin is on loan or none exist yet, another is instantiated under container,
    // so this pool grows with demand and never shrinks.
    if (handler == null)
    {
      handler = new ManiquiHandler();
      handler.cat = UnityEngine.Object.Instantiate(maniquiPrefab, container).GetComponent<Cat>();
      maniquis.Add(handler.cat, handler);
    }
    handler.active = true;

    return handler.cat;
  }

  public static Skin GetSkin(SkinMeta _skin)
  {
      SkinAsyncHandler handler = instaSkins[_skin];

      // A skin whose async load has not completed gets one instance made synchronously; marking
      // the handler loaded also makes the pending async callback skip creating its own instance.
      if (handler.loaded == false)
      {
          handler.InstantPreload();
      }
      Skin newSkin = handler.GetSkin();

      return newSkin;

  }

  public static void ReturnSailor(Cat _cat, Skin _skin)
  {
    if(_cat != null)
    {
        ReturnCat(_cat);
    }

    if(_skin != null)
    {
        ReturnSkin(_skin);
    }

  }

  public static void ReturnCat(Cat _cat)
  {

    // Any worn skin goes back first, then the cat drops its reference and resets its parts and
    // expression.
    if (_cat.skin != null)
    {
        ReturnSkin(_cat.skin);
    }
    _cat.skin = null;
    _cat.SetupCatPartsVisibility();
    _cat.CleanExpression();

    // Mannequins return to their own pool and are disabled; other cats go back to the handler for
    // their meta.
    if (_cat.isManiqui)
    {
      maniquis[_cat].active = false;
      _cat.enabled = false;
      _cat.transform.SetParent(container);
      _cat.transform.position = new Vector3(20,20,0);
      _cat.transform.localScale = Vector3.one;
      _cat.TintColor(Color.white);
      _cat.GreyScale(false);

    }else if (_cat != null)
    {

        CatAsyncHandler handler = instaCats[_cat.meta];

        handler.Return(_cat);

    }


  }

  public static void ReturnSkin(Skin _skin)
  {

      if (_skin != null)
      {
        SkinAsyncHandler handler = instaSkins[_skin.meta];

        handler.Return(_skin);

      }



  }


  public static void Update()
  {
    // On the first pass every unloaded handler starts loading; while any handler is still loading
    // the method returns, which also skips the skins block below.
    if (!finishedPreloadCats)
    {
      bool tmp = false;
      foreach (KeyValuePair<CatMeta, CatAsyncHandler> c in instaCats)
      {
        if (c.Value.loading)
        {
          return;
        }
        if (!c.Value.loaded && !c.Value.loading)
        {
          c.Value.CommencePreload();
          tmp = true;
        }
      }
      // A pass with nothing to start and nothing loading means every handler is loaded, so this
      // block is skipped from then on.
      if (!tmp)
      {
        finishedPreloadCats = true;
      }
    }

    if (!finishedPreloadSkins)
    {
      bool tmp = false;
      foreach (KeyValuePair<SkinMeta, SkinAsyncHandler> s in instaSkins)
      {
        if (s.Value.loading)
        {
          return;
        }
        if (!s.Value.loaded && !s.Value.loading)
        {
          s.Value.CommencePreload();
          tmp = true;
        }
      }


      if (!tmp)
      {
        finishedPreloadSkins = true;
      }
    }
  }


}



/// <summary>
/// Loan state of one mannequin: its Cat and whether it is in use.
/// </summary>
internal class ManiquiHandler
{

   public Cat cat;
   public bool active;
}




/// <summary>
/// Pool for one cat meta; cats maps each instance to true while borrowed and false while free.
/// </summary>
internal class CatAsyncHandler
{
  public bool loading = false;
  public bool loaded = false;
  public Dictionary<Cat, bool> cats;
  CatMeta meta;

  ResourceRequest r;

public CatAsyncHandler(CatMeta _meta)
  {
    meta = _meta;
    cats = new Dictionary<Cat, bool>(4);



  }

  public void CommencePreload()
  {
    loading = true;
     r = Resources.LoadAsync("Cats/" + meta.name, typeof(GameObject));
    r.completed += a =>
    {
      // If InstantPreload already ran, the loaded asset is not instantiated; loading is cleared in
      // both cases.
      if (loaded == false)
      {
        loaded = true;
        Cat newCat = (UnityEngine.Object.Instantiate(r.asset, SailorPool.container) as GameObject).GetComponent<Cat>();
        newCat.freezeAnims = true;
        newCat.meta = meta;
        cats.Add(newCat, false);

        Return(newCat);
      }

      loading = false;
    };


  }

  public Cat InstantPreload()
  {

    loaded = true;
    loading = false;


    Cat newCat = GameControl.instance.InstantiateCat(meta);
    newCat.freezeAnims = true;
    newCat.meta = meta;
    newCat.transform.SetParent(SailorPool.container);

    cats.Add(newCat, false);
    Return(newCat);

    return newCat;
  }

  /// <summary>
  /// Undoes what a borrower may have changed, such as parent, scale, tint, layer, sink level and
  /// expression, so the next GetCat gets a neutral cat.
  /// </summary>
  public void Return(Cat _cat)
  {
    _cat.transform.SetParent(SailorPool.container);
    _cat.transform.localScale = Vector3.one;

    _cat.transform.position = new Vector3(20, 20, 0);
    _cat.TintColor(Color.white);
    _cat.GreyScale(false);
    _cat.SetupInteractionWithMask(false);
    _cat.SetupLayer("Default");
    _cat.SunkLevel(10);
    _cat.transform.rotation = Quaternion.identity;
    _cat.CleanExpression();
    cats[_cat] = false;
  }

  public Cat GetCat()
  {
    // Marks and returns the first free cat; returning right after the write means the enumeration
    // does not continue over the changed dictionary.
    foreach (KeyValuePair<Cat, bool> _cat in cats)
    {
      if (_cat.Value == false)
      {
        cats[_cat.Key] = true;
        _cat.Key.CleanExpression();
        return _cat.Key;
      }
    }

    // No free cat: one is created synchronously, which adds it as free, and it is then flagged as
    // borrowed.
    Cat newCat = InstantPreload();
    cats[newCat] = true;
    newCat.CleanExpression();
    return newCat;
  }

}








/// <summary>
/// Pools skins the same way CatAsyncHandler pools cats, loading from Skins/ instead of Cats/; skins
/// are also folded on return and have no expression to clear.
/// </summary>
internal class SkinAsyncHandler
{
  public bool loading = false;
  public bool loaded = false;
  public Dictionary<Skin, bool> skins;
  SkinMeta meta;

  ResourceRequest r;

  public SkinAsyncHandler(SkinMeta _meta)
  {
    meta = _meta;
    skins = new Dictionary<Skin, bool>(4);



  }

  public void CommencePreload()
  {
    loading = true;
    r = Resources.LoadAsync("Skins/" + meta.name, typeof(GameObject));
    r.completed += a =>
    {
      if (loaded == false)
      {
        loaded = true;
        Skin newSkin = (UnityEngine.Object.Instantiate(r.asset, SailorPool.container) as GameObject).GetComponent<Skin>();
        newSkin.meta = meta;
        skins.Add(newSkin, false);

        Return(newSkin);
      }

      loading = false;
    };


  }

  public Skin InstantPreload()
  {

    loaded = true;
    loading = false;



    Skin newSkin = GameControl.instance.InstantiateSkin(meta);
    newSkin.meta = meta;

    newSkin.transform.SetParent(SailorPool.container);

    skins.Add(newSkin, false);
    Return(newSkin);

    return newSkin;
  }

  public void Return(Skin _skin)
  {
    _skin.Fold();
    _skin.transform.SetParent(SailorPool.container);
    _skin.transform.position = new Vector3(20, 20, 0);
    _skin.transform.localScale = Vector3.one;
    _skin.TintColor(Color.white);
    _skin.GreyScale(false);
    _skin.SetupInteractionWithMask(false);
    _skin.SunkLevel(10);
    _skin.SetupLayer("Default");
    _skin.transform.rotation = Quaternion.identity;
    skins[_skin] = false;
  }

  public Skin GetSkin()
  {
    foreach (KeyValuePair<Skin, bool> _skin in skins)
    {
      if (_skin.Value == false)
      {
        skins[_skin.Key] = true;
        return _skin.Key;
      }
    }

    Skin newSkin = InstantPreload();
    skins[newSkin] = true;
    return newSkin;
  }

}
