/*
 * Object pooling types. MegaPool holds a list of pools sized by Initialize. GPool and TPool each
 * keep a list of PoolItem entries; Get hands out the first inactive entry, marking it active, and
 * otherwise creates a fresh object. Only objects already in a pool's list are reused.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belnoren
{
    public static class MegaPool
    {
        private static List<Pool> pools;
        
        public static void Initialize(int _pools = 25)
        {
            pools = new List<Pool>(_pools);
        }
        
        public static void NewGameObjectPool(GameObject go) {}
        public static void NewPool(GameObject go) {}
        public static void NewPool(PoolObject go) {}
    }
    
    public class Pool
    {
        
    }
    
    public class GPool : Pool
    {
        private GameObject mPrefab;
        
        private List<PoolItem<GameObject>> pool;
        
        public GPool(GameObject _prefab, int _expected = 32)
        {
            mPrefab = _prefab;
            pool = new List<PoolItem<GameObject>>(_expected);
        }
        
        /// <summary>
        /// The scan is linear over all entries, so cost grows with pool size. A miss instantiates
        /// the prefab without recording it in the list.
        /// </summary>
        public GameObject Get()
        {
            foreach (PoolItem<GameObject> item in pool)
            {
                if (!item.poolActive)
                {
                    item.poolActive = true;
                    return item.instance;
                }
            }
            
            GameObject go = GameObject.Instantiate(mPrefab) as GameObject;
            
            return go;
        }
    }
    
    public class TPool : Pool
    {
        private GameObject mPrefab;
        
        private List<PoolItem<PoolObject>> pool;
        
        public TPool(int _expected = 32)
        {
            pool = new List<PoolItem<PoolObject>>(_expected);
        }
        
        public TPool(GameObject _prefab, int _expected = 32)
        {
            mPrefab = _prefab;
            pool = new List<PoolItem<PoolObject>>(_expected);
        }
        
        public PoolObject Get()
        {
            foreach (PoolItem<PoolObject> item in pool)
            {
                if (!item.poolActive)
                {
                    item.poolActive = true;
                    return item.instance;
                }
            }
            
            // With a prefab, the result is the instance's PoolObject component, or null if the
            // prefab has none, and it is not recorded.
            if (mPrefab != null)
            {
	            GameObject go = GameObject.Instantiate(mPrefab) as GameObject;
	            
	            PoolObject po = go.GetComponent<PoolObject>();
	            
	            return po; 
            }
            
            // Without a prefab, a plain PoolObject is created and stored as already active, so it
            // is not handed out again until its flag is cleared.
            PoolObject poo = new PoolObject();
            pool.Add(new PoolItem<PoolObject>(poo));
            
            return poo;
        }
    }
    
    internal class PoolItem<T>
    {
        public bool poolActive;
        public T instance;
        
        /// <summary>
        /// Entries default to active because they are created for an object that is being handed
        /// out.
        /// </summary>
        public PoolItem(T _instance, bool _active = true)
        {
            instance = _instance;
            poolActive = _active;
        }
    }
    
    public class PoolObject
    {
        public virtual void OnCreate() {}
        public virtual void OnGet() {}
        public virtual void OnReturn() {}
    }
}
