using UnityEngine;

// Mapa de alturas del agua, cuadrado (width x width) y repetible: suma de ondas que avanzan con el tiempo
public class HeightmapProcessorFX : MonoBehaviour
{
    public static HeightmapProcessorFX instance;

    public int width = 64;
    public int waves = 2; // ondas enteras por lado, para que el mapa se repita sin cortes
    public float speed = 1.5f;

    void Awake()
    {
        instance = this;
    }

    public float Get(int _x, int _y, bool _transposed)
    {
        if (_transposed) { int t = _x; _x = _y; _y = t; }
        float k = Mathf.PI * 2f * waves / width;
        float time = Time.timeSinceLevelLoad * speed;
        return (Mathf.Sin(_x * k + time) + Mathf.Sin(_y * k + time * 0.7f)) * 0.5f;
    }

    public float GetSimple(int _x)
    {
        return Get(_x, 0, false);
    }
}
