using UnityEngine;

public class LineRendSetFX : MonoBehaviour
{
    public LineRenderer lr;
    public Transform tr1, tr2;

    // Update is called once per frame
    void LateUpdate()
    {
        // Needs at least two positions; LateUpdate picks up the transforms' final positions.
        lr.SetPosition(0, tr1.position);
        lr.SetPosition(1, tr2.position);
    }
}
