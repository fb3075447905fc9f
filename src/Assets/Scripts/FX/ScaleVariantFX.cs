/*
 * Drifts the object's scale between random targets along the transition curve, each leg lasting
 * changes to 2 × changes seconds. Targets are 0..1 fractions mapped onto min..max. With gelatina
 * set, y and z take the mirrored value, so the object stretches one way while squashing the other.
 */
using UnityEngine;

public class ScaleVariantFX : MonoBehaviour
{
    public AnimationCurve transition;
    float time;
    float maxTime;
    Vector3 initScale;
    bool init;
    public float min = 0.9f;
    public float max = 1.1f;
    public float changes = 1f;
    public bool gelatina = true;

    /// <summary>
    /// On the first Update the leg starts from 0.5, since prevScale is overwritten before it is
    /// used.
    /// </summary>
    float targetScale = 0.5f;
    float prevScale = 1f;

    // Update is called once per frame
    void Update()
    {
        if (!init)
        {
            init = true;
            // Captured on the first Update, so every later scale is relative to the original.
            initScale = transform.localScale;
        }

        time -= Time.deltaTime;
        if (time <= 0)
        {
            time = UnityEngine.Random.Range(changes, changes * 2);
            maxTime = time;
            prevScale = targetScale;
            targetScale = UnityEngine.Random.value;
        }

        float prog = 1 - time / maxTime;
        float scale = Mathf.Lerp(Mathf.Lerp(min, max, prevScale), Mathf.Lerp(min, max, targetScale), transition.Evaluate(prog));
        if (!gelatina)
        {
            transform.localScale = (initScale) * scale;
        }
        else
        {
            // Maps the fraction onto max..min instead. With min 0.9, max 1.1 and fraction 0.25, x
            // gets 0.95 while y and z get 1.05.
            float scale2 = Mathf.Lerp(Mathf.Lerp(max, min, prevScale), Mathf.Lerp(max, min, targetScale), transition.Evaluate(prog));
            transform.localScale = new Vector3(initScale.x * scale, initScale.y * scale2, initScale.z * scale2);
        }
    }
}
