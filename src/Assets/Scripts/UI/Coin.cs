using UnityEngine;

// One flying currency icon of CoinPool; CoinsController flies it from origin to its HUD counter.
public class Coin
{
    public enum CoinType { shell = 0, coin = 1, wood = 2 }

    public GameObject instance;
    public bool active;      // taken from the pool
    public bool aux;         // flying now
    public Vector3 origin;
    public float time;       // flight progress, 0..1
    public float randomizer; // side of the arc, -1..1
}
