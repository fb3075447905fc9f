/*
 * Tilts this object between -10 and 15 degrees by its height above the water, sampled 0.92 to its
 * right, easing the rotation at 5 × deltaTime.
 */
using UnityEngine;

public class RemoFX : MonoBehaviour
{
    // Update is called once per frame
    void LateUpdate()
    {
        if (GameControl.instance.currentZone != null && GameControl.instance.currentZone.waterheight != null)
        {
            float waterheight = GameControl.instance.currentZone.waterheight.GetHeightAt(transform.position.x + 0.92f);
            // A height of -1.3 or more gives -10 degrees, -2 or less gives 15, and values between
            // are linear.
            float prog = Mathf.InverseLerp(-1.3f, -2f, transform.position.y - waterheight);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, Mathf.Lerp(-10, 15, prog)), Time.deltaTime * 5f);
        }
    }
}
