/*
 * Flickers a flame by stretching y and squashing x by the same amount. Its targets alternate
 * between just below and just above 1 every 0.1 to 0.25 seconds.
 */
using UnityEngine;

public class SmallFlameFX : MonoBehaviour
{
    float time;
    float maxTime = 1;
    float target = 1;
    float prevTarget = 1;
    float current = 1;

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time >= maxTime)
        {
            maxTime = UnityEngine.Random.Range(0.1f, 0.25f);
            time = 0;
            prevTarget = target;
            target = target >= 1f ? UnityEngine.Random.Range(0.95f, 1f) : UnityEngine.Random.Range(1f, 1.05f);
        }

        float prog = time / maxTime;
        float scale = Mathf.Lerp(prevTarget, target, prog);
        // Mirrors y around 1, so a y scale of 1.03 gives an x scale of 0.97.
        float inverscale = 1f - (scale - 1f);
        transform.localScale = new Vector3(inverscale, scale, 1);
    }
}
