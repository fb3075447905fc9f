/*
 * Waves a 20-point line as a small sine ripple with amplitude 0.01, its points running from x -0.5
 * to 0.45.
 */
using UnityEngine;

public class RelicShadowFX : MonoBehaviour
{
    public LineRenderer ropeRend;

    private bool inited = false;

    float time;

    void Init()
    {
        ropeRend.positionCount = 20;
    }

    // Update is called once per frame
    void Update()
    {
        if (!inited)
        {
            Init();
            inited = true;
        }

        time += Time.deltaTime * 3;

        for (int i = 0; i < ropeRend.positionCount; i++)
        {
            float prog = (float)i / (float)ropeRend.positionCount;
            // Each point is one radian further back in phase, so about six points make one full
            // wave.
            ropeRend.SetPosition(i, new Vector3(prog * 1 - 0.5f, Mathf.Sin(time + i * -1f) * 0.01f, 0));
        }
    }
}
