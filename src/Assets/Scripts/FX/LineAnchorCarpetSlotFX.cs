/*
 * Pins this object to one line-renderer point plus an offset, and turns its right axis along the
 * line from point index+1 toward point index-1.
 */
using UnityEngine;

public class LineAnchorCarpetSlotFX : MonoBehaviour
{
    public LineRenderer rend;
    public int index;
    public Vector3 offset;
    private float lastY;

    public float angle = 10;
    public float dispMax = 0.1f;

    // Update is called once per frame
    void LateUpdate()
    {
        transform.localPosition = rend.GetPosition(index) + offset;

        float disp = lastY - transform.position.y;

        // Needs index between 1 and positionCount-2 so that both neighbours exist.
        Vector3 dir = (rend.GetPosition(index - 1) - rend.GetPosition(index + 1)).normalized;
        transform.right = dir;
        transform.up = new Vector3(dir.y, -dir.x, 0);

        lastY = transform.position.y;
    }
}
