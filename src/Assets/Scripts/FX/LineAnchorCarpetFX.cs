/*
 * Pins this object to one line-renderer point plus an offset, and tilts it by how far it moved
 * vertically since the last frame.
 */
using UnityEngine;

public class LineAnchorCarpetFX : MonoBehaviour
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
        // A drop of dispMax per frame maps to angle degrees, and LerpUnclamped lets larger drops
        // tilt further.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0, 0, Mathf.LerpUnclamped(0, angle, Mathf.Abs(disp / dispMax)) * (disp < 0 ? -1f : 1)), Time.deltaTime * 5);

        lastY = transform.position.y;
    }
}
