/*
 * Makes the lantern sprites bob on the current zone's water surface and lays the petal line along
 * that surface. Both are hidden while the UI is in its animation state. Start records each
 * lantern's offset from the water once. Each LateUpdate adds the water height at the lantern back
 * onto that offset and rebuilds the 30 petal points from the water under each point.
 */
using UnityEngine;

public class JaponesLinternaFX : MonoBehaviour
{
    public SpriteRenderer[] linternas;
    /// <summary>
    /// Each lantern's local y offset from the water, filled once in Start; its length matches
    /// linternas.
    /// </summary>
    float[] linternasPosition;

    public LineRenderer petals;

    // Start is called before the first frame update
    void Start()
    {
        if (linternasPosition == null)
        {
            linternasPosition = new float[linternas.Length];
            for (int i = 0; i < linternas.Length; i++)
            {
                // The offset subtracts the water height under this object's x, not the lantern's
                // own x.
                linternasPosition[i] = linternas[i].transform.localPosition.y - GameControl.instance.currentZone.waterheight.GetHeightAt(transform.position.x);
            }
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        bool enabled = UIController.uiState != UIState.Animation;
        for (int i = 0; i < linternas.Length; i++)
        {
            if (linternas[i].enabled != enabled)
            {
                linternas[i].enabled = enabled;
            }

            if (GameControl.instance.currentZone != null && GameControl.instance.currentZone.waterheight != null)
            {
                // Keeps the lantern's x and its stored offset, and sets z to 0.
                linternas[i].transform.localPosition = new Vector3(linternas[i].transform.localPosition.x, linternasPosition[i] + GameControl.instance.currentZone.waterheight.GetHeightAt(linternas[i].transform.localPosition.x), 0);
            }
        }

        if (petals != null)
        {
            if (petals.enabled != enabled)
            {
                petals.enabled = enabled;
            }

            int positions = 30;
            if (petals.positionCount != positions)
            {
                petals.positionCount = positions;
            }

            for (int i = 0; i < positions; i++)
            {
                // Points are spaced 5.39/30 apart in local x, so the line runs from 0 to about
                // 5.21.
                Vector3 point = new Vector3(5.39f / positions * i, 0);
                Vector3 worldpoint = petals.transform.localToWorldMatrix.MultiplyPoint(point);
                // The height is looked up at the point's world x but subtracted in local space, so
                // each point sits at the negated water height.
                point.y -= GameControl.instance.currentZone.waterheight.GetHeightAt(worldpoint.x);
                petals.SetPosition(i, point);
            }
        }
    }
}
