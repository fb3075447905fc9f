/*
 * Pools box-cat visuals so slots reuse GameObjects instead of creating new ones each time. Each
 * BoxCatInstance pairs a holder GameObject, parked at (30, 30) under the pool, with a BoxFX child
 * instantiated from prefab, scaled by baseScale and raised 0.56, plus one MaterialPropertyBlock
 * per renderer. GetBox hands out the first entry that is free or has lost its holder, rebuilding
 * the holder if needed, and otherwise appends a new entry. ReturnBox marks the entry free and
 * parks it back under the pool. Every box GetBox returns has its "_Line" value set to -20 through
 * SetSunken.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxCatPool : MonoBehaviour
{
    /// <summary>
    /// Overwritten unconditionally in Awake, so the last pool to wake wins.
    /// </summary>
    public static BoxCatPool instance;
    public GameObject prefab;
    public float baseScale;
    /// <summary>
    /// May arrive already filled with entries from the inspector; Awake fills in any visuals they
    /// lack.
    /// </summary>
    public List<BoxCatInstance> pool;

    /// <summary>
    /// Marks every entry free, builds missing holders, and recovers a lost controller.
    /// GetComponentInChildren(true) also searches inactive children.
    /// </summary>
    void Awake()
    {
        instance = this;
        if(pool == null)
        {
            pool = new List<BoxCatInstance>();
        }

        // Inside this loop, instance is the pool entry and shadows the static field.
        foreach(var instance in pool)
        {
            instance.active = false;
            if(instance.instance == null){
                BoxFX fx = GameObject.Instantiate(prefab).GetComponent<BoxFX>();
                GameObject boxCatInstance = new GameObject();
                boxCatInstance.transform.SetParent(transform);
                boxCatInstance.transform.position = new Vector3(30f, 30f, 0f);
                boxCatInstance.transform.localScale = Vector3.one;
                fx.transform.SetParent(boxCatInstance.transform);
                fx.transform.localScale = Vector3.one * baseScale;
                fx.transform.localPosition = Vector3.zero;
                fx.transform.localPosition = new Vector3(0f, 0.56f, 0f);
                instance.controller = fx;
                instance.instance = boxCatInstance;
                // One block per renderer, seeded from the renderer's current block so that
                // SetSunken changes only "_Line".
                instance.controller.materialProperties = new MaterialPropertyBlock[instance.controller.renderers.Length];
                for(int i=0; i < instance.controller.materialProperties.Length; i++) {
                    instance.controller.materialProperties[i] = new MaterialPropertyBlock();
                    instance.controller.renderers[i].GetPropertyBlock(instance.controller.materialProperties[i]);
                }
                instance.SetSunken(-20f);
            }
            // The holder exists but the BoxFX reference was lost, so it is found again under the
            // holder.
            if(instance.controller == null){
                instance.controller = instance.instance.GetComponentInChildren<BoxFX>(true);
            }
        }
    }

    /// <summary>
    /// No loop branch sets active, so a picked entry is flagged active below, after its "_Line" is
    /// reset to -20.
    /// </summary>
    public BoxCatInstance GetBox(){
        BoxCatInstance boxCat = null;

        foreach(var instance in pool){
            if(!instance.active){
                if(instance.instance == null){
                    BoxFX fx = GameObject.Instantiate(prefab).GetComponent<BoxFX>();
                    GameObject boxCatInstance = new GameObject();
                    boxCatInstance.transform.SetParent(transform);
                    boxCatInstance.transform.position = new Vector3(30f, 30f, 0f);
                    boxCatInstance.transform.localScale = Vector3.one;
                    fx.transform.SetParent(boxCatInstance.transform);
                    fx.transform.localScale = Vector3.one * baseScale;
                    fx.transform.localPosition = Vector3.zero;
                    fx.transform.localPosition = new Vector3(0f, 0.56f, 0f);
                    instance.controller = fx;
                    instance.instance = boxCatInstance;
                    instance.controller.materialProperties = new MaterialPropertyBlock[instance.controller.renderers.Length];
                    for(int i=0; i < instance.controller.materialProperties.Length; i++) {
                        instance.controller.materialProperties[i] = new MaterialPropertyBlock();
                        instance.controller.renderers[i].GetPropertyBlock(instance.controller.materialProperties[i]);
                    }
                    instance.SetSunken(-20f);
                }
                if(instance.controller == null){
                    instance.controller = instance.instance.GetComponentInChildren<BoxFX>(true);
                }
                boxCat = instance;
                break;
            }else if(instance.instance == null){
                BoxFX fx = GameObject.Instantiate(prefab).GetComponent<BoxFX>();
                GameObject boxCatInstance = new GameObject();
                boxCatInstance.transform.SetParent(transform);
                boxCatInstance.transform.position = new Vector3(30f, 30f, 0f);
                boxCatInstance.transform.localScale = Vector3.one;
                fx.transform.SetParent(boxCatInstance.transform);
                fx.transform.localScale = Vector3.one * baseScale;
                fx.transform.localPosition = Vector3.zero;
                fx.transform.localPosition = new Vector3(0f, 0.56f, 0f);
                instance.controller = fx;
                instance.instance = boxCatInstance;
                instance.controller.materialProperties = new MaterialPropertyBlock[instance.controller.renderers.Length];
                for(int i=0; i < instance.controller.materialProperties.Length; i++) {
                    instance.controller.materialProperties[i] = new MaterialPropertyBlock();
                    instance.controller.renderers[i].GetPropertyBlock(instance.controller.materialProperties[i]);
                }
                instance.SetSunken(-20f);
                if(instance.controller == null){
                    instance.controller = instance.instance.GetComponentInChildren<BoxFX>(true);
                }
                boxCat = instance;
                break;
            }
        }

        if(boxCat != null){
            boxCat.SetSunken(-20f);
            boxCat.active = true;
            return boxCat;
        }

        // Nothing was free, so the pool grows by one; there is no upper bound.
        boxCat = new BoxCatInstance();

        BoxFX fx2 = GameObject.Instantiate(prefab).GetComponent<BoxFX>();
        GameObject boxCatInstance2 = new GameObject();
        boxCatInstance2.transform.SetParent(transform);
        boxCatInstance2.transform.position = new Vector3(30f, 30f, 0f);
        boxCatInstance2.transform.localScale = Vector3.one;
        fx2.transform.SetParent(boxCatInstance2.transform);
        fx2.transform.localScale = Vector3.one * baseScale;
        fx2.transform.localPosition = Vector3.zero;
        fx2.transform.localPosition = new Vector3(0f, 0.56f, 0f);
        boxCat.controller = fx2;
        boxCat.instance = boxCatInstance2;
        boxCat.controller.materialProperties = new MaterialPropertyBlock[boxCat.controller.renderers.Length];
        for(int i=0; i < boxCat.controller.materialProperties.Length; i++) {
            boxCat.controller.materialProperties[i] = new MaterialPropertyBlock();
            boxCat.controller.renderers[i].GetPropertyBlock(boxCat.controller.materialProperties[i]);
        }
        boxCat.SetSunken(-20f);

        boxCat.active = true;
        pool.Add(boxCat);

        return boxCat;
    }

    /// <summary>
    /// Rebuilds a destroyed holder so the entry stays usable, then re-parents and parks it, undoing
    /// any parent set while the box was out.
    /// </summary>
    internal void ReturnBox(BoxCatInstance boxCat)
    {
        if(boxCat.instance == null){
          BoxFX fx2 = GameObject.Instantiate(prefab).GetComponent<BoxFX>();
          GameObject boxCatInstance2 = new GameObject();
          boxCatInstance2.transform.SetParent(transform);
          boxCatInstance2.transform.position = new Vector3(30f, 30f, 0f);
          boxCatInstance2.transform.localScale = Vector3.one;
          fx2.transform.SetParent(boxCatInstance2.transform);
          fx2.transform.localScale = Vector3.one * baseScale;
          fx2.transform.localPosition = Vector3.zero;
          fx2.transform.localPosition = new Vector3(0f, 0.56f, 0f);
          boxCat.controller = fx2;
          boxCat.instance = boxCatInstance2;
          boxCat.controller.materialProperties = new MaterialPropertyBlock[boxCat.controller.renderers.Length];
          for(int i=0; i < boxCat.controller.materialProperties.Length; i++) {
              boxCat.controller.materialProperties[i] = new MaterialPropertyBlock();
              boxCat.controller.renderers[i].GetPropertyBlock(boxCat.controller.materialProperties[i]);
          }
          boxCat.SetSunken(-20f);
        }

        if(boxCat.controller == null){
            boxCat.controller = boxCat.instance.GetComponentInChildren<BoxFX>(true);
        }

        boxCat.active = false;
        boxCat.instance.transform.position = new Vector3(30f, 30f, 0f);
        boxCat.instance.transform.SetParent(transform);
    }
}

/// <summary>
/// Plain data holder; its active flag is set and cleared only by BoxCatPool.
/// </summary>
public class BoxCatInstance
{
    public bool active;
    public GameObject instance;
    public BoxFX controller;

    /// <summary>
    /// Writes _level into each block and pushes it to the matching renderer. materialProperties
    /// must already be built, which the pool does before each of its calls.
    /// </summary>
    public void SetSunken(float _level)
    {
        for(int i=0; i < controller.materialProperties.Length; i++) {
            controller.materialProperties[i].SetFloat("_Line", _level);
            controller.renderers[i].SetPropertyBlock(controller.materialProperties[i]);
        }

    }
}
