/*
 * Keeps pre-instantiated popup objects keyed by string and hands them out, so popups are not
 * instantiated each time. At Start, each configured Pool that has a prefab gets a parent object
 * and a queue of inactive PopupInstance wrappers. ReusePopup by tag cycles through its queue in
 * turn. The generic ReusePopup<T> looks for a popup not marked active and grows the queue when
 * none is free. Both switch the UI state to PopUp first. Popups are hidden by deactivation and
 * stay in their queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PopupPool : MonoBehaviour
{
	static PopupPool _instance;
	/// <summary>
	/// Assigned in Awake, so other scripts can reach the pool from their Start onward.
	/// </summary>
	[HideInInspector]
	public static PopupPool Instance;

	public List<Pool> pools;

	private Dictionary<string, Queue<PopupInstance>> popupPoolDictionary = new Dictionary<string, Queue<PopupInstance>>();

	void Awake()
	{
		Instance = this;
	}

    void Start()
	{
		for(int i = 0; i < pools.Count; i++){
			if(pools[i].prefab != null){
				CreatePopupPool(pools[i]);
			}
		}
	}

	/// <summary>
	/// Linear search by tag; returns the position in pools, or -1 when no tag matches.
	/// </summary>
	public int GetPoolIndex(string tag){
		int i = 0;

		foreach (Pool pool in pools) {
			if (pool.tag == tag) {
				return i;
			}
			i++;
		}

		return -1;
	}

	public void CreatePopupPool(Pool pool){
		// Data infos du pool

		string tag = pool.tag;
		GameObject prefab = pool.prefab;
		int size = pool.size;

		// A tag of "-1" keys the queue by the prefab's instance ID instead of the tag.
		string usedTag = (tag == "-1") ? prefab.GetInstanceID().ToString() : tag;

		// A new parent object is created even when the key already has a queue; in that case no
		// instances are added.
		pool.parent = new GameObject(prefab.name + "Pool");

		pool.parent.transform.parent = transform;

		// Mise en place du pool
		if (!popupPoolDictionary.ContainsKey(usedTag)){

			popupPoolDictionary.Add (usedTag, new Queue<PopupInstance> ());

			// Preload du pool
			for(int i = 0; i < size; i++){
                // Each preloaded copy starts inactive because the PopupInstance constructor
                // deactivates it.
                PopupInstance popup = new PopupInstance(Instantiate(prefab));

                popupPoolDictionary[usedTag].Enqueue(popup);

                popup.SetParent(pool.parent.transform);
			}
		}
	}

    public PopupInstance ReusePopup(string tag){
        // Looks up tag + "PopupPool", so the configured pool tag must end with that suffix.
        string poolTag = tag + "PopupPool";

        if(popupPoolDictionary.ContainsKey(poolTag)){
            UIController.instance.ChangeState(UIState.PopUp);
			// Round robin: the front item moves to the back and is shown, e.g. with two instances
			// calls return A, B, A, without checking whether it is still open.
			PopupInstance newPopup = popupPoolDictionary[poolTag].Dequeue();
            popupPoolDictionary[poolTag].Enqueue(newPopup);

            newPopup.Reuse();

            return newPopup;
        }

        return null;
    }

    public T ReusePopup<T>() where T : Popup
    {
        // The key is the type name plus "Pool", e.g. CatPopup gives "CatPopupPool", which must
        // match a Pool.tag.
        string poolTag = typeof(T).ToString() + "Pool";

        if (popupPoolDictionary.ContainsKey(poolTag))
        {
            UIController.instance.ChangeState(UIState.PopUp);

            PopupInstance usedPopup = null;

            foreach (PopupInstance popupInstance in popupPoolDictionary[poolTag])
            {
                // Takes the first instance whose Popup is not marked active.
                if (!popupInstance.popup.active)
                {
                    usedPopup = popupInstance;
                    break;
                }
            }

            // When every instance is in use, a new one is made from the Pool whose tag matches and
            // added to the queue, so the pool grows.
            if (usedPopup == null)
            {
                Pool finalPool = null;
                foreach (Pool pool in pools)
                {
                    if (pool.tag == poolTag)
                    {
                        finalPool = pool;
                        break;
                    }
                }

                PopupInstance popup = new PopupInstance(Instantiate(finalPool.prefab));

                popupPoolDictionary[poolTag].Enqueue(popup);

                popup.SetParent(finalPool.parent.transform);

                usedPopup = popup;
            }

            usedPopup.Reuse();

            // Returns null through as when the object has no T component.
            return usedPopup.popupGO.GetComponent(typeof(T)) as T;
        }

        return null;
    }

    /// <summary>
    /// Only deactivates; the object stays in its queue.
    /// </summary>
    public void DestroyPopup(GameObject popup){
        popup.SetActive(false);
    }


	/// <summary>
	/// Set in the Inspector: tag, prefab and preload count; parent is filled in at run time.
	/// </summary>
	[System.Serializable]
	public class Pool{
		public string tag;

		public GameObject prefab;
		public int size;

        public List<PopupInstance> popups;

		[HideInInspector]
		public GameObject parent;
	}
}

/// <summary>
/// Wraps one pooled object and caches its Popup component, if it has one.
/// </summary>
public class PopupInstance
{
    public GameObject popupGO;
    Transform transform;
    bool hasPopupComponent;
    public Popup popup;
    bool active;

    public PopupInstance(GameObject popupGameObject){
        popupGO = popupGameObject;
        transform = popupGO.transform;
        popupGO.SetActive(false);

        if(popupGO.GetComponent<Popup>()){
            hasPopupComponent = true;
            popup = popupGO.GetComponent<Popup>();
        }

        if(hasPopupComponent) popup.active = false;
    }

    /// <summary>
    /// OnPopupReuse runs before the object is activated, and active is set to true after.
    /// </summary>
    public void Reuse(){
        if(hasPopupComponent) popup.OnPopupReuse();

        popupGO.SetActive(true);

        if(hasPopupComponent) popup.active = true;
    }

    public void SetParent(Transform parentTransform){
        transform.SetParent(parentTransform);
    }

    static Dictionary<string, int> og;

    /// <summary>
    /// Maps a fixed set of tag names to their popup component; an unknown tag gives null.
    /// </summary>
    public Component GetPopupType(string tag){
        switch(tag){
            case "Skin":
                return popupGO.GetComponent<SkinPopup>();
            case "Cat":
                return popupGO.GetComponent<CatPopup>();
            case "SocialCat":
                return popupGO.GetComponent<SocialCatPopup>();
            case "Fished":
                return popupGO.GetComponent<FishingPopup>();
            case "Quit":
                return popupGO.GetComponent<QuitPopUp>();

            case "Relic":
                return popupGO.GetComponent<RelicPopup>();

            case "Season":
                return popupGO.GetComponent<SeasonPopup>();

            case "Rate":
                return popupGO.GetComponent<RatePopup>();

            case "Box":
                return popupGO.GetComponent<BoxPopup>();
            case "Resources":
                return popupGO.GetComponent<ResourcesPopup>();
            case "SpecialEvent":
                return popupGO.GetComponent<SpecialEventPopup>();
            default:
                return null;
        }
    }
}
