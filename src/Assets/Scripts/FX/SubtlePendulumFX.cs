using UnityEngine;

public class SubtlePendulumFX : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Swings between -1° and 1° with a period of about 2.1 s.
        float prog = (Mathf.Sin(Time.timeSinceLevelLoad * 3) + 1) * 0.5f;
        float val = Mathf.Lerp(-1, 1, prog);

        transform.localRotation = Quaternion.Euler(0, 0, val);
    }
}
