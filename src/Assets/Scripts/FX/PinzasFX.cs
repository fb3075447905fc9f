/*
 * Snaps two pincers open and shut at random intervals, each cycle lasting 0.4 to 2 seconds. The
 * first 0.2 seconds open them to ±24 degrees, the next 0.2 close them, and the rest of the cycle
 * holds them at rest.
 */
using UnityEngine;

public class PinzasFX : MonoBehaviour
{
    float time;
    /// <summary>
    /// Starts at 0 so the first Update draws a cycle length.
    /// </summary>
    float maxTime = 0;
    const float animTime = 0.2f;
    const float angle = 24;
    public Transform p1, p2;

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time >= maxTime)
        {
            // Even the shortest cycle of 0.4 seconds fits the full open and close.
            maxTime = UnityEngine.Random.Range(0.4f, 2f);
            time = 0;
        }
        if (time < animTime)
        {
            float prog = time / animTime;
            p1.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, angle, prog));
            p2.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, -angle, prog));
        }
        else if (time < animTime * 2f)
        {
            // prog runs from 1 down to 0, so the closing mirrors the opening.
            float prog = 1f - ((time - animTime) / animTime);
            p1.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, angle, prog));
            p2.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, -angle, prog));
        }
        else
        {
            p1.localRotation = Quaternion.identity;
            p2.localRotation = Quaternion.identity;
        }
    }
}
