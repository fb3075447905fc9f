using UnityEngine;

public class SteampunkFloatFX : MonoBehaviour
{
    float orig;
    bool inited;
    public Transform shadow;

    // Start is called before the first frame update
    void Start()
    {
        if (!inited)
        {
            inited = true;
            orig = transform.localPosition.y;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Bobs ±0.2 around the start height with a period of about 15.7 s; the shadow narrows as
        // it rises.
        transform.localPosition = new Vector3(transform.localPosition.x, orig + Mathf.Sin(Time.timeSinceLevelLoad * 0.4f) * 0.2f, 0);
        shadow.localScale = new Vector3(1f - Mathf.Sin(Time.timeSinceLevelLoad * 0.4f) * 0.1f, 1f, 1f);
    }
}
