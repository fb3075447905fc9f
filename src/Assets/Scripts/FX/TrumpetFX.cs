/*
 * Pulses the object's scale along a curve in a one-second loop, mirroring x around 1. Each time
 * the loop crosses its halfway point, it emits one particle 0.33 to the right.
 */
using UnityEngine;

public class TrumpetFX : MonoBehaviour
{
    public float time;
    float maxTime = 1;
    public AnimationCurve curve;

    public ParticleSystem pSystem;

    // Update is called once per frame
    void Update()
    {
        float lastTime = time;
        time = (time + Time.deltaTime) % maxTime;

        float prog = time / maxTime;
        float scale = curve.Evaluate(prog);
        float inverscale = 1f - (scale - 1f);

        // Comparing against the previous time catches the halfway crossing exactly once per loop,
        // even across the wrap.
        if (time / maxTime >= 0.5f && lastTime / maxTime < 0.5f)
        {
            pSystem.transform.position = transform.position + Vector3.right * 0.33f;
            pSystem.Emit(1);
        }

        transform.localScale = new Vector3(inverscale, scale, 1);
    }
}
