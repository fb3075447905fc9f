/*
 * Places the float every frame: LateUpdate eases it toward targetBuoyHeight, adding a bob while it
 * is in water and jerking dips while it is bitten, then stretches the line from anchorTr to it.
 * SetInWater, Bitten and HaltBitten only set the flags LateUpdate reads, and showBuoy is static,
 * so it applies to every instance.
 */
using UnityEngine;

// Flotador de la caña y su sedal: flota a targetBuoyHeight, cabecea en el agua y se hunde a tirones cuando pican
public class BoyaFX : MonoBehaviour
{
    public static BoyaFX instance;
    public static bool showBuoy = true;

    public Transform anchorTr;
    public Transform normalAnchorTr;
    public Transform brokenAnchorTr;
    public SpriteRenderer buoyRenderer;
    public LineRenderer line;

    public float targetBuoyHeight = 0.2f;
    public float bobHeight = 0.02f;
    public float biteDepth = 0.08f;

    bool inWater;
    bool bitten;

    void Awake()
    {
        instance = this;
    }

    public void SetInWater(bool _inWater)
    {
        inWater = _inWater;
    }

    public void Bitten()
    {
        bitten = true;
    }

    public void HaltBitten()
    {
        bitten = false;
    }

    void LateUpdate()
    {
        float y = targetBuoyHeight;
        if (inWater)
        {
            y += Mathf.Sin(Time.timeSinceLevelLoad * 2f) * bobHeight;
            // Abs keeps each dip downward, at most biteDepth below the bobbing height.
            if (bitten) y -= Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * 12f)) * biteDepth;
        }
        Vector3 p = transform.localPosition;
        // At 60 fps, deltaTime * 10 is about 0.17, so the float covers about a sixth of the
        // remaining gap each frame.
        p.y = Mathf.Lerp(p.y, y, Time.deltaTime * 10f);
        transform.localPosition = p;

        buoyRenderer.enabled = showBuoy;
        // With no anchor, the line keeps its old ends.
        if (anchorTr != null)
        {
            line.SetPosition(0, anchorTr.position);
            line.SetPosition(1, transform.position);
        }
    }
}
