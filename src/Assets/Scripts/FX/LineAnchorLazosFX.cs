/*
 * Sits on line point index plus offset and turns to follow the line between its two neighbours, so
 * index can't be the first or last point.
 */
using UnityEngine;

public class LineAnchorLazosFX : MonoBehaviour
{
    public LineRenderer rend;
    public int index;
    public Vector3 offset;

    // Update is called once per frame
    void LateUpdate()
    {
        transform.localPosition = rend.GetPosition(index) + offset;

        Vector3 dir = (rend.GetPosition(index - 1) - rend.GetPosition(index + 1)).normalized;
        transform.right = dir;
        transform.up = new Vector3(dir.y, -dir.x, 0);
    }
}
