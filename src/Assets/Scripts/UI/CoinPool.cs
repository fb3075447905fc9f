/*
 * Recycles flying currency icons with a used list and a free list for each index of coinPrefabs,
 * built in Awake, which must run first. NewCoin takes the last free coin of that type or
 * instantiates one, resets its flight state and parks it. DeactivateCoin only marks and hides a
 * coin; it goes back to the free list when CleanList or RestartPool sweeps.
 */
using System.Collections.Generic;
using UnityEngine;

// Pool of flying currency icons (one prefab per Coin.CoinType) and the tuning of their flight.
public class CoinPool : MonoBehaviour
{
    public static CoinPool instance;

    public GameObject[] coinPrefabs;
    public int maxCoins = 10;
    public float cadence = 0.05f;
    public float speed = 1.5f;
    public float coinScale = 0.5f;
    public AnimationCurve speedChange = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve orthogonalDeviation = AnimationCurve.Linear(0, 0, 1, 0);

    /// <summary>
    /// A coin is placed at this point when taken, before its flight moves it.
    /// </summary>
    static readonly Vector3 parking = new Vector3(30, 30, 0);

    List<Coin>[] used;
    List<Coin>[] free;

    void Awake()
    {
        instance = this;
        used = new List<Coin>[coinPrefabs.Length];
        free = new List<Coin>[coinPrefabs.Length];
        for (int i = 0; i < coinPrefabs.Length; i++)
        {
            used[i] = new List<Coin>();
            free[i] = new List<Coin>();
        }
    }

    public Coin NewCoin(int _coinType, float _randomizer, Vector3 _origin, bool _forceCenter)
    {
        Coin coin;
        // The free list works as a stack: taking from the end means RemoveAt never shifts
        // elements.
        if (free[_coinType].Count > 0)
        {
            coin = free[_coinType][free[_coinType].Count - 1];
            free[_coinType].RemoveAt(free[_coinType].Count - 1);
        }
        else
        {
            coin = new Coin();
            coin.instance = Instantiate(coinPrefabs[_coinType], transform);
        }
        // New and reused coins both go into used; _coinType must be a valid index into
        // coinPrefabs.
        used[_coinType].Add(coin);

        // Only x and y take the camera's position; z stays that of _origin.
        if (_forceCenter)
        {
            Vector3 center = Camera.main.transform.position;
            _origin = new Vector3(center.x, center.y, _origin.z);
        }
        coin.active = true;
        coin.aux = false;
        coin.time = 0;
        coin.randomizer = _randomizer;
        coin.origin = _origin;
        coin.instance.transform.position = parking;
        coin.instance.SetActive(true);
        return coin;
    }

    public void DeactivateCoin(Coin _coin)
    {
        // The coin stays in used until CleanList finds it inactive.
        _coin.active = false;
        _coin.aux = false;
        _coin.instance.SetActive(false);
    }

    // Gives the coins of that type that are no longer active back to the pool.
    public void CleanList(int _coinType)
    {
        // Walking backward keeps indexes valid after RemoveAt.
        for (int i = used[_coinType].Count - 1; i >= 0; i--)
        {
            Coin coin = used[_coinType][i];
            if (!coin.active)
            {
                coin.instance.SetActive(false);
                used[_coinType].RemoveAt(i);
                free[_coinType].Add(coin);
            }
        }
    }

    // When a popup closes: every coin that no animation holds goes back to the pool.
    public void RestartPool()
    {
        for (int t = 0; t < used.Length; t++)
        {
            CleanList(t);
        }
    }
}
