/*
 * Animates a 30-point line as a travelling sine wave whose speed and amplitude drift toward random
 * targets. Two countdowns each pick a new target every 0.1 to 2 seconds, and each frame the
 * current values ease toward those targets before the points are rewritten.
 */
using UnityEngine;

public class MagicCarpetFX : MonoBehaviour
{
    public LineRenderer ropeRend;

    private bool inited = false;

    float targetVel;
    float currentVel = 1;
    float velTime;
    float targetForce;
    float currentForce = 0.03f;
    float forceTime;
    float time;

    void Init()
    {
        ropeRend.positionCount = 30;
    }

    // Update is called once per frame
    void Update()
    {
        // The point count is set on the first Update, not in Start.
        if (!inited)
        {
            Init();
            inited = true;
        }

        velTime -= Time.deltaTime;
        if (velTime <= 0)
        {
            velTime = UnityEngine.Random.Range(0.1f, 2f);
            targetVel = UnityEngine.Random.Range(0.5f, 2f);
        }
        currentVel = Mathf.Lerp(currentVel, targetVel, Time.deltaTime);

        forceTime -= Time.deltaTime;
        if (forceTime <= 0)
        {
            forceTime = UnityEngine.Random.Range(0.1f, 2f);
            targetForce = UnityEngine.Random.Range(0.03f, 0.06f);
        }
        currentForce = Mathf.Lerp(currentForce, targetForce, Time.deltaTime);


        // time advances at 3 × currentVel per second, so currentVel sets the wave speed.
        time += Time.deltaTime * 3 * currentVel;

        for (int i = 0; i < ropeRend.positionCount; i++)
        {
            float prog = (float)i / (float)ropeRend.positionCount;
            // x runs from 0 to about 4.83, since prog stops at 29/30. The -0.1 phase step per
            // point makes the wave travel along the line.
            ropeRend.SetPosition(i, new Vector3(prog * 5, Mathf.Sin(time + i * -0.1f) * currentForce, 0));
        }
    }
}
