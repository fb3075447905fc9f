/*
 * Each frame, pulses the scale of up to three optional objects. The two button pulses depend on
 * flags read from BottleSlots and UIController, and the third object always pulses.
 */
using UnityEngine;

public class Breather : MonoBehaviour
{
    public GameObject UpgradeNowButtonGO;
    public GameObject OpenBottleNowButtonGO;
    public GameObject MustBreatheGO;

    // Update is called once per frame
    void Update()
    {
        if (OpenBottleNowButtonGO != null)
        {
            Breathe(OpenBottleNowButtonGO, BottleSlots.instance.openNowButtonShouldBreathe, 0.27f, 0.31f, 0.29f);
        }

        if (UpgradeNowButtonGO != null)
        {
            Breathe(UpgradeNowButtonGO, UIController.instance.upgradeNowButtonShouldBreathe, 0.27f, 0.31f, 0.29f);
        }

        if (MustBreatheGO != null)
        {
            Breathe(MustBreatheGO, true, 0.99f, 1.01f, 1);
        }
    }

    void Breathe(GameObject go, bool rule, float minScale, float maxScale, float normalScale)
    {
        // PingPong(time × 2, 1) rises from 0 to 1 over 0.5 s and falls back, a one-second cycle.
        // At 0.25 s it returns 0.5, so a button's scale is the midpoint 0.29. When rule is false,
        // the object holds normalScale instead.
        go.transform.localScale = rule ? Vector3.one * Mathf.Lerp(minScale, maxScale, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : Vector3.one * normalScale;
    }
}
