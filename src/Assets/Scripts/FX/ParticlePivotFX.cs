using UnityEngine;

/// <summary>
/// Runs in edit mode too, so pivot edits show without entering play.
/// </summary>
[ExecuteInEditMode]
public class ParticlePivotFX : MonoBehaviour
{
    public ParticleSystemRenderer rend;
    public float x;
    public float y = 0.5f;

    // Update is called once per frame
    void Update()
    {
        if (rend != null)
            rend.pivot = new Vector3(x, y, 0);
    }
}
